/*
 * Base type for one editable UI anchor: a point stored as percentages of the window and converted
 * to a pixel OnScreenPosition. ParseLine and ToString read and write a comma-separated line, and
 * the edit methods move the point from mouse and arrow-key input. Every recalculation invokes
 * UIPositionManager.MadeUIPositionEdit so listeners learn of the change. Subclasses override
 * parsing, drawing and editing while reusing CalculateOnScreenPosition.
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
    public class UIElementSetting
    {
        public string Name = "";

        /// <summary>
        /// Percent of the window, 0 to 100 on screen; for example, 50 on a 1920-wide window gives
        /// an OnScreenPosition.X of 960.
        /// </summary>
        protected Vector2 scaledPosition;
        public NewSprites.NewSprite Image;

        public ElementUsage element;

        public Point OnScreenPosition;
        public string TextureName;

        public virtual string DimensionInfo => OnScreenPosition.ToString();

        public UIElementSetting()
        {

        }
        public UIElementSetting(ElementUsage elementType)
        {
            element = elementType;
        }

        /// <summary>
        /// The int cast truncates, so 33.3 percent of 1000 gives 333.
        /// </summary>
        protected virtual void CalculateOnScreenPosition()
        {
            OnScreenPosition.X = (int)(BaseGame.GameWindowWidth / 100f * scaledPosition.X);
            OnScreenPosition.Y = (int)(BaseGame.GameWindowHeight / 100f * scaledPosition.Y);

            UIPositionManager.MadeUIPositionEdit?.Invoke();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(Name + "," + scaledPosition.X.ToString(CultureInfo.InvariantCulture) + "," + scaledPosition.Y.ToString(CultureInfo.InvariantCulture));
            if (!String.IsNullOrEmpty(TextureName))
            { 
                builder.Append("," + TextureName);
            }
            return builder.ToString();
        }

        public virtual void ParseLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            
            {
                scaledPosition = Vector2.Zero;
            }
            else
            {
                var values = line.Split(',');

                // With one or two fields the position is left unchanged rather than zeroed.
                if (values.Length > 2)
                {
                    scaledPosition = new Vector2(values[1].ParseFloat(), values[2].ParseFloat());
                }

                // Only a line of exactly four fields carries a texture name; longer lines are not
                // read as one here.
                if (values.Length == 4)
                {
                    //Expecting Texture Name
                    TextureName = values[3];
                    if (!String.IsNullOrEmpty(TextureName))
                    {
                        Image = new NewSprites.NewSprite("Misc", TextureName);
                    }
                }
            }

            CalculateOnScreenPosition();
        }

        public virtual void EditUpdateElementSpecifics()
        {
            // Holding the left button drags the point to the mouse each frame unless Ctrl is held;
            // the mouse pixels are converted with CameraWindowRect rather than with the game
            // window size.
            if (BaseGame.mouseInput.mouseLeftPressed && !BaseGame.IsCtrlDown())
            {
                scaledPosition.X = BaseGame.mouseInput.MousePosition.X / (float)BaseGame.CameraWindowRect.Width * 100;
                scaledPosition.Y = BaseGame.mouseInput.MousePosition.Y / (float)BaseGame.CameraWindowRect.Height * 100;

                // Shift ties Y to X so the pixel offsets match: with a 1600 by 900 camera rect and
                // X at 9 percent (144 px), Y becomes 16 percent, also 144 px.
                if (BaseGame.IsShiftDown()) 
                {
                    scaledPosition.Y = (scaledPosition.X / 100) * BaseGame.CameraWindowRect.Width / BaseGame.CameraWindowRect.Height * 100f;
                }
                CalculateOnScreenPosition();
            }
            // Arrow keys move by one pixel from the current OnScreenPosition, capped at the camera
            // rect size before converting back to percent.
            if (BaseGame.WasKeyPressed_Old(Keys.Up))
            {
                scaledPosition.Y = (float)Math.Min(BaseGame.CameraWindowRect.Height, OnScreenPosition.Y - 1) / (float)BaseGame.CameraWindowRect.Height * 100;
                CalculateOnScreenPosition();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Down))
            {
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
        }

        public virtual void DrawEditPosition(BaseGame game)
        {
            game.DrawFocusLine(OnScreenPosition.X, OnScreenPosition.Y, Color.White);
            game.DrawFocusLine(OnScreenPosition.X, OnScreenPosition.Y, Color.Black * 0.5f);
            
            // The marker pulses between about 4 and 12 pixels wide, at three radians of the sine
            // per second.
            int size = (int)(8 + Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 3) * 4);

            game.DrawColoredRectangle(new Rectangle(OnScreenPosition - new Point(size / 2), new Point(size)), Color.White);
        }

        public virtual void Draw(BaseGame game)
        { 

        }

        internal virtual void DrawLabel(BaseGame game)
        {
            game.DrawStyledString(Name, OnScreenPosition.ToVector2(), IsMouseInPosition() ? TextStyleEnum.HEADING : TextStyleEnum.OUTLINED );
        }

        /// <summary>
        /// The hit area is a fixed 100 by 15 pixel box starting at the point, independent of the
        /// label's real text size.
        /// </summary>
        internal bool IsMouseInPosition()
        {
            return new Rectangle(OnScreenPosition, new Point(100, 15)).Intersects(BaseGame.mouseInput.MousePosition);
        }
    }
}
