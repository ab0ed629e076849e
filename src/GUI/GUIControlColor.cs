/*
 * Edits a colour with red, green, blue and alpha sliders, each bound to an integer variable from 0
 * to 255, and shows a swatch with its hex value beside them. Slider changes, Reset and Ctrl+V
 * paste all end in ChangedColor, while SetColor on its own updates the sliders without raising it.
 * The Reset button takes input and is drawn only while the current colour differs from the one
 * given to the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class GUIControlColor : GUIControlBase
    {

        //Change in color
        public Action ChangedColor;


        GUIControlSlider RedSlider;
        GUIControlSlider BlueSlider;
        GUIControlSlider GreenSlider;
        GUIControlSlider AlphaSlider;

        IntVariable redVariable;
        IntVariable blueVariable;
        IntVariable greenVariable;
        IntVariable alphaVariable;

        GUIControlButton reset;

        Color DefaultColor;

        static int SLIDER_GAP = 20;

        public GUIControlColor(Rectangle area, string text, Color defaultCol)
        {

            DefaultColor = defaultCol;
            // The sliders start at opaque green rather than at defaultCol; a caller shows another
            // colour through SetColor.
            redVariable = new IntVariable(0, 0, 255, 1, "R {0}");
            blueVariable = new IntVariable(0, 0, 255, 1, "B {0}");
            greenVariable = new IntVariable(255, 0, 255, 1, "G {0}");
            alphaVariable = new IntVariable(255, 0, 255, 1, "A {0}");

            // Rows sit SLIDER_GAP apart below the title, in the order red, green, blue, alpha,
            // each 6 pixels high.
            RedSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + SLIDER_GAP, area.Width, 6), 15, "Red", redVariable, false) { FilledColor = Color.Red };
            GreenSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + SLIDER_GAP * 2, area.Width, 6), 15, "Green", greenVariable, false) { FilledColor = Color.Green };
            BlueSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + SLIDER_GAP * 3, area.Width, 6), 15, "Blue", blueVariable, false) { FilledColor = Color.Blue };
            AlphaSlider = new GUIControlSlider(new Rectangle(area.X, area.Y + SLIDER_GAP * 4, area.Width, 6), 15, "Alpha", alphaVariable, false) { FilledColor = Color.White };
            reset = new GUIControlButton(GUIControlBase.LOOP, new Rectangle(area.Right - 20, area.Y, 20, 20), "Reset");
            reset.Clicked += Reset_Clicked;
            RedSlider.ValueChanged += ValueChanged;
            BlueSlider.ValueChanged += ValueChanged;
            GreenSlider.ValueChanged += ValueChanged;
            AlphaSlider.ValueChanged += ValueChanged;

            controlRect = area;
            //Add on to height
            controlRect.Height = AlphaSlider.Location.Bottom - area.Y;
            name = text;
        }

        private void Reset_Clicked(object sender)
        {
            // SetColor raises no event, so the reset notifies listeners itself.
            SetColor(DefaultColor);
            ValueChanged();
        }

        public void SetColor(Color color)
        {
            redVariable.Value = color.R;
            blueVariable.Value = color.B;
            greenVariable.Value = color.G;
            alphaVariable.Value = color.A;
            // Passing each variable back to its slider makes the slider take up the new value.
            RedSlider.SetVariable(redVariable);
            BlueSlider.SetVariable(blueVariable);
            GreenSlider.SetVariable(greenVariable);
            AlphaSlider.SetVariable(alphaVariable);
        }


        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public void ValueChanged()
        {
            ChangedColor?.Invoke();
        }


        public Color GetColor()
        {
            return new Color(redVariable.Value, greenVariable.Value, blueVariable.Value, alphaVariable.Value);
        }

        public override void Update()
        {
            RedSlider.Update();
            BlueSlider.Update();
            GreenSlider.Update();
            AlphaSlider.Update();
            // Hiding the button at the default colour also stops it from receiving clicks there.
            if (DefaultColor.B != blueVariable.Value || DefaultColor.R != redVariable.Value || DefaultColor.G != greenVariable.Value || DefaultColor.A != alphaVariable.Value)
            {
                reset.Update();
            }

            // Pasting works only while the mouse is over the control. Clipboard text is parsed as
            // a hex colour only when it is exactly six characters long; other lengths are ignored.
            if (BaseGame.WasKeyPressed_Old(Keys.V) && BaseGame.IsCtrlDown(false))
            {
                if (controlRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    string clipboardContents = GameStateEnterName.clipboard.GetClipboardContents();
                    if (clipboardContents.Length == 6)
                    {
                        Color col = UtilityFunctions.ParseColorFromHex(clipboardContents);
                        SetColor(col);
                        ValueChanged();
                    }
                }
            }
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            game.DrawSmallString(name, controlRect.Location.ToVector2() + new Vector2(15, 0), Color.White);
            // The swatch is a 128-pixel square 5 pixels right of the control, with the hex text
            // near its bottom.
            game.DrawColoredRectangle(new Rectangle(controlRect.Right + 5, controlRect.Y, 128, 128), new Color(redVariable.Value, greenVariable.Value, blueVariable.Value, alphaVariable.Value));
            game.DrawString(UtilityFunctions.GetColorHexValue(new Color(redVariable.Value, greenVariable.Value, blueVariable.Value, alphaVariable.Value)), new Vector2(controlRect.Right + 5, controlRect.Y + 100), Color.Black);

            // The red, green and blue tracks are each drawn as 40 strips that vary only that
            // channel and keep the others at their current values. On a 200-pixel track each strip
            // is 5 pixels wide, and strip 20 uses 20 * 255 / 40 = 127. Alpha gets no strips, and
            // the sliders are drawn over them.
            int dividecount = 40;
            for (int a = 0; a < dividecount; a++)
            {
                game.DrawColoredRectangle(new Rectangle(RedSlider.Location.X + a * RedSlider.Location.Width / dividecount, RedSlider.Location.Y, RedSlider.Location.Width / dividecount, 16), new Color(a * 255 / dividecount, greenVariable.Value, blueVariable.Value, alphaVariable.Value));
                game.DrawColoredRectangle(new Rectangle(BlueSlider.Location.X + a * BlueSlider.Location.Width / dividecount, BlueSlider.Location.Y, BlueSlider.Location.Width / dividecount, 16), new Color(redVariable.Value, greenVariable.Value, a * 255 / dividecount, alphaVariable.Value));
                game.DrawColoredRectangle(new Rectangle(GreenSlider.Location.X + a * GreenSlider.Location.Width / dividecount, GreenSlider.Location.Y, GreenSlider.Location.Width / dividecount, 16), new Color(redVariable.Value, a * 255 / dividecount, blueVariable.Value, alphaVariable.Value));
            }


            RedSlider.Draw(game);
            BlueSlider.Draw(game);
            GreenSlider.Draw(game);
            AlphaSlider.Draw(game);
            if (DefaultColor.B != blueVariable.Value || DefaultColor.R != redVariable.Value || DefaultColor.G != greenVariable.Value || DefaultColor.A != alphaVariable.Value)
            {
                reset.Draw(game);
            }
        }
        public override void UpdateLocation(int x, int y)
        {
            RedSlider.UpdateLocation(x, y + SLIDER_GAP);
            // Blue goes at three gaps and green at two, matching the constructor's order.
            BlueSlider.UpdateLocation(x, y + SLIDER_GAP * 3);
            GreenSlider.UpdateLocation(x, y + SLIDER_GAP * 2);
            AlphaSlider.UpdateLocation(x, y + SLIDER_GAP * 4);
            reset.UpdateLocation(controlRect.Right - 20, y);
            controlRect.Y = y;
        }

        public override int GetHeight()
        {
            // Layout height is a fixed five gaps, 100 pixels. This is separate from
            // controlRect.Height, which ends at the alpha slider's bottom.
            return SLIDER_GAP * 5;
        }
    }
}
