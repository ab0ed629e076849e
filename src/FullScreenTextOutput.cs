/*
 * Shows a scrolling text log straight on the back buffer, outside the normal frame: each change
 * redraws and presents at once, and a key-wait mode lets a caller loop until a key is pressed. The
 * static constructor already draws, so Renderer's device, sprite batch and GlobalFonts.GUIFont
 * must exist before first use.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
	public static class FullScreenTextOutput
	{
		public static bool AwaitingKey { get; private set; }

		private static List<string> lines;
		static FullScreenTextOutput()
		{
			lines = new List<string>(128);
			Draw();
		}

		public static void Add(string textToEndOfLine)
		{
			if (lines.Count == 0)
				lines.Add(textToEndOfLine);
			else
				lines[lines.Count - 1] += textToEndOfLine;
			Draw();
		}

		public static void ReplaceLine(string lineToReplaceLast)
		{
			if (lines.Count == 0)
				lines.Add(lineToReplaceLast);
			else
				lines[lines.Count - 1]=lineToReplaceLast;
			Draw();
		}

		public static void AddLine(string line)
		{
			lines.Add(line);
			// Reaching 128 drops the oldest line, so at most 127 are kept.
			if (lines.Count == 128)
				lines.RemoveAt(0);
			Draw();
		}

		public static void RequestKeyPress()
		{
			AwaitingKey = true;
			waitForKeyFrames = 0;
			AddLine("");
			AddLine("Press any key to continue");
		}

		private static int waitForKeyFrames = 0;

		/// <summary>
		/// Waits until a key is pressed before allowing the caller code to continue
		/// </summary>
		public static void AwaitKeyPress()
		{
			if (AwaitingKey)
			{
				Draw();
				waitForKeyFrames++;
				// Key presses count only after more than 30 calls, so the prompt stays up at least
				// that long even with a key held down.
				if (waitForKeyFrames > 30)
				{
					if (Keyboard.GetState().GetPressedKeys().Length != 0)
						AwaitingKey = false;
				}
			}
		}

		private static void Draw()
		{
			Renderer.StaticGraphicsDevice.SetRenderTarget(null);
			Renderer.StaticGraphicsDevice.Clear(Color.DarkGray);
			Renderer.StaticSpriteBatch.Begin();

			var currentDrawPosition = new Vector2(48, Renderer.StaticGraphicsDevice.PresentationParameters.BackBufferHeight - 48);

			// Lines draw bottom-up from the newest, 20 pixels apart, starting 48 above the bottom
			// edge, and stop once above the top.
			for (int l = lines.Count - 1; l >= 0; l--)
			{
				var line = lines[l];
				Renderer.StaticSpriteBatch.DrawString(GlobalFonts.GUIFont, line, currentDrawPosition, Color.White);
				currentDrawPosition.Y -= 20;

				if (currentDrawPosition.Y < -20)
				{
					break;
				}
			}

			Renderer.StaticSpriteBatch.End();

			Renderer.StaticGraphicsDevice.Present();
		}
	}
}
