using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// Describes one framed box as nine sprite ids: three columns of top, middle and bottom pieces.
    /// The numbers are frame ids passed to the sprite drawing code.
    /// </summary>
    public class UI_TileBoxSourceData
    {
        //Minimum we need to make this look smooth if you try and use no border, which would be the equeivalent as making your own image
        public int MINIMUM_CORNER_SIZE = 48;
        //We draw tiles 32x32, every tile in all our images is 64x64 so can be broken down acfordingly. you could make smaller ones and adjust this but we want to fit this into our UI scale
        public int ONSCREEN_TILE_SIZE = 32;
        //How many pixels at each corner we need to be filled so we draw overlapping images as the corner is 48x48 not as easily tileable with 32x32
        public int OVERLAP = 16;

        //Key Sprites
        public int TopLeft { get; set; }
        public int MiddleLeft { get; set; }
        public int BottomLeft { get; set; }

        public int TopMiddle { get; set; }
        public int MiddleMiddle { get; set; }
        public int BottomMiddle { get; set; }

        public int TopRight { get; set; }
        public int MiddleRight { get; set; }
        public int BottomRight { get; set; }



        public int BoxImage = 333;
        public int StartingSprite = 43196;

        //Whether or not to add the start of the seqence which doesnt exist for all
        public bool HasTopLeftCornerSetup = false;

        public UI_TileBoxSourceData()
        {

        }

        /// <summary>
        /// Derives all nine pieces as fixed offsets from one starting id. For example, starting
        /// 1000 gives TopLeft 1001, TopMiddle 1003, TopRight 1006 and MiddleMiddle 1354. The
        /// offsets assume every box in the atlas uses the same layout.
        /// </summary>
        public UI_TileBoxSourceData(int starting)
        {

            StartingSprite = starting;
            TopLeft = StartingSprite + 1;
            MiddleLeft = StartingSprite + 303;
            BottomLeft = StartingSprite + 501;

            TopMiddle = StartingSprite + 3;
            MiddleMiddle = StartingSprite + 354;
            BottomMiddle = StartingSprite + 404;

            TopRight = StartingSprite + 6;
            MiddleRight = StartingSprite + 304;
            BottomRight = StartingSprite + 506;
        }

        /// <summary>
        /// An index past the end of tileUIBoxes is not an error. It returns a box whose nine pieces
        /// are all left at 0.
        /// </summary>
        public static UI_TileBoxSourceData CreateFromTileUIRectSet(int idx)
        {
            UI_TileBoxSourceData data = new UI_TileBoxSourceData();
            if (BaseGame.allSprites.tileUIBoxes.Count > idx)
            {
                data.SetValuesFromTileRectSet(BaseGame.allSprites.tileUIBoxes[idx]);
            }
            return data;
        }

        /// <summary>
        /// The set is read row by row: indices 0-2 are the top row, 3-5 the middle row and 6-8 the
        /// bottom row. It needs at least nine entries.
        /// </summary>
        private void SetValuesFromTileRectSet(TileRectSet tileRectSet)
        {
            TopLeft = tileRectSet.sprites[0];
            TopMiddle = tileRectSet.sprites[1];
            TopRight = tileRectSet.sprites[2];
            MiddleLeft = tileRectSet.sprites[3];
            MiddleMiddle = tileRectSet.sprites[4];
            MiddleRight = tileRectSet.sprites[5];
            BottomLeft = tileRectSet.sprites[6];
            BottomMiddle = tileRectSet.sprites[7];
            BottomRight = tileRectSet.sprites[8];
        }
    }
}
