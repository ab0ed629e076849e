/*
 * Combines a dropdown with left and right arrow buttons that step its selection one option back or
 * forward by unfiltered index. The buttons' Active flags are recomputed after each arrow step and
 * each successful SetChoice, disabling the left arrow at index 0 and the right arrow at the last
 * option. Selections made in the dropdown's own list reach ChoiceChanged through DropdownChanged,
 * while arrow steps and SetChoice raise it from UpdateActiveButtons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MonoProtoFramework.GUI
{
    public class GUIControlMultiChoice : GUIControlBase
    {
        private GUIControlButton leftbutton;
        private GUIControlButton rightbutton;
        private GUIControlDropdown dropdown;
        public int Index => dropdown.CurrentIndex;
        public GUIControlDropdown Dropdown => dropdown;
        public string CurrentOption => dropdown.CurrentOption;
        public Action<int> ChoiceChanged;

        /// <summary>
        /// Static, so shared by every instance; passed with controlRect to DrawGUITexture in Draw
        /// to paint the background.
        /// </summary>
        public static Rectangle choicerect = new Rectangle(128, 0, 496, 64);

        /// <summary>
        /// Based on the dropdown's visible option count.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return dropdown.OptionCount - 1;
            }
        }

        public GUIControlMultiChoice(Rectangle loc, string text, string[] choices, int initialchoice)
        {
            controlRect = loc;
            name = text;
            namelocation = new Vector2(loc.X + loc.Width / 4, loc.Y + loc.Height / 3);

            leftbutton = new GUIControlButton(new Rectangle(0, 0, 32, 64), new Rectangle(loc.X, loc.Y, 32, loc.Height));
            leftbutton.Clicked += HandleLeftOptionEvent;

            rightbutton = new GUIControlButton(new Rectangle(32, 0, 32, 64), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height));
            rightbutton.Clicked += HandleRightOptionEvent;

            // The dropdown fills the gap between the two 32-pixel buttons, clamps initialchoice to
            // the last option, and opens a list up to 500 pixels tall.
            dropdown = new GUIControlDropdown(new Rectangle(loc.X + 32, loc.Y, loc.Width - (leftbutton.Location.Width * 2), loc.Height),
                text,
                choices,
                Math.Min(choices.Length - 1, initialchoice),
                overrideHeight: 500);

            dropdown.ChangedIndex = DropdownChanged;

            // Sets the initial button states; ChoiceChanged is still null here, so no event
            // reaches callers.
            UpdateActiveButtons();
        }

        private void DropdownChanged(int newvalue)
        {
            ChoiceChanged?.Invoke(newvalue);
        }

        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public override void UpdateLocation(int x, int y)
        {
            this.controlRect.X = x;
            this.controlRect.Y = y;

            this.leftbutton.UpdateLocation(x, y);
            this.rightbutton.UpdateLocation(this.controlRect.Right - 32, y);
            // Placed after the left button moves, since its x is read from that button's new right
            // edge.
            this.dropdown.UpdateLocation(leftbutton.Location.Right, y);

            namelocation.X = x + this.controlRect.Width / 4;
            namelocation.Y = y + this.controlRect.Height / 3;
        }

        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            // The dropdown takes the width left after both buttons and keeps its own height.
            dropdown.UpdateLocationSize(width - (leftbutton.Location.Width * 2), dropdown.Location.Height);
        }

        public override void Update()
        {
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                this.mouseover = true;
            }
            else
            {
                this.mouseover = false;
            }

            this.leftbutton.Update();
            this.rightbutton.Update();
            this.dropdown.Update();
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            game.DrawGUITexture(choicerect, this.controlRect, Color.White);
            leftbutton.Draw(game, TextStyleEnum.BODY, null);
            rightbutton.Draw(game, TextStyleEnum.BODY, null);
            dropdown.Draw(game, TextStyleEnum.BODY, null);
        }
        public void HandleLeftOptionEvent(object sender)
        {
            // Steps by unfiltered index; if that option is filtered out or does not exist,
            // SetCurrentOption returns false and the selection stays, yet ChoiceChanged still
            // fires from UpdateActiveButtons. Arrow steps do not raise the dropdown's ChangedIndex
            // or setValue.
            dropdown.SetCurrentOption(dropdown.CurrentIndex - 1);
            UpdateActiveButtons();
        }

        public void HandleRightOptionEvent(object sender)
        {
            dropdown.SetCurrentOption(dropdown.CurrentIndex + 1);
            UpdateActiveButtons();
        }

        /// <summary>
        /// Selects by unfiltered index; button states and ChoiceChanged are updated only when the
        /// option was found in the visible list.
        /// </summary>
        public void SetChoice(int newindex)
        {
            if (dropdown.SetCurrentOption(newindex))
            {
                UpdateActiveButtons();
            }
        }

        private void UpdateActiveButtons()
        {
            leftbutton.Active = this.dropdown.CurrentIndex != 0;
            rightbutton.Active = !(this.dropdown.CurrentIndex == this.MaxValue);

            ChoiceChanged?.Invoke(dropdown.CurrentIndex);
        }

        /// <summary>
        /// Same as the index overload, but matches the option text exactly.
        /// </summary>
        internal void SetChoice(string newchoice)
        {
            if (dropdown.SetCurrentOption(newchoice))
            {
                UpdateActiveButtons();
            }
        }
    }
}
