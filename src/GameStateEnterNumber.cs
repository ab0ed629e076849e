/*
 * Numeric text entry. EnterMode seeds currentName and raises BaseGame.IsInputtingText. Update
 * applies Ctrl+V and Ctrl+C through the clipboard helper shared with GameStateEnterName, or else
 * CheckForNumberInput with a 32-character limit. Enter clears the flag and sets ReadyToGo, and
 * Draw shows the label and the text on a black strip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
	public class GameStateEnterNumber
	{
		public string currentName = "";
		public string initString = "Number is:";
		public bool ReadyToGo = false;

		public void Update()
		{
            if (BaseGame.WasKeyPressed(Keys.V) && BaseGame.IsCtrlDown(false))
            {
                // A paste replaces the whole text and is not cut to 32 characters here.
                currentName = BaseGame.GetValidInputFromString(GameStateEnterName.clipboard.GetClipboardContents());
            }
            else if (BaseGame.WasKeyPressed(Keys.C) && BaseGame.IsCtrlDown(false))
            {
                GameStateEnterName.clipboard.PasteToClipboard(currentName);
            }
            else
            {
                bool changesWereMade;
                currentName = BaseGame.CheckForNumberInput(currentName, out changesWereMade, true, 32);                
            }

            if (BaseGame.WasKeyPressed(Keys.Enter))
			{
				BaseGame.IsInputtingText = false;
				ReadyToGo = true;
			}	
		}

		public void Draw(BaseGame game)
		{
			Rectangle area = new Rectangle(0, 250, BaseGame.GameWindowWidth, 100);
			game.DrawColoredRectangle(area, Color.Black);

			game.DrawNumberString(initString, new Vector2(120, 300), Color.White);
			game.DrawNumberString(currentName, new Vector2(300, 300), Color.Red);
		}

		/// <summary>
		/// Unlike EnterMode, this leaves IsInputtingText unchanged.
		/// </summary>
		public void Reset(string name)
		{
			currentName = name;
			ReadyToGo = false;
		}

		public void EnterMode(string name)
		{
			currentName = name;
			ReadyToGo = false;
			BaseGame.IsInputtingText = true;
		}
	}
}
