using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// The "screenshot" console command queues a screenshot; once the renderer has drawn the next
    /// frame, that frame is saved as a PNG in the Screenshots folder.
    /// </summary>
    public static class ScreenShotter
    {
        public static string ScreenshotPath = "Screenshots";

        static bool screenshotQueued = false;

        static GraphicsDevice graphicsDevice;

        public static void Configure(BaseGame game)
        {
            graphicsDevice = game.GraphicsDevice;
            Command.AddCommand("screenshot", delegate (string[] arguments) { screenshotQueued = true; }, "Saves the next frame as a PNG in the " + ScreenshotPath + " folder.");
        }

        /// <summary>
        /// Runs once a frame from the renderer's draw, after the final draw; does nothing unless a
        /// screenshot is queued. A null target means the frame went to the back buffer.
        /// </summary>
        public static void TakeScreenshotIfQueued(RenderTarget2D finalTarget)
        {
            if (!screenshotQueued)
            {
                return;
            }
            screenshotQueued = false;

            Directory.CreateDirectory(ScreenshotPath);
            string file = Path.Combine(ScreenshotPath, "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
            using (FileStream stream = File.Create(file))
            {
                if (finalTarget != null)
                {
                    finalTarget.SaveAsPng(stream, finalTarget.Width, finalTarget.Height);
                }
                else
                {
                    int width = graphicsDevice.PresentationParameters.BackBufferWidth;
                    int height = graphicsDevice.PresentationParameters.BackBufferHeight;
                    Color[] pixels = new Color[width * height];
                    graphicsDevice.GetBackBufferData(pixels);
                    using (Texture2D frame = new Texture2D(graphicsDevice, width, height))
                    {
                        frame.SetData(pixels);
                        frame.SaveAsPng(stream, width, height);
                    }
                }
            }
            Command.Print("Screenshot saved to " + file);
        }
    }
}
