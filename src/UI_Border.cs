/*
 * Draws a resizable framed box from two 3x3 blocks of sprites: first a fill block tinted with the
 * chosen colour, then a white border block on top. Corners are fixed BorderSize squares, edges
 * stretch along one axis and the centre stretches both ways. Width and height are expected to be
 * at least twice BorderSize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class UI_Border
    {

        public Rectangle Location;
        /// <summary>
        /// Start indices of the two sprite blocks. The offsets used in Draw (0 to 2, 32 to 34 and
        /// 64 to 66) address three rows of three sprites, each row 32 indices after the one before.
        /// </summary>
        private int borderSpriteStart = 25105;
        private int innerSpriteStart = 25108;
        /// <summary>
        /// Size in pixels of the corners and the thickness of the edge strips.
        /// </summary>
        private int BorderSize = 12;
        Color innerColor = Color.White;

        public UI_Border(Rectangle position, Color inColor)
        {
            this.Location = position;
            this.innerColor = inColor;
        }

        /// <summary>
        /// Example with Location 200x100 at 0,0 and BorderSize 12: corners are 12x12, the top and
        /// bottom strips are 176x12 at X 12, the side strips are 12x76 at Y 12, and the centre is
        /// 176x76.
        /// </summary>
        public void Draw(BaseGame game)
        {
            //draw these inner first
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart), new Rectangle(Location.X, Location.Y, BorderSize, BorderSize), this.innerColor);
            // Subtracting two border sizes leaves room for the corners on both sides.
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 1), new Rectangle(Location.X + BorderSize, Location.Y, Location.Width - BorderSize * 2, BorderSize), this.innerColor);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 2), new Rectangle(Location.Right - BorderSize, Location.Y, BorderSize, BorderSize), this.innerColor);

            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 32), new Rectangle(Location.X, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), this.innerColor);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 33), new Rectangle(Location.X + BorderSize, Location.Y + BorderSize, Location.Width - BorderSize * 2, Location.Height - BorderSize * 2), this.innerColor);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 34), new Rectangle(Location.Right - BorderSize, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), this.innerColor);

            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 64), new Rectangle(Location.X, Location.Bottom - BorderSize, BorderSize, BorderSize), this.innerColor);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 65), new Rectangle(Location.X + BorderSize, Location.Bottom - BorderSize, Location.Width - BorderSize * 2, BorderSize), this.innerColor);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 66), new Rectangle(Location.Right - BorderSize, Location.Bottom - BorderSize, BorderSize, BorderSize), this.innerColor);

            //Draw these last outer
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart), new Rectangle(Location.X, Location.Y, BorderSize, BorderSize), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 1), new Rectangle(Location.X + BorderSize, Location.Y, Location.Width - BorderSize * 2, BorderSize), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 2), new Rectangle(Location.Right - BorderSize, Location.Y, BorderSize, BorderSize), Color.White);

            // The border block skips its centre sprite (offset 33), so the tinted fill drawn
            // earlier stays visible inside the frame.
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 32), new Rectangle(Location.X, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 34), new Rectangle(Location.Right - BorderSize, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), Color.White);

            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 64), new Rectangle(Location.X, Location.Bottom - BorderSize, BorderSize, BorderSize), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 65), new Rectangle(Location.X + BorderSize, Location.Bottom - BorderSize, Location.Width - BorderSize * 2, BorderSize), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 66), new Rectangle(Location.Right - BorderSize, Location.Bottom - BorderSize, BorderSize, BorderSize), Color.White);

        }
    }
}
