/*
 * Fills its element's area with a tinted one-pixel sprite taken from the Pixel sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// UIElement that represents a solid block of color
    /// </summary>
    public class UISolidColor : UIElementBase {
        public Color Color { get; set; }
        private SpriteFrame frame;

        public UISolidColor(UIElementBase parent, Rectangle offset, Color color) : base(parent, offset, false) {
            frame = SpriteSheets.GetSpriteFrame("Pixel", "Pixel", false);
            Color = color;
        }

        protected override void DrawUnique(BaseGame game, Color color) {
            Rectangle pos = Position;
            // Location and size are both doubled before drawing. The tint is the component-wise
            // product of Color and the passed color: (1, 0.5, 0, 1) times (1, 1, 1, 0.5) gives (1,
            // 0.5, 0, 0.5).
            pos.Location *= new Point(2);
            pos.Size *= new Point(2);
            frame.Draw(pos,
                new Color(Color.ToVector4() * color.ToVector4()),
                0, null, SpriteEffects.None, true);
        }
    }
}
