/*
 * Test state for RotatedRectangle. TestingRotation turns a long rectangle to an angle taken from
 * the mouse X coordinate, outlines it from its four corners, and fills a fixed square red when
 * Intersects reports an overlap. Draw runs that only while testingRotation is true. Update just
 * decrements newarrowatzero each frame.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
	internal class TestGameStateGameMode : GameStateBase
	{
		int newarrowatzero = 0;
		Vector2 p0 = new Vector2(10, 10);
		Vector2 p1 = new Vector2(200, 50);
		Vector2 p2 = new Vector2(453, 5);
		Vector2 p3 = new Vector2(800, 200);		

		public override void Initialise(BaseGame game)
		{
			// The origin is set only here, so Initialise must run before rotateTest is drawn.
			rotateTest.Origin = new Vector2(-50, 0);
		}

		public override void Update(GameTime gameTime, BaseGame game)
		{
			newarrowatzero--;
		}
		bool testingRotation = false;
		float testrotation = 0;

		/// <summary>
		/// Built with a 190-degree rotation, which each TestingRotation call overwrites.
		/// </summary>
		RotatedRectangle rotateTest = new RotatedRectangle(new Rectangle(50, 50, 1000, 100), VectorMath.ConvertAngleToRadians(190));

		/// <summary>
		/// testrotation counts 1 to 360 over calls and is only printed. The real rotation is the
		/// mouse X read as degrees, so X 90 gives a quarter turn.
		/// </summary>
		private void TestingRotation(BaseGame game)
		{
			testrotation++;
			if (testrotation > 360)
			{
				testrotation = 1;
			}
			RotatedRectangle rect2 = new RotatedRectangle(new Rectangle(250, 250, 100, 100), 0);

			rotateTest.Rotation = VectorMath.ConvertAngleToRadians(BaseGame.mouseInput.MousePosition.X);
			Color outlineColor = Color.White;
			game.DrawColoredRectangle(rotateTest, Color.White);
			var pos1 = rotateTest.UpperLeftCorner();
			var pos2 = rotateTest.UpperRightCorner();
			var pos3 = rotateTest.LowerLeftCorner();
			var pos4 = rotateTest.LowerRightCorner();
			game.DrawLine(outlineColor, pos1, pos2, 2f);
			game.DrawLine(outlineColor, pos4, pos2, 2f);
			game.DrawLine(outlineColor, pos4, pos3, 2f);
			game.DrawLine(outlineColor, pos1, pos3, 2f);

			// outlineColor changes only after rotateTest's outline is drawn, so on overlap only
			// rect2's outline turns blue.
			if (rect2.Intersects(rotateTest))
			{
				outlineColor = Color.Blue;
				game.DrawColoredRectangle(rect2, Color.Red);
			}
			else
			{
				game.DrawColoredRectangle(rect2, Color.White);
			}

			pos1 = rect2.UpperLeftCorner();
			pos2 = rect2.UpperRightCorner();
			pos3 = rect2.LowerLeftCorner();
			pos4 = rect2.LowerRightCorner();
			game.DrawLine(outlineColor, pos1, pos2, 2f);
			game.DrawLine(outlineColor, pos4, pos2, 2f);
			game.DrawLine(outlineColor, pos4, pos3, 2f);
			game.DrawLine(outlineColor, pos1, pos3, 2f);
			game.DrawString(testrotation.ToString(), new Vector2(50, 50), Color.White);
		}

		public override void UpdateDebug(GameTime gameTime)
		{

		}

		public override void Draw(GameTime gameTime, BaseGame game)
		{			
			if (testingRotation)
			{
				TestingRotation(game);
			}
		}
	}
}
