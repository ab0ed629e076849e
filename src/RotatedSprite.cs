/*
 * A RotatedRectangle that also carries a sprite index and the SpriteList that index belongs to.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class RotatedSprite : RotatedRectangle
    {
        public int spriteIdx;
        public SpriteList associatedSpriteList;

        public RotatedSprite(Rectangle position, float initialRotation, int spriteindex, SpriteList assList) : base(position, initialRotation)
        {
            spriteIdx = spriteindex;
            associatedSpriteList = assList;
        }
    }
}
