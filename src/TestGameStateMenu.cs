/*
 * Shows a test screen that draws the digits 1234567890 and adds a debug menu section with camera
 * zoom, rotation and position variables. The constructor stores the BaseGame, because
 * HandleNewGameEvent uses it to switch to a new TestGameStateGameMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class TestGameStateMenu : GameStateBase
    {
        private BaseGame game;

		protected FloatVariable zoom = new FloatVariable(1f, 0f, 1000f, 0.1f, 2, "Camera Zoom:  {0}");
		protected FloatVariable rotation = new FloatVariable(0, -360, 360, 1f, 1, "Camera Rotation:  {0}");
		/// <summary>
		/// Starts at the window centre and is limited to ±10000 on each axis, stepping by 1.
		/// </summary>
		protected Vector2Variable pos = new Vector2Variable(new Vector2(BaseGame.GameWindowWidth * 0.5f, BaseGame.GameWindowHeight * 0.5f), new Vector2(-10000f, -10000f), new Vector2(10000f, 10000f), new Vector2(1f, 1f), 1, "Camera Position: {0}");

		public  TestGameStateMenu(BaseGame game)
        {
			List<MenuItem> vars = new List<MenuItem>();

			vars.Add(new MenuVariable("CameraZoom", zoom));

			vars.Add(new MenuVariable("CameraRotation", rotation));

			vars.Add(new MenuVariable("CameraPos", pos));

			var section = new MenuSection("SectionTest", vars);

			// Registering in the constructor adds this section each time a menu state is created.
			BaseGame.debugmenu.AddMenuItem(section);


			this.game = game;
		}

        public override void Update(GameTime gameTime, BaseGame game)
        {
            
        }

        public override void Draw(GameTime gameTime, BaseGame game)
        {
            game.DrawNumberString("1234567890", new Vector2(100, 100), Color.White);
        }

        void HandleNewGameEvent(object sender)
        {
            GameStateBase gamestate = new TestGameStateGameMode();

            game.SetGameState(gamestate, false);
        }
    }
}
