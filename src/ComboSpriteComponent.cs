using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// One part of a ComboSprite: a hand-cut sprite of BaseGame.allSprites.sprites, the list the
    /// SpritePicker shows, placed at an offset from the combo sprite's origin and drawn at
    /// Renderer.PixelScale, the size the picker shows while dragging.
    /// </summary>
    [XmlInclude(typeof(AnimComboSpriteComponent))]
    public class ComboSpriteComponent
    {
        /// <summary>
        /// Source size, before scaling, of the square drawn for a component whose sprite index is
        /// not in the sprite list, such as a new component that has no sprite yet.
        /// </summary>
        private const int PLACEHOLDER_SOURCE_SIZE = 16;

        /// <summary>
        /// Index into BaseGame.allSprites.sprites. A value of -1 means no sprite has been chosen.
        /// </summary>
        [XmlAttribute]
        public int SpriteIdx = -1;

        /// <summary>
        /// Top left of the component, in screen pixels from the combo sprite's origin.
        /// </summary>
        public Point RelativeLocation = Point.Zero;

        /// <summary>
        /// On-screen bounds from the last draw. Only valid after the component has been drawn.
        /// </summary>
        [XmlIgnore]
        public Rectangle ActualLocation;

        private int flip = 0;

        /// <summary>
        /// 0 none, 1 horizontal, 2 vertical, 3 both, as SpriteSheets.ByteToSpriteEffect reads
        /// it. Values outside 0..3 wrap around.
        /// </summary>
        [XmlAttribute]
        public int Flip
        {
            get { return flip; }
            set { flip = ((value % 4) + 4) % 4; }
        }

        public ComboSpriteComponent()
        {
        }

        public ComboSpriteComponent(int spriteIdx)
        {
            SpriteIdx = spriteIdx;
        }

        /// <summary>
        /// All fields are values, so a member-wise copy is a full copy and keeps the derived
        /// type.
        /// </summary>
        internal ComboSpriteComponent Copy()
        {
            return (ComboSpriteComponent)MemberwiseClone();
        }

        public string GetFlipLetter()
        {
            switch (Flip)
            {
                case 1:
                    return "H";
                case 2:
                    return "V";
                case 3:
                    return "B";
                default:
                    return "N";
            }
        }

        protected static bool IsValidSprite(int sprite)
        {
            return BaseGame.allSprites != null && sprite >= 0 && sprite < BaseGame.allSprites.sprites.Count;
        }

        /// <summary>
        /// The sprite to show now. Animated components override this to pick the current frame.
        /// </summary>
        protected virtual int GetSpriteToDraw()
        {
            return SpriteIdx;
        }

        private static Point GetDrawSize(int sprite)
        {
            if (IsValidSprite(sprite))
            {
                return BaseGame.allSprites.sprites[sprite].sourceSize * Renderer.PixelScale;
            }
            return new Point(PLACEHOLDER_SOURCE_SIZE) * Renderer.PixelScale;
        }

        /// <summary>
        /// Bounds relative to the combo sprite's origin, worked out from the sprite so it is known
        /// before the first draw.
        /// </summary>
        internal Rectangle GetRelativeBounds()
        {
            return new Rectangle(RelativeLocation, GetDrawSize(GetSpriteToDraw()));
        }

        /// <summary>
        /// Draws at origin + RelativeLocation and records those bounds in ActualLocation. Sprites
        /// with seasonal textures are drawn through SeasonSpriteManager, as UI_Helpers does.
        /// </summary>
        internal void Draw(BaseGame game, Point origin)
        {
            int sprite = GetSpriteToDraw();
            ActualLocation = new Rectangle(origin + RelativeLocation, GetDrawSize(sprite));

            if (!IsValidSprite(sprite))
            {
                game.DrawColoredRectangle(ActualLocation, Color.Magenta * 0.5f);
                return;
            }

            if (SeasonSpriteManager.SpritesToSeasonTexture.ContainsKey(sprite))
            {
                SeasonSpriteManager.DrawSprite(game, sprite, ActualLocation, Color.White, (byte)Flip);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.sprites[sprite], ActualLocation, Color.White, (byte)Flip);
            }
        }
    }
}
