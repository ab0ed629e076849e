/*
 * Draws the loading splash: a backdrop scaled 2x at screen centre and an animated chicken with a
 * shadow that walks right as assets load. The static constructor reads the three PNGs from
 * Graphics/Splash with the current device on first use, so Renderer.StaticGraphicsDevice must
 * exist first. Chicken offsets are in unscaled pixels and multiplied by the scale.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
	public static class SplashLoader
	{
		private static Texture2D backdrop, chicken, chickenShadow;
		static SplashLoader()
		{
			var backdropPath = System.IO.Path.Combine("Graphics", "Splash", "load_backdrop.png");
			var chickenPath = System.IO.Path.Combine("Graphics", "Splash", "load_chicken.png");
			var chickenShadowPath = System.IO.Path.Combine("Graphics", "Splash", "load_chickenshadow.png");

			using (Stream file = File.OpenRead(backdropPath))
			{
				backdrop = Texture2D.FromStream(Renderer.StaticGraphicsDevice, file);
			}
			using (Stream file = File.OpenRead(chickenPath))
			{
				chicken = Texture2D.FromStream(Renderer.StaticGraphicsDevice, file);
			}
			using (Stream file = File.OpenRead(chickenShadowPath))
			{
				chickenShadow = Texture2D.FromStream(Renderer.StaticGraphicsDevice, file);
			}
		}

		static float chickenX = -170;
		public static void Draw()
		{
			Renderer.StaticGraphicsDevice.Clear(Color.Black);

			var sb = Renderer.StaticSpriteBatch;
			var ss = Renderer.ScreenSize;
			sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);

			var center = new Vector2(ss.X / 2f, ss.Y / 2f);
			var scale = new Vector2(2);
			sb.Draw(backdrop, center, null, Color.White, 0, backdrop.Bounds.Size.ToVector2() / 2, scale, SpriteEffects.None, 0);

			// Progress from 0 to 1 moves chickenX from -170 to 170; Math.Max keeps it from moving
			// back. Before the asset manager exists progress is 0.
			chickenX = Math.Max(chickenX, -170 + MathHelper.Lerp(0, 340, BaseGame.assetManager == null ? 0 : BaseGame.assetManager.LoadedCount / BaseGame.LoadMax));

			sb.Draw(chickenShadow, center + new Vector2(chickenX, 24) * scale, null, Color.Black * 0.33f, 0, new Vector2(11, 3), new Vector2(2), SpriteEffects.None, 0);
			// The source frame is one of 8 columns of 32 pixels chosen from chickenX: at -170,
			// 21.25 % 8 = 5.25, so frame 5 at x 160.
			sb.Draw(chicken, center + new Vector2(chickenX, 32) * scale, new Rectangle((int)(Math.Abs(chickenX / 8) % 8) * 32, 0, 32, 32), Color.White, 0, new Vector2(16, 32), new Vector2(2), SpriteEffects.None, 0);

			sb.End();
		}
	}
}
