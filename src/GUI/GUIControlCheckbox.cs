/*
 * Labelled checkbox that holds a boolean and pushes it out to a caller-supplied setter. A left
 * click inside the square box, while the control is active, flips the value and then raises
 * EnabledChanged and then the setter. The Checked property, SilentSet and ResetToDefault change
 * the value with different notifications. The box is a square as tall as the control, at its left
 * edge, and is rebuilt when the control moves or resizes. A stored default lets callers revert
 * edits or accept them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI
{
    public class GUIControlCheckbox : GUIControlBase
    {
        /// <summary>
        /// When true, the control is framed with a UI_Border and the label sits near the centre;
        /// when false, the control is filled with backColor and the label follows the box.
        /// </summary>
        private bool UseBorder;

        private bool isChecked;

        /// <summary>
        /// Ticked-box image taken from the GUI texture when the sprite list is too short to use.
        /// </summary>
        public static Rectangle checkboxenabledrect = new Rectangle(96, 0, 32, 32);
        public static Rectangle checkboxdisabledrect = new Rectangle(96, 32, 32, 32);

        /// <summary>
        /// Hit and draw area of the box: a square with side controlRect.Height at the control's
        /// left edge.
        /// </summary>
        private Rectangle checkbox;

        private Color backColor;

        public System.Action EnabledChanged;

        /// <summary>
        /// Receives the new value after a click, after ResetToDefault, or after a SilentSet that
        /// triggers actions; the Checked setter does not call it.
        /// </summary>
        private System.Action<bool> SetValue;

        /// <summary>
        /// The value ResetToDefault returns to; SetNewDefault replaces it with the current value.
        /// </summary>
        private bool initialValue;

        /// <summary>
        /// Setting Checked notifies EnabledChanged only, and does so even when the value does not
        /// change.
        /// </summary>
        public bool Checked { get => isChecked; set { isChecked = value; if (EnabledChanged != null) { EnabledChanged(); } } }

        public GUIControlCheckbox(Rectangle loc, string text, bool initialstate, bool UseBorder, Color inBackColor, System.Action<bool> setValue)
        {
            initialValue = initialstate;
            controlRect = new Rectangle(loc.X, loc.Y, loc.Width, loc.Height);
            name = text;
            isChecked = initialstate;
            this.UseBorder = UseBorder;
            backColor = inBackColor;
            SetValue = setValue;
            UpdateLocation(loc.X, loc.Y);
        }

        /// <summary>
        /// Fires both notifications even when the value was already at the default.
        /// </summary>
        public override void ResetToDefault()
        {
            isChecked = initialValue;
            EnabledChanged?.Invoke();
            SetValue?.Invoke(isChecked);
        }

        public override void SetNewDefault()
        {
            initialValue = isChecked;
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            UpdateNameLocation();
            // The square is rebuilt after the move so it follows the control.
            checkbox = new Rectangle(controlRect.X, controlRect.Y, controlRect.Height, controlRect.Height);
        }

        /// <summary>
        /// Without a border, the label starts 5 pixels right of the square and a quarter of the
        /// height down; a control at (10, 10) sized 200 by 40 gives (55, 20). With a border, the
        /// label sits near the centre, offset right by half the height less 5.
        /// </summary>
        private void UpdateNameLocation()
        {
            if (!UseBorder)
                namelocation = new Vector2(controlRect.X + controlRect.Height + 5, controlRect.Y + (controlRect.Height / 4));
            else
                namelocation = new Vector2(controlRect.Center.X + (controlRect.Height / 2) - 5, controlRect.Center.Y);
        }

        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            UpdateNameLocation();
            // Keeps the box square at the new height; its X and Y come from UpdateLocation, which
            // UpdatePosition calls after this.
            checkbox.Size = new Point(height);
        }

        /// <summary>
        /// Only the square is clickable, not the label or the rest of controlRect.
        /// </summary>
        public override void Update()
        {
            if (BaseGame.mouseInput.MousePosition.Intersects(checkbox))
            {
                mouseover = true;
                if (BaseGame.mouseInput.mouseLeftClicked && active)
                {
                    isChecked = !isChecked;
                    EnabledChanged?.Invoke();
                    SetValue?.Invoke(isChecked);
                }
            }
            else
            {
                mouseover = false;
            }
        }

        /// <summary>
        /// Sets the value without notifying anyone, unless andTriggerAction is true; in that case
        /// it fires the same pair of notifications as a click.
        /// </summary>
        public void SilentSet(bool newState, bool andTriggerAction = false)
        {
            isChecked = newState;
            if (andTriggerAction)
            {
                EnabledChanged?.Invoke();
                SetValue?.Invoke(isChecked);
            }
        }

        /// <summary>
        /// Draws the frame or fill, then the box, then the label and tooltip, so later parts paint
        /// over earlier ones.
        /// </summary>
        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            if (UseBorder)
            {
                UI_Border b = new UI_Border(controlRect, Color.SaddleBrown);
                b.Draw(game);
            }
            else
            {
                game.DrawColoredRectangle(controlRect, backColor);
            }
            // Requiring more than 5092 entries makes both fixed indexes valid; hovering lightens
            // the box from light grey to white.
            if (BaseGame.allSprites != null && BaseGame.allSprites.sprites.Count > 5092)
            {
                // When the sprite list holds them the box is drawn from fixed sprite indexes;
                // otherwise it is drawn from the GUI texture sheet.
                game.DrawSprite(BaseGame.allSprites.sprites[5092], checkbox, mouseover ? Color.White : new Color(230, 230, 230));
                if (isChecked)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[5090], checkbox, Color.White);
                }
            }
            else
            {
                // In the texture fallback, a checked box is the texture image and an unchecked one
                // is a plain square with a 2-pixel black outline; both turn gold on hover.
                if (isChecked)
                {
                    game.DrawGUITexture(checkboxenabledrect, checkbox, mouseover ? Color.Gold : Color.White);
                }
                else
                {
                    game.DrawColoredRectangle(checkbox, mouseover ? Color.Gold : Color.White);
                    game.DrawRectOutline(Color.Black, checkbox, 2);
                }
            }
            if (!string.IsNullOrEmpty(name))
            {
                if ((font == null) && (textStyle == TextStyleEnum.BODY))
                {
                    game.DrawSmallString(name, namelocation, Color.Black);
                }
                else
                {
                    // Styled labels align MiddleLeftJ when a border is drawn and MiddleRightJ when
                    // it is not.
                    game.DrawStyledString(name, namelocation, textStyle, UseBorder ? TextAlignment.MiddleLeftJ : TextAlignment.MiddleRightJ, font, 0, 1.0f);
                }
            }
            // Drawn last so the tooltip sits on top of the box and label.
            DrawTooltip(game);
        }
    }
}
