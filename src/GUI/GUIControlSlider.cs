/*
 * Implements a horizontal slider that displays and edits a VariableBase value as a fraction of a
 * bar. Each Update first moves the handle to match the variable's current percent. It then handles
 * mouse dragging, keyboard steps and Shift+scroll steps. Every change goes through
 * HandleValueChange, which fires ValueChanged and then the setter that matches the variable's
 * type. Draw shows one of three bar styles (a bordered box, a sprite, or a two-colour bar), then
 * the handle, the value text and the centred name. Both the hit area and the handle's vertical
 * placement are derived from yoffset and xoffset, so they are recomputed whenever the location or
 * size changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework.GUI
{
    public class GUIControlSlider : GUIControlBase
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler Clicked;

        /// <summary>
        /// Called with no arguments on every value change, before any type-specific setter.
        /// </summary>
        public System.Action ValueChanged;

        public static Rectangle sliderrect = new Rectangle(0, 64, 16, 64);
        public static Rectangle buttonrect = new Rectangle(64, 64, 448, 64);
        public static int RECOMMENDED_SLIDER_HEIGHT = 10;
        public static int RECOMMENDED_SLIDER_WIDTH = 250;
        private Rectangle sourcerect = buttonrect;
        /// <summary>
        /// Handle rectangle, 4 wide. Its X is the bar position for the current value minus xoffset,
        /// so the handle's centre sits on that value.
        /// </summary>
        private Rectangle sliderpos = new Rectangle(0, 0, 4, 32);

        VariableBase variable;
        int mousestartingposx = -1;
        bool mousemovingslider = false;
        /// <summary>
        /// Bar rectangle grown by xoffset on each side and by yoffset above and below, so the mouse
        /// still counts as over the slider when it is over the handle's overhang.
        /// </summary>
        Rectangle mouseOverArea = new Rectangle();
        /// <summary>
        /// Half the handle width, used to centre the handle on the value position; with the default
        /// width of 4 this is 2.
        /// </summary>
        public int xoffset { get { return sliderpos.Width / 2; } }
        /// <summary>
        /// Half the amount by which the handle is taller than the bar. This value is overwritten by
        /// the constructor and by UpdateLocationSize.
        /// </summary>
        public int yoffset = 15;
        private bool UseBorder = false;
        private int spriteIdx = -1;
        private bool isExpanded = false;
        TextAlignment alignment = TextAlignment.TopLeftJ;
        /// <summary>
        /// At most one of these three setters is used, and only when the variable is of the
        /// matching type; see HandleValueChange.
        /// </summary>
        Action<int> setValue;
        Action<double> setDoubleValue;
        Action<float> setFloatValue;

        /// <summary>
        /// When its width is positive, this replaces controlRect as the range the handle travels
        /// over.
        /// </summary>
        public Rectangle SliderArea = new Rectangle();
        public Color FilledColor = Color.Gold;

        public override int GetHeight() 
        {
            return sliderpos.Height+10;
        }
        public override int GetWidth()
        {
            return base.GetWidth() + 200;
        }

        /// <summary>
        /// Example: a bar 10 high with a 32-high handle gives yoffset (32-10)/2 = 11, so the handle
        /// starts 11 pixels above the bar and centres on it vertically.
        /// </summary>
        public GUIControlSlider(Rectangle loc, int sliderheight, string text, VariableBase variable, bool UseBorder)
        {
            this.UseBorder = UseBorder;
            this.controlRect = loc;
            this.name = text;
            this.variable = variable;
            this.sliderpos.Height = sliderheight;
            yoffset = (sliderheight - loc.Height) / 2;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        /// <summary>
        /// These typed constructors run the base constructor first, which calls UpdateLocation
        /// before the alignment is stored. They call UpdateLocation again so the text position
        /// reflects the alignment.
        /// </summary>
        public GUIControlSlider(Rectangle loc, int sliderheight, string text, IntVariable variable, bool UseBorder, TextAlignment alignment, System.Action<int> setValue)
            : this(loc, sliderheight, text, variable, UseBorder)
        {
            this.setValue = setValue;
            this.alignment = alignment;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        public GUIControlSlider(Rectangle loc, int sliderheight, string text, DoubleVariable variable, bool UseBorder, TextAlignment alignment, Action<double> setValue)
            : this(loc, sliderheight, text, variable, UseBorder)
        {
            this.setDoubleValue = setValue;
            this.alignment = alignment;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        public GUIControlSlider(Rectangle loc, int sliderheight, string text, FloatVariable variable, bool UseBorder, TextAlignment alignment, Action<float> setValue)
            : this(loc, sliderheight, text, variable, UseBorder)
        {
            this.setFloatValue = setValue;
            this.alignment = alignment;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        public override void ResetToDefault()
        {
            this.variable.ResetToDefault();
            // The value changed, so listeners and setters are notified just as they are after a
            // user edit.
            HandleValueChange();
        }
        public override void SetNewDefault()
        {
            this.variable.SetNewDefault();
        }
        public void SetVariable(VariableBase var)
        {
            this.variable = var;
            updateSliderX();
        }
        public void SetTextAlignment(TextAlignment alignment)
        {
            this.alignment = alignment;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        /// <summary>
        /// Recomputes the hover area, the handle position and the value-text position from the new
        /// top-left corner. The result depends on the current xoffset, yoffset, UseBorder,
        /// spriteIdx and alignment.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            mouseOverArea.X = x - xoffset;
            mouseOverArea.Y = y - yoffset;
            mouseOverArea.Width = controlRect.Width + (2 * xoffset);
            mouseOverArea.Height = controlRect.Height + (2 * yoffset);

            updateSliderX();

            sliderpos.Y = controlRect.Y - yoffset;
            // With a border or a sprite, the value text is centred on the control. Otherwise it
            // sits 8 pixels to the right of the bar.
            if (UseBorder || spriteIdx != -1)
            {
                namelocation.X = controlRect.Center.X;
                namelocation.Y = controlRect.Center.Y;
            }
            else
            {
                namelocation.X = controlRect.X + controlRect.Width + 8;
                namelocation.Y = controlRect.Y-yoffset;
            }

            // The right-justified alignments override only X, putting the text end 10 pixels left
            // of the bar.
            if (alignment == TextAlignment.MiddleRightJ || alignment == TextAlignment.BottomRightJ)
            {
                namelocation.X = controlRect.X - 10;
            }
        }
        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            // Makes the handle 2 pixels taller than the requested height and recentres it
            // vertically. UpdateLocation then rebuilds the hover area with the new yoffset.
            sliderpos.Height = height + 2;
            yoffset = (sliderpos.Height - controlRect.Height) / 2;
            UpdateLocation(controlRect.X, controlRect.Y);
        }
        public override void Update()
        {
            // Resyncing the handle first means a value changed elsewhere shows up before any input
            // is applied this frame.
            updateSliderX();
            if (mouseOverArea.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = true;
                if (BaseGame.mouseInput.mouseLeftClicked && active)
                {
                    if (Clicked != null)
                    {
                        Clicked(this, new EventArgs());
                    }
                }
            }
            else
            {
                mouseover = false;
            }

            // A press that starts over the slider begins a drag and records the mouse X.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && mouseover)
            {
                mousestartingposx = BaseGame.mouseInput.MousePosition.X;
                mousemovingslider = true;
            }
            else
            {
                // The drag continues only while the left button was held both this frame and last
                // frame, or while gamepad A is down. Otherwise the drag ends and step input is
                // checked.
                if (mousemovingslider && ((BaseGame.mouseInput.mouseLeftPressed&&BaseGame.mouseInput.mouseLeftPressedLastFrame)||BaseGame.currentGamePadState.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.A)))
                {
                    // The start-X terms cancel, so this is mouse X minus xoffset: the handle
                    // centres on the cursor. Example: area X 100, width 250, mouse X 300 gives
                    // sliderpos.X 298.
                    sliderpos.X = mousestartingposx-this.xoffset + (BaseGame.mouseInput.MousePosition.X - mousestartingposx);
                    // Clamps the handle so its centre stays between the area's left edge and its
                    // right edge.
                    if (sliderpos.X < GetSliderArea().X-this.xoffset)
                        sliderpos.X = GetSliderArea().X-this.xoffset;
                    else if (sliderpos.X > GetSliderArea().X-this.xoffset + GetSliderArea().Width)
                        sliderpos.X = GetSliderArea().X-this.xoffset + GetSliderArea().Width;

                    // Continuing the example: (298 - (100 - 2)) / 250 = 0.8, so the variable is
                    // set to 80 percent.
                    double percent = (double)(sliderpos.X - (GetSliderArea().X - this.xoffset)) / (double)GetSliderArea().Width;
                    variable.SetPercent(percent);
                    HandleValueChange();
                }
                else
                {
                    mousemovingslider = false;
                    if (mouseover)
                    {
                        // The comma and A keys, or Shift plus scrolling down, step the value down
                        // once. The period and D keys, or Shift plus scrolling up, step it up
                        // once.
                        if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemComma,false) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.A,false)
                            || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                        {
                            variable.DecNormal();
                            HandleValueChange();
                            // Clears the scroll delta so the same wheel movement does not also
                            // step another control or repeat.
                            BaseGame.mouseInput.ResetScrollWheel();
                        }
                        if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemPeriod,false) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.D,false)
                             || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                        {
                            variable.IncNormal();
                            HandleValueChange();
                            BaseGame.mouseInput.ResetScrollWheel();
                        }
                    }
                }
            }
        }
        public void SetVariableValue(int value)
        {
            if (this.variable!=null && this.variable is IntVariable)
            {
                ((IntVariable)this.variable).Value = value;
            }
        }
        public int GetVariableValue()
        {
            // Returns -1 when there is no variable or it is not an IntVariable.
            if (this.variable != null && this.variable is IntVariable)
            {
                return ((IntVariable)this.variable).Value;
            }
            return -1;
	    }
        private void HandleValueChange()
        {
            if (ValueChanged!=null)
            {
                ValueChanged();
            }
            // Only the setter whose type matches the variable's runtime type is invoked; the
            // others are skipped.
            if(setValue!=null && variable is IntVariable)
            {
                setValue(((IntVariable)variable).Value);
            }
            if (setDoubleValue != null && variable is DoubleVariable)
            {
                setDoubleValue(((DoubleVariable)variable).Value);
            }
            if (setFloatValue != null && variable is FloatVariable)
            {
                setFloatValue(((FloatVariable)variable).Value);
            }
        }

        /// <summary>
        /// Clears UseBorder but does not move the value text; namelocation changes only on the next
        /// UpdateLocation.
        /// </summary>
        public void SetSprite(int insprite, bool expandedsprite) {
            this.spriteIdx = insprite;
            this.isExpanded = expandedsprite;
            this.UseBorder = false;
        }

        private void updateSliderX() {
            // Example: area X 100, width 250, percent 0.4 gives 100 - 2 + 100 = 198, so the handle
            // centre is at 200.
            sliderpos.X = GetSliderArea().X-this.xoffset + (int)(variable.GetPercent() * GetSliderArea().Width);
        }
        private Rectangle GetSliderArea() {
            return SliderArea.Width > 0 ? SliderArea : controlRect;
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            Color bordercolor = Color.Gray;
            if (active)
            {
                if (mouseover)
                {
                    bordercolor = Color.Orange;
                }
                else
                {
                    bordercolor = Color.SaddleBrown;
                }
            }

            if (UseBorder)
            {
                UI_Border border = new UI_Border(this.controlRect, bordercolor);
                border.Draw(game);
            } else {
                if (spriteIdx == -1) {
                    // Two-colour bar: FilledColor runs from the bar's left edge to the handle, and
                    // the rest is dark gray under the mouse and black otherwise.
                    game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, sliderpos.X - controlRect.X, controlRect.Height), FilledColor);
                    game.DrawColoredRectangle(new Rectangle(sliderpos.X, controlRect.Y, controlRect.Right - sliderpos.X, controlRect.Height), controlRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.DarkGray : Color.Black);
                } else {
                    if (!isExpanded) {
                        game.DrawSprite(BaseGame.allSprites.sprites[spriteIdx], controlRect, bordercolor);
                    } else {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), controlRect, bordercolor);
                    }
                }
            }

            if (spriteIdx == -1) {
                // Circle texture centred horizontally on the handle's X and vertically on the
                // handle's centre. It is white while dragging, light gray when hovered and dark
                // gray otherwise.
                Rectangle circlerect = new Rectangle(sliderpos.Location.X - UI_CIRCLE.Width / 2, sliderpos.Center.Y - UI_CIRCLE.Width / 2, UI_CIRCLE.Width, UI_CIRCLE.Width);
                game.DrawGUITexture(UI_CIRCLE, circlerect, mousemovingslider ? Color.White : circlerect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.LightGray : Color.DarkGray);
            } else {
                game.DrawColoredRectangle(sliderpos, mousemovingslider ? Color.White : Color.LightGray);
            }

            // The default style and font draw the value outlined. TopLeftJ maps to the default
            // alignment.
            if (font == null && textStyle == TextStyleEnum.BODY)
            {
                if (alignment == TextAlignment.TopLeftJ)
                    game.DrawStyledString(variable.GetStringToDraw(), namelocation, TextStyleEnum.OUTLINED, TextAlignment.Default);
                else
                {
                    game.DrawStyledString(variable.GetStringToDraw(), namelocation, TextStyleEnum.OUTLINED, alignment);
                }
            }
            else
            {
                game.DrawStyledString(variable.GetStringToDraw(), namelocation, textStyle, spriteIdx == -1 ? TextAlignment.Default : TextAlignment.MiddleRightJ);
            }
            game.DrawStyledString(name, new Vector2(controlRect.Center.X, controlRect.Center.Y), TextStyleEnum.SMALL_OUTLINED, TextAlignment.Centre);
            DrawTooltip(game);
        }

        #region LEGACY/OLD CODE
        /// <summary>
        /// Returns the same text that Draw shows for the value.
        /// </summary>
        public string GetValue()
        {
            return variable.GetStringToDraw();
        }


        /// <summary>
        /// Only the sign of amount matters: any positive amount makes one step up, any negative
        /// amount makes one step down, and zero does nothing and notifies no one.
        /// </summary>
        public void AdjustValue(int amount)
        {
            if (amount > 0)
            {
                variable.IncNormal();
            }
            else if (amount < 0)
            {
                variable.DecNormal();
            }

            if (amount != 0)
            {
                HandleValueChange();
            }
        }
        public VariableBase GetVariable()
        {
            return variable;
        }
        #endregion
    }
}
