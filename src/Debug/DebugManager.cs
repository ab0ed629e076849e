/*
 * Runs a debug overlay whose Update and Draw are both called once per frame. Update reads keys to
 * switch overlays on and off: the frame-rate display, the mouse grid with its measuring tools, and
 * a raw mouse-state readout. It also drives an edit mode where a selected variable is nudged
 * through on-screen sliders. Counters are display-only values, each kept in a dictionary for its
 * type. Tweakable variables live in variabledictionary, variableslist and variable_sliders, which
 * share one index order. Callers must run InitCounter before UpdateCounter, and AddVariable before
 * SyncVariable or UpdateVariable have any effect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.Debug
{
    public class DebugManager
    {
        /// <summary>
        /// Static, so every DebugManager reads and writes the same state, and constructing a new
        /// instance sets it back to Off.
        /// </summary>
        public static FPSState showfps;

        /// <summary>
        /// Fed each frame by Update and by the elapsed-time forwarders at the bottom of the class;
        /// Draw asks it to render when showfps is not Off.
        /// </summary>
        private FrameRateCounter frameratecounter;

        /// <summary>
        /// One dictionary per value type, so the same name can be used in several of them at once.
        /// Draw lists them in the order int, float, decimal, Vector2, Vector3, double, which
        /// differs from the order declared here.
        /// </summary>
        private Dictionary<string, IntCounter> intcounters;
        private Dictionary<string, FloatCounter> floatcounters;
        private Dictionary<string, DecimalCounter> decimalcounters;
        private Dictionary<string, DoubleCounter> doublecounters;
        private Dictionary<string, Vector2Counter> vector2counters;
        private Dictionary<string, Vector3Counter> vector3counters;

        /// <summary>
        /// variableslist[i] and variable_sliders[i] describe the same variable, because AddVariable
        /// appends to all three collections together and ClearVariables empties all three. Every
        /// index-based lookup in Update relies on that alignment.
        /// </summary>
        private Dictionary<string, VariableBase> variabledictionary;
        private List<GUIControlSlider> variable_sliders;
        private List<string> variableslist;

        /// <summary>
        /// Selected row, used as an index into both variableslist and variable_sliders. The Up and
        /// Down handlers wrap it around both ends of the list.
        /// </summary>
        private int variableindex = 0;

        /// <summary>
        /// Layout origin for the variable panel. AddVariable places the nth registered slider at
        /// START_Y + n * SLIDER_GAP, so with these defaults the first is at y=115 and the second at
        /// y=150.
        /// </summary>
        public static int START_X = 50;
        public static int START_Y = 80;
        public static int SLIDER_TOTAL_HEIGHT = 22;
        private static int SLIDER_GAP = 35;

        /// <summary>
        /// Index of the top visible slider. Only sliders from here up to MAX_VARIABLES_ON_SCREEN -
        /// 1 further are updated, positioned and drawn.
        /// </summary>
        private int firstonscreenvariable = 0;
        private int MAX_VARIABLES_ON_SCREEN = 5;

        /// <summary>
        /// Both flags are toggled by F9: plain F9 flips the first and Shift+F9 flips the second.
        /// </summary>
        private bool mouseCoordsAndGrid = false;
        private bool mouseDebug = false;

        /// <summary>
        /// Grid spacing in pixels. DrawMouseCoordsAndGrid divides the window size by these with
        /// integer division, so they must stay non-zero while the grid is shown.
        /// </summary>
        public int GridHeight = 100;
        public int GridWidth = 100;
        /// <summary>
        /// Point.Zero doubles as "not set" for both points, so a point recorded exactly at the
        /// screen origin reads as unset.
        /// </summary>
        private Point firstPoint = Point.Zero;
        private Point secondPoint = Point.Zero;
        /// <summary>
        /// Anchored when R or L goes down and sized while the key is held; it keeps its last value
        /// after release, so it can be copied and stays drawn.
        /// </summary>
        private Rectangle measureRect = Rectangle.Empty;

        private bool altervariablemode;
        public bool VariableEditMode {  get { return altervariablemode; } }

        /// <summary>
        /// Set true in the constructor. When edit mode is off, it lets Draw list the counters
        /// instead.
        /// </summary>
        private bool showvariablemode;

        public DebugManager()
        {
            // Overlays start hidden, except the counter list.
            showfps = FPSState.Off;
            mouseCoordsAndGrid = false;
            altervariablemode = false;
            showvariablemode = true;

            variabledictionary = new Dictionary<string, VariableBase>();
            variableslist = new List<string>();
            variable_sliders = new List<GUIControlSlider>();
            frameratecounter = new FrameRateCounter();

            intcounters = new Dictionary<string, IntCounter>();
            floatcounters = new Dictionary<string, FloatCounter>();
            decimalcounters = new Dictionary<string, DecimalCounter>();
            doublecounters = new Dictionary<string, DoubleCounter>();
            vector2counters = new Dictionary<string, Vector2Counter>();
            vector3counters = new Dictionary<string, Vector3Counter>();
        }

        /// <summary>
        /// Everything here is input handling. The frame counter is updated first so its timing
        /// covers every frame, whether or not an overlay is visible.
        /// </summary>
        public void Update(GameTime gametime)
        {
            frameratecounter.Update(gametime);

            // F8 walks the states: Off goes to Basic and clears the cumulative statistics, and
            // Basic goes to Advanced. From Advanced or Performance, Shift+F8 toggles between
            // Performance and Off, while plain F8 returns to Off. For example, Advanced plus
            // Shift+F8 gives Performance, and pressing Shift+F8 again gives Off.
            if (BaseGame.WasKeyPressed(Keys.F8, true))
            {
                if (showfps == FPSState.Off)
                {
                    frameratecounter.ResetCumulative();
                    showfps = FPSState.Basic;
                }
                else if (showfps == FPSState.Basic)
                {
                    showfps = FPSState.Advanced;
                }
                else if (BaseGame.IsShiftDown(true))
                {
                    showfps = showfps == FPSState.Performance ? FPSState.Off : FPSState.Performance;
                }
                else
                {
                    showfps = FPSState.Off;
                }
            }

            if (BaseGame.WasKeyPressed(Keys.F9, true))
            {
                if (!BaseGame.IsShiftDown(true))
                {
                    mouseCoordsAndGrid = !mouseCoordsAndGrid;
                }
                else mouseDebug = !mouseDebug;
            }
            
            // Measuring tools are only read while the grid overlay is on.
            if (mouseCoordsAndGrid)
            {
                // The first frame R or L goes down pins the rectangle's corner at the mouse. This
                // check comes before the held check, so the size is never computed against a stale
                // corner.
                if (BaseGame.IsKeyJustDown(Keys.R) || BaseGame.IsKeyJustDown(Keys.L))
                {
                    measureRect.Location = BaseGame.MouseRelativePosition.Location;
                }
                else if (BaseGame.IsKeyDown(Keys.R, false) || BaseGame.IsKeyDown(Keys.L, false))
                {
                    // While held, the size follows the mouse, but each side is clamped to at least
                    // 1. Dragging up or left does not flip the rectangle: with the corner at
                    // (100,50) and the mouse at (140,30), the size becomes (40,1).
                    measureRect.Size = new Point(
                        Math.Max(1, BaseGame.MouseRelativePosition.X - measureRect.X),
                        Math.Max(1, BaseGame.MouseRelativePosition.Y - measureRect.Y));
                }
                else if (BaseGame.WasKeyPressed(Keys.R, false))
                {
                    // This branch is reached only in frames where neither R nor L is down, so the
                    // copy happens after release. R copies X,Y,W,H in the same coordinates the
                    // rectangle was measured in.
                    GameStateEnterName.clipboard.PasteToClipboard(string.Format("{0},{1},{2},{3}", measureRect.X, measureRect.Y, measureRect.Width, measureRect.Height));
                }
                else if (BaseGame.WasKeyPressed(Keys.L, false))
                {
                    // L copies the rectangle offset by the camera window origin. For example, a
                    // rectangle at (300,200) with the camera at (100,50) copies as "200,150,W,H".
                    GameStateEnterName.clipboard.PasteToClipboard(string.Format("{0},{1},{2},{3}", measureRect.X - BaseGame.CameraWindowRect.X, measureRect.Y - BaseGame.CameraWindowRect.Y, measureRect.Width, measureRect.Height));

                }

                if (BaseGame.WasKeyPressed(Keys.M, false))
                {
                    // M copies the current mouse position as "X,Y", independent of the rectangle
                    // tools.
                    GameStateEnterName.clipboard.PasteToClipboard(string.Format("{0},{1}", BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y));
                }

            }

            if (BaseGame.IsKeyDown(Keys.LeftAlt, true) && BaseGame.WasKeyPressed(Keys.V, true))
            {
                ToggleAlterVariableMode();
            }


            // Only the visible window of sliders receives Update, so sliders scrolled out of view
            // cannot react to the mouse.
            if (altervariablemode)
            {

                for (int x = firstonscreenvariable; x < firstonscreenvariable + MAX_VARIABLES_ON_SCREEN && x < variable_sliders.Count; x++)
                    variable_sliders[x].Update();

                // The guard checks both the index range and the dictionary, which covers an empty
                // list where the index is 0 and Count is 0. Invoking the slider's ValueChanged
                // afterwards runs the handlers AddVariable attached, including
                // BaseGame.CallConfigChanged. The same pattern repeats for every adjustment below.
                if (BaseGame.IsKeyDown(Keys.RightShift, true) && BaseGame.WasKeyPressed(Keys.OemComma, true))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        variabledictionary[variableslist[variableindex]].SetToMin(0);
                        variable_sliders[variableindex]?.ValueChanged();
                    }
                }

                // RightShift+period pushes the selected variable to its maximum. End does the same
                // without Shift, and Home mirrors RightShift+comma.
                if (BaseGame.IsKeyDown(Keys.RightShift, true) && BaseGame.WasKeyPressed(Keys.OemPeriod, true))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        variabledictionary[variableslist[variableindex]].SetToMax(0);
                        variable_sliders[variableindex]?.ValueChanged();
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.End, false))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        variabledictionary[variableslist[variableindex]].SetToMax(0);
                        variable_sliders[variableindex]?.ValueChanged();
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.Home, false))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        variabledictionary[variableslist[variableindex]].SetToMin(0);
                        variable_sliders[variableindex]?.ValueChanged();
                    }
                }

                // Up or a forward scroll moves the selection up, wrapping from the first row to
                // the last; Math.Max keeps it at 0 when no variables exist. With fewer than
                // MAX_VARIABLES_ON_SCREEN variables the window stays at 0, otherwise the selected
                // row becomes the top row. For example, with 8 variables, pressing Up at index 0
                // gives index 7 and a window holding only slider 7.
                if (BaseGame.WasKeyPressed(Keys.Up, true) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    if (variableindex > 0)
                    {
                        variableindex--;
                    }
                    else
                    {
                        variableindex = Math.Max(0, variableslist.Count - 1);
                    }
                    UpdateFirstOnscreenVariable(variableslist.Count < MAX_VARIABLES_ON_SCREEN ? 0 : variableindex);

                }
                // Down or a backward scroll moves the selection down. Past the last row it wraps
                // to 0 and resets the window to the top. With an empty list Count - 1 is -1, so
                // the else branch keeps the index at 0.
                if ((BaseGame.WasKeyPressed(Keys.Down, true) || BaseGame.mouseInput.GetScrollWheelDifference() < 0))
                {
                    if (variableindex < variableslist.Count - 1)
                    {
                        variableindex++;
                        UpdateFirstOnscreenVariable(variableslist.Count < MAX_VARIABLES_ON_SCREEN ? 0 : variableindex);
                    }
                    else
                    {
                        variableindex = 0;
                        UpdateFirstOnscreenVariable(0);
                    }

                }
                // The step size comes from the modifier: RightShift gives the small step,
                // RightControl the large one, and neither gives the normal step. If both are held,
                // RightShift wins because it is checked first.
                if (BaseGame.WasKeyPressed(Keys.Left, true))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        if (BaseGame.IsKeyDown(Keys.RightShift, true))
                        {
                            variabledictionary[variableslist[variableindex]].DecSmall(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                        else if (BaseGame.IsKeyDown(Keys.RightControl, true))
                        {
                            variabledictionary[variableslist[variableindex]].DecLarge(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                        else
                        {
                            variabledictionary[variableslist[variableindex]].DecNormal(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                    }
                }
                // Same step choice as Left, but this path also accepts the gamepad D-pad right
                // button.
                if (BaseGame.WasKeyPressed(Keys.Right, true) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                {
                    if (variableindex < variableslist.Count && variabledictionary.ContainsKey(variableslist[variableindex]))
                    {
                        if (BaseGame.IsKeyDown(Keys.RightShift, true))
                        {
                            variabledictionary[variableslist[variableindex]].IncSmall(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                        else if (BaseGame.IsKeyDown(Keys.RightControl, true))
                        {
                            variabledictionary[variableslist[variableindex]].IncLarge(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                        else
                        {
                            variabledictionary[variableslist[variableindex]].IncNormal(0);
                            variable_sliders[variableindex]?.ValueChanged();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The config-changed notification fires once when leaving edit mode, not when entering it.
        /// Any consumers therefore get one refresh after a batch of edits, on top of the per-change
        /// slider notifications.
        /// </summary>
        public void ToggleAlterVariableMode()
        {
            altervariablemode = !altervariablemode;
            if (!altervariablemode)
            {
                BaseGame.CallConfigChanged();
            }
        }

        /// <summary>
        /// Moves the visible sliders so the window's first slider sits in row 0. Row r is placed at
        /// START_Y + SLIDER_GAP + r * SLIDER_GAP, which is y=115, 150, 185… with the defaults and
        /// matches where AddVariable places the first slider. Sliders outside the window keep their
        /// old location but are neither drawn nor updated.
        /// </summary>
        void UpdateFirstOnscreenVariable(int newfirst)
        {
            firstonscreenvariable = newfirst;
            for (int v = firstonscreenvariable; v < Math.Min(firstonscreenvariable + MAX_VARIABLES_ON_SCREEN, variable_sliders.Count); v++)
            {
                int ypos = START_Y + SLIDER_GAP + (((v - firstonscreenvariable)) * SLIDER_GAP);
                variable_sliders[v].UpdateLocation(START_X, ypos);
            }
        }

        /// <summary>
        /// Setting a spacing also switches the grid on, so callers do not need to press F9.
        /// </summary>
        public void SetGridMode(int width, int height)
        {
            GridHeight = height;
            GridWidth = width;
            mouseCoordsAndGrid = true;

        }

        /// <summary>
        /// Renders overlays in a fixed order: FPS, grid, mouse state, then either the variable
        /// panel or the counter list. The last two never appear together because of the else
        /// branch.
        /// </summary>
        public void Draw(GameTime gametime, BaseGame game)
        {
            switch (showfps)
            {
                case FPSState.Basic:
                case FPSState.Advanced:
                case FPSState.Performance:
                    frameratecounter.DrawFPS(game, showfps);
                    break;


            }

            if (mouseCoordsAndGrid)
            {
                DrawMouseCoordsAndGrid(game);
            }

            if (mouseDebug)
            {
                DrawMouseDebug(game);
            }

            // With the defaults this is (20,80). It is the title position in edit mode and the
            // first counter line otherwise.
            Vector2 debugLoc = new Vector2(START_X - 30, START_Y);

            if (altervariablemode && variable_sliders.Count > 0)
            {
                // The background spans three slider widths plus 20 pixels, and runs down to the
                // bottom of the last visible slider plus 10. With 8 sliders and the window at 0,
                // that is slider min(7, 4) = 4, because the window holds five rows.
                game.DrawColoredRectangle(new Rectangle(0, 0, variable_sliders[0].Location.Width * 3 + 20, variable_sliders[Math.Min(variable_sliders.Count-1,firstonscreenvariable + MAX_VARIABLES_ON_SCREEN - 1)].Location.Bottom + 10), Color.Gray);
                game.DrawString("ALTER VARIABLE MODE", debugLoc, Color.BlueViolet);

                
                for (int s = firstonscreenvariable; s < firstonscreenvariable + MAX_VARIABLES_ON_SCREEN && s < variable_sliders.Count; s++)
                {
                    // The selected slider gets a highlight bar drawn before the slider itself, so
                    // the slider appears on top of it.
                    if (s == variableindex)
                    {
                        game.DrawColoredRectangle(new Rectangle(variable_sliders[s].Location.X - 20, variable_sliders[s].Location.Y - 8, variable_sliders[s].Location.Width * 3, 32), Color.YellowGreen);

                    }
                    variable_sliders[s].Draw(game,TextStyleEnum.BODY, null);
                }
            }
            else if (showvariablemode)
            {
                // Counters are stacked 30 pixels apart, one per line, continuing from one
                // dictionary to the next.
                foreach (var v in intcounters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY,TextAlignment.Default);
                    debugLoc.Y += 30;
                }
                foreach (var v in floatcounters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY,TextAlignment.Default);
                    debugLoc.Y += 30;
                }
                foreach (var v in decimalcounters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY, TextAlignment.Default);
                    debugLoc.Y += 30;
                }
                foreach (var v in vector2counters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY, TextAlignment.Default);
                    debugLoc.Y += 30;
                }
                foreach (var v in vector3counters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY, TextAlignment.Default);
                    debugLoc.Y += 30;
                }
                foreach (var v in doublecounters)
                {
                    game.DrawStyledString(v.Value.GetStringToDraw(), debugLoc, TextStyleEnum.EDITOR_BODY, TextAlignment.Default);
                    debugLoc.Y += 30;
                }
            }

        }

        /// <summary>
        /// Prints two position pairs at the window centre. The first is the mouse plus the camera
        /// window origin, and the second is the raw mouse position. Button states follow below in
        /// 30-pixel steps.
        /// </summary>
        private void DrawMouseDebug(BaseGame game)
        {
            string s = string.Format("({0},{1}) | {2},{3}", BaseGame.mouseInput.MousePosition.X + BaseGame.CameraWindowRect.X, BaseGame.mouseInput.MousePosition.Y + BaseGame.CameraWindowRect.Y,
                        BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y);
            game.DrawStyledString(s, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2),TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("LEFT: " + BaseGame.mouseInput.mouseState.LeftButton.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 30), TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("RIGHT: " + BaseGame.mouseInput.mouseState.RightButton.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 60), TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("LEFTCLICKED: " + BaseGame.mouseInput.mouseLeftClicked.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 90), TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("LEFTCLICKEDONSCREEN: " + BaseGame.mouseInput.mouseLeftClickedOnScreen.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 120), TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("RIGHTCLICKED: " + BaseGame.mouseInput.mouseRightClicked.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 150), TextStyleEnum.OUTLINED, TextAlignment.Centre);
            game.DrawStyledString("RIGHTCLICKEDONSCREEN: " + BaseGame.mouseInput.mouseRightClickedOnScreen.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 180), TextStyleEnum.OUTLINED, TextAlignment.Centre);
        }

        /// <summary>
        /// Also handles input: the LeftControl point picking happens inside this draw call, so it
        /// only works while the grid overlay is drawn.
        /// </summary>
        private void DrawMouseCoordsAndGrid(BaseGame game)
        {

            Vector2 pos = new Vector2(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y - 25);
            string s = string.Format("({0},{1}) | {2},{3}", BaseGame.mouseInput.MousePosition.X + BaseGame.CameraWindowRect.X, BaseGame.mouseInput.MousePosition.Y + BaseGame.CameraWindowRect.Y,
                BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y);
            

            // Draws Height / GridHeight + 1 horizontal lines, starting at 0. For a 720-pixel
            // window with spacing 100, that is 8 lines at y=0…700.
            for (int y = 0; y < BaseGame.GameWindowHeight / GridHeight + 1; y++)
            {
                game.DrawLine(Color.Purple, new Vector2(0, y * GridHeight), new Vector2(BaseGame.GameWindowWidth, y * GridHeight),2);
            }
            for (int x = 0; x < BaseGame.GameWindowWidth / GridWidth + 1; x++)
            {
                game.DrawLine(Color.Purple, new Vector2(x * GridWidth, 0), new Vector2(x * GridWidth, BaseGame.GameWindowHeight),2);
            }

            game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y, 2, 2), Color.Pink);

            // Within 200 pixels of the right edge the label switches to right-justified, so it
            // extends left and stays on screen.
            game.DrawStyledString(s, pos, TextStyleEnum.OUTLINED, pos.X > BaseGame.GameWindowWidth - 200 ? TextAlignment.BottomRightJ : TextAlignment.BottomLeftJ);
            
            // Repeats the same coordinates in a fixed corner so they can be read while the cursor
            // hides the moving label. It uses the same alignment choice as the moving label.
            game.DrawStyledString(s, new Vector2(10,10), TextStyleEnum.OUTLINED, pos.X > BaseGame.GameWindowWidth - 200 ? TextAlignment.BottomRightJ : TextAlignment.BottomLeftJ);

            // The line and "Difference" text appear only when both points are set. The difference
            // is second minus first, so (160,140) after (100,100) shows 60,40.
            if (firstPoint != Point.Zero)
            {
                if (secondPoint != Point.Zero)
                {
                    game.DrawLine(Color.White, firstPoint.ToVector2(), secondPoint.ToVector2(), 2);
                    game.DrawStyledString("Difference is " + (secondPoint - firstPoint).ToString(), new Vector2(firstPoint.X, firstPoint.Y - 20), TextStyleEnum.SMALL_OUTLINED);
                }

                game.DrawColoredRectangle(new Rectangle(firstPoint - new Point(3), new Point(6)), Color.Black);
                game.DrawSmallString(firstPoint.ToString(), new Vector2(firstPoint.X, firstPoint.Y + 20), Color.White);
            }
            if (secondPoint != Point.Zero)
            {
                game.DrawColoredRectangle(new Rectangle(secondPoint - new Point(3), new Point(6)), Color.Black);
                game.DrawSmallString(secondPoint.ToString(), new Vector2(secondPoint.X, secondPoint.Y + 20), Color.White);
            }

            // Uses the relative drawing calls because measureRect was captured from
            // MouseRelativePosition. The point markers above use the raw mouse position instead.
            if (!measureRect.IsEmpty)
            {
                game.DrawColoredRectangleScreenRelative(measureRect, Color.DarkGreen * 0.6f);
                game.DrawRectOutlineRelative(Color.White, measureRect);
                game.DrawStyledStringRelative(measureRect.ToString(), measureRect.Center.ToVector2(), TextStyleEnum.SMALL_OUTLINED, TextAlignment.Centre);

            }


            // Each LeftControl press advances a three-step cycle. With no points set it records
            // the first point, with one set it records the second, and with both set it clears the
            // second and starts over with a new first point.
            if (BaseGame.WasKeyPressed(Keys.LeftControl, false))
            {
                if (firstPoint != Point.Zero)
                {
                    if (secondPoint != Point.Zero)
                    {
                        secondPoint = Point.Zero;
                        firstPoint = BaseGame.mouseInput.MousePosition.Location;
                    }
                    else
                        secondPoint = BaseGame.mouseInput.MousePosition.Location;
                }
                else
                    firstPoint = BaseGame.mouseInput.MousePosition.Location;
            }
        }

        /// <summary>
        /// Adds the counter only if the name is new in the int dictionary. A repeated call keeps
        /// the existing counter and ignores the new value and display text. The other overloads
        /// behave the same for their own types.
        /// </summary>
        public void InitCounter(string countername, string displaytext, int value)
        {
            if (!intcounters.ContainsKey(countername))
                intcounters.Add(countername, new IntCounter(value, displaytext));
        }
        public void InitCounter(string countername, string displaytext, float value)
        {
            if (!floatcounters.ContainsKey(countername))
                floatcounters.Add(countername, new FloatCounter(value, displaytext));
        }

        public void InitCounter(string countername, string displaytext, decimal value)
        {
            if (!decimalcounters.ContainsKey(countername))
                decimalcounters.Add(countername, new DecimalCounter(value, displaytext));
        }
        public void InitCounter(string countername, string displaytext, double value)
        {
            if (!doublecounters.ContainsKey(countername))
                doublecounters.Add(countername, new DoubleCounter(value, displaytext));
        }
        public void InitCounter(string countername, string displaytext, Vector2 value)
        {
            if (!vector2counters.ContainsKey(countername))
                vector2counters.Add(countername, new Vector2Counter(value, displaytext));
        }
        public void InitCounter(string countername, string displaytext, Vector3 value)
        {
            if (!vector3counters.ContainsKey(countername))
                vector3counters.Add(countername, new Vector3Counter(value, displaytext));
        }

        /// <summary>
        /// The name must already be registered through the int InitCounter, otherwise the
        /// dictionary indexer throws KeyNotFoundException. The decimal, double, Vector2 and Vector3
        /// overloads behave the same way, while the float overload ignores unknown names.
        /// </summary>
        public void UpdateCounter(string countername, int value)
        {
            intcounters[countername].Value = value;
        }
        public void UpdateCounter(string countername, float value)
        {
            if (floatcounters.ContainsKey(countername)) {
                floatcounters[countername].Value = value;
            }
        }
        public void UpdateCounter(string countername, decimal value)
        {
            decimalcounters[countername].Value = value;
        }
        public void UpdateCounter(string countername, double value)
        {
            doublecounters[countername].Value = value;
        }
        public void UpdateCounter(string countername, Vector2 value)
        {
            vector2counters[countername].Value = value;
        }
        public void UpdateCounter(string countername, Vector3 value)
        {
            vector3counters[countername].Value = value;
        }
        /// <summary>
        /// A repeated name is ignored, so the three parallel collections stay aligned. The slider's
        /// y is computed after the variable is added, so the nth variable lands at START_Y + n *
        /// SLIDER_GAP. Each slider's value change is wired to BaseGame.CallConfigChanged, which is
        /// what the key handlers in Update invoke.
        /// </summary>
        public void AddVariable(string variablename, VariableBase variable)
        {
            if (!variabledictionary.ContainsKey(variablename))
            {
                variabledictionary.Add(variablename, variable);
                variableslist.Add(variablename);
                variable_sliders.Add(new GUIControlSlider(
                    new Rectangle(START_X, START_Y + variabledictionary.Count * SLIDER_GAP,
                                    GUIControlSlider.RECOMMENDED_SLIDER_WIDTH, GUIControlSlider.RECOMMENDED_SLIDER_HEIGHT),
                    SLIDER_TOTAL_HEIGHT,
                    variablename,
                    variable, false)
                );
                variable_sliders[variable_sliders.Count - 1].ValueChanged += BaseGame.CallConfigChanged;
            }
                
        }

        /// <summary>
        /// Clears only the display counters; registered variables and their sliders are left in
        /// place.
        /// </summary>
        public void ClearCounters()
        {
            intcounters.Clear();
            floatcounters.Clear();
            decimalcounters.Clear();
            doublecounters.Clear();
            vector2counters.Clear();
            vector3counters.Clear();
        }

        public bool HasVariable(string variablename)
        {
            return variabledictionary.ContainsKey(variablename);
        }

        /// <summary>
        /// Returns the registered variable's current value, or the supplied fallback when the name
        /// is unknown. The stored object must be an IntVariable, otherwise the cast throws
        /// InvalidCastException. The other SyncVariable overloads follow the same rule for their
        /// own variable types.
        /// </summary>
        public int SyncVariable(string variablename, int dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                return ((IntVariable)variabledictionary[variablename]).Value;
            }
            else
                return dummyvariable;
        }
        public float SyncVariable(string variablename, float dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                return ((FloatVariable)variabledictionary[variablename]).Value;
            }
            else
                return dummyvariable;
        }

        public Vector2 SyncVariable(string variablename, Vector2 dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                return ((Vector2Variable)variabledictionary[variablename]).Value;
            }
            else
                return dummyvariable;
        }
        public double SyncVariable(string variablename, double dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                return ((DoubleVariable)variabledictionary[variablename]).Value;
            }
            else
                return dummyvariable;
        }

        public decimal SyncVariable(string variablename, decimal dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                return ((DecimalVariable)variabledictionary[variablename]).Value;
            }
            else
                return dummyvariable;
        }

        /// <summary>
        /// Writes into a registered variable and silently skips unknown names. The slider's
        /// ValueChanged is not invoked here, so the config-changed notification does not fire. The
        /// cast has the same type requirement as in SyncVariable.
        /// </summary>
        public void UpdateVariable(string variablename, int value)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                ((IntVariable)variabledictionary[variablename]).Value = value;
            }
        }
        public void UpdateVariable(string variablename, float value)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                ((FloatVariable)variabledictionary[variablename]).Value = value;
            }
        }

        public void UpdateVariable(string variablename, Vector2 value)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                ((Vector2Variable)variabledictionary[variablename]).Value = value;
            }
        }

        public void UpdateVariable(string variablename, double value)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                ((DoubleVariable)variabledictionary[variablename]).Value = value;
            }
        }
        public void UpdateVariable(string variablename, decimal value)
        {
            if (variabledictionary.ContainsKey(variablename))
            {
                ((DecimalVariable)variabledictionary[variablename]).Value = value;
            }
        }

        /// <summary>
        /// Resets the selection and the visible window along with the lists, so later index lookups
        /// in Update and Draw start from an empty, consistent state. Edit mode itself is left as it
        /// was.
        /// </summary>
        internal void ClearVariables()
        {
            variabledictionary.Clear();
            variableslist.Clear();
            variable_sliders.Clear();
            variableindex = 0;
            firstonscreenvariable = 0;
        }

        /// <summary>
        /// Forwards an update duration, in milliseconds, to the frame-rate counter; SendDrawElapsed
        /// below does the same for draw time.
        /// </summary>
        internal void SendUpdateElapsed(double totalMilliseconds)
        {
            frameratecounter.SendUpdateElapsed(totalMilliseconds);
        }

        internal void SendDrawElapsed(double totalMilliseconds)
        {
            frameratecounter.SendDrawElapsed(totalMilliseconds);
        }

        /// <summary>
        /// F8 in Update steps through these states in declaration order, and reaches Performance
        /// only through Shift+F8.
        /// </summary>
        public enum FPSState
        {
            Off, Basic, Advanced, Performance
        }
    }
}
