using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MonoProtoFramework
{
	/// <summary>
	/// Two-pass Gaussian blur into half-size targets. The pause blur strength eases toward a
	/// per-mode target.
	/// </summary>
	public static class Blurer
	{
		public const bool HighQualityBlur = false;
		public static float TargetStrength = 0.075f;
		private static float BLUR_AMOUNT = 24.0f;//decrease for sharper blur, 24 == normal

		private static RenderTarget2D tempTargetRenderSizeA;
		private static RenderTarget2D tempTargetRenderSizeB;
		private static RenderTarget2D tempTargetHalfScreenSizeA;
		private static RenderTarget2D tempTargetHalfScreenSizeB;

		public static bool Active { get; private set; }

		private static Modes mode;
		private static float lerp;

		public static void Update(Modes mode)
		{
			Blurer.mode = mode;
			float target;
			switch (mode)
			{
				case Modes.Light:
					target = 0.5f;
					break;
				case Modes.Normal:
					target = 1;
					break;
				case Modes.Strong:
					target = 3;
					break;
				case Modes.Off:
				default:
					target = 0;
					break;
			}
			// Moves 30% of the remaining gap each update; from 0 toward 1 it goes 0.3, 0.51,
			// 0.657.
			lerp += (target - lerp) * 0.3f;
			// The small threshold lets the blur switch off before the eased value reaches exactly
			// zero.
			Active = lerp > 0.1f;
		}

		public static void PauseBlur(BaseGame game, Effect blurEffect, SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, RenderTarget2D inTarget, Rectangle? overrideFinalRect = null)
		{
			GaussianBlur(game, blurEffect, spriteBatch, graphicsDevice, inTarget, null, TargetStrength * lerp, overrideFinalRect);
		}

		public static void GaussianBlur(BaseGame game, Effect blurEffect, SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, RenderTarget2D inTarget, RenderTarget2D outputTarget, float strength, Rectangle? overrideFinalRect = null)
		{
			blurEffect.CurrentTechnique = blurEffect.Techniques["GaussianBlur"];

			RenderTarget2D finalTargetToBlit;

			RenderTarget2D halfResTarget1;
			RenderTarget2D halfResTarget2;

			// Scratch targets are cached per input size and rebuilt only when that size changes.
			// Each is half the input's width and height.
			if (inTarget.Width == Renderer.RenderSize.X)
			{
				if (tempTargetRenderSizeA == null || tempTargetRenderSizeA.Width != inTarget.Width / 2 || tempTargetRenderSizeA.Height != inTarget.Height / 2)
				{
					tempTargetRenderSizeA?.Dispose();
					tempTargetRenderSizeB?.Dispose();
					tempTargetRenderSizeA = new RenderTarget2D(Renderer.StaticGraphicsDevice, inTarget.Width / 2, inTarget.Height / 2);
					tempTargetRenderSizeB = new RenderTarget2D(Renderer.StaticGraphicsDevice, inTarget.Width / 2, inTarget.Height / 2);
				}

				halfResTarget1 = tempTargetRenderSizeA;
				halfResTarget2 = tempTargetRenderSizeB;
			}
			else if (inTarget.Width == Renderer.ScreenSize.X / 2)
			{
				if (tempTargetHalfScreenSizeA == null || tempTargetHalfScreenSizeA.Width != inTarget.Width / 2 || tempTargetHalfScreenSizeA.Height != inTarget.Height / 2)
				{
					tempTargetHalfScreenSizeA?.Dispose();
					tempTargetHalfScreenSizeB?.Dispose();
					tempTargetHalfScreenSizeA = new RenderTarget2D(Renderer.StaticGraphicsDevice, inTarget.Width / 2, inTarget.Height / 2);
					tempTargetHalfScreenSizeB = new RenderTarget2D(Renderer.StaticGraphicsDevice, inTarget.Width / 2, inTarget.Height / 2);
				}
				
				halfResTarget1 = tempTargetHalfScreenSizeA;
				halfResTarget2 = tempTargetHalfScreenSizeB;
			}
			else
			{
				// Other input sizes reuse the render-size targets without checking their size.
				// They are created at half render size if no render-size blur has run yet.
				if (tempTargetRenderSizeA == null || tempTargetRenderSizeB == null)
				{
					tempTargetRenderSizeA?.Dispose();
					tempTargetRenderSizeB?.Dispose();
					tempTargetRenderSizeA = new RenderTarget2D(Renderer.StaticGraphicsDevice, Renderer.RenderSize.X / 2, Renderer.RenderSize.Y / 2);
					tempTargetRenderSizeB = new RenderTarget2D(Renderer.StaticGraphicsDevice, Renderer.RenderSize.X / 2, Renderer.RenderSize.Y / 2);
				}
				halfResTarget1 = tempTargetRenderSizeA;
				halfResTarget2 = tempTargetRenderSizeB;
			}

			// Horizontal pass first, then vertical. Offsets use the input's texel size, so the
			// steps are in source texels.
			SetBlurEffectParameters(1.0f / inTarget.Width, 0, blurEffect, strength);
			DrawBlur(game, spriteBatch, blurEffect, inTarget, halfResTarget1);

			SetBlurEffectParameters(0, 1.0f / inTarget.Height, blurEffect, strength);
			DrawBlur(game, spriteBatch, blurEffect, halfResTarget1, halfResTarget2);

			finalTargetToBlit = halfResTarget2;

			graphicsDevice.SetRenderTarget(outputTarget);

			graphicsDevice.Clear(Color.Black);
			// The output target is cleared to black first, so only the blurred image shows.
			spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
			if (outputTarget == null)
				spriteBatch.Draw(finalTargetToBlit, overrideFinalRect ?? new Rectangle(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y, Renderer.ScreenSize.X, Renderer.ScreenSize.Y), Color.White);
			else
				spriteBatch.Draw(finalTargetToBlit, overrideFinalRect ?? new Rectangle(0, 0, outputTarget.Width, outputTarget.Height), Color.White);
			spriteBatch.End();

			// set back to default technique
			blurEffect.CurrentTechnique = blurEffect.Techniques["Technique1"];
		}

		private static void DrawBlur(BaseGame game, SpriteBatch spriteBatch, Effect blurEffect, RenderTarget2D texture, RenderTarget2D renderTarget)
		{
			game.GraphicsDevice.SetRenderTarget(renderTarget);

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, blurEffect);

			spriteBatch.Draw(texture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);

			spriteBatch.End();
		}

		private static void SetBlurEffectParameters(float dx, float dy, Effect blurEffect, float strength)
		{
			EffectParameter weightsParameter, offsetsParameter;

			weightsParameter = blurEffect.Parameters["SampleWeights"];
			offsetsParameter = blurEffect.Parameters["SampleOffsets"];

			// Look up how many samples our gaussian blur effect supports.
			int sampleCount;
			// The array sizes come from the shader's SampleWeights length, so the weights always
			// match the shader.
			sampleCount = weightsParameter.Elements.Count;

			// Create temporary arrays for computing our filter settings.
			float[] sampleWeights = new float[sampleCount];
			Vector2[] sampleOffsets = new Vector2[sampleCount];

			// The first sample always has a zero offset.
			sampleWeights[0] = ComputeGaussian(0, strength);
			sampleOffsets[0] = new Vector2(0);

			// Maintain a sum of all the weighting values.
			float totalWeights = sampleWeights[0];

			// Add pairs of additional sample taps, positioned
			// along a line in both directions from the center.

			for (int i = 0; i < sampleCount / 2; i++)
			{
				// Store weights for the positive and negative taps.
				float weight = ComputeGaussian(i + 1, strength);

				// With an even sample count the last pair writes past the array, so the shader
				// needs an odd count, for example 15: the centre plus 7 pairs.
				sampleWeights[i * 2 + 1] = weight;
				sampleWeights[i * 2 + 2] = weight;

				totalWeights += weight * 2;

				// To get the maximum amount of blurring from a limited number of
				// pixel shader samples, we take advantage of the bilinear filtering
				// hardware inside the texture fetch unit. If we position our texture
				// coordinates exactly halfway between two texels, the filtering unit
				// will average them for us, giving two samples for the price of one.
				// This allows us to step in units of two texels per sample, rather
				// than just one at a time. The 1.5 offset kicks things off by
				// positioning us nicely in between two texels.
				float sampleOffset = i * 2 + 1.5f;

				Vector2 delta;
				delta = new Vector2(dx, dy);

				// Store texture coordinate offsets for the positive and negative taps.
				sampleOffsets[i * 2 + 1] = delta * sampleOffset;
				sampleOffsets[i * 2 + 2] = -delta * sampleOffset;
			}

			// Normalize the list of sample weightings, so they will always sum to one.
			for (int i = 0; i < sampleWeights.Length; i++)
			{
				// After normalising, the weights sum to one, so the blur keeps overall brightness
				// whatever the strength.
				sampleWeights[i] /= totalWeights;
			}

			// Tell the effect about our new filter settings.
			weightsParameter.SetValue(sampleWeights);
			offsetsParameter.SetValue(sampleOffsets);
		}

		/// <summary>
		/// Evaluates a single point on the gaussian falloff curve.
		/// Used for setting up the blur filter weightings.
		/// </summary>
		static float ComputeGaussian(float n, float strength)
		{
			// The spread is BLUR_AMOUNT times strength. The pause blur at full Normal gives 24 ×
			// 0.075 = 1.8, so taps fall off fast. A strength of 0 divides by zero.
			float theta = BLUR_AMOUNT;
			theta *= strength;
			return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
			               Math.Exp(-(n * n) / (2 * theta * theta)));
		}

		public enum Modes
		{
			Off, Light, Normal, Strong
		}
	}
}
