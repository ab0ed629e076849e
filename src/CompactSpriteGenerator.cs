/*
 * Describes a sprite sheet laid out as a regular grid of equal cells, which SpriteList expands
 * into individual sprites; a non-negative FakeSprites turns it into a block of empty reserved
 * slots instead.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    public class CompactSpriteGenerator
    {
        public CompactSpriteGenerator()
        {
        }

        /// <summary>
        /// Both image indices start equal; SpriteList.Setup later remaps OverallImageIndex from the
        /// saved SourceImageIndex.
        /// </summary>
        public CompactSpriteGenerator(int x, int y, int width, int height, int sourceimage, int spritewidth, int spriteheight, int spriteGap)
        {
            sourcerect = new Rectangle(x, y, width, height);
            SourceImageIndex = sourceimage;
            OverallImageIndex = sourceimage;
            SpriteWidth = spritewidth;
            SpriteHeight = spriteheight;
            SpriteGap = spriteGap;
        }

        public int SourceImageIndex;
        [XmlIgnore]
        public Rectangle sourcerect;
        [XmlIgnore]
        public int OverallImageIndex;
        public int SpriteWidth;
        public int SpriteHeight;
        public int SpriteGap;

        /// <summary>
        /// Public read-write property, so XmlSerializer persists the ignored sourcerect position
        /// through it.
        /// </summary>
        public Point sourceLoc
        {
            get { return sourcerect.Location; }
            set { sourcerect.Location = value; }
        }

        public Point sourceSize
        {
            get { return sourcerect.Size; }
            set { sourcerect.Size = value; }
        }

        /// <summary>
        /// -1 means a real grid; any other value is the number of empty slots to reserve.
        /// </summary>
        public int FakeSprites = -1;

        /// <summary>
        /// Whole grid cells only, by integer division: a 100x50 area with 16x16 cells and gap 4
        /// gives 100/20=5 by 50/20=2, so 10. SpriteWidth+SpriteGap and SpriteHeight+SpriteGap must
        /// be nonzero, or DivideByZeroException is thrown.
        /// </summary>
        internal int GetSpriteCount()
        {
            int count = 0;

            count = this.sourceSize.X / (SpriteWidth + SpriteGap);
            count *= this.sourceSize.Y / (SpriteHeight + SpriteGap);

            return count;
        }
    }
}
