/*
 * Extends the point setting to a rectangle whose position and size are both percentages of the
 * window, optionally filled with a sprite. ParseLine and ToString use a comma-separated line, and
 * CalculateOnScreenPosition turns the percentages into OnScreenRect and resizes the sprite. The
 * edit methods let the mouse drag the whole rectangle or any edge or corner, while
 * DrawEditPosition shows corner handles. The part being dragged lives in movingThis: it is chosen
 * on the frame the left button goes down, applied while the button stays down and reset to NONE on
 * release.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class UIElementRectangleSetting : UIElementSetting
    {
        /// <summary>
        /// Width and height as percent of the window; the shrinking steps of the edit code keep
        /// them at least 0.0001 so the rectangle never reaches a zero or negative size.
        /// </summary>
        protected Vector2 scaledSize;

        public Rectangle OnScreenRect;

        /// <summary>
        /// Part being dragged; only EditUpdateElementSpecifics changes it, and DrawEditPosition
        /// reads it to highlight handles.
        /// </summary>
        MovingPart movingThis;

        /// <summary>
        /// Last mouse location used by WHOLE drags, refreshed every frame so each frame applies
        /// only that frame's movement.
        /// </summary>
        Point mouseStartingPoint;

        /// <summary>
        /// Reports the pixel rectangle instead of the point the base type reports.
        /// </summary>
        public override string DimensionInfo => OnScreenRect.ToString();

        public UIElementRectangleSetting() : base() { }

        public UIElementRectangleSetting(ElementUsage elementType)
        {
            element = elementType;
        }

        protected override void CalculateOnScreenPosition()
        {
            // The base call sets OnScreenPosition from the same scaledPosition, so it equals the
            // rectangle's top-left, and it also invokes MadeUIPositionEdit; with the invoke below,
            // listeners are notified twice per recalculation.
            base.CalculateOnScreenPosition();

            OnScreenRect.X = (int)(BaseGame.GameWindowWidth / 100f * scaledPosition.X);
            OnScreenRect.Y = (int)(BaseGame.GameWindowHeight / 100f * scaledPosition.Y);

            // Example: a 1280 by 720 window with a size of 25 by 10 percent gives a 320 by 72
            // pixel rectangle.
            OnScreenRect.Width = (int)(BaseGame.GameWindowWidth / 100f * scaledSize.X);
            OnScreenRect.Height = (int)(BaseGame.GameWindowHeight / 100f * scaledSize.Y);

            // Keeps the sprite's bounds in step with the rectangle so the one-argument Draw needs
            // no extra geometry.
            Image?.Update(OnScreenRect);

            UIPositionManager.MadeUIPositionEdit?.Invoke();
        }

        public override void Draw(BaseGame game)
        {
            Image?.Draw();
        }

        public void Draw(BaseGame game, Point startLocation)
        {
            // Draws the sprite at a caller-chosen location with the rectangle's current pixel
            // size, ignoring the stored position.
            Image?.Draw(null, new Rectangle(startLocation, OnScreenRect.Size));
        }

        /// <summary>
        /// A three by three set of regions around the rectangle: four corners, four edges and WHOLE
        /// for the inside; NONE means no drag is in progress.
        /// </summary>
        enum MovingPart
        {
            TOP_LEFT,
            TOP_RIGHT,
            BOTTOM_LEFT,
            BOTTOM_RIGHT,
            TOP,
            LEFT,
            RIGHT,
            BOTTOM,
            WHOLE,
            NONE
        }

        public override void ParseLine(string line)
        {
            if(!String.IsNullOrEmpty(line))
            {
                var values = line.Split(',');

                // Three fields give a position with zero size; any other count reads the size from
                // indices 3 and 4 and an optional texture from index 5.
                if(values.Length == 3)
                {
                    scaledPosition = new Vector2(values[1].ParseFloat(), values[2].ParseFloat());
                    scaledSize = new Vector2();
                }
                else
                {
                    scaledPosition = new Vector2(values[1].ParseFloat(), values[2].ParseFloat());
                    scaledSize = new Vector2(values[3].ParseFloat(), values[4].ParseFloat());
                    if (values.Length > 5)
                    {
                        TextureName = values[5];
                        // An empty sixth field leaves Image as it was; a new sprite, with Misc as
                        // its first argument, is built only for a non-empty texture name.
                        if(!String.IsNullOrEmpty(TextureName))
                            Image = new NewSprites.NewSprite("Misc", TextureName);
                    }
                }
            }

            CalculateOnScreenPosition();
        }

        public override void DrawEditPosition(BaseGame game)
        {
            // Handle size pulses between 5 and 11 pixels with the sine of the elapsed seconds.
            int size = (int)(8 + Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds) * 3);

            // col1 is the top-left handle, col2 bottom-left, col3 top-right and col4 bottom-right,
            // matching the draw calls below.
            Color col1 = Color.White;
            Color col2 = Color.White;
            Color col3 = Color.White;
            Color col4 = Color.White;

            // During a drag the handles that move turn goldenrod; WHOLE highlights none.
            switch (movingThis)
            {
                case MovingPart.TOP_LEFT:
                    col1 = Color.Goldenrod;
                    break;

                case MovingPart.TOP_RIGHT:
                    col3 = Color.Goldenrod;
                    break;

                case MovingPart.BOTTOM_LEFT:
                    col2 = Color.Goldenrod;
                    break;

                case MovingPart.BOTTOM_RIGHT:
                    col4 = Color.Goldenrod;
                    break;

                case MovingPart.WHOLE:
                    break;

                case MovingPart.TOP:
                    col1 = Color.Goldenrod;
                    col3 = Color.Goldenrod;
                    break;

                case MovingPart.LEFT:
                    col1 = Color.Goldenrod;
                    col2 = Color.Goldenrod;
                    break;

                case MovingPart.RIGHT:
                    col3 = Color.Goldenrod;
                    col4 = Color.Goldenrod;
                    break;

                case MovingPart.BOTTOM:
                    col2 = Color.Goldenrod;
                    col4 = Color.Goldenrod;
                    break;

                // With no drag in progress, the handles that a click at the current mouse position
                // would grab are lit in gold, following the same regions as the press handling in
                // EditUpdateElementSpecifics; inside the rectangle nothing is lit.
                case MovingPart.NONE:
                    if (BaseGame.mouseInput.MousePosition.Intersects(OnScreenRect))
                    {
                    }
                    else if (BaseGame.mouseInput.MousePosition.X < OnScreenRect.Right && BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Bottom)
                    {
                        // With the mouse above or left of the rectangle, top-left is lit, plus
                        // top-right when the mouse is directly above (the top edge) or bottom-left
                        // when it is directly left (the left edge).
                        col1 = Color.Gold;
                        if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Y && BaseGame.mouseInput.MousePosition.X >= OnScreenRect.X)
                        {
                            col3 = Color.Gold;
                        }

                        if (BaseGame.mouseInput.MousePosition.Y >= OnScreenRect.Y && BaseGame.mouseInput.MousePosition.X < OnScreenRect.X)
                        {
                            col2 = Color.Gold;
                        }
                    }
                    else
                    {
                        // Otherwise the mouse is below or right of the rectangle: the bottom row
                        // lights bottom-left or both bottom handles, and the right column lights
                        // one or both right-hand handles depending on height.
                        if (BaseGame.mouseInput.MousePosition.X < OnScreenRect.X)
                        {
                            col2 = Color.Gold;
                        }
                        else if (BaseGame.mouseInput.MousePosition.X < OnScreenRect.Right)
                        {
                            col2 = Color.Gold;
                            col4 = Color.Gold;
                        }
                        else
                        {
                            if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Y)
                            {
                                col3 = Color.Gold;
                            }
                            else if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Bottom)
                            {
                                col3 = Color.Gold;
                                col4 = Color.Gold;
                            }
                            else
                            {
                                col4 = Color.Gold;
                            }
                        }
                    }

                    break;

                default:
                    break;
            }

            // Image is drawn only when a texture name is set; without one, a faint outline marks
            // the bounds.
            if (!String.IsNullOrEmpty(TextureName))
            {
                Image.Draw();
            }
            else
            {
                game.DrawRectOutline(Color.Black * 0.2f, OnScreenRect, 1);
            }

            // Each handle square is centred on its corner by subtracting half its size.
            game.DrawColoredRectangle(new Rectangle(OnScreenPosition - new Point(size / 2), new Point(size)), col1);
            game.DrawColoredRectangle(new Rectangle(new Point(OnScreenRect.Right, OnScreenRect.Top) - new Point(size / 2), new Point(size)), col3);
            game.DrawColoredRectangle(new Rectangle(new Point(OnScreenRect.Right, OnScreenRect.Bottom) - new Point(size / 2), new Point(size)), col4);
            game.DrawColoredRectangle(new Rectangle(new Point(OnScreenRect.Left, OnScreenRect.Bottom) - new Point(size / 2), new Point(size)), col2);


            // The pixel width is labelled above the top edge and the pixel height to the left of
            // the rectangle.
            game.DrawStyledString(OnScreenRect.Width.ToString(), new Vector2(OnScreenRect.Center.X, OnScreenRect.Y - 10), TextStyleEnum.SMALL_OUTLINED, TextAlignment.Default);
            game.DrawStyledString(OnScreenRect.Height.ToString(), new Vector2(OnScreenRect.X - 20, OnScreenRect.Center.Y), TextStyleEnum.SMALL_OUTLINED, TextAlignment.Default);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Invariant culture keeps the decimal separator a dot, so the comma separator stays
            // unambiguous when ParseLine splits the line.
            builder.Append(Name + "," + scaledPosition.X.ToString(CultureInfo.InvariantCulture) + "," + scaledPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + scaledSize.X.ToString(CultureInfo.InvariantCulture) + "," + scaledSize.Y.ToString(CultureInfo.InvariantCulture));
            // The texture field is written only when set, giving five fields otherwise, which
            // ParseLine reads as a sized rectangle without a texture.
            if (!string.IsNullOrEmpty(TextureName))
            { 
                builder.Append("," + TextureName);
            }
            return builder.ToString();
        }

        public override void EditUpdateElementSpecifics()
        {
            //Updating Scaled position
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(OnScreenRect))
                {
                    // Records the drag origin from which the WHOLE case measures the first frame's
                    // movement.
                    mouseStartingPoint = BaseGame.mouseInput.MousePosition.Location;
                    movingThis = MovingPart.WHOLE;
                }
                else if (BaseGame.mouseInput.MousePosition.X < OnScreenRect.X)
                {
                    if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Y)
                    {
                        movingThis = MovingPart.TOP_LEFT;
                    }
                    else if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Bottom)
                    {
                        movingThis = MovingPart.LEFT;
                    }
                    else
                    {
                        movingThis = MovingPart.BOTTOM_LEFT;
                    }
                }
                else if (BaseGame.mouseInput.MousePosition.X < OnScreenRect.Right)
                {
                    if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Y)
                    {
                        movingThis = MovingPart.TOP;
                    }
                    else if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Bottom)
                    {
                        movingThis = MovingPart.WHOLE;
                    }
                    else
                    {
                        movingThis = MovingPart.BOTTOM;
                    }
                }
                else
                {
                    if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Y)
                    {
                        movingThis = MovingPart.TOP_RIGHT;
                    }
                    else if (BaseGame.mouseInput.MousePosition.Y < OnScreenRect.Bottom)
                    {
                        movingThis = MovingPart.RIGHT;
                    }
                    else
                    {
                        movingThis = MovingPart.BOTTOM_RIGHT;
                    }
                }
            }

            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                // Captured before the switch so that left and top drags can grow the size by
                // exactly how far the edge moved.
                Vector2 startingScaledPos = scaledPosition;

                switch (movingThis)
                {
                    // Top-left follows the mouse and the size absorbs the move, keeping the
                    // bottom-right fixed: position 10 with size 20 dragged to 8 gives size 22, so
                    // the far edge stays at 30.
                    case MovingPart.TOP_LEFT:
                        scaledPosition.X = BaseGame.mouseInput.MousePosition.X / (float)BaseGame.CameraWindowRect.Width * 100f;
                        scaledPosition.Y = BaseGame.mouseInput.MousePosition.Y / (float)BaseGame.CameraWindowRect.Height * 100f;

                        scaledSize += startingScaledPos - scaledPosition;

                        scaledSize.X = Math.Max(0.0001f, scaledSize.X);
                        scaledSize.Y = Math.Max(0.0001f, scaledSize.Y);
                        break;

                    case MovingPart.TOP_RIGHT:
                        // Right-side drags set the size from the mouse's distance to the current
                        // pixel left edge, so the X position is unchanged.
                        scaledSize.X = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.X - OnScreenRect.X) / (float)BaseGame.CameraWindowRect.Width * 100f);

                        scaledPosition.Y = BaseGame.mouseInput.MousePosition.Y / (float)BaseGame.CameraWindowRect.Height * 100f;
                        scaledSize.Y = Math.Max(0.0001f, scaledSize.Y + (startingScaledPos.Y - scaledPosition.Y));
                        break;

                    case MovingPart.BOTTOM_LEFT:
                        scaledPosition.X = BaseGame.mouseInput.MousePosition.X / (float)BaseGame.CameraWindowRect.Width * 100f;
                        scaledSize.X = Math.Max(0.0001f, scaledSize.X + (startingScaledPos.X - scaledPosition.X));

                        scaledSize.Y = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.Y - OnScreenRect.Y) / (float)BaseGame.CameraWindowRect.Height * 100f);

                        break;

                    case MovingPart.BOTTOM_RIGHT:
                        scaledSize.X = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.X - OnScreenRect.X) / (float)BaseGame.CameraWindowRect.Width * 100f);
                        scaledSize.Y = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.Y - OnScreenRect.Y) / (float)BaseGame.CameraWindowRect.Height * 100f);
                        break;

                    case MovingPart.WHOLE:
                        Vector2 dif = Vector2.Zero;
                        // Movement since the last frame, converted to percent of the camera rect:
                        // 16 px on a 1600 px wide rect adds 1 percent.
                        dif.X = (BaseGame.mouseInput.MousePosition.X - mouseStartingPoint.X) / (float)BaseGame.CameraWindowRect.Width * 100f;
                        dif.Y = (BaseGame.mouseInput.MousePosition.Y - mouseStartingPoint.Y) / (float)BaseGame.CameraWindowRect.Height * 100f;

                        scaledPosition += dif;

                        mouseStartingPoint = BaseGame.mouseInput.MousePosition.Location;

                        break;

                    // Top and left edges move the position and change the size by the opposite
                    // amount, just as the corner cases do.
                    case MovingPart.TOP:
                        scaledPosition.Y = BaseGame.mouseInput.MousePosition.Y / (float)BaseGame.CameraWindowRect.Height * 100f;
                        scaledSize.Y = Math.Max(0.0001f, scaledSize.Y + (startingScaledPos.Y - scaledPosition.Y));
                        break;

                    case MovingPart.LEFT:
                        scaledPosition.X = BaseGame.mouseInput.MousePosition.X / (float)BaseGame.CameraWindowRect.Width * 100f;
                        scaledSize.X = Math.Max(0.0001f, scaledSize.X + (startingScaledPos.X - scaledPosition.X));
                        break;

                    case MovingPart.RIGHT:
                        scaledSize.X = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.X - OnScreenRect.X) / (float)BaseGame.CameraWindowRect.Width * 100f);
                        break;

                    case MovingPart.BOTTOM:
                        scaledSize.Y = Math.Max(0.0001f, (BaseGame.mouseInput.MousePosition.Y - OnScreenRect.Y) / (float)BaseGame.CameraWindowRect.Height * 100f);
                        break;

                    case MovingPart.NONE:
                        break;
                    default:
                        break;
                }

                // Shift forces equal pixel width and height, computing the height from the width
                // with the camera rect's aspect ratio.
                if (BaseGame.IsShiftDown())
                {
                    scaledSize.Y = (scaledSize.X / 100) * BaseGame.CameraWindowRect.Width / BaseGame.CameraWindowRect.Height * 100f;
                }

                CalculateOnScreenPosition();
            }
            else
            {
                // Releasing the button ends any drag, which also switches DrawEditPosition back to
                // hover highlighting.
                movingThis = MovingPart.NONE;
            }

            //Updating OnscreenPos
            if (BaseGame.WasKeyPressed_Old(Keys.Up))
            {
                // Arrow keys nudge the top-left by one pixel, as in the base type, without
                // changing the size.
                scaledPosition.Y = (float)Math.Min(BaseGame.CameraWindowRect.Height, OnScreenPosition.Y - 1) / (float)BaseGame.CameraWindowRect.Height * 100;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Down))
            {
                // Down and Right add the camera rect size divided by 10000 percent on top of the
                // one-pixel step; Up and Left do not.
                scaledPosition.Y = (float)Math.Min(BaseGame.CameraWindowRect.Height, OnScreenPosition.Y + 1) / (float)BaseGame.CameraWindowRect.Height * 100;
                scaledPosition.Y += BaseGame.CameraWindowRect.Height / 10000f;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Left))
            {
                scaledPosition.X = (float)Math.Min(BaseGame.CameraWindowRect.Width, OnScreenPosition.X - 1) / (float)BaseGame.CameraWindowRect.Width * 100;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Right))
            {
                scaledPosition.X = (float)Math.Min(BaseGame.CameraWindowRect.Width, OnScreenPosition.X + 1) / (float)BaseGame.CameraWindowRect.Width * 100;
                scaledPosition.X += BaseGame.CameraWindowRect.Width / 10000f;
                CalculateOnScreenPosition();
            }

            if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
            {
                // Numpad 2 and 6 grow the height and width, and Numpad 8 and 4 shrink them,
                // clamped at 0.0001 only when shrinking; each step is the camera rect height
                // divided by 10000 percent, except Numpad 8, which uses the width.
                scaledSize.Y += (float)BaseGame.CameraWindowRect.Height / 100 / 100;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad4))
            {
                scaledSize.X -= (float)BaseGame.CameraWindowRect.Height / 100 / 100;
                scaledSize.X = Math.Max(0.0001f, scaledSize.X);
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad6))
            {
                scaledSize.X += (float)BaseGame.CameraWindowRect.Height / 100 / 100;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad8))
            {
                scaledSize.Y -= (float)BaseGame.CameraWindowRect.Width / 100 / 100;
                scaledSize.Y = Math.Max(0.0001f, scaledSize.Y);
                CalculateOnScreenPosition();
            }
        }
    }
}
