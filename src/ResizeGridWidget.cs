/*
 * Lets the user resize a tile map's bounds by dragging four handle strips around it. SetDimensions
 * takes the current bounds in tiles and stores them in pixels. Update turns left-button drags on a
 * handle into changes of a free-moving preview rectangle; AdjustNewDimensions snaps that preview
 * to the tile grid as newDimensions, and the handles are rebuilt around the snapped rectangle.
 * Draw shows the original and snapped outlines with the handles, DrawOverlay prints the change on
 * each side in tiles, and GetAdjustedSize reports the result in tiles relative to the original
 * bounds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class ResizeGridWidget
    {
        /// <summary>
        /// Thickness in pixels of each handle strip.
        /// </summary>
        static int ADJUST_SIZE = 20;

        enum AdjustDirection { UP, LEFT, RIGHT, DOWN, NONE }

        /// <summary>
        /// currentDimensions is the starting bounds in pixels, previewDimensions follows the mouse
        /// freely during a drag, and newDimensions is previewDimensions snapped to whole tiles.
        /// </summary>
        Rectangle currentDimensions = new Rectangle();
        Rectangle newDimensions = new Rectangle();
        Rectangle previewDimensions = new Rectangle();

        Rectangle adjustLineUp;
        Rectangle adjustLineDown;
        Rectangle adjustLineLeft;
        Rectangle adjustLineRight;

        Point mouseLastPos;
        int tileIncrementSize = 64;
        AdjustDirection direction = AdjustDirection.NONE;

        public ResizeGridWidget()
        {
        }
        public void Update()
        {
            // A fresh press picks which handle, if any, is being dragged; the checks run up, left,
            // right, down, so where strips overlap the first hit wins.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (adjustLineUp.Intersects(BaseGame.MouseRelativePosition))
                {
                    direction = AdjustDirection.UP;
                }
                else if (adjustLineLeft.Intersects(BaseGame.MouseRelativePosition))
                {
                    direction = AdjustDirection.LEFT;
                }
                else if (adjustLineRight.Intersects(BaseGame.MouseRelativePosition))
                {
                    direction = AdjustDirection.RIGHT;
                }
                else if (adjustLineDown.Intersects(BaseGame.MouseRelativePosition))
                {
                    direction = AdjustDirection.DOWN;
                }
                else
                {
                    direction = AdjustDirection.NONE;
                }
                // Recorded on every press so the first drag frame measures movement from this
                // point.
                mouseLastPos = BaseGame.MouseRelativePosition.Location;

            }
            else if (BaseGame.mouseInput.mouseLeftPressed && direction != AdjustDirection.NONE)
            {

                // Movement since the previous frame, because mouseLastPos is refreshed at the end
                // of each drag frame.
                Point moveAmount = BaseGame.MouseRelativePosition.Location - mouseLastPos;

                switch (direction)
                {
                    case AdjustDirection.UP:
                        // Dragging the top edge moves Y and changes Height by the opposite amount
                        // so the bottom stays put, and Y cannot pass one tile above the bottom.
                        // Bottom is read before either field changes: with Y 0 and Height 256, a
                        // drag of -64 gives Y -64 and Height 320.
                        previewDimensions.Y = Math.Min(previewDimensions.Y + moveAmount.Y, previewDimensions.Bottom - tileIncrementSize);
                        previewDimensions.Height = Math.Max(tileIncrementSize, previewDimensions.Height - moveAmount.Y);
                        break;
                    case AdjustDirection.LEFT:
                        previewDimensions.X = Math.Min(previewDimensions.X + moveAmount.X, previewDimensions.Right - tileIncrementSize);
                        previewDimensions.Width = Math.Max(tileIncrementSize, previewDimensions.Width - moveAmount.X);
                        break;
                    case AdjustDirection.RIGHT:
                        // Right and bottom drags change only the size, and never below one tile.
                        previewDimensions.Width = Math.Max(tileIncrementSize, previewDimensions.Width + moveAmount.X);
                        break;
                    case AdjustDirection.DOWN:
                        previewDimensions.Height = Math.Max(tileIncrementSize, previewDimensions.Height + moveAmount.Y);
                        break;
                    case AdjustDirection.NONE:
                        break;
                }


                AdjustNewDimensions();
                // Handles follow the snapped rectangle, not the raw preview.
                AdjustLineBoundaries(newDimensions);
                mouseLastPos = BaseGame.MouseRelativePosition.Location;
            }
            else
            {
                // Once the button is up, the preview is reset to the snapped rectangle so the next
                // drag starts from grid-aligned bounds.
                previewDimensions = newDimensions;
            }
        }

        /// <summary>
        /// X and Y are tile offsets from the original position and Width and Height are total tile
        /// counts; with 64-pixel tiles, newDimensions.X of -64 against an original 0 gives X -1.
        /// </summary>
        public Rectangle GetAdjustedSize()
        {
            return new Rectangle()
            {
                X = (newDimensions.X - currentDimensions.X) / tileIncrementSize,
                Y = (newDimensions.Y - currentDimensions.Y) / tileIncrementSize,
                Width = (newDimensions.Width) / tileIncrementSize,
                Height = (newDimensions.Height) / tileIncrementSize,
            };
        }

        private void AdjustNewDimensions()
        {
            // Positions snap upwards to a tile boundary: with 64-pixel tiles, 70 becomes 128 and
            // -70 becomes -64, since C# % keeps the sign of the left operand (-70 % 64 is -6).
            if (previewDimensions.X % tileIncrementSize == 0)
            {
                newDimensions.X = previewDimensions.X;
            }
            else if (previewDimensions.X < 0)
            {
                newDimensions.X = previewDimensions.X - previewDimensions.X % tileIncrementSize;
            }
            else
            {
                newDimensions.X = previewDimensions.X + (tileIncrementSize - previewDimensions.X % tileIncrementSize);
            }

            if (previewDimensions.Y % tileIncrementSize == 0)
            {
                newDimensions.Y = previewDimensions.Y;
            }
            else if (previewDimensions.Y < 0)
            {
                newDimensions.Y = previewDimensions.Y - previewDimensions.Y % tileIncrementSize;
            }
            else 
            {
                newDimensions.Y = previewDimensions.Y + (tileIncrementSize - Math.Abs(previewDimensions.Y % tileIncrementSize));
            }

            // Sizes snap down to whole tiles: a width of 150 with 64-pixel tiles becomes 128.
            newDimensions.Width = previewDimensions.Width - previewDimensions.Width % tileIncrementSize;
            newDimensions.Height = previewDimensions.Height - previewDimensions.Height % tileIncrementSize;
        }

        /// <summary>
        /// Builds four ADJUST_SIZE-thick strips just outside each edge of the boundary, each as
        /// long as the edge it sits against.
        /// </summary>
        private void AdjustLineBoundaries(Rectangle boundary)
        {
            adjustLineUp.X = boundary.X;
            adjustLineUp.Y = boundary.Y - ADJUST_SIZE;
            adjustLineUp.Width = boundary.Width;
            adjustLineUp.Height = ADJUST_SIZE;

            adjustLineDown.X = boundary.X;
            adjustLineDown.Y = boundary.Bottom;
            adjustLineDown.Width = boundary.Width;
            adjustLineDown.Height = ADJUST_SIZE;

            adjustLineLeft.X = boundary.X - ADJUST_SIZE;
            adjustLineLeft.Y = boundary.Y;
            adjustLineLeft.Width = ADJUST_SIZE;
            adjustLineLeft.Height = boundary.Height;

            adjustLineRight.X = boundary.Right;
            adjustLineRight.Y = boundary.Y;
            adjustLineRight.Width =ADJUST_SIZE;
            adjustLineRight.Height = boundary.Height;
        }

        public void Draw(BaseGame game)
        {
            // Original bounds get a thin outline and snapped bounds a thicker one; a handle under
            // the mouse is drawn at 0.7 alpha, the others at 0.2.
            game.DrawRectOutline(Color.Red, currentDimensions, 1f);
            game.DrawRectOutline(Color.Red, newDimensions, 2f);

            game.DrawColoredRectangle( adjustLineUp, Color.Red * (adjustLineUp.Intersects(BaseGame.MouseRelativePosition) ? 0.7f : 0.2f));
            game.DrawColoredRectangle( adjustLineDown, Color.Red * (adjustLineDown.Intersects(BaseGame.MouseRelativePosition) ? 0.7f : 0.2f));
            game.DrawColoredRectangle( adjustLineRight, Color.Red * (adjustLineRight.Intersects(BaseGame.MouseRelativePosition) ? 0.7f : 0.2f));
            game.DrawColoredRectangle(adjustLineLeft, Color.Red * (adjustLineLeft.Intersects(BaseGame.MouseRelativePosition) ? 0.7f : 0.2f));
        }

        public void DrawOverlay(BaseGame game)
        {
            // Each change is in tiles; a negative LEFT or UP change, or a positive RIGHT or DOWN
            // change, means that edge moved outwards.
            game.DrawString($"LEFT CHANGE: {(newDimensions.X - currentDimensions.X) / tileIncrementSize}", new Vector2(BaseGame.GameWindowWidth - 200, 30), Color.White);
            game.DrawString($"RIGHT CHANGE: {(newDimensions.Right - currentDimensions.Right) / tileIncrementSize}", new Vector2(BaseGame.GameWindowWidth - 200, 50), Color.White);
            game.DrawString($"UP CHANGE: {(newDimensions.Y - currentDimensions.Y) / tileIncrementSize}", new Vector2(BaseGame.GameWindowWidth - 200, 70), Color.White);
            game.DrawString($"DOWN CHANGE: { (newDimensions.Bottom - currentDimensions.Bottom) / tileIncrementSize}", new Vector2(BaseGame.GameWindowWidth - 200, 90), Color.White);

            game.DrawString($"Map Size: {newDimensions.Width / tileIncrementSize}x{newDimensions.Height / tileIncrementSize}", new Vector2(BaseGame.GameWindowWidth - 200, 10), Color.White);

        }

        /// <summary>
        /// Takes bounds and tile size in tiles and stores them in pixels, then resets the preview
        /// and snapped rectangles to them; before this runs the handles are empty rectangles at the
        /// origin and the tile size is 64.
        /// </summary>
        public void SetDimensions(int x, int y, int width, int height, int tileSize)
        {
            currentDimensions.X = x * tileSize;
            currentDimensions.Y = y * tileSize;
            currentDimensions.Width = width * tileSize;
            currentDimensions.Height = height * tileSize;
            tileIncrementSize = tileSize;

            previewDimensions.Location = currentDimensions.Location;
            previewDimensions.Size = currentDimensions.Size;

            AdjustNewDimensions();
            AdjustLineBoundaries(newDimensions);
        }
    }
}
