/*
 * Text entry with an editable cursor. A caller runs EnterMode to seed the text and raise
 * BaseGame.IsInputtingText, then each frame calls Update to apply keyboard, clipboard and mouse
 * input and Draw to render the text, the blinking cursor and a mouse hover marker. Update returns
 * whether the text changed, and on Enter or Escape it sets ReadyToGo and clears IsInputtingText;
 * Escape also restores startName. Draw works out which letter the mouse is over and stores it in
 * mouseOverLetter, and a click in Update copies that into cursorPos, so a click uses the hover
 * result from the previous Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using WindowsSpecific;

namespace MonoProtoFramework
{
	public class GameStateEnterName
	{
		/// <summary>
		/// Static, so every instance and GameStateEnterNumber share this one clipboard helper.
		/// </summary>
		public static ClipboardWorkContainer clipboard = new ClipboardWorkContainer();

		SpriteFont font;
		public string startName = "";
		public string currentName = "";
		public string introString = "Name is:";
        public bool ReadyToGo = false;
		public bool AllowNewLinePaste = false;
        public int MaxLength = 32;
		/// <summary>
		/// Recomputed on each read from currentName, with characters swapped by
		/// ReplaceMicrosoftOfficeCharacters.
		/// </summary>
		public string SanitisedResult => ClipboardWorkContainer.ReplaceMicrosoftOfficeCharacters(currentName);

		/// <summary>
		/// Any sends typing through CheckForTextInput; every other value uses CheckForNumberInput.
		/// </summary>
		public GUI.TextboxInput textboxInput = GUI.TextboxInput.Any;

		/// <summary>
		/// Update raises this by 0.02 a frame and wraps it to 0 past 1, and the cursor shows only
		/// above 0.5, giving a blink of about 50 frames with about 25 visible. Input events set it
		/// to 0.75 so the cursor shows at once after a move.
		/// </summary>
		float cursorAlpha = 0;
		/// <summary>
		/// -1 means the end of the text; any other value is a character index.
		/// </summary>
		int cursorPos = -1;		

		public GameStateEnterName(SpriteFont font = null)
		{
			SetFont(font);
		}

		internal void SetFont(SpriteFont font)
		{
			// A null font falls back to GlobalFonts.NumbersFont, and Draw repeats the same
			// fallback.
			this.font = font ?? GlobalFonts.NumbersFont;
		}

		/// <summary>
		/// Returns true if inputtext is changed
		/// </summary>
		public bool Update()
		{
			bool changesMade = false;

			if (BaseGame.WasKeyPressed(Keys.End))
			{
				cursorPos = -1;
			}
			if (BaseGame.WasKeyPressed(Keys.Home))
			{
				cursorPos = 0;
			}
			// Plain Left steps back one character and stays put at 0. From the end (-1) it jumps
			// to the last index: for "abc" that is 2.
			if (BaseGame.WasKeyPressed(Keys.Left))
			{
				if (!BaseGame.IsCtrlDown(true))
				{
					if (cursorPos > 0)
					{
						cursorPos--;
					}
					else if (cursorPos == -1)
					{
						cursorPos = currentName.Length - 1;
					}
				}
				else
				{
					// Ctrl+Left jumps to the previous space before the cursor, or to 0 if there is
					// none. In "ab cd" with the cursor at 4, LastIndexOf(' ', 3) gives 2.
					if (cursorPos > 0)
					{
						int pos2 = currentName.LastIndexOf(' ', cursorPos - 1);
						if (pos2 != -1)
						{
							cursorPos = pos2;
						}
						else
						{
							cursorPos = 0;
						}
					}
					else if (cursorPos == -1)
					{
						// From the end, jump to the last space, else to 0. Empty text keeps the
						// cursor at -1.
						if (currentName.LastIndexOf(' ') != -1)
						{
							cursorPos = currentName.LastIndexOf(' ');
						}
						else if (currentName.Length > 0)
						{
							cursorPos = 0;
						}
						else
						{
							cursorPos = -1;
						}
					}
				}

				cursorAlpha = 0.75f;
			}
			if (BaseGame.WasKeyPressed(Keys.Right))
			{
				if (!BaseGame.IsCtrlDown(true))
				{
					// Plain Right only moves a placed cursor, and it can reach Length. At -1 it
					// does nothing.
					if (cursorPos >= 0 && cursorPos < currentName.Length)
					{
						cursorPos++;
					}
				}
				else
				{
					// Ctrl+Right jumps to the next space after the cursor, otherwise to the end
					// (-1). At -1 it stays.
					if (cursorPos == -1)
					{}
					else if (cursorPos < currentName.Length && currentName.IndexOf(' ', cursorPos + 1) != -1)
					{
						cursorPos = currentName.IndexOf(' ', cursorPos + 1);
					}
					else
					{
						cursorPos = -1;
					}
				}
				cursorAlpha = 0.75f;
			}


			if (BaseGame.IsKeyJustDown(Keys.V) && BaseGame.IsCtrlDown(true))
			{
				//clipboard paste
				if (BaseGame.IsShiftDown(true))
				{
					// Shift+Ctrl+V replaces the whole text and plain Ctrl+V appends; neither
					// inserts at cursorPos.
					currentName = BaseGame.GetValidInputFromString(clipboard.GetClipboardContents());
				}
				else
				{
					currentName += BaseGame.GetValidInputFromString(clipboard.GetClipboardContents());
				}

				if (!AllowNewLinePaste)
				{
					currentName = currentName.Replace("\n", "");
				}

				// The MaxLength cut runs after the paste, so an appended paste is trimmed from its
				// end. With MaxLength 32, 30 characters plus a 5-character paste keeps 32.
				if (currentName.Length > MaxLength)
				{
					currentName = currentName.Remove(MaxLength);
				}

				changesMade = true;
			}
			else if (BaseGame.IsKeyJustDown(Keys.C) && BaseGame.IsCtrlDown(true))
			{
				clipboard.PasteToClipboard(currentName);
			}
			else
			{
				// startLength is kept so the cursor step can be worked out from how the length
				// changed.
				int startLength = currentName.Length;
				if (textboxInput == GUI.TextboxInput.Any)
					currentName = BaseGame.CheckForTextInput(currentName, out changesMade, false, MaxLength, cursorPos);
				else
					currentName = BaseGame.CheckForNumberInput(currentName, out changesMade, false, MaxLength, cursorPos);

				// Only a placed cursor moves. A shorter result moves it back by the number of
				// removed characters unless Delete is held, with a floor of -1. Any other change
				// moves it forward one. Example: cursor 5 and a length of 10 dropping to 9 without
				// Delete gives cursor 4.
				if (changesMade && cursorPos != -1)
				{
					// workout how much, if anything, the cursor should move by
					Keys[] keysDown = BaseGame.GetPressedKeys();
					var deleteIsDown = false;
					foreach (Keys item in keysDown)
					{
						if (item == Keys.Delete)
						{
							deleteIsDown = true;
							break;
						}
					}
					if (startLength > currentName.Length)
					{
						if (!deleteIsDown)
						{
							// remove
							cursorPos = cursorPos - (startLength - currentName.Length);
						}
						if (cursorPos < -1)
							cursorPos = -1;
					}
					else
						cursorPos++;
				}
			}

			if (changesMade)
			{
				cursorAlpha = 0.75f;

				// A cursor left past the end of the text is reset to the end marker -1.
				if (currentName.Length < cursorPos)
				{
					cursorPos = -1;
				}
			}
			

			if (BaseGame.WasKeyPressed(Keys.Escape))
			{
				currentName = startName;
                BaseGame.IsInputtingText = false;
                ReadyToGo = true;
			}
			if (BaseGame.WasKeyPressed(Keys.Enter))
			{
				BaseGame.IsInputtingText = false;
                ReadyToGo = true;
			}

			// Takes mouseOverLetter from the last Draw. That is -1 (end) if the click missed every
			// letter, or 0 if the mouse was above or left of the text.
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
			{
				SetCursor();
			}

			cursorAlpha += 0.02f;
			if (cursorAlpha > 1)
				cursorAlpha = 0;

			return changesMade;
		}

		internal void SetCursor()
		{
			cursorPos = mouseOverLetter;
			cursorAlpha = 0.75f;
		}

		Vector2 textlocation = Vector2.Zero;

		internal void SetLocation(Vector2 namelocation)
		{
			textlocation = namelocation;
		}

		int mouseOverLetter = -1;

		public void Draw(BaseGame game)
		{
			if (font == null)
			{
				font = GlobalFonts.NumbersFont;
			}

			Vector2 endOfString = default(Vector2);

			// Wrap width is the window width minus 350. endOfString from the second call sets the
			// background height.
			var wrapped = BaseGame.WrapText(font, currentName, BaseGame.GameWindowWidth - 350);
			BaseGame.WrapTextAndGetCursorPos(font, currentName, BaseGame.GameWindowWidth - 350, out endOfString);

			// A zero textlocation means no location was set, so the default black panel is drawn
			// with the intro label right-aligned just left of the text at 300,300.
			if (textlocation == Vector2.Zero)
			{
				// draw background
				Rectangle area = new Rectangle(0, 270, BaseGame.GameWindowWidth, (int)endOfString.Y+100);
				game.DrawColoredRectangle(area, Color.Black);

				// draw input string
				game.DrawStyledString(introString, new Vector2(290, 300), TextStyleEnum.HIDDEN, GUI.TextAlignment.BottomRightJ, font);
				game.DrawStyledString(currentName, new Vector2(300, 300), TextStyleEnum.BODY_CONTRAST, GUI.TextAlignment.Default, font, BaseGame.GameWindowWidth-350);
			}
			else
			{
				game.DrawStyledString(currentName, textlocation, TextStyleEnum.BODY_CONTRAST, GUI.TextAlignment.Default, font, BaseGame.GameWindowWidth - 350);
			}

			// check mouse pos
			mouseOverLetter = -1;
			// The height of "L" serves as the line height for hit-testing and for the cursor bars.
			var lineSpacing = (int)font.MeasureString("L").Y;
			var trueTextLocation = textlocation == Vector2.Zero ? new Point(300, 300) : textlocation.ToPoint();

			Point mouseOverEndOfStringPos = trueTextLocation;
			Point cursorEndPos = trueTextLocation;
			Point currentEndOfStringPos = trueTextLocation;
			bool overTextEntry = false;

			var glyphs = font.GetGlyphs();

			int charBeingChecked = 0;
			int offset = 0;
			// Walk the wrapped text tracking each character's top-left corner. charBeingChecked
			// counts only characters that are not newlines, so it can differ from i.
			for (int i = 0; i < wrapped.Length; i++)
			{
				
				if (wrapped[i] == '\n')
				{
					currentEndOfStringPos.X = trueTextLocation.X;
					currentEndOfStringPos.Y += lineSpacing + offset;
				}
				else
				{
					int charSpacing = (int)glyphs[wrapped[i]].WidthIncludingBearings;

					if (BaseGame.mouseInput.MousePosition.X >= currentEndOfStringPos.X &&
						BaseGame.mouseInput.MousePosition.X < currentEndOfStringPos.X + charSpacing &&
						BaseGame.mouseInput.MousePosition.Y >= currentEndOfStringPos.Y &&
						BaseGame.mouseInput.MousePosition.Y < currentEndOfStringPos.Y + lineSpacing + offset)
					{
						mouseOverLetter = charBeingChecked;
						mouseOverEndOfStringPos = currentEndOfStringPos;
						overTextEntry = true;
					}

					if (cursorPos == charBeingChecked)
					{
						cursorEndPos = currentEndOfStringPos;
					}

					// The advance is skipped on the last character, so the end position is that
					// character's left edge. A line break is forced when X passes the window width
					// minus 50 and the next character is not already a newline.
					if (i < wrapped.Length - 1)
					{
						// don't go too far or the next character might actually be a newline which would leave a gap on a newline we don't want
						currentEndOfStringPos.X += charSpacing;
						if (currentEndOfStringPos.X > BaseGame.GameWindowWidth - 50 && wrapped.Length > i + 1 && wrapped[i + 1] != '\n')
						{
							//will be going onto next line
							currentEndOfStringPos.X = trueTextLocation.X;
							currentEndOfStringPos.Y += lineSpacing + offset;
						}
					}
					charBeingChecked++;
				}
			}

			// determine cursor draw position
			if (!overTextEntry)
			{
				// With no letter under the mouse, the hover marker sits at the end position.
				mouseOverEndOfStringPos = currentEndOfStringPos;
			}

			if (cursorPos == -1)
			{
				cursorEndPos = currentEndOfStringPos;
			}

			// draw accordingly
			lineSpacing = lineSpacing - 4;
			if (BaseGame.mouseInput.MousePosition.Y >= trueTextLocation.Y && BaseGame.mouseInput.MousePosition.X >= trueTextLocation.X)
			{
				Rectangle mouseCursor = new Rectangle(mouseOverEndOfStringPos, new Point(4, lineSpacing));
				game.DrawColoredRectangle(mouseCursor, Color.DimGray * 0.7f);
			}
			else
			{
				// With the mouse above or left of the text, no hover marker is drawn and a click
				// would put the cursor at 0.
				mouseOverLetter = 0;
			}

			if (cursorAlpha > 0.5f)
			{
				Rectangle cursor = new Rectangle(cursorEndPos.X, cursorEndPos.Y, 4, lineSpacing);
				game.DrawColoredRectangle(cursor, Color.White);
			}

			// Draw expects EnterMode to have raised IsInputtingText; while it is off, a red
			// warning is drawn at the top left.
			if (!BaseGame.IsInputtingText)
			{
				game.DrawString("LIKELY CODE ERROR, INPUT TEXT FLAG NOT SET, SHOW CODER", new Vector2(10, 10), Color.Red);
			}

			if (BaseGame.IsDebugEnabled && BaseGame.ShowUIDebug)
			{
				game.DrawString(string.Format("{0} character limit ({1} used)", MaxLength, currentName.Length), new Vector2(10, cursorEndPos.Y + 40), currentName.Length == MaxLength ? Color.Red : Color.White);
				game.DrawString(string.Format("Cursor pos {0}", mouseOverEndOfStringPos), new Vector2(10, 370), Color.White);
			}
		}
		
		/// <summary>
		/// Clears ReadyToGo and puts the cursor at the end at half alpha. Unlike EnterMode, it
		/// leaves IsInputtingText unchanged.
		/// </summary>
		public void Reset(string name)
		{
			startName = name;
			currentName = name;
			ReadyToGo = false;
			cursorAlpha = 0.5f;
			cursorPos = -1;
		}

		public void EnterMode(string name)
		{
			// A null name is treated as empty.
			if (name != null)
			{
				Reset(name);
			}
			else
			{
				Reset("");
			}

			BaseGame.IsInputtingText = true;
		}
	}
}
