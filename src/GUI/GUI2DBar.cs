/*
 * Draws a horizontal fill bar made of a light-gray border rectangle, a white inner frame inset by
 * bordersize on every side, and a colored fill. The fill's width is the inner width scaled by
 * currentamount/maxamount. The constructor and SetNewValues compute that width, MoveBar shifts all
 * three rectangles together, and Draw only chooses the fill color from the same ratio.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MonoProtoFramework.GUI
{
    public class GUI2DBar
    {
        int currentamount;
        int maxamount;
        int bordersize;
        Rectangle frame;
        Rectangle borderframe;
        Rectangle currentframe;
        Color lowamount = Color.Red;
        Color mediumamount = Color.Yellow;
        Color highamount = Color.Green;
        public GUI2DBar(int current, int max, int startx, int starty, int width, int height, int bordersize)
        {
            currentamount = current;
            maxamount = max;
            this.bordersize = bordersize;            
            // The inner frame is inset on both sides, so width 100, height 20 and bordersize 2
            // give a 96x16 frame at (startx+2, starty+2).
            frame = new Rectangle(startx + bordersize, starty + bordersize, width - bordersize - bordersize, height - bordersize - bordersize);
            borderframe = new Rectangle(startx, starty, width, height);
            currentframe = new Rectangle(startx + bordersize, starty + bordersize, width - bordersize - bordersize, height - bordersize - bordersize);
            SetNewValues(current);
        }

        public void MoveBar(int newx, int newy)
        {
            frame.X = newx + bordersize;
            frame.Y = newy + bordersize;
            borderframe.X = newx;
            borderframe.Y = newy;
            currentframe.X = newx + bordersize;
            currentframe.Y = newy + bordersize;
        }

        /// <summary>
        /// Passing -1, or leaving it out, keeps the current maximum. Example: frame width 96,
        /// newamount 30 and max 120 give 96*0.25 = 24 pixels. An amount above max makes the fill
        /// wider than the frame.
        /// </summary>
        public void SetNewValues(int newamount, int newmaxamount = -1)
        {
            currentamount = newamount;
            if (newmaxamount != -1)
            {
                maxamount = newmaxamount;
            }
            currentframe.Width = (int)(frame.Width * ((float)currentamount / maxamount));
        }

        public virtual void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(borderframe, Color.LightGray);
            Color barColor;
            // Below 25% full is red and below 50% is yellow; anything else is green. Exactly 0.25
            // is yellow and exactly 0.5 is green.
            float percentFull = (float)currentamount / maxamount;
            if (percentFull < 0.25)
                barColor = lowamount;
            else if(percentFull < 0.5)
                barColor = mediumamount;
            else
                barColor = highamount;
            game.DrawColoredRectangle(frame, Color.White);
            game.DrawColoredRectangle(currentframe, barColor);
        }
    }
}
