/*
 * Positioned text label with a style, an alignment and a maximum line width, stored as a
 * pipe-separated line. Editing reuses the base point dragging and adds keys that step the style
 * and alignment through their enums with wraparound. Draw renders the text at the computed pixel
 * position.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class UIElementText : UIElementSetting
    {
        public string Text;

        public TextStyleEnum textStyle = TextStyleEnum.OUTLINED;
        public TextAlignment alignment = TextAlignment.Default;
        public int MaxLineWidth = 0;

        public UIElementText() : base() { }

        public UIElementText(ElementUsage elementType)
        {
            element = elementType;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Seven fields in the order ParseLine expects: name, x, y, text, style and alignment
            // as ints, then MaxLineWidth.
            builder.Append(Name + "|" + scaledPosition.X + "|" + scaledPosition.Y + "|" + Text + "|" + (int)textStyle + "|" + ((int)alignment)+ "|" + MaxLineWidth);
            return builder.ToString();
        }

        public override void ParseLine(string line)
        {

            if (string.IsNullOrEmpty(line)) 
            {
                scaledPosition = Vector2.Zero;
            }
            else
            {
                // Indices 1 to 6 are read, so the line is expected to carry the full ToString
                // layout.
                var values = line.Split('|');

                scaledPosition = new Vector2(values[1].ParseFloat(), values[2].ParseFloat());
                Text = values[3];

                textStyle = (TextStyleEnum)values[4].ParseInt();
                alignment = (TextAlignment)values[5].ParseInt();

                MaxLineWidth = values[6].ParseInt();
            }

            CalculateOnScreenPosition();
        }

        public override void EditUpdateElementSpecifics()
        {
            base.EditUpdateElementSpecifics();

            // Comma steps the style back, wrapping from HEADING to ON_PAPER_LIGHT; period steps it
            // forward and wraps to HEADING on reaching MAX, so MAX itself is never kept.
            if(BaseGame.WasKeyPressed_Old(Keys.OemComma))
            {
                if (textStyle == TextStyleEnum.HEADING)
                {
                    textStyle = TextStyleEnum.ON_PAPER_LIGHT;
                }
                else
                {
                    textStyle -= 1;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod))
            {
                textStyle++;
                if(textStyle == TextStyleEnum.MAX)
                {
                    textStyle = TextStyleEnum.HEADING;
                }
            }

            // Brackets cycle the alignment the same way: open bracket wraps from TopLeftJ to
            // Default, and close bracket wraps to TopLeftJ on reaching MAX.
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                if (alignment == TextAlignment.TopLeftJ)
                {
                    alignment = TextAlignment.Default;
                }
                else
                {
                    alignment -= 1;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {

                alignment++;
                if (alignment == TextAlignment.MAX)
                {
                    alignment = TextAlignment.TopLeftJ;
                }
            }
        }
        public override void Draw(BaseGame game)
        {
            // A null Text draws nothing, and MaxLineWidth stays 0 unless a parsed line set it.
            if (Text != null)
            {
                game.DrawStyledString(Text, OnScreenPosition.ToVector2(), textStyle, alignment, null, MaxLineWidth);
            }
        }
    }
}
