using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// The "screenshot" console command queues a screenshot; the renderer then saves its final
    /// render target as a PNG in the Screenshots folder.
    /// </summary>
    public static class ScreenShotter
    {
        public static string ScreenshotPath = "Screenshots";

        static bool screenshotQueued = false;

        public static void Configure(BaseGame game)
        {
            Command.AddCommand("screenshot", delegate (string[] arguments) { screenshotQueued = true; }, "Saves the next frame as a PNG in the " + ScreenshotPath + " folder.");
        }

        /// <summary>
        /// Runs once a frame from the renderer's draw; does nothing unless a screenshot is queued.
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
                finalTarget.SaveAsPng(stream, finalTarget.Width, finalTarget.Height);
            }
            Command.Print("Screenshot saved to " + file);
        }
    }
}
