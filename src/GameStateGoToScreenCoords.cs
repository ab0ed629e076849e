/*
 * Two-step coordinate prompt. Digits typed through CheckForNumberInput build currentNumber. The
 * first Enter parses it into X and clears it, and the second parses it into Y and sets ReadyToGo.
 * X and Y use -1 as "not entered yet", and Enter on empty input is ignored. Reset restores this
 * starting state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
	public class GameStateGoToScreenCoords
	{
		string currentNumber = "";
		public int X = -1;
		public int Y = -1;
		public bool ReadyToGo = false;

		public void Update()
		{
			bool changesWereMade;
			currentNumber = BaseGame.CheckForNumberInput(currentNumber, out changesWereMade, true, 32);

			// The whole if/else chain below is the body of this Enter check.
			if (BaseGame.WasKeyPressed(Keys.Enter))
				if (currentNumber == "")
				{
					//do nothing
				}
				else if (X == -1)
				{
					X = UtilityFunctions.ParseInt(currentNumber);
					currentNumber = "";
				}
				else
				{
					Y = UtilityFunctions.ParseInt(currentNumber);
					ReadyToGo = true;
				}
		}

		public void Draw(BaseGame game)
		{
			Rectangle area = new Rectangle(0, 250, BaseGame.GameWindowWidth, 100);
			game.DrawColoredRectangle(area, Color.Black);

			game.DrawNumberString("GO TO ...", new Vector2(120, 300), Color.Red);
			// The prompt and the shown text follow whether X has been entered yet.
			if (X == -1)
			{
				game.DrawNumberString(currentNumber, new Vector2(300, 300), Color.Red);
				game.DrawNumberString("Enter X coordinate and press enter", new Vector2(400, 260), Color.White);
			}
			else
			{
				game.DrawNumberString(string.Format("{0} , {1}", X, currentNumber), new Vector2(300, 300), Color.Red);
				game.DrawNumberString("Enter Y coordinate and press enter", new Vector2(400, 260), Color.White);
			}
		}

		public void Reset()
		{
			X = -1;
			Y = -1;
			currentNumber = "";
			ReadyToGo = false;
		}
	}
}
