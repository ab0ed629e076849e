// Stand-in for the ColorGradingFilter class of the MonoGame "ColorGrading_Sample" project.
// This is a stand-in, not the original: it only does what the caller uses, which is the
// constructor loading and keeping the colour-grading effect.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ColorGrading_Sample.Filters.ColorGrading
{
    public class ColorGradingFilter
    {
        private readonly Effect colorGradingEffect;

        /// <summary>
        /// Loads the effect at contentPath through the given content manager and keeps it. A
        /// missing or broken asset throws from content.Load, as any content load does.
        /// </summary>
        public ColorGradingFilter(GraphicsDevice graphics, ContentManager content, string contentPath)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            colorGradingEffect = content.Load<Effect>(contentPath);
        }
    }
}
