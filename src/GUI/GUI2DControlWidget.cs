/*
 * Lets the user drag a point along either screen axis, or both. Each frame Update tests the mouse
 * against a vertical and a horizontal hit strip around controlRect's corner, decides which axes
 * follow the mouse, moves the corner while keeping the grab offset, and reports the new location
 * through setValue. A static activeWidget shared by every instance lets only one widget start a
 * drag per press. Draw shows the two axis lines and highlights whichever axis is hovered or
 * selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
namespace MonoProtoFramework.GUI
{
    public class GUI2DControlWidget:GUIControlBase
    {
        private static int AXIS_EXTENT = 64;
        /// <summary>
        /// Holds the widget that claimed the current press and is null between drags. It is set on
        /// a fresh press, and cleared on mouseLeftClicked or by ClearActiveWidget.
        /// </summary>
        private static GUI2DControlWidget activeWidget = null;
        bool xAxisMouseOver;
        bool yAxisMouseOver;
        bool xAxisSelected;
        bool yAxisSelected;
        /// <summary>
        /// True while either axis is selected, which covers both hovering with the button up and
        /// dragging.
        /// </summary>
        public bool ValueUpdateLikely => yAxisSelected || xAxisSelected;
        public int XValue => controlRect.X;
        public int YValue => controlRect.Y;
        Rectangle widgetoffsetPosition = new Rectangle(0, 0, 1, 1);
        Action<Point> setValue;
        Point initialPoint;
        /// <summary>
        /// These offsets are added only to the hit tests in Update, never to drawing or to the
        /// value passed to setValue, so the clickable area can be shifted away from the drawn one.
        /// </summary>
        public int xoffset = 0;
        public int yoffset = 0;

        public GUI2DControlWidget(Rectangle loc, Action<Point> setValue)
        {
            initialPoint = loc.Location;
            controlRect = loc;                        
            this.setValue = setValue;
        }

        public override void ResetToDefault()
        {
            // Restores the saved point and reports it through setValue. SetNewDefault makes the
            // current location the point that gets restored.
            controlRect.Location = initialPoint;
            setValue?.Invoke(controlRect.Location);
        }

        public override void SetNewDefault()
        {
            initialPoint = controlRect.Location;
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            // The whole rectangle turns white while the left button is held on a selected axis.
            game.DrawColoredRectangle(controlRect, (BaseGame.mouseInput.mouseLeftPressed) && (yAxisSelected || xAxisSelected) ? Color.White : Color.Gray);
            game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, 16, 16), (yAxisMouseOver&&xAxisSelected) ? Color.White : Color.Gray);
            game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, AXIS_EXTENT, 2), (xAxisSelected || xAxisMouseOver) ? Color.Yellow : Color.Red);
            game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, 2, AXIS_EXTENT), (yAxisSelected || yAxisMouseOver) ? Color.Yellow : Color.Green);
        }

  
        public override void Update()
        {  //mouseovers

            // The vertical strip is 32 pixels wide, centered on X+xoffset, and reaches 64 pixels
            // above and below Y+yoffset. The horizontal test below is the same with the axes
            // swapped, so hovering near the corner selects both axes.
            if (BaseGame.mouseInput.MousePosition.X > controlRect.X - 16 + xoffset && BaseGame.mouseInput.MousePosition.X < controlRect.X + 16 + xoffset && Math.Abs(BaseGame.mouseInput.MousePosition.Y - (controlRect.Y + yoffset)) < AXIS_EXTENT)
            {
                yAxisMouseOver = true;
            }
            else
            {
                yAxisMouseOver = false;
            }

            if (BaseGame.mouseInput.MousePosition.Y > controlRect.Y - 16 + yoffset && BaseGame.mouseInput.MousePosition.Y < controlRect.Y + 16 + yoffset && Math.Abs(BaseGame.mouseInput.MousePosition.X - (controlRect.X + xoffset)) < AXIS_EXTENT)
            {
                xAxisMouseOver = true;
            }
            else
            {
                xAxisMouseOver = false;
            }
            //mouse not down
            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                // While the button is up, selection follows hover and the grab offset is refreshed
                // every frame, so a drag starts without a jump. Example: X 200 and mouse 205 give
                // offset -5; dragging the mouse to 230 puts X at 225.
                yAxisSelected = yAxisMouseOver;
                xAxisSelected = xAxisMouseOver;
                widgetoffsetPosition.X = controlRect.X - BaseGame.mouseInput.MousePosition.X;
                widgetoffsetPosition.Y = controlRect.Y - BaseGame.mouseInput.MousePosition.Y;
            }
            else if (BaseGame.mouseInput.MouseLeftButtonJustPressed)

            //new selection
            {
                widgetoffsetPosition.X = controlRect.X - BaseGame.mouseInput.MousePosition.X;
                widgetoffsetPosition.Y = controlRect.Y - BaseGame.mouseInput.MousePosition.Y;
                // Only the first widget with a hovered axis on this press becomes active. Every
                // other widget drops its selection, so overlapping widgets do not drag together.
                if (activeWidget == null && (yAxisSelected || xAxisSelected))
                {
                    activeWidget = this;
                }
                else
                {
                    yAxisSelected = false;
                    xAxisSelected = false;
                }
            }
            //mouse is not pressed anymore
            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                yAxisSelected = false;
                xAxisSelected = false;
                if (activeWidget == this) activeWidget = null;
            }

            bool hasChanged = false;
            if (yAxisSelected)
            {
                if (controlRect.Y!=BaseGame.mouseInput.MousePosition.Y + widgetoffsetPosition.Y)
                {
                    controlRect.Y = BaseGame.mouseInput.MousePosition.Y + widgetoffsetPosition.Y;
                    hasChanged = true;
                }
            }
            if (xAxisSelected)
            {
                if (controlRect.X!=BaseGame.mouseInput.MousePosition.X + widgetoffsetPosition.X)
                {
                    controlRect.X = BaseGame.mouseInput.MousePosition.X + widgetoffsetPosition.X;
                    hasChanged = true;
                }
            }
            // setValue fires only when a coordinate actually moved, not on every frame of a held
            // press.
            if (hasChanged)
            {
                setValue?.Invoke(controlRect.Location);
            }
        }

        internal static void ClearActiveWidget()
        {
            activeWidget = null;
        }

        /// <summary>
        /// Moves the corner without calling setValue or changing initialPoint.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
        }
    }
}
