/*
 * Builds and draws a resizable UI panel out of sprite tiles. UI_TileBox.SetSource lays a grid of
 * TILE_SIZE squares over Location and gives each cell a corner, edge or centre sprite from a
 * UI_TileBoxSourceData. It then adds narrow strip tiles to fill the pixels left over when the size
 * is not a multiple of TILE_SIZE. The result is cached in TilesToDraw, which Draw walks in order.
 * AdjustLocation changes the rectangle and rebuilds the tiles through SetSource(null), which keeps
 * the current source.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class UI_TileData
    {
        public int Sprite;
        public Rectangle Location;
        public Rectangle Source;

        internal void Draw(BaseGame game)
        {
            // Grid tiles leave Source empty and go through SeasonSpriteManager. The strip tiles
            // added by SetSource set a non-empty Source, which sends them to
            // NewSprites.SpriteSheets.DrawFrame instead. Here Source is only tested, not passed
            // on.
            if (Source == Rectangle.Empty)
            {
                SeasonSpriteManager.DrawExpandedSprite(game, Sprite, this.Location, Color.White, false);
            }
            else
            {
                NewSprites.SpriteSheets.DrawFrame(Sprite, NewSprites.SpriteTypes.Tile, this.Location, Color.White);
            }
        }

        /// <summary>
        /// Same choice of path as Draw(BaseGame), with a tint in place of white.
        /// </summary>
        internal void Draw(BaseGame game, Color color)
        {
            if (Source == Rectangle.Empty)
            {
                SeasonSpriteManager.DrawExpandedSprite(game, Sprite, this.Location, color, false);
            }
            else
            {
                NewSprites.SpriteSheets.DrawFrame(Sprite, NewSprites.SpriteTypes.Tile, this.Location, color);
            }
        }
    }

    public class UI_TileBox
    {
        public static int HEADER_OFFSET = 75;

        /// <summary>
        /// Grid tiles are stored column by column, so the tile at column x, row y sits at index x *
        /// TotalYItems + y. The corner override in SetSource relies on this layout. Strip tiles
        /// follow after the grid.
        /// </summary>
        List<UI_TileData> TilesToDraw = new List<UI_TileData>();


        public Rectangle Location;
        UI_TileBoxSourceData currentSource;

        /// <summary>
        /// Set once, from the source, in the constructor; a later SetSource with a different
        /// ONSCREEN_TILE_SIZE keeps this value.
        /// </summary>
        int TILE_SIZE = 32;

        /// <summary>
        /// source must be non-null. Its tile size is read before SetSource runs, and later
        /// SetSource(null) calls depend on the source stored here.
        /// </summary>
        public UI_TileBox(Rectangle position, UI_TileBoxSourceData source)
        {
            this.Location = position;
            this.TILE_SIZE = source.ONSCREEN_TILE_SIZE; //eg 32 pixels
            SetSource(source);
        }

        /// <summary>
        /// A null argument keeps the current source, which is how AdjustLocation forces a rebuild.
        /// If the starting sprite has no expanded sprite, the method returns before clearing, so
        /// the previous tiles stay in place.
        /// </summary>
        public void SetSource(UI_TileBoxSourceData newsource)
        {
            if (newsource != null)
            {
                currentSource = newsource;
            }

            if (BaseGame.allSprites.GetExpandedSprite(currentSource.StartingSprite) == null)
                return;


            // Counts whole tiles plus leftover pixels; for example, width 100 with TILE_SIZE 32
            // gives 3 columns and a widthRemainder of 4.
            int TotalXItems = Location.Width / TILE_SIZE;
            int TotalYItems = Location.Height / TILE_SIZE;

            int Xoffset =0;
            int Yoffset = 0;
            int widthRemainder = Location.Width % TILE_SIZE;
            int heightRemainder = Location.Height % TILE_SIZE; 

            //if its big enough and we have our corner
            if (TotalYItems > 2 && TotalXItems > 2 && currentSource.HasTopLeftCornerSetup)
            {
                //we can increase beyond its x, y value so we can draw corners in massive case
                Xoffset = -26;
                Yoffset = -26;

                // One extra row and column are added to the quotients, while the remainders stay
                // those of the original size.
                TotalYItems += 1;
                TotalXItems += 1;
   
            }
            
            TilesToDraw.Clear();

            for(int x = 0; x < TotalXItems; x++)
            {
                for(int y = 0; y < TotalYItems; y++)
                {
                    // Each tile starts with sprite 43499, which the position checks below always
                    // replace.
                    UI_TileData newTile = new UI_TileData(){ Sprite = 43499, Location = new Rectangle(Location.X + Xoffset +(x * TILE_SIZE), Location.Y + Yoffset+ (y * TILE_SIZE), TILE_SIZE, TILE_SIZE)};
                    TilesToDraw.Add(newTile);

                    // The last column and row are pushed out by the remainder so the grid ends
                    // flush with the box. With width 100, TILE_SIZE 32 and no offset, columns
                    // start at 0, 32 and 68, and the last one ends at 100. This leaves a 4-pixel
                    // gap after 64 that the strip pass fills.
                    if(widthRemainder > 0 && x == TotalXItems-1)
                    {
                        newTile.Location.X += widthRemainder;
                    }

                    if(heightRemainder > 0 && y == TotalYItems-1)
                    {
                        newTile.Location.Y += heightRemainder;
                    }
                    


                    // The first and last column or row get edge sprites and the rest get middle
                    // ones. With a single column only the left sprites are used, and with a single
                    // row only the top ones.
                    if (x ==0)
                    {
                        if (y == 0) //top left
                        {
                            newTile.Sprite = currentSource.TopLeft;
                        }
                        else if (y < TotalYItems - 1)//middle left
                        {
                            newTile.Sprite = currentSource.MiddleLeft;
                        }
                        else
                        {
                            newTile.Sprite = currentSource.BottomLeft;
                        }
                    }
                    else if(x < TotalXItems - 1)
                    {
                        if (y == 0)
                        {
                            newTile.Sprite = currentSource.TopMiddle;
                        }
                        else if (y < TotalYItems -1)
                        {
                            newTile.Sprite = currentSource.MiddleMiddle;
                        }
                        else
                        {
                            newTile.Sprite = currentSource.BottomMiddle;
                        }
                    }
                    else
                    {
                        if (y == 0)
                        {
                            newTile.Sprite = currentSource.TopRight;
                        }
                        else if (y < TotalYItems - 1)
                        {
                            newTile.Sprite = currentSource.MiddleRight;
                        }
                        else
                        {
                            newTile.Sprite = currentSource.BottomRight;
                        }
                    }
                    
                }
            }
                //big case != 0, update offsets for corners
                if (TotalYItems > 2 && TotalXItems > 2) {
                    if(currentSource.HasTopLeftCornerSetup)
                    {
                        // Overwrites the first three rows of the first three columns with a 3 by 3
                        // block numbered from StartingSprite: +1 per column and +50 per row. With
                        // TotalYItems 5, these are indices 0-2, 5-7 and 10-12. The test above uses
                        // the counts after the extra row and column were added.
                        TilesToDraw[0].Sprite = currentSource.StartingSprite;
                        TilesToDraw[1].Sprite = currentSource.StartingSprite + 50; 
                        TilesToDraw[2].Sprite = currentSource.StartingSprite + 100; 

                        TilesToDraw[TotalYItems].Sprite = currentSource.StartingSprite + 1;     
                        TilesToDraw[TotalYItems +1].Sprite = currentSource.StartingSprite + 51;   
                        TilesToDraw[TotalYItems+ 2].Sprite = currentSource.StartingSprite + 101;

                        TilesToDraw[TotalYItems+ TotalYItems].Sprite = currentSource.StartingSprite + 2;     
                        TilesToDraw[TotalYItems+TotalYItems + 1].Sprite = currentSource.StartingSprite + 52;   
                        TilesToDraw[TotalYItems+TotalYItems + 2].Sprite = currentSource.StartingSprite + 102;

                        // Rows from 3 to the last row of columns 0 and 1 get StartingSprite + 500
                        // and + 303, including the bottom row. With TotalYItems 5, these are
                        // indices 3, 4 and 8, 9. The line after the loop then gives index 9
                        // StartingSprite + 501.
                        for(int x = 3; x < TotalYItems; x ++)
                        {
                            TilesToDraw[x].Sprite = currentSource.StartingSprite + 500;
                            TilesToDraw[x+TotalYItems].Sprite = currentSource.StartingSprite + 303;

                        }
                        TilesToDraw[(TotalYItems-1) + TotalYItems].Sprite = currentSource.StartingSprite + 501;
                    }
 
                }

                //update rightedge
                if(TotalXItems > 1 && widthRemainder > 0)
                {

                    // Adds one tile per row, widthRemainder wide, at the unshifted x of the last
                    // column, which is exactly the gap left by pushing that column right.
                    for (int y = 0; y < TotalYItems; y ++)
                    {
                        UI_TileData newTile = new UI_TileData(){ Sprite = 43499, Location = new Rectangle(Location.X + Xoffset +((TotalXItems-1) * TILE_SIZE), Location.Y + Yoffset+ (y * TILE_SIZE), widthRemainder,TILE_SIZE)};
                        TilesToDraw.Add(newTile);

                        if(y ==0)
                        {
                            newTile.Sprite = currentSource.TopMiddle;
                        }
                        else if (y < TotalYItems-1)
                        {
                            newTile.Sprite = currentSource.MiddleMiddle;
                        }
                        else
                        {
                            newTile.Sprite = currentSource.BottomMiddle;
                        }

                        // The bottom strip tile moves down with the pushed-down last row.
                        if(newTile.Sprite == currentSource.BottomMiddle && heightRemainder > 0)
                        {
                            newTile.Location.Y += heightRemainder;
                        }
                        // A non-empty Source routes this tile to DrawFrame; the width is then set
                        // to half the remainder, so 4 pixels gives 2.
                        newTile.Source = BaseGame.allSprites.GetExpandedSprite(newTile.Sprite).sourcerect;
                        newTile.Source.Width = widthRemainder/2;
                    }

                }

        // The matching pass for leftover height adds one tile per column, heightRemainder tall, at
        // the unshifted y of the last row. In the big case with a corner setup, columns 0 and 1
        // take the same +500 and +303 sprites as the left side below the corner block.
        if(TotalYItems > 1 && heightRemainder > 0)
                {
                    for(int x = 0; x < TotalXItems; x++)
                    {
                        UI_TileData newTile = new UI_TileData(){ Sprite = 43499, Location = new Rectangle(Location.X + Xoffset +(x * TILE_SIZE), Location.Y + Yoffset+ ((TotalYItems-1) * TILE_SIZE), TILE_SIZE, heightRemainder)};
                        TilesToDraw.Add(newTile);

                        if(x ==0)
                        {
                            newTile.Sprite = currentSource.MiddleLeft;
                        }
                        else if (x < TotalXItems-1)
                        {
                            newTile.Sprite = currentSource.MiddleMiddle;
                        }
                        else
                        {
                            newTile.Sprite = currentSource.MiddleRight;
                        }

                        //big case only
                        if (TotalYItems > 2 && TotalXItems > 2) {
                            if(currentSource.HasTopLeftCornerSetup)
                            {
                                if(x ==0)
                                {
                                    newTile.Sprite = currentSource.StartingSprite + 500;
                                }
                                else if (x ==1)
                                {
                                    newTile.Sprite = currentSource.StartingSprite + 303;
                                }
                            }
 
                        }


                        // The last tile follows the last column, which was pushed right by
                        // widthRemainder.
                        if(newTile.Sprite == currentSource.MiddleRight && widthRemainder > 0)
                        {
                            newTile.Location.X += widthRemainder;
                        }
                        newTile.Source = BaseGame.allSprites.GetExpandedSprite(newTile.Sprite).sourcerect;
                        newTile.Source.Height = heightRemainder/2;
                    }

                    // When both remainders exist, one patch of size widthRemainder by heightRemainder fills
                    // the bottom-right gap that neither edge pass covers.
                    if (widthRemainder > 0)
                    {
                        // Added last with an empty Source, so it is drawn after the strips through
                        // the SeasonSpriteManager path.
                        UI_TileData corner = new UI_TileData()
                        {
                            Sprite = currentSource.MiddleMiddle,
                            Location = new Rectangle(Location.X + Xoffset + ((TotalXItems - 1) * TILE_SIZE), Location.Y + Yoffset + ((TotalYItems - 1) * TILE_SIZE), widthRemainder, heightRemainder),
                        };
                        TilesToDraw.Add(corner);

                    }
                }
        }
        /// <summary>
        /// Draws the tiles in list order: grid, right strip, bottom strip, then the corner patch.
        /// With DrawDebug on, it also outlines Location and writes its size 20 pixels above it.
        /// </summary>
        public void Draw(BaseGame game)
        {
            
            for (int i = 0; i < TilesToDraw.Count; i++)
            {
                TilesToDraw[i].Draw(game);
            }
            if (game.DrawDebug)
            {
                game.DrawRectOutline(Color.Black, Location, 1);
                game.DrawString(this.Location.Width +" x "+this.Location.Height, new Vector2(Location.X, Location.Y - 20), Color.White);
            }
        }

        /// <summary>
        /// Passes the tint to every tile, but the debug outline and label keep their fixed colours.
        /// </summary>
        public void Draw(BaseGame game, Color color)
        {

            for (int i = 0; i < TilesToDraw.Count; i++)
            {
                TilesToDraw[i].Draw(game, color);
            }
            if (game.DrawDebug)
            {
                game.DrawRectOutline(Color.Black, Location, 1);
                game.DrawString(this.Location.Width + " x " + this.Location.Height, new Vector2(Location.X, Location.Y - 20), Color.White);
            }
        }

        //we may want to use elastic to adjust otherwise box is restricted to 64 width multiples. but if we ACTUAL change the dims its base is and remaining items are in the pixel gaps. if we center that shouldnt be too noticable.
        public void AdjustLocation(Rectangle inrect)
        {

            Location.X = inrect.X;
            Location.Y = inrect.Y;
            // Odd sizes are rounded up to the next even number, so 101 becomes 102.
            Location.Width = inrect.Width % 2 == 1 ? inrect.Width + 1: inrect.Width;
            Location.Height = inrect.Height % 2 == 1 ? inrect.Height + 1: inrect.Height;

            // Rebuilds the tiles for the new rectangle with the current source and the unchanged
            // TILE_SIZE.
            SetSource(null); //force recalc
        }

        /// <summary>
        /// Applies the same even rounding and rebuild as the Rectangle overload.
        /// </summary>
        public void AdjustLocation(int x, int y, int width, int height)
        {

            Location.X = x;
            Location.Y = y;
            Location.Width = width % 2 == 1 ? width + 1: width;
            Location.Height = height % 2 == 1 ? height + 1 : height; 
            SetSource(null); //force recalc
        }
    }
}
