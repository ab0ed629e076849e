/*
 * Captures a large screenshot in window-sized pieces: the constructor allocates one render target
 * per grid cell plus an end target big enough for the whole grid, and IncrementDrawn moves the
 * camera one cell at a time, left to right then top to bottom, offset from the midpoint saved at
 * construction. SaveToFile writes the end target as a PNG named Test.png.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    class ScreenshotOrganiser_Old
    {
        int widths;
        int heights;
        int currentWidth;
        int currentHeight;

        public int CurrentX { get { return currentWidth * BaseGame.GameWindowWidth; } }
        public int CurrentY { get { return currentHeight * BaseGame.GameWindowHeight; } }

        public List<RenderTarget2D> targets = new List<RenderTarget2D>();
        public int CurrentTarget = 0;

        public RenderTarget2D endtarget;
        private Vector2 startingMidpoint;
        public ScreenshotOrganiser_Old(Point dimensions, GraphicsDevice graphics)
        {
            widths = dimensions.X;
            heights = dimensions.Y;
            startingMidpoint = BaseGame.camera.MidPoint;
            targets.Clear();
            // The dimensions count cells beyond the first, so (1,1) gives 4 targets and an end
            // target twice the window size in each direction.
            for (var i = 0; i < (widths + 1) * (heights + 1); i++)
            {
                targets.Add(new RenderTarget2D(graphics, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight));
            }

            endtarget = new RenderTarget2D(graphics, BaseGame.GameWindowWidth * (dimensions.X + 1), BaseGame.GameWindowHeight * (dimensions.Y + 1));
        }

        /// <summary>
        /// Returns true after the last cell and restores the saved camera midpoint; with (1,1) the
        /// cells run (0,0), (1,0), (0,1), (1,1), then wrap. CurrentTarget rises on every call and
        /// is not reset here.
        /// </summary>
        internal bool IncrementDrawn()
        {
            CurrentTarget++;
            if (currentWidth < widths)
            {
                currentWidth++;
            }
            else if (currentHeight < heights)
            {
                currentHeight++;
                currentWidth = 0;
            }
            else
            {
                currentHeight = 0;
                currentWidth = 0;
                BaseGame.camera.SetNewMidPoint((int)startingMidpoint.X, (int)startingMidpoint.Y, false);
                return true;
            }


            BaseGame.camera.SetNewMidPoint((int)(startingMidpoint.X + currentWidth * BaseGame.GameWindowWidth), (int)(startingMidpoint.Y + currentHeight * BaseGame.GameWindowHeight), false);
            return false;
        }

        public void SaveToFile()
        {
            using (Stream stream = new FileStream("Test.png", FileMode.Create))
            {
                endtarget.SaveAsPng(stream, endtarget.Width, endtarget.Height);
            }

        }
    }
}
