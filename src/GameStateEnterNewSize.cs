/*
 * Width and height editor. Left/Right or the D-pad picks which value is selected, Up/Down steps
 * it, and Enter, Accept or Cancel sets ReadyToGo. Draw shows both numbers with the selected one in
 * yellow. The caller reads Width, Height and IgnoreChanges once ReadyToGo is true, and calls Reset
 * to reuse the editor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
	public class GameStateEnterNewSize
	{
		public int Width;
		public int Height;

		public bool ReadyToGo = false;
		/// <summary>
		/// Set only by Cancel. Reset leaves it as it is.
		/// </summary>
		public bool IgnoreChanges = false;

		GUIControlButton AcceptBtn;
		GUIControlButton CancelBtn;

		/// <summary>
		/// True edits Width and false edits Height; it starts on Width.
		/// </summary>
		bool UpdatingFirstValue = true;

		public GameStateEnterNewSize(int w, int h)
		{
			Width = w;
			Height = h;
			AcceptBtn = new GUIControlButton(new Rectangle(600, 300, 50, 20), "Accept", TextAlignment.Centre);
			AcceptBtn.Clicked += AcceptBtn_Clicked;
			CancelBtn = new GUIControlButton(new Rectangle(800, 300, 50, 20), "Cancel", TextAlignment.Centre);
			CancelBtn.Clicked += CancelBtn_Clicked;
		}

		private void CancelBtn_Clicked(object sender)
		{
			ReadyToGo = true;
			IgnoreChanges = true;
		}

		private void AcceptBtn_Clicked(object sender)
		{
			ReadyToGo = true;
		}

		public void Update()
		{
			if (BaseGame.WasKeyPressed(Keys.Enter))
			{
				ReadyToGo = true;
			}

			if (BaseGame.WasKeyPressed(Keys.Right) || 
				BaseGame.WasKeyPressed(Keys.Left) ||
                BaseGame.WasButtonPressed(Buttons.DPadLeft) ||
                BaseGame.WasButtonPressed(Buttons.DPadRight))
			{
				// Left and Right both toggle, so either one switches to the other value.
				UpdatingFirstValue = !UpdatingFirstValue;
			}

			if (BaseGame.WasKeyPressed(Keys.Up))
			{
				if (UpdatingFirstValue)
				{
					Width += 1;
				}
				else
				{
					Height += 1;
				}
			}

			if (BaseGame.WasKeyPressed(Keys.Down))
			{
				if (UpdatingFirstValue)
				{
					// Down clamps at 1, while Up has no ceiling.
					Width -= 1;
					if (Width < 1)
						Width = 1;
				}
				else
				{
					Height -= 1;
					if (Height < 1)
						Height = 1;
				}
			}

			// The buttons update after the keys are handled, and their Clicked handlers set the
			// flags.
			AcceptBtn.Update();
			CancelBtn.Update();
		}

		public void Draw(BaseGame game)
		{
			Rectangle area = new Rectangle(0, 280, BaseGame.GameWindowWidth, 60);
			game.DrawColoredRectangle(area, Color.Black);

			game.DrawString("New Size: ", new Vector2(120, 300), Color.White);
			game.DrawString(Width.ToString(), new Vector2(310, 300), UpdatingFirstValue ? Color.Yellow : Color.White);
			game.DrawString(Height.ToString(), new Vector2(410, 300), !UpdatingFirstValue ? Color.Yellow : Color.White);

            AcceptBtn.Draw(game, TextStyleEnum.BODY);
			CancelBtn.Draw(game, TextStyleEnum.BODY);
        }

		public void Reset(int w, int h)
		{
			Width = w;
			Height = h;
			ReadyToGo = false;
		}
	}
}
