/*
 * Holds a positioned text hint that is saved and loaded as a pipe-separated line and drawn as
 * either a gamepad or a keyboard prompt. ParseLine reads the scaled position and text and then
 * recomputes the pixel position, and both Draw overloads place the indicator there. ToString
 * writes the fields back in the order ParseLine reads them.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class UIElementControlHint : UIElementSetting
    {
        public string Text;

        public UIElementControlHint() : base() { }
        
        public UIElementControlHint(ElementUsage elementType)
        {
            element = elementType;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Fields are Name, x percent, y percent and Text, in the order ParseLine reads them
            // back from indices 0 to 3.
            builder.Append(Name + "|" + scaledPosition.X + "|" + scaledPosition.Y + "|" + Text);
            return builder.ToString();
        }

        public override void ParseLine(string line)
        {

            // An empty line resets only the position, and Text keeps its previous value.
            if (string.IsNullOrEmpty(line))
            {
                scaledPosition = Vector2.Zero;
            }
            else
            {
                var values = line.Split('|');

                scaledPosition = new Vector2(values[1].ParseFloat(), values[2].ParseFloat());
                Text = values[3];
            }

            CalculateOnScreenPosition();
        }

        public bool Draw(BaseGame game, int gamepadSprite, Keys keyboardShortcut, Buttons buttonToPress)
        { 
            // With no Text nothing is drawn and false is returned; in controller mode the result
            // is also false, so only the keyboard branch can return true.
            if(Text != null)
            {
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawNewControlIndicator(game, Text, gamepadSprite, OnScreenPosition, BaseGame.currentGamePadState.IsButtonDown(buttonToPress));
                }
                else
                {
                    return UI_Helpers.DrawNewControlIndicatorIsMouseOver(game, Text, keyboardShortcut == Keys.Escape ? "Esc" : keyboardShortcut.ToString(), OnScreenPosition);
                }
            }
            return false;
        }
        public bool Draw(BaseGame game, int gamepadSprite, string keyboardShortcut, Buttons buttonToPress)
        {
            if (Text != null)
            {
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawNewControlIndicator(game, Text, gamepadSprite, OnScreenPosition, BaseGame.currentGamePadState.IsButtonDown(buttonToPress));
                }
                else
                {
                    return UI_Helpers.DrawNewControlIndicatorIsMouseOver(game, Text, keyboardShortcut.ToString(), OnScreenPosition);
                }
            }
            return false;
        }
    }
}
