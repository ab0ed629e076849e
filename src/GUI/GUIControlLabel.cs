/*
 * Displays a fixed string at the top-left of its rectangle in a style chosen at construction; it
 * takes no input and has no default state to reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class GUIControlLabel : GUIControlBase
    {
        private TextStyleEnum TextStyle;

        public GUIControlLabel(Rectangle loc, string text, TextStyleEnum textstyle)
        {
            controlRect = loc;
            name = text;
            TextStyle = textstyle;
        }

        public override void ResetToDefault() { }

        public override void SetNewDefault() { }

        public override void Update() { }

        public override void UpdateLocation(int x, int y)
        {
            this.controlRect.X = x;
            this.controlRect.Y = y;
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            // Uses the style stored at construction and ignores the textStyle and font arguments.
            game.DrawStyledString(name, controlRect.Location.ToVector2(), TextStyle);
        }
    }
}
