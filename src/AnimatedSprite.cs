/*
 * Plays a frame animation from a sprite sheet whose frames sit in rows of equal-sized cells. The
 * constructor fixes the starting cell and the frame count. Every framespeed calls, Update moves
 * the source rectangle one cell forward or back, wrapping between rows. Draw passes the current
 * cell to NewSprites.SpriteSheets.Draw. Forward playback without looping either holds its last
 * cell or raises IsAnimOver.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace MonoProtoFramework
{
    public class AnimatedSprite
    {
        AutoReloadedTexture2D animatedtexture;
        Rectangle startimage;
        Rectangle currentimage;

        int framecount;
        int currentframe;
        int framespeed;
        int framestillnext;

        bool loop;
        bool holdlastframe;
        PlaybackDirection playbackdirection;

        public Rectangle DrawLocation;

        public int CurrentFrame
        {
            get
            {
                return currentframe;
            }
        }

        /// <summary>
        /// Only forward playback with loop and holdlastframe both false sets this, and nothing here
        /// clears it.
        /// </summary>
        public bool IsAnimOver = false;

        public AnimatedSprite(AutoReloadedTexture2D texture, int startx, int starty, int sizex, int sizey, int fcount, int fspeed, bool loop = false, bool holdlframe = true, PlaybackDirection direction = PlaybackDirection.FORWARD)
        {
            animatedtexture = texture;
            startimage = new Rectangle(startx, starty, sizex, sizey);
            currentimage = new Rectangle(startx, starty, sizex, sizey);

            framecount = fcount;
            this.loop = loop;
            holdlastframe = holdlframe;
            playbackdirection = direction;
            framespeed = fspeed;
            // Reverse playback counts currentframe down from framecount - 1 to 0.
            if (playbackdirection == PlaybackDirection.FORWARD)
                currentframe = 0;
            else if (playbackdirection == PlaybackDirection.REVERSE)
                currentframe = framecount - 1;
            framestillnext = framespeed;
            // Row wrapping needs whole cells across the sheet, so a 100-pixel sheet with 64-pixel
            // cells throws here. A null texture skips the check.
            if(animatedtexture!=null && animatedtexture.Texture.Width%startimage.Width != 0)
            {
                throw new Exception("Texture width is not a multiple of the sprite width");
            }
        }

        public void Update()
        {
            framestillnext--;
            // Counts down from framespeed, so a framespeed of 3 advances on every third call. A
            // framespeed of 0 or less never reaches zero, and the animation then never moves.
            if (framestillnext == 0)
            {
                framestillnext = framespeed;
                if (playbackdirection == PlaybackDirection.FORWARD)
                {
                    currentframe++;
                    if (currentframe < framecount)
                    {
                        // Example: on a 256-wide sheet with 64-wide cells, X steps 0, 64, 128,
                        // 192. At 192, 192 + 64 is not below 256, so X returns to 0 and Y moves
                        // down one row.
                        if (currentimage.X + currentimage.Width < animatedtexture.Texture.Width)
                        {
                            currentimage.X += currentimage.Width;
                        }
                        else
                        {
                            currentimage.X = 0;
                            currentimage.Y += currentimage.Height;
                        }
                        // Throws as soon as the next cell's top edge reaches the sheet height.
                        if(!(currentimage.Y < animatedtexture.Texture.Height))
                            throw new Exception("Animation goes past end of texture size...");
                    }
                    else
                    if (loop)
                    {
                        currentframe = 0;
                        currentimage.X = startimage.X;
                        currentimage.Y = startimage.Y;
                    }
                    else
                    {
                        // Once past the last frame, currentframe still rises by one each step,
                        // while the rectangle stays on the last cell.
                        if (!holdlastframe)
                        {
                            IsAnimOver = true;
                        }
                    }
                }
                else if (playbackdirection == PlaybackDirection.REVERSE)
                {
                    // At frame 0 without looping, reverse playback stops on its current cell, and
                    // IsAnimOver is not set in this direction.
                    if (currentframe > 0)
                    {
                        if (currentimage.X - currentimage.Width >= 0)
                        {
                            currentimage.X -= currentimage.Width;
                        }
                        else
                        {
                            // Wraps to the rightmost cell of the row above.
                            currentimage.X = animatedtexture.Texture.Width - currentimage.Width;
                            currentimage.Y -= currentimage.Height;
                        }
                        if (currentimage.Y < 0)
                            throw new Exception("Animation goes past beginning of texture size...");
                        currentframe--;
                    }
                    else
                    if (loop)
                    {
                        // Rewinds to the start rectangle, the same cell that forward looping
                        // returns to.
                        currentframe = framecount - 1;
                        currentimage.X = startimage.X;
                        currentimage.Y = startimage.Y;
                    }
                }
            }
        }
        public void Draw(BaseGame game, Rectangle drawlocation)
        {
            NewSprites.SpriteSheets.Draw(animatedtexture, drawlocation, currentimage, Color.White);
        }
        /// <summary>
        /// Draws at the public DrawLocation field, which the caller sets beforehand.
        /// </summary>
        public void Draw(BaseGame game)
        {
            NewSprites.SpriteSheets.Draw(animatedtexture, DrawLocation, currentimage, Color.White);
        }
    }
}
