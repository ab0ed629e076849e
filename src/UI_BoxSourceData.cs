/*
 * Builds the nine source rectangles that slice a background texture into corners, edges and a
 * centre for box drawing. Corners are cornerSize squares at the texture's outer edges, and the
 * middle pieces are midSize wide or tall, starting just after the corner. bottomIgnore lifts the
 * bottom row up from the texture's lower edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class UI_BoxSourceData
    {
        public int BoxImage { get; private set; }

        // These values will basically always be the same
        public Rectangle topLeft = new Rectangle(0, 0, 96, 96);
        public Rectangle topMiddle = new Rectangle(96, 0, 64, 96);
        public Rectangle topRight = new Rectangle(416, 0, 96, 96);

        public Rectangle middleLeft = new Rectangle(0, 96, 96, 64);
        public Rectangle middleMiddle = new Rectangle(96, 96, 64, 64);
        public Rectangle middleRight = new Rectangle(416, 96, 96, 64);

        public Rectangle bottomLeft = new Rectangle(0, 160, 96, 96);
        public Rectangle bottomMiddle = new Rectangle(96, 160, 64, 96);
        public Rectangle bottomRight = new Rectangle(416, 160, 96, 96);

        /// <summary>
        /// MINIMUM_HEIGHT is twice the corner size, the smallest height at which both the top and
        /// bottom corner rows fit.
        /// </summary>
        public int MINIMUM_CORNER_SIZE { get; private set; }
        public int MINIMUM_HEIGHT { get; private set; }

        public UI_BoxSourceData(int sourceImage, int cornerSize, int midSize, int bottomIgnore)
        {
            //This is to make the size expansion simple, every new box has to be the same design format.
            this.MINIMUM_CORNER_SIZE = cornerSize;
            this.MINIMUM_HEIGHT = MINIMUM_CORNER_SIZE * 2;

            this.BoxImage = sourceImage;
            Point backgroundsize;
            // The texture size positions the right column and the bottom row.
            backgroundsize.X = BaseGame.GetBackgroundTexture(sourceImage).Width;
            backgroundsize.Y = BaseGame.GetBackgroundTexture(sourceImage).Height;


            topLeft.Width = cornerSize; topLeft.Height = cornerSize;
            topMiddle.X = cornerSize; topMiddle.Width = midSize; topMiddle.Height = cornerSize;
            // Example with a 512x256 texture, corner 96 and mid 64: the right pieces start at X
            // 416 and, with bottomIgnore 0, the bottom pieces start at Y 160, matching the
            // starting values above. With bottomIgnore 10 the bottom row starts at Y 150.
            topRight.X = backgroundsize.X - cornerSize; topRight.Width = cornerSize; topRight.Height = cornerSize;

            middleLeft.Y = cornerSize; middleLeft.Width = cornerSize; middleLeft.Height = midSize;
            middleMiddle.X = cornerSize; middleMiddle.Y = cornerSize; middleMiddle.Width = midSize; middleMiddle.Height = midSize;
            middleRight.X = backgroundsize.X - cornerSize; middleRight.Y = cornerSize; middleRight.Width = cornerSize; middleRight.Height = midSize;

            // bottomIgnore moves only the bottom row; the middle row still begins at cornerSize.
            bottomLeft.Y = backgroundsize.Y - cornerSize - bottomIgnore; bottomLeft.Width = cornerSize; bottomLeft.Height = cornerSize;
            bottomMiddle.X = cornerSize; bottomMiddle.Y = backgroundsize.Y - cornerSize - bottomIgnore; bottomMiddle.Width = midSize; bottomMiddle.Height = cornerSize;
            bottomRight.X = backgroundsize.X - cornerSize; bottomRight.Y = backgroundsize.Y - cornerSize - bottomIgnore; bottomRight.Width = cornerSize; bottomRight.Height = cornerSize;

        }

    }
}
