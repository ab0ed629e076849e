/*
 * Holds one sprite: a rectangle within a texture, an origin and tag indices. SourceImageID indexes
 * the owning SpriteList's sourceimages and is what gets saved, while OverallImageIndex is the
 * runtime texture index that the texture lookups use. XmlSerializer stores the ignored rectangle
 * and origin through the sourceLoc, sourceSize and OriginTest properties.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    [DebuggerDisplayAttribute("Pos:{sourcerect} ImageIDX:{SourceImageID} Origin:{Origin}")]
    public class Sprite
    {
        [XmlAttribute]
        public int SourceImageID;
        [XmlIgnore]
        public int UID;
        [XmlIgnore]
        public NewSprites.SpriteTypes Type;
        [XmlIgnore]
        public Vector2 Origin;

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
        /// These two attributes are how the ignored Origin field is written and read back.
        /// </summary>
        [XmlAttribute]
        public float OriginTestX
        {
            get { return Origin.X; }
            set { Origin.X = value; }
        }

        [XmlAttribute]
        public float OriginTestY
        {
            get { return Origin.Y; }
            set { Origin.Y = value; }
        }
        /// <summary>
        /// Each entry indexes SpriteList.tagNames rather than storing a name.
        /// </summary>
        public List<int> Tags = new List<int>();

        [XmlIgnore]
        public Rectangle sourcerect;

        /// <summary>
        /// Set on the empty filler sprites that SpriteList creates for reserved slots.
        /// </summary>
        [XmlIgnore]
        public bool Dead = false;

        [XmlIgnore]
        public int OverallImageIndex;

        public Sprite()
        {
            Origin = new Vector2();
            OverallImageIndex = 0;
        }

        public Sprite(Rectangle sr, int sourceImageIndex)
        {
            sourcerect = sr;
            SourceImageID = sourceImageIndex;
            OverallImageIndex = sourceImageIndex;
            Origin = new Vector2();
        }

        public Sprite(Rectangle sr, int sourceImageIndex, Vector2 origin)
        {
            sourcerect = sr;
            SourceImageID = sourceImageIndex;
            OverallImageIndex = sourceImageIndex;
            Origin = origin;
        }

        /// <summary>
        /// Integer division before conversion: a 15x10 rectangle gives (7, 5).
        /// </summary>
        public Vector2 GetMiddleOrigin()
        {
            return new Vector2(sourcerect.Width / 2, sourcerect.Height / 2);
        }

        /// <summary>
        /// For a 15x10 rectangle this gives (7, 10), the bottom edge.
        /// </summary>
        public Vector2 GetBottomMiddleOrigin()
        {
            return new Vector2(sourcerect.Width / 2, sourcerect.Height);
        }

        internal Point GetSize()
        {
            return sourcerect.Size;
        }

        public string GetTextureName()
        {
            return BaseGame.GetAutoReloadedTexture(OverallImageIndex).FileName;
        }

        public string GetTexturePath()
        {
            return BaseGame.GetAutoReloadedTexture(OverallImageIndex).FilePath;
        }

        /// <summary>
        /// Case-sensitive substring match on the texture's file path.
        /// </summary>
        public bool IsPlaceholder()
        {
            return BaseGame.GetAutoReloadedTexture(OverallImageIndex).FilePath.Contains("Placeholder");
        }
    }
}
