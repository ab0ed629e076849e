/*
 * Implements a labelled row of mutually exclusive option buttons, each 120 pixels wide with a
 * 4-pixel gap. Exactly one button's index is selected at a time. Clicking a button routes through
 * SetSelected, which clamps the index, raises selectedChanged and re-tints every button.
 * initialSelected stores the default that ResetToDefault restores. Moving or resizing the control
 * moves or resizes the buttons with it. An inactive control neither updates nor draws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.GUI
{
    public class GUIControlToggle : GUIControlBase
    {
        public System.Action selectedChanged;

        List<GUIControlButton> toggleOptions = new List<GUIControlButton>();
        /// <summary>
        /// Minimum room left for the label before the first button.
        /// </summary>
        int MIN_TEXT_OFFSET;
        int selectedToggle = 0;
        int initialSelected = 0;

        float UNSELECTED_ALPHA = 0.2f;
        bool includeText = false;

        public GUIControlToggle(Rectangle loc, string name, List<string> options, int textoffset = 100, bool includeText = true)
        {
            this.MIN_TEXT_OFFSET = textoffset;
            this.name = name;
            this.includeText = includeText;
            this.controlRect = new Rectangle(loc.X, loc.Y, loc.Width, loc.Height);
            SetOptions(options);
            SetSelected(0);
        }

        public int GetCurrentOption()
        {
            return this.selectedToggle;
        }

        private void SetOptions(List<string> options)
        {
            this.toggleOptions.Clear();
            // The label area is the larger of the minimum offset and the name width plus 10.
            // Example: offset 100 and name width 60 give 100, so button 2 starts at X + 100 +
            // 2*124. Without text, the buttons start at X.
            int textw = Math.Max(this.MIN_TEXT_OFFSET, BaseGame.GetStringWidth(name) + 10);
            if(this.includeText == false)
            {
                textw = 0;
            }
            for (int i = 0; i < options.Count; i++)
            {
                this.toggleOptions.Add(new GUIControlButton(new Rectangle(this.controlRect.X + textw + i * (120 + 4), this.controlRect.Y, 120, this.controlRect.Height), options[i], TextAlignment.Centre));
                // Every button shares one handler, which finds the clicked button by its position
                // in the list.
                this.toggleOptions[this.toggleOptions.Count - 1].Clicked += GUIControlToggle_Clicked;
            }
        }

        private void GUIControlToggle_Clicked(object sender)
        {
            GUIControlButton controlButton = sender as GUIControlButton;
            if (controlButton != null)
            {
                SetSelected(toggleOptions.IndexOf(controlButton));
            }
        }

        /// <summary>
        /// Clamps only the upper bound: an index past the end selects the last button. Calling the
        /// constructor's SetSelected(0) does not notify anyone, because callers can assign
        /// selectedChanged only after construction. The event fires even when the selection does
        /// not change.
        /// </summary>
        public void SetSelected(int selected)
        {
            if (toggleOptions.Count > 0)
            {
                this.selectedToggle = Math.Min(toggleOptions.Count - 1, selected);
                if (this.selectedChanged != null)
                {
                    this.selectedChanged();
                }
                for (int i = 0; i < this.toggleOptions.Count; i++)
                {
                    // Unselected buttons get a faint tint.
                    this.toggleOptions[i].SetColor((i == selected) ? Color.White : Color.LightGray * UNSELECTED_ALPHA);
                }
            }
        }
        public override void ResetToDefault()
        {
            SetSelected(this.initialSelected);
        }
        public override void SetNewDefault()
        {
            this.initialSelected = selectedToggle;
        }
        public override void Update()
        {
            if (this.Active)
            {
                for (int i = 0; i < this.toggleOptions.Count; i++)
                {
                    this.toggleOptions[i].Update();
                }
            }
        }
        public override void UpdateLocation(int x, int y)
        {
            // Shifts every button by the same offset the control moved, so spacing and label room
            // are preserved.
            Point diff = new Point(x, y) - this.controlRect.Location;
            this.controlRect.X = x;
            this.controlRect.Y = y;
            for (int i = 0; i < this.toggleOptions.Count; i++)
            {
                this.toggleOptions[i].UpdateLocation(this.toggleOptions[i].Location.X + diff.X, this.toggleOptions[i].Location.Y + diff.Y);
            }
        }

        /// <summary>
        /// Buttons keep their widths and take the new height.
        /// </summary>
        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            for (int i = 0; i < this.toggleOptions.Count; i++)
            {
                this.toggleOptions[i].UpdateLocationSize(this.toggleOptions[i].Location.Width, height);
            }
        }
        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            if (!this.Active)
                return;
            for (int i = 0; i < this.toggleOptions.Count; i++)
            {
                // A gold frame, 2 pixels larger on every side, marks the selected button; the
                // others get a dark gray frame.
                game.DrawColoredRectangle(new Rectangle(this.toggleOptions[i].Location.Location + new Point(-2), this.toggleOptions[i].Location.Size + new Point(4, 4)), this.selectedToggle == i ? Color.Gold : Color.DarkGray);
                this.toggleOptions[i].Draw(game, textStyle, font);
            }

            if(includeText)
                game.DrawStyledString(this.name, new Vector2(controlRect.X, controlRect.Center.Y), textStyle, TextAlignment.MiddleLeftJ, font);
            DrawTooltip(game);
        }
    }
}
