using System;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    /// <summary>
    /// A component whose sprite carries an "Animated_N" tag. Its N frames are stored after the base
    /// sprite, "Frameskip_S" sprites apart (1 when there is no such tag), as SpritePicker shows
    /// them.
    /// </summary>
    public class AnimComboSpriteComponent : ComboSpriteComponent
    {
        /// <summary>
        /// Time each frame shows: SpritePicker.DEFAULT_ANIMATED_SPEED draws at 60 draws a second,
        /// so the component runs at the picker's preview speed.
        /// </summary>
        public static double FRAME_SECONDS = SpritePicker.DEFAULT_ANIMATED_SPEED / 60.0;

        /// <summary>
        /// Game time in seconds at which frame 0 started. Not saved, so loaded components start
        /// from frame 0.
        /// </summary>
        private double animStartSeconds;

        public AnimComboSpriteComponent()
        {
            Reset();
        }

        public AnimComboSpriteComponent(int spriteIdx) : base(spriteIdx)
        {
            Reset();
        }

        /// <summary>
        /// Restarts the animation from frame 0 now. Resetting several components in the same frame
        /// keeps their frames in step.
        /// </summary>
        public void Reset()
        {
            animStartSeconds = GetGameSeconds();
        }

        private static double GetGameSeconds()
        {
            return BaseGame.gametime != null ? BaseGame.gametime.TotalGameTime.TotalSeconds : 0;
        }

        /// <summary>
        /// Falls back to the base sprite when the sprite is not animated or the frame would lie
        /// past the end of the sprite list.
        /// </summary>
        protected override int GetSpriteToDraw()
        {
            if (!IsValidSprite(SpriteIdx))
            {
                return SpriteIdx;
            }

            int frameCount = BaseGame.allSprites.GetAnimatedFrameCount(SpriteIdx);
            if (frameCount <= 1)
            {
                return SpriteIdx;
            }

            double elapsed = Math.Max(0, GetGameSeconds() - animStartSeconds);
            int frame = (int)(elapsed / FRAME_SECONDS) % frameCount;
            int sprite = SpriteIdx + frame * GetFrameSkip();

            return IsValidSprite(sprite) ? sprite : SpriteIdx;
        }

        private int GetFrameSkip()
        {
            List<string> tags = BaseGame.allSprites.GetTagsForSprite(SpriteIdx);
            foreach (string tag in tags)
            {
                if (tag.StartsWith("Frameskip_"))
                {
                    return UtilityFunctions.ParseInt(tag.Replace("Frameskip_", ""));
                }
            }
            return 1;
        }
    }
}
