/*
 * Holds an integer kept between a minimum and a maximum. Up and down buttons in the right 32
 * pixels change it, as does the mouse wheel while hovered. A step raises ChangedIndex only when
 * the value actually moves, and each button is deactivated at its end of the range. Clicks left of
 * the buttons go to the optional ClickedTextArea and RightClickedTextArea callbacks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    //Creates a UI thing with up and down icons.
    public class GUIControlCounter : GUIControlBase
    {
        public Action ChangedIndex;

        public Action ClickedTextArea;
        public Action RightClickedTextArea;
        GUIControlButton upbutton;
        GUIControlButton downbutton;

        int countervalue;
        int minvalue;
        int maxvalue;
        Vector2 counterlocation;
        int initialValue;
        public int MinValue => minvalue;
        public int MaxValue => maxvalue;

        public int CounterValue => countervalue;

        public GUIControlCounter(Rectangle loc, string text, int initialvalue, int minvalue, int maxvalue)
        {
            initialValue = initialvalue;
            controlRect = loc;
            name = text;
            countervalue = initialvalue;
            // The first rectangles pick the arrow icons from the GUI texture; up fills the top
            // half of the right column and down the bottom half.
            downbutton = new GUIControlButton(new Rectangle(64, 32, 32, 32), new Rectangle(loc.X + loc.Width - 32, loc.Y + loc.Height / 2, 32, loc.Height / 2));
            downbutton.Clicked += HandleDownOptionEvent;
            upbutton = new GUIControlButton(new Rectangle(64, 0, 32, 32), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height / 2));
            upbutton.Clicked += HandleUpOptionEvent;

            this.minvalue = minvalue;
            this.maxvalue = maxvalue;
            // The initial value is taken without clamping to the range, and the buttons' active
            // flags are not set here.
            UpdateLocation(loc.X, loc.Y);
        }

        public override void ResetToDefault()
        {
            countervalue = initialValue;
            upbutton.Active = countervalue != maxvalue;
            downbutton.Active = countervalue != minvalue;
            // Raised even when the value was already at its default.
            IndexChangeEvent();
        }

        public override void SetNewDefault()
        {
            // The current value becomes what ResetToDefault returns to.
            initialValue = countervalue;
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            namelocation = new Vector2(controlRect.X + 10, controlRect.Center.Y - 7);
            // The number is drawn 64 pixels left of the right edge, just left of the button
            // column.
            counterlocation = new Vector2(controlRect.X + controlRect.Width - 32 - 32, controlRect.Center.Y - 10);
            downbutton.UpdateLocation(x + Location.Width - 32, y + Location.Height / 2);
            upbutton.UpdateLocation(x + Location.Width - 32, y);
        }

        public override void Update()
        {
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                mouseover = true;

                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    HandleUpOptionEvent(null);
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    HandleDownOptionEvent(null);
                }
            }
            else
            {
                mouseover = false;
            }

            //Clicked inside
            if (ClickedTextArea != null && BaseGame.mouseInput.mouseLeftClicked && mouseover && BaseGame.mouseInput.MousePosition.X < upbutton.Location.X)
            {
                ClickedTextArea();
            }

            //Right clicked inside
            if (RightClickedTextArea != null && BaseGame.mouseInput.mouseRightClicked && mouseover && BaseGame.mouseInput.MousePosition.X < upbutton.Location.X)
            {
                RightClickedTextArea();
            }

            upbutton.Update();
            downbutton.Update();
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            game.DrawGUITexture(GUIControlMultiChoice.choicerect, controlRect, Color.White);
            upbutton.Draw(game);
            downbutton.Draw(game);
            game.DrawSmallString(name, namelocation, Color.Black);
            game.DrawStyledString(countervalue.ToString(), counterlocation, TextStyleEnum.EDITOR_BODY);
        }

        private void HandleUpOptionEvent(object sender)
        {
            if (countervalue < maxvalue)
            {
                countervalue++;
                IndexChangeEvent();
            }
            // Button states are refreshed even when no step happened. With range 0 to 3 at 2, one
            // press gives 3, raises ChangedIndex and disables up; another press changes nothing.
            if (countervalue == maxvalue) upbutton.Active = false;
            downbutton.Active = true;
        }

        private void HandleDownOptionEvent(object sender)
        {
            if (countervalue > minvalue)
            {
                countervalue--;
                IndexChangeEvent();
            }
            if (countervalue == minvalue) downbutton.Active = false;
            upbutton.Active = true;
        }

        //Trigger when the actual index changed, useful for making sure its within the correct index range.
        public void IndexChangeEvent()
        {
            ChangedIndex?.Invoke();
        }


        /// <summary>
        /// Changing a bound re-clamps the current value through SetValue, which raises no
        /// ChangedIndex even when the value moves.
        /// </summary>
        public void SetMin(int inMinvalue)
        {
            minvalue = inMinvalue;
            SetValue(countervalue);
        }

        public void SetMax(int inMaxvalue)
        {
            maxvalue = inMaxvalue;
            SetValue(countervalue);
        }

        public void SetValue(int newValue)
        {
            // Out-of-range values are pulled to the nearest bound: with range 1 to 10,
            // SetValue(15) stores 10 and disables the up button.
            if (newValue < minvalue)
            {
                countervalue = minvalue;
            }
            else if (newValue > maxvalue)
            {
                countervalue = maxvalue;
            }
            else
            {
                countervalue = newValue;
            }

            //Disable buttons if at min/max
            upbutton.Active = countervalue != maxvalue;
            downbutton.Active = countervalue != minvalue;
        }

        public void SetText(string name)
        {
            this.name = name;
        }
    }
}
