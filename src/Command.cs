/*
 * Runs an in-game text console. Update watches key presses each frame to toggle the console,
 * scroll its output and edit a command line, and Draw renders the output buffer, the prompt, a
 * blinking cursor and up to nine suggestion rows. Lines that are entered go through
 * ProcessCommand, which records history, matches the first token against a case-insensitive
 * dictionary of registered delegates (falling back to prefix completion) and catches exceptions
 * thrown by the command. All state is static and shared. Initialise must run before the built-in
 * commands exist, and Update must be called once per frame so key presses can be compared with the
 * previous frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    /// <summary>
    /// Encapsulates a simple ingame command console, allowing the registration of and invocation of arbitrary named commands.
    /// </summary>
    public static class Command
    {
        /// <summary>
        /// Delegate type for console commands.
        /// </summary>
        /// <param name="arguments">The name of the command will be in the first entry, with extra arguments from 1 onwards.</param>
        public delegate void CommandFunction(string[] arguments);

        /// <summary>
        /// Private structure holding command data and help texts.
        /// </summary>
        private struct CommandEntry
        {
            internal readonly CommandFunction m_function;
            internal readonly string m_help;

            internal CommandEntry(CommandFunction commandFunction, string help)
            { m_function = commandFunction; m_help = help; }
        }

        /// <summary>
        /// Private class for comparing strings such that they are caseless
        /// </summary>
        private class InsensitiveComparer : IEqualityComparer<string>
        {
            /// <summary>
            /// Lowercasing with the invariant culture makes keys that differ only by case, such as
            /// "CLS" and "cls", hash alike, so they reach the same bucket before Equals is
            /// consulted.
            /// </summary>
            public int GetHashCode(string str)
            { return str.ToLowerInvariant().GetHashCode(); }

            /// <summary>
            /// Defers to CaseInsensitiveComparer, so "Help" and "help" compare equal and look-ups
            /// of typed names succeed whatever their case.
            /// </summary>
            public bool Equals(string lhs, string rhs)
            { return comparer.Compare(lhs, rhs) == 0; }

            private System.Collections.CaseInsensitiveComparer comparer = new System.Collections.CaseInsensitiveComparer();
        }


        /// <summary>
        /// Is the console currently open and accepting input?
        /// </summary>
        public static bool Active
        {
            get { return s_active; }
            private set { s_active = value; }
        }

        /// <summary>
        /// Which hardware key does the console respond to when it is closed?
        /// </summary>
        public static Keys ActivationKey
        {
            get { return s_activateKey; }
            set { s_activateKey = value; }
        }

        /// <summary>
        /// Colour of the background area when the console is open.
        /// </summary>
        public static Color BackgroundColour
        {
            get { return s_backgroundColour; }
            set { s_backgroundColour = value; }
        }

        /// <summary>
        /// Colour of the text for recent lines.
        /// </summary>
        public static Color ActiveTextColour
        {
            get { return s_activeTextColour; }
            set { s_activeTextColour = value; }
        }

        /// <summary>
        /// Colour of the text for older lines above the recent ones.
        /// </summary>
        public static Color InactiveTextColour
        {
            get { return s_inactiveTextColour; }
            set { s_inactiveTextColour = value; }
        }

        /// <summary>
        /// Proportion of the screen height that the console occupies when open. 
        /// </summary>
        public static float ScreenProportion
        {
            get { return s_screenProportion; }
            // Values outside 0..1 are clamped, e.g. 1.5 becomes 1 (the full window height) and
            // -0.2 becomes 0.
            set { s_screenProportion = MathHelper.Clamp(value, 0, 1); }
        }

        /// <summary>
        /// Initialises commands like help cls doskey etc.
        /// </summary>
        internal static void Initialise()
        {
            // Each built-in is registered through AddCommand, so a second call to Initialise
            // prints an "already registered" error for every name instead of replacing it.
            AddCommand("help", HelpDelegate, "\"help\" to see a list of commands, or \"help <command>\" to see help for that command.");
            AddCommand("cls", ClsDelegate, "Clears the console output.");
            AddCommand("clearHistory", ClearDoskeyDelegate, "Clears the command history.");
            AddCommand("forceCrash", ForceCrash, "Forces a crash for testing.");
            AddCommand("exit", ExitDelegate, "Closes the command console and returns to game (can also press Esc).");
            AddCommand("collectGarbage", CollectGarbageDelegate, "Forcibly collects garbage.");
            AddCommand("findcommand", CommandFindDelegate, "\"findcommand <text>\" lists the commands whose names contain that text.");
            AddCommand("retrylastcommandnodebugcatch", RetryLastCommandNoDebugCatchDelegate, "Tries last command without catching exceptions.");
        }

        /// <summary>
        /// The exception is caught and printed by ProcessCommand, unless the command is reached
        /// through retrylastcommandnodebugcatch, which runs without a catch.
        /// </summary>
        private static void ForceCrash(string[] arguments)
        {
            throw new Exception();
        }


        /// <summary>
        /// Used by BaseGame update to accept input and process it
        /// </summary>
        /// <param name="keyboard">The current keyboard input state.</param>
        internal static void Update(KeyboardState keyboard)
        {
            // Toggling only when the key is down now but was up in s_lastKeyboard means holding
            // the key flips the console once, not every frame.
            if (keyboard.IsKeyDown(s_activateKey) && !s_lastKeyboard.IsKeyDown(s_activateKey))
            {
                Active = !Active;
            }
            // F1 also toggles the console, through BaseGame's own pressed-this-frame check rather
            // than s_lastKeyboard.
            if (BaseGame.WasKeyPressed(Keys.F1))
            {
                Active = !Active;
            }
            if (Active)
            {
                // Escape works in two steps: with text on the line it only clears the line; on an
                // empty line it closes the console and calls BaseGame.ResetKeysForFrame.
                if (BaseGame.WasKeyPressed(Keys.Escape))
                {
                    if(s_currentCommandLine != "")
                    {
                        s_currentCommandLine = "";
                    }
                    else
                    {
                        Active = false;
                        BaseGame.ResetKeysForFrame();
                    }
                }
                // lineoffset counts lines scrolled back from the newest output; Draw subtracts it
                // from the last index to choose where to start measuring.
                if (BaseGame.WasKeyPressed(Keys.PageUp))
                {
                    lineoffset += 10;
                }

                if (BaseGame.WasKeyPressed(Keys.Home))
                {
                    // With lineoffset equal to the output count, Draw's starting index becomes -1
                    // and is clamped to 0, showing the oldest lines.
                    lineoffset = s_output.Count;
                }
                if (BaseGame.WasKeyPressed(Keys.End))
                {
                    lineoffset = 0;
                }
                if (BaseGame.WasKeyPressed(Keys.PageDown))
                {
                    // PageDown moves ten lines toward the newest output and stops at 0, the bottom
                    // of the buffer.
                    lineoffset -= 10;
                    if (lineoffset < 0) lineoffset = 0;
                }
                // A positive wheel difference scrolls back two lines and a negative one scrolls
                // forward two, again never below 0.
                if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    lineoffset += 2;
                }
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    lineoffset -= 2;
                    if(lineoffset<0)lineoffset = 0;
                }
                // ProcessInput runs before s_lastKeyboard is overwritten, so it can still compare
                // each pressed key with the previous frame.
                ProcessInput(keyboard);
            }

            // This is stored even while the console is closed, so on the first frame after
            // opening, keys that were already held are not treated as new presses.
            s_lastKeyboard = keyboard;
        }

        /// <summary>
        /// Used by BaseGame to draw console
        /// </summary>
        /// <param name="game">The game drawing the console.</param>
        internal static void Draw(BaseGame game)
        {
            if (Active)
            {
                // For example, a 720-pixel window with the default 0.5 proportion gives a panel
                // 360 pixels tall spanning the full width.
                int FrameworkScreenHeight = (int)(BaseGame.GameWindowHeight * ScreenProportion);
                int FrameworkScreenWidth = (BaseGame.GameWindowWidth);

                //Draw console background
                game.DrawColoredRectangle(new Rectangle(0, 0, FrameworkScreenWidth, FrameworkScreenHeight), BackgroundColour);

                // Work out how many lines we should draw text on
                Rectangle outputRect = new Rectangle(0, 0, BaseGame.GameWindowWidth, (int)(BaseGame.GameWindowHeight * ScreenProportion));
                // Measuring starts with the prompt line's height, so space for the prompt is
                // reserved before output lines are fitted.
                float usedHeight = GlobalFonts.GUIFont.MeasureString("> " + s_currentCommandLine).Y;

                // The loop walks upward from the line lineoffset places above the newest, adding
                // each line's height until the panel height is reached. It then steps down one so
                // the overflowing line is not drawn. Example: with 50 lines and offset 0 it starts
                // at index 49.
                int topLine = s_output.Count - 1 - lineoffset;

                for (; topLine >= 0; --topLine)
                {
                    usedHeight += GlobalFonts.GUIFont.MeasureString(s_output[topLine]).Y;
                    if (usedHeight >= outputRect.Height)
                    {
                        topLine++;
                        break;
                    }
                }
                // This happens when the first measured line already overflows and the increment
                // pushed the index past the end; stepping back keeps one line visible.
                if (topLine == s_output.Count)
                {
                    topLine--;
                }
                // Print the visible lines from the buffer
                Vector2 pos = new Vector2((float)outputRect.Left, outputRect.Top);
                topLine = MathHelper.Max(topLine, 0);
                // Lines are drawn from the chosen top line through the end of the buffer, each
                // placed below the previous one by its measured height.
                for (; topLine >= 0 && topLine < s_output.Count; ++topLine)
                {
                    game.DrawString(s_output[topLine], pos, InactiveTextColour, GlobalFonts.GUIFont);
                    pos.Y += GlobalFonts.GUIFont.MeasureString(s_output[topLine]).Y;
                }

                // A 30-pixel black bar under the output panel holds the prompt line.
                game.DrawColoredRectangle(new Rectangle(0, outputRect.Bottom, BaseGame.GameWindowWidth, 30), Color.Black);

                pos.Y = outputRect.Bottom;
                game.DrawString("> " + s_currentCommandLine, pos, ActiveTextColour, GlobalFonts.GUIFont);
                // The cursor sits 4 pixels to the right of the rendered prompt text.
                float actualWidth = pos.X + BaseGame.GetStringWidth("> "+s_currentCommandLine) + 4;
                // Alpha follows (sin(2.5·t)+1)/2, pulsing between 0 and 1 with a period of 2π/2.5,
                // about 2.5 seconds. The line is 20 pixels tall and 4 wide.
                game.DrawLine(Color.White * (((float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 2.5)+1)/2), new Vector2(actualWidth, pos.Y), new Vector2(actualWidth, pos.Y + 20), 4);
                //Draw out the current command (if autocompleted)

                string nextCommand = FindNextCommandBasedOnLine(string.IsNullOrEmpty(BeforeAutocomplete) ? s_currentCommandLine : BeforeAutocomplete, s_currentCommandLine);

                // When no Tab cycle is active, or the cycle is back at its starting text, the
                // completion is drawn as faded ghost text over the prompt together with its help.
                // During a cycle the next option is drawn 500 pixels to the right instead.
                if (string.IsNullOrEmpty(BeforeAutocomplete) || BeforeAutocomplete == s_currentCommandLine)
                {
                    string helpr = "";
                    // Only the text before the first space is used as the dictionary key, so "help
                    // cls" shows the help of "help".
                    string lookup = nextCommand.IndexOf(' ') != -1 ? nextCommand.Remove(nextCommand.IndexOf(' ')) : nextCommand;
                    // The help is appended only when it differs from the suggestion itself. This
                    // excludes commands registered without help text, whose help defaults to their
                    // name.
                    if (s_commands.ContainsKey(lookup) && !string.IsNullOrEmpty(s_commands[lookup].m_help) && s_commands[lookup].m_help != nextCommand)
                    {
                        helpr = "  [" + s_commands[lookup].m_help + "]";
                    }
                    game.DrawString("> " + nextCommand + "  [" + helpr + "]", pos, ActiveTextColour * 0.4f, GlobalFonts.GUIFont);
                }
                else if (s_currentCommandLine != nextCommand)
                {
                    game.DrawString("Next option:" + nextCommand, pos + new Vector2(500, 0), ActiveTextColour * 0.4f, GlobalFonts.GUIFont);
                }
                string content = "";
                //Draw the command options
                for (int i = 1; i < 10; i++)
                {
                    // The three-argument FindNextCommandBasedOnLine works as an iterator. Fed its
                    // previous result, it returns the next command containing the typed text, and
                    // "" after the last one, which ends the list. At most nine rows are drawn,
                    // numbered 1 to 9.
                    content = FindNextCommandBasedOnLine(string.IsNullOrEmpty(BeforeAutocomplete) ? s_currentCommandLine : BeforeAutocomplete, s_currentCommandLine, content);
                    if (!String.IsNullOrEmpty(content))
                    {
                        // Row i sits 30 pixels below the previous row and is 400 pixels wide. The
                        // row matching selectedCommand gets a grey backing and the others black,
                        // both at 70% opacity.
                        game.DrawColoredRectangle(new Rectangle(0, (int)pos.Y + i * 30, 400, 30), (selectedCommand == i ? Color.Gray : Color.Black) * .7f);
                        game.DrawStyledString(i + ")" + content, pos + new Vector2(0, i * 30) , TextStyleEnum.OUTLINED, TextAlignment.Default, null);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        #region Helper Functions
        public static void Close()
        {
            Active = false;
        }

        /// <summary>
        /// Print a line of text into the console output window.
        /// </summary>
        /// <param name="message">Message to print.</param>
        public static void Print(string message)
        {
            // Output is only appended here, and the cls command is what empties the buffer.
            s_output.Add(message);
        }

        /// <summary>
        /// Add a command to the console's dictionary.
        /// </summary>
        /// <param name="commandName">Name of the command that must be typed (not case sensitive).</param>
        /// <param name="commandFunction">Function to call.</param>
        /// <param name="helpText">Text to display in the help list when help is required.</param>
        public static bool AddCommand(string commandName, CommandFunction commandFunction, string helpText = "")
        {
            // An empty help text is replaced by the command's name, so the name appears as its own
            // help.
            if(helpText == "")
                helpText = commandName;
            // Names containing spaces are refused, because ProcessCommand splits the line on
            // whitespace and looks up only the first token, so such a name could never match.
            if (!commandName.Contains(" "))
            {
                // The dictionary's comparer ignores case, so "CLS" is reported as already
                // registered when "cls" exists.
                if (!s_commands.ContainsKey(commandName))
                {
                    try
                    {
                        // Keys are stored lowercased, which is what the case-sensitive prefix
                        // search and the findcommand Contains test compare against. An
                        // ArgumentException from Add is caught and reported rather than passed to
                        // the caller; only this path returns true.
                        s_commands.Add(commandName.ToLowerInvariant(), new CommandEntry(commandFunction, helpText));
                        return true;
                    }
                    catch (ArgumentException)
                    {
                        Print("Error: couldn't register command \"" + commandName + "\".");
                    }
                }
                else
                {
                    Print("Error: command \"" + commandName + "\" already registered.");
                }
            }
            else
            {
                Print("Error: command \"" + commandName + "\" contains spaces.");
            }
            return false;
        }
        #endregion

        #region Keyboard Functions
        /// <summary>
        /// Process the keyboard input and add it to the commandline. 
        /// Also, check if the command is complete and try to process it if it is.
        /// </summary>
        private static void ProcessInput(KeyboardState keyboard)
        {
            // GetPressedKeys lists every held key; the check below keeps only keys that were up
            // last frame, so a held key types one character.
            Keys[] keys = keyboard.GetPressedKeys();
            foreach (Keys key in keys)
            {
                if ( !s_lastKeyboard.IsKeyDown(key) )
                {

                    if (IsSpecialKey(key))
                    {
                        // Ctrl+V pastes clipboard text filtered through
                        // BaseGame.GetValidInputFromString. IsSpecialKey reports V as special
                        // while Ctrl is down, so it is not typed as "v".
                        if (key == Keys.V && BaseGame.IsCtrlDown())
                        {
                            s_currentCommandLine += BaseGame.GetValidInputFromString(GameStateEnterName.clipboard.GetClipboardContents());
                        }
                        else if (key == Keys.Enter)
                        {
                            // With a suggestion row selected, Enter runs that suggestion. The
                            // typed line runs only when no row is selected or the shortcut found
                            // no row with that number.
                            bool attemptedCommandShortcut = false;
                            if(selectedCommand != 0)
                            {
                                attemptedCommandShortcut = TryCommandShortcut(selectedCommand);
                            }
                            if(!attemptedCommandShortcut)
                            {
                                ProcessCurrentCommand();
                                BeforeAutocomplete = "";
                            }
                        }
                        else if(key == Keys.Up)
                        {
                            // Up first moves the selection toward row 1 and then to 0 (no
                            // selection). Only with no selection does it step back through command
                            // history, which also ends any Tab cycle.
                            if (selectedCommand > 0)
                            {
                                selectedCommand--;
                            }
                            else
                            {
                                DoskeyDecrement();
                                BeforeAutocomplete = "";
                            }
                        }
                        else if (key == Keys.Down)
                        {
                            // Down moves the selection down while more rows exist. Past the last
                            // row, or when there are no rows, it steps forward in history.
                            if (GetTotalOptions() > 0 && selectedCommand < GetTotalOptions())
                            {
                                selectedCommand++;
                            }
                            else
                            {
                                DoskeyIncrement();
                                BeforeAutocomplete = "";
                            }
                        }
                        else if (key == Keys.Back)
                        {
                            if (s_currentCommandLine.Length > 0)
                            {
                                // Ctrl+Backspace removes everything from the last space to the
                                // end, e.g. "help cls" becomes "help". With no space, both the
                                // whole line and the selection are cleared.
                                if (BaseGame.IsCtrlDown())
                                {
                                    int spaceindex = s_currentCommandLine.LastIndexOf(" ");
                                    if (spaceindex != -1)
                                    {
                                        s_currentCommandLine = s_currentCommandLine.Remove(spaceindex);
                                    }
                                    else
                                    {
                                        s_currentCommandLine = "";
                                        selectedCommand = 0;
                                    }
                                }
                                else
                                {
                                    // Plain Backspace drops one character. Either form resets
                                    // BeforeAutocomplete, so the next Tab starts a fresh cycle
                                    // from the edited text.
                                    s_currentCommandLine = s_currentCommandLine.Remove(s_currentCommandLine.Length - 1, 1);
                                }
                                BeforeAutocomplete = "";
                            }
                        }
                        else if(key > Keys.NumPad0 && key <= Keys.NumPad9)
                        {
                            // NumPad1 to NumPad9 run suggestion rows 1 to 9 directly, e.g. NumPad4
                            // gives 4; NumPad0 is excluded by the strict comparison above.
                            int numpadnum = key - Keys.NumPad0;
                            TryCommandShortcut(numpadnum);
                        }
                        else if (key == Keys.Tab)
                        {
                            
                            // The first Tab saves the typed text in BeforeAutocomplete, and each
                            // later Tab replaces the line with the next registered name starting
                            // with that text, wrapping around. With "c" typed, the first Tab gives
                            // the first key beginning with "c" and the next Tab gives the
                            // following one.
                            if (selectedCommand == 0)
                            {
                                if (BeforeAutocomplete == "")
                                    BeforeAutocomplete = s_currentCommandLine;
                                s_currentCommandLine = FindNextCommandBasedOnLine(BeforeAutocomplete, s_currentCommandLine);
                            }
                            else
                            {
                                // With a row selected, Tab copies that suggestion into the line
                                // and clears the selection without running it.
                                s_currentCommandLine = GetOption(selectedCommand);
                                selectedCommand = 0;
                            }
                        }
                    }
                    else
                    {
                        // Either shift key selects the shifted character in KeyToChar, and typing
                        // ends any Tab cycle.
                        s_currentCommandLine += KeyToChar(key, (keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift)));
                        BeforeAutocomplete = "";
                        if (selectedCommand > 0)
                        {
                            // Typing can shrink the suggestion list, so the selection is pulled
                            // down to the new option count.
                            selectedCommand = Math.Min(GetTotalOptions(), selectedCommand);
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns false only for letters, top-row digits, space and the listed punctuation keys,
        /// which ProcessInput types through KeyToChar. Every other key, including the numpad keys
        /// and Ctrl+V, is treated as a control key and does nothing unless ProcessInput has a
        /// branch for it.
        /// </summary>
        public static bool IsSpecialKey(Keys key)
        {
            // Every key reported as not special here must be mapped in KeyToChar, or it types a
            // space.
            if(key == Keys.V && BaseGame.IsCtrlDown())
            {
                return true;
            }
            else if (key >= Keys.A && key <= Keys.Z || key >= Keys.D0 && key <= Keys.D9 || key == Keys.Space ||
                       key == Keys.OemTilde || key == Keys.OemMinus || key == Keys.OemPipe || key == Keys.OemOpenBrackets ||
                       key == Keys.OemCloseBrackets || key == Keys.OemSemicolon || key == Keys.OemQuotes || key == Keys.OemComma ||
                       key == Keys.OemPeriod || key == Keys.OemQuestion || key == Keys.OemPlus)
                return false;
            else
                return true;
        }
        /// <summary>
        /// This command overidded itself, so modify buffer it will end up as later commands
        /// instead of this one, and crash log will be of the other command. This gets around that.
        /// </summary>
        /// <param name="commandArguments">The arguments that (should) contain the original command.</param>
        private static void RetryLastCommandNoDebugCatchDelegate(string[] commandArguments)
        {
            // ProcessCommand appends the retry itself to history before running it, so the command
            // to repeat is the second-to-last entry. Fewer than two entries means there is nothing
            // to retry.
            if (s_commandHistory.Count < 2)
            {
                return;
            }
            string lastCommandLine = s_commandHistory[s_commandHistory.Count - 2];
            // Split() with no arguments keeps empty tokens for repeated spaces, matching how
            // ProcessCommand builds arguments.
            commandArguments = lastCommandLine.Split();

            CommandEntry outCommand;
            // Resolution mirrors ProcessCommand: the exact first token first, then prefix
            // completion of the whole line. This runs in ProcessCommand's branch without a catch,
            // so an exception from the repeated command propagates instead of being printed.
            if (s_commands.TryGetValue(commandArguments[0], out outCommand))
            {
                outCommand.m_function(commandArguments);
            }
            else
            {
                lastCommandLine = FindNextCommandBasedOnLine(lastCommandLine, lastCommandLine);
                if (s_commands.TryGetValue(lastCommandLine, out outCommand))
                {
                    outCommand.m_function(commandArguments);
                }
            }
        }

        /// <summary>
        /// Counts suggestion rows by walking the same sequence that Draw shows. It returns the
        /// number found before the first empty result, or 10 when all nine iterations produced one.
        /// </summary>
        private static int GetTotalOptions()
        {
            string content = "";
            for (int i = 1; i < 10; i++)
            {
                content = FindNextCommandBasedOnLine(string.IsNullOrEmpty(BeforeAutocomplete) ? s_currentCommandLine : BeforeAutocomplete, s_currentCommandLine, content);
                if (String.IsNullOrEmpty(content))
                {
                    return i-1;
                }
            }
            return 10;
        }
        /// <summary>
        /// Returns the text of suggestion row optionidx (counted from 1), or "" when the list ends
        /// first or the index is outside 1..9.
        /// </summary>
        private static string GetOption(int optionidx)
        {
            string content = "";
            for (int i = 1; i < 10; i++)
            {
                content = FindNextCommandBasedOnLine(string.IsNullOrEmpty(BeforeAutocomplete) ? s_currentCommandLine : BeforeAutocomplete, s_currentCommandLine, content);
                if (String.IsNullOrEmpty(content))
                {
                    return "";
                }
                if(i == optionidx)
                {
                    return content;
                }
            }
            return "";
        }
        private static int lineoffset = 0;
        /// <summary>
        /// The highlighted suggestion row, 1 to 9; 0 means no row is selected and Up/Down browse
        /// history instead.
        /// </summary>
        private static int selectedCommand = 0;

        /// <summary>
        /// Runs row number shortcut as if it had been typed, then restores the typed line so the
        /// user's text survives ProcessCurrentCommand clearing it. Returns false when the list has
        /// fewer rows than shortcut, which lets Enter fall back to the typed line.
        /// </summary>
        private static bool TryCommandShortcut(int shortcut)
        {
            string content = "";
            for (int i = 1; i < 10; i++)
            {
                content = FindNextCommandBasedOnLine(string.IsNullOrEmpty(BeforeAutocomplete) ? s_currentCommandLine : BeforeAutocomplete, s_currentCommandLine, content);
                if (!String.IsNullOrEmpty(content))
                {
                    if(shortcut == i)
                    {
                        string tempCmd = s_currentCommandLine;
                        s_currentCommandLine = content;
                        ProcessCurrentCommand();
                        BeforeAutocomplete = "";
                        s_currentCommandLine = tempCmd;
                        return true;
                    }
                }
                else
                {
                    break;
                }
            }
            return false;

        }
        /// <summary>
        /// The text the line held when the current Tab cycle began; "" means no cycle is active,
        /// and most edits reset it.
        /// </summary>
        private static string BeforeAutocomplete = "";
        /// <summary>
        /// Prefix completion over the stored keys, compared case-sensitively with StartsWith. While
        /// the line still equals the prefix, the first matching key in dictionary order is
        /// returned. Otherwise the key after the line among the matches is returned, wrapping to
        /// the first. A line that is not itself a match is returned unchanged, which ProcessCommand
        /// relies on to detect a failed completion.
        /// </summary>
        private static string FindNextCommandBasedOnLine(string beforeAutocomplete, string s_currentCommandLine)
        {
            List<string> possibles = new List<string>();
            foreach (KeyValuePair<string,CommandEntry> pair in s_commands)
            {
                if (pair.Key.StartsWith(beforeAutocomplete))
                {
                    if (beforeAutocomplete == s_currentCommandLine)
                        return pair.Key;
                    else
                    {
                        possibles.Add(pair.Key);
                    }
                }
            }
            for(int i = 0; i < possibles.Count; i++)
            {
                if (s_currentCommandLine == possibles[i] && possibles.Count > 0)
                {
                    if (i < possibles.Count - 1)
                    {
                        return possibles[i + 1];
                    }
                    else
                    {
                        return possibles[0];
                    }
                }
            }
            return s_currentCommandLine;

        }
        /// <summary>
        /// Case-insensitive substring search used as an iterator over suggestions. It returns the
        /// match after currentsuggestion, "" after the last match or when nothing matches, and the
        /// first match when currentsuggestion is not among them, as with the starting "". An empty
        /// beforeAutocomplete is contained in every key, so it lists every command.
        /// </summary>
        private static string FindNextCommandBasedOnLine(string beforeAutocomplete, string s_currentCommandLine, string currentsuggestion)
        {
            List<string> possibles = new List<string>();
            foreach (KeyValuePair<string, CommandEntry> pair in s_commands)
            {
                if(pair.Key.IndexOf(beforeAutocomplete, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    possibles.Add(pair.Key);
                }
            }
            bool somethingHappened = false;
            for (int i = 0; i < possibles.Count; i++)
            {
                if (currentsuggestion == possibles[i] && possibles.Count > 0)
                {
                    somethingHappened = true;
                    if (i < possibles.Count - 1)
                    {
                        return possibles[i + 1];
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            if (!somethingHappened && possibles.Count > 0)
            {
                return possibles[0];
            }
            return "";
        }
        #endregion
        #region Doskey/Command Processing
        /// <summary>
        /// Try to execute the command on the current commandline.
        /// </summary>
        private static void ProcessCurrentCommand()
        {
            
            // The line is cleared after ProcessCommand returns.
            ProcessCommand(s_currentCommandLine);
            s_currentCommandLine = "";
        }

        /// <summary>
        /// Runs a line without touching the typed command line. It is still echoed, added to
        /// history and ends history browsing, just like a typed command.
        /// </summary>
        public static void RunCommand(string line)
        {
            ProcessCommand(line);
        }

        /// <summary>
        /// If a command with the corresponding name can be found, invoke its function.
        /// Otherwise report an error.
        /// </summary>
        private static void ProcessCommand(string command)
        {
            // Trimming first means "  cls " runs cls, and a line of only whitespace becomes empty
            // and is ignored by the length check.
            command = command.Trim();
            // Split() with no arguments splits on every whitespace character and keeps empty
            // entries, so "help  cls" gives ["help", "", "cls"] and help receives "" as its
            // argument.
            string[] splitStrings = command.Split();
            if (splitStrings.Length > 0 && command.Length > 0)
            {
                // A line equal to the latest history entry is not stored again, so repeating a
                // command does not fill history with copies.
                if (s_commandHistory.Count == 0 || command != s_commandHistory[s_commandHistory.Count-1])
                    s_commandHistory.Add(command);
                // Any history browsing ends here; the next Up starts again from the newest entry.
                s_doskey = -1;

                CommandEntry outCommand;
                bool success = false;
                string completed = command;
                // Unknown name: try prefix completion of the given line. On success the completed
                // command runs, but splitStrings still holds the typed tokens, so arguments[0] is
                // what was typed.
                if(!s_commands.TryGetValue(splitStrings[0], out outCommand))
                {
                    // Completion is tried on the whole line, so it can succeed only when no
                    // arguments follow. "he" can become a command starting with "he", but "he cls"
                    // starts no key, comes back unchanged and fails the lookup.
                    completed = FindNextCommandBasedOnLine(command, command);
                    if (s_commands.TryGetValue(completed, out outCommand))
                    {
                        command = completed;
                        success = true;
                    }
                }
                else success = true;
                // When completion was used, the echo shows the completed name rather than the
                // typed text.
                Print("> " + command);
                if (success)
                {
                    // The retry command is invoked outside the try block so its exception reaches
                    // the caller. This ordinal, case-sensitive check compares against the whole
                    // trimmed line or the completed name.
                    if (completed == "retrylastcommandnodebugcatch") { outCommand.m_function(splitStrings); return; }
                    try
                    {
                        outCommand.m_function(splitStrings);
                    }
                    catch (Exception e)
                    {
                        // On failure the registered help is printed, looked up first by the typed
                        // token and then by the completed name. After it come the inner
                        // exception's message and trace when there is one, otherwise the
                        // exception's own.
                        if (s_commands.ContainsKey(splitStrings[0])){
                            Print("Command failed, check you are passing in the right parameters\n"+s_commands[splitStrings[0]].m_help);
                        }
                        else if (s_commands.ContainsKey(completed))
                        {
                            Print("Command failed, check you are passing in the right parameters\n" + s_commands[completed].m_help);

                        }

                        if (e.InnerException != null)
                        {
                            Print(e.InnerException.Message);
                            Print(e.InnerException.StackTrace);
                        }
                        else
                        {
                            Print(e.Message);
                            Print(e.StackTrace);
                        }

                        
                        
                    }
                }
                else
                {
                    Print("Error: unknown command \"" + splitStrings[0] + "\".");
                }
            }
        }

        /// <summary>
        /// Move down the stored of history of commands.
        /// </summary>
        private static void DoskeyIncrement()
        {
            // Down moves only while browsing (s_doskey not -1), one entry newer, stopping at the
            // newest. Example with history [a, b, c]: Up shows c, Up shows b, Down shows c, and
            // another Down stays on c.
            if(s_doskey != -1)
                s_doskey = MathHelper.Min(s_commandHistory.Count - 1, s_doskey + 1);
            if(s_doskey >= 0 && s_doskey < s_commandHistory.Count)
                s_currentCommandLine = s_commandHistory[s_doskey];
        }

        /// <summary>
        /// Move up the stored of history of commands.
        /// </summary>
        private static void DoskeyDecrement()
        {
            // Up starts at the newest entry when not browsing, then moves toward the oldest and
            // stays at index 0. With an empty history the index is -1, the range check fails and
            // the line is left as it is.
            if (s_doskey == -1)
            {
                s_doskey = s_commandHistory.Count - 1;
            }
            else
            {
                s_doskey = MathHelper.Max(s_doskey - 1, 0);
            }
            if (s_doskey >= 0 && s_doskey < s_commandHistory.Count)
                s_currentCommandLine = s_commandHistory[s_doskey];
        }

        #endregion

        /// <summary>
        /// Creates a char from a key input
        /// </summary>
        /// <param name="key">The key to convert to char.</param>
        /// <param name="shiftPressed">Whether shift is pressed or not</param>
        /// <returns>A char of the specified key and shift state</returns>
        public static char KeyToChar(Keys key, bool shiftPressed)
        {
            // Keys with no mapping below come back as this space.
            char newchar = ' ';
            int k = (int)key;
            if (key >= Keys.A && key <= Keys.Z)
                if (shiftPressed)
                    newchar = key.ToString()[0];
                else
                    newchar = key.ToString().ToLower()[0];
            else if (key >= Keys.D0 && key <= Keys.D9 && !shiftPressed)
            {
                // Keys.D0..D9 have the values 48..57, the character codes of '0'..'9', so k is the
                // digit's own code. With Shift held, these keys fall through to the symbol
                // branches below.
                newchar = (char)(48 + (k - 48));
            }
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
            {
                // Keys.NumPad0..NumPad9 are 96..105, so k - 96 is the digit, e.g. NumPad3 (99)
                // gives 48 + 3, which is '3'.
                newchar = (char)(48 + (k - 96));
            }
            else if (key == Keys.D1 & shiftPressed) newchar = '!';
            else if (key == Keys.D2 & shiftPressed) newchar = '@';
            else if (key == Keys.D3 & shiftPressed) newchar = '#';
            else if (key == Keys.D4 & shiftPressed) newchar = '$';
            else if (key == Keys.D5 & shiftPressed) newchar = '%';
            else if (key == Keys.D6 & shiftPressed) newchar = '^';
            else if (key == Keys.D7 & shiftPressed) newchar = '&';
            else if (key == Keys.D8 & shiftPressed) newchar = '*';
            else if (key == Keys.D9 & shiftPressed) newchar = '(';
            else if (key == Keys.D0 & shiftPressed) newchar = ')';
            else if (key == Keys.OemTilde) newchar = (shiftPressed ? '~' : '`');
            else if (key == Keys.OemMinus) newchar = (shiftPressed ? '_' : '-');
            else if (key == Keys.OemPipe) newchar = (shiftPressed ? '|' : '\\');
            else if (key == Keys.OemOpenBrackets) newchar = (shiftPressed ? '{' : '[');
            else if (key == Keys.OemCloseBrackets) newchar = (shiftPressed ? '}' : ']');
            else if (key == Keys.OemSemicolon) newchar = (shiftPressed ? ':' : ';');
            else if (key == Keys.OemQuotes) newchar = (shiftPressed ? '"' : '#');
            else if (key == Keys.OemComma) newchar = (shiftPressed ? '<' : ',');
            else if (key == Keys.OemPeriod) newchar = (shiftPressed ? '>' : '.');
            else if (key == Keys.OemQuestion) newchar = (shiftPressed ? '?' : '/');
            else if (key == Keys.OemPlus) newchar = (shiftPressed ? '+' : '=');
            return newchar;
        }

        #region Default command
        private static void CommandFindDelegate(string[] commandArguments)
        {
            // Lists the registered names containing the first argument, joined by " , ". The
            // Contains test respects case and runs against the lowercased stored names; if nothing
            // matches, an empty line is printed.
            if (commandArguments.Length > 1)
            {
                StringBuilder content = new StringBuilder();
                foreach (KeyValuePair<string, CommandEntry> kvp in s_commands)
                {
                    if (kvp.Key.Contains(commandArguments[1]))
                    {
                        if (content.Length == 0)
                            content.Append(kvp.Key);
                        else
                            content.Append(" , " + kvp.Key);
                    }
                }
                Print(content.ToString());
            }
            else
            {
                Print("Type part of a command to see commands containing that string");
            }

        }
        /// <summary>
        /// Display help for a specfied command, or a general help message.
        /// </summary>
        /// <param name="commandArguments">Name of the command to help with, if specified.</param>
        private static void HelpDelegate(string[] commandArguments)
        {
            if (commandArguments.Length > 1)
            {
                CommandEntry outCommand;
                // The lookup ignores case through the dictionary's comparer, and any arguments
                // after the first are ignored.
                if (s_commands.TryGetValue(commandArguments[1], out outCommand))
                {
                    Print(commandArguments[1] + ": " + outCommand.m_help);
                }
                else
                {
                    Print("Error: unknown command \"" + commandArguments[1] + "\".");
                }
            }
            else
            {
                Print("Type a command, then press Enter, or press Esc to exit.\nUse \"help <command>\" to get help for a specific command.\nCommands available:");
                // The names are copied and sorted so the listing is alphabetical, whatever the
                // dictionary's enumeration order.
                List<string> names = new List<string>();
                foreach (string name in s_commands.Keys)
                {
                    names.Add(name);
                }
                names.Sort();
                foreach (string name in names)
                {
                    Print("    " + name);
                }
            }
        }

        /// <summary>
        /// Clears the output buffer.
        /// </summary>
        private static void ClsDelegate(string[] commandArguments)
        {
            s_output.Clear();
        }

        /// <summary>
        /// clears the Doskey buffer.
        /// </summary>
        private static void ClearDoskeyDelegate(string[] commandArguments)
        {
            s_commandHistory.Clear();
            // Resetting the browse index keeps it from pointing into the emptied list.
            s_doskey = -1;
        }

        /// <summary>
        /// Closes the console.
        /// </summary>
        private static void ExitDelegate(string[] commandArguments)
        {
            // Writes the field directly, with the same effect as Close.
            s_active = false;
        }

        private static void CollectGarbageDelegate(string[] commandArguments)
        {
            // Forces a full collection of all generations.
            GC.Collect();
        }
        #endregion
        #region Member Variables
        /// <summary>
        /// A map of command names and corresponding delegates.
        /// </summary>
        private static Dictionary<string, CommandEntry> s_commands = new Dictionary<string, CommandEntry>(new InsensitiveComparer());

        /// <summary>
        /// Whether the console is open or not.
        /// </summary>
        private static bool s_active = false;

        /// <summary>
        /// Which key opens and closes the console.
        /// </summary>
        private static Keys s_activateKey = Keys.Oem8;

        /// <summary>
        /// Record the state of the keyboard last frame.
        /// </summary>
        private static KeyboardState s_lastKeyboard = new KeyboardState();
        /// <summary>
        /// Command that has not yet been processed.
        /// </summary>
        private static string s_currentCommandLine = "";

        /// <summary>
        /// Running list of lines of output.
        /// </summary>
        private static List<string> s_output = new List<string>();

        /// <summary>
        /// Command history.
        /// </summary>
        private static List<string> s_commandHistory = new List<string>();

        // Which line is worked upon when going up and down command history.
        private static int s_doskey = -1;

        /// <summary>
        /// Colour of the background area when the console is open.
        /// </summary>
        private static Color s_backgroundColour = new Color(0, 0, 0, 0.7f);

        /// <summary>
        /// Colour of the text for recent lines.
        /// </summary>
        private static Color s_activeTextColour = Color.White;

        /// <summary>
        /// Colour of the text for older lines above the recent ones.
        /// </summary>
        private static Color s_inactiveTextColour = Color.Green;

        /// <summary>
        /// Proportion of the screen height that the console occupies when open. 
        /// </summary>
        private static float s_screenProportion = 0.5f;
        #endregion
    }
}
