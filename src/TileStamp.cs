/*
 * Holds a rectangular grid of expanded-sprite indices, stored as tileCollection[x, y] with -1 for
 * an empty cell, and lets it be saved, loaded, edited with mouse or gamepad, and drawn. ToString
 * writes a "StampStart,width,height" header, one comma-separated row per y and an optional "Tags|"
 * line. The string constructor reads only the header, after which ReadInData is called for each
 * row and ReadTags for the tags. SelectTilesJustDown sets the drag anchor used by SelectTilesDrag.
 * Both fill SelectedTileIndices, which DrawSelected and GetTilesToPlaceInRelativeLocations read,
 * and Draw shows the sprite Update holds in mouseSpriteHeld.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace MonoProtoFramework
{
    public class TileStamp
    {
        /// <summary>
        /// Indexed [x, y]: dimension 0 is the width and dimension 1 the height. Each value is an
        /// index for BaseGame.allSprites.GetExpandedSprite, or -1 for empty.
        /// </summary>
        public int[,] tileCollection;
        /// <summary>
        /// Pixel size of one cell, used for hit testing, selection drawing and the source-rectangle
        /// checks in CreateTileStampFromSingleSourceImage.
        /// </summary>
        public static int TILE_SIZE = 32;
        public int Width{
            get
            {
                return tileCollection.GetLength(0);
            }
        }
        public int Height
        {
            get
            {
                return tileCollection.GetLength(1);
            }
        }
        /// <summary>
        /// Height in pixels at TILE_SIZE; a 3-row stamp is 96.
        /// </summary>
        public int ActualHeight
        {
            get
            {
                return Height * TILE_SIZE;
            }
        }
        public bool MultipleTilesSelected { get { return SelectedTileIndices.Count > 1; } }
        /// <summary>
        /// Re-frames the grid: dimensions.X and .Y give where the new origin sits in old cell
        /// coordinates, and Width and Height give the new size. Old cell (x, y) moves to (x - X, y
        /// - Y); cells falling outside are dropped and uncovered cells become -1. Example on a 4 by
        /// 2 grid: (1, 0, 3, 2) drops column 0 and moves column 3 to 2, while (-1, 0, 5, 2) adds an
        /// empty column on the left.
        /// </summary>
        public void AlterDimensions(Rectangle dimensions)
        {
            int[,] oldStructure = tileCollection;
           
            Point oldSize = new Point(Width, Height); 

            tileCollection = new int[dimensions.Width , dimensions.Height];
            // New cells must start at -1 before the old values are copied in.
            InitCollection();

            Point convertTo = new Point(-dimensions.X, -dimensions.Y );

            for (int x = 0; x < oldSize.X; x++)
            {
                for (int y = 0; y < oldSize.Y; y++)
                {
                    Point p = new Point(x + convertTo.X , y + convertTo.Y);

                    if (p.X >= 0 && p.X < dimensions.Width &&
                        p.Y >= 0 && p.Y <dimensions.Height )
                    tileCollection[p.X , p.Y] = oldStructure[x, y];
                }
            }
        }
        /// <summary>
        /// Grid coordinates of the selected cells, not sprite indices.
        /// </summary>
        List<Point> SelectedTileIndices = new List<Point>();
        public List<int> Tags = new List<int>();
        /// <summary>
        /// Sprite picked up by the last press in Update and drawn under the cursor by Draw; -1 when
        /// nothing is held.
        /// </summary>
        int mouseSpriteHeld = -1;
        GameStateEnterNewSize newsizeDialog = new GameStateEnterNewSize(10, 10);
        /// <summary>
        /// Pixel thickness of the frame DrawBorder draws around the grid.
        /// </summary>
        int BorderSize = 10;
        /// <summary>
        /// Set by DrawBorder each time it runs; true while the mouse is over the framed area.
        /// </summary>
        public bool InTileStamp = false;

        int OutlineThickness = 1;
        /// <summary>
        /// Cell where the last selection click landed; SelectTilesDrag measures its rectangle from
        /// here.
        /// </summary>
        Point starttile;
        /// <summary>
        /// Last cell a drag reached, so the selection is rebuilt only when the drag enters a new
        /// cell.
        /// </summary>
        Point currentTile;
        /// <summary>
        /// Swap source cell recorded by a Ctrl or B press in Update; an X of -1 means the next drop
        /// is a move, not a swap.
        /// </summary>
        Point starttileEdit = new Point(-1, -1);
        public TileStamp()
        {
            
        }

        /// <summary>
        /// Copies the cells only; Tags, selection and edit state start fresh.
        /// </summary>
        public TileStamp(TileStamp existing)
        {
            tileCollection = new int[existing.Width, existing.Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    tileCollection[x, y] = existing.tileCollection[x, y];
                }
            }
        }
        public TileStamp(int width, int height)
        {
            tileCollection = new int[width, height];
            InitCollection();
        }

        /// <summary>
        /// Reads only the header, so "StampStart,4,3" makes a 4 by 3 grid. InitCollection is not
        /// called, so cells hold 0 until ReadInData fills each row.
        /// </summary>
        public TileStamp(string line)
        {
            string[] split = line.Split(',');
            tileCollection = new int[UtilityFunctions.ParseInt(split[1]), UtilityFunctions.ParseInt(split[2])];
        }

        /// <summary>
        /// Compares serialized text, so width, height, every cell and the tags must all match. This
        /// is an overload, not an override of object.Equals.
        /// </summary>
        public bool Equals(TileStamp compare)
        {
            return ToString().Equals(compare.ToString());
        }
        /// <summary>
        /// Fills row y from comma-separated values. Values past Width are ignored, and a short row
        /// leaves the rest of that row unchanged. A null or empty line changes nothing.
        /// </summary>
        public void ReadInData(string line, int y)
        {
            if (!string.IsNullOrEmpty(line))
            {
                string[] split = line.Split(',');
                for (int i = 0; i < tileCollection.GetLength(0) && i < split.Length; i++)
                {
                    tileCollection[i, y] = UtilityFunctions.ParseInt(split[i]);
                }
            }
        }

        /// <summary>
        /// Replaces Tags with the parsed comma-separated values; a null or empty line keeps the
        /// current tags.
        /// </summary>
        internal void ReadTags(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                Tags.Clear();
                string[] split = line.Split(',');
                for (int i = 0; i < split.Length; i++)
                {
                    Tags.Add(UtilityFunctions.ParseInt(split[i]));
                }
            }
        }

        /// <summary>
        /// Example: a 2 by 1 stamp holding 5 and -1 with tag 3 gives the lines "StampStart,2,1",
        /// "5,-1" and "Tags|3".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("StampStart," + Width + "," + Height);
            for (int y = 0; y < Height; y++)
            {
                string thisrow = "";
                for (int x = 0; x < Width; x++)
                {
                    thisrow += tileCollection[x, y] + ",";
                }
                // Drops the trailing comma left after the last cell of the row.
                thisrow = thisrow.Remove(thisrow.Length - 1);
                sb.AppendLine(thisrow);
            }

            // The tags line is left out when there are no tags.
            if (Tags.Count > 0)
            {
                string tagsline = "";
                for (int i = 0; i < Tags.Count; i++)
                {
                    tagsline += Tags[i];
                    if (i < Tags.Count - 1)
                    {
                        tagsline += ",";
                    }
                }
                sb.AppendLine("Tags" + "|" + tagsline);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a stamp from sprites cut from one image by growing a bounding rectangle around
        /// their source rectangles, then placing each sprite at its cell offset inside it;
        /// unselected cells stay -1. It returns null if any sprite is not TILE_SIZE square, which
        /// also shows a red banner, or comes from a different SourceImageID than the first.
        /// Example: sprites at (64, 32) and (96, 64) give a 64 by 64 rectangle at (64, 32), so a 2
        /// by 2 grid holding them at (0, 0) and (1, 1).
        /// </summary>
        public static TileStamp CreateTileStampFromSingleSourceImage(HashSet<int> allSelectedSprites)
        {
            TileStamp t = new TileStamp();

            //which spriteIdx are we going to replace?
            int sourceimage = BaseGame.allSprites.GetExpandedSprite( allSelectedSprites.First()).SourceImageID;

            Rectangle stampsourcerect = new Rectangle(); //this storews the region of the original image that our tilestamp "replaces"

            foreach (int id in allSelectedSprites)
            {
                if (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Width != TILE_SIZE || BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Height != TILE_SIZE)
                {
                    BaseGame.AddBanner("Sprite height is not the expected width or height of " + TILE_SIZE, Color.Red);
                    // An X of -1 marks failure for the check after the loop.
                    stampsourcerect.X = -1;
   
                    break;
                }

                // A zero width means this is the first sprite, which seeds the rectangle.
                if(stampsourcerect.Width ==0)
                {
                    stampsourcerect.Width = TILE_SIZE;
                    stampsourcerect.Height = TILE_SIZE;
                    stampsourcerect.X = BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X;
                    stampsourcerect.Y = BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y;
                }
                else
                {
                    //see if this image extend the sourcerect at all
                    if (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X < stampsourcerect.X)
                    {
                        // A sprite left of the rectangle moves the left edge out and widens it by
                        // the same amount. A sprite at or past the right edge widens the rectangle
                        // to take in that sprite's right edge. A sprite already inside the range
                        // changes nothing, and the vertical edges follow the same rule.
                        stampsourcerect.Width += (stampsourcerect.X - BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X);
                        stampsourcerect.X = BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X;
                    }
                    else if (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X >= stampsourcerect.X + stampsourcerect.Width)
                    {
                        stampsourcerect.Width = (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X + TILE_SIZE) - stampsourcerect.X;
                    }

                    if (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y < stampsourcerect.Y)
                    {
                        stampsourcerect.Height += (stampsourcerect.Y - BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y);
                        stampsourcerect.Y = BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y;
                    }
                    else if (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y >= stampsourcerect.Y + stampsourcerect.Height)
                    {
                        stampsourcerect.Height = (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y + TILE_SIZE) - stampsourcerect.Y;
                    }
                }

                // A sprite from another image aborts the build, even after the rectangle was
                // already extended to include it.
                if (sourceimage != BaseGame.allSprites.GetExpandedSprite(id).SourceImageID)
                {
                    stampsourcerect.X = -1;
                    break;
                }
            }
            if (stampsourcerect.X != -1)
            {
                int width = stampsourcerect.Width / TILE_SIZE;
                int height = stampsourcerect.Height / TILE_SIZE;
                t.tileCollection = new int[width, height];
                t.InitCollection();
                foreach (int id in allSelectedSprites)
                {
                    // Each sprite's offset from the rectangle's corner, divided by TILE_SIZE,
                    // gives its cell.
                    t.tileCollection[
                        (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.X - stampsourcerect.X) / TILE_SIZE
                       , (BaseGame.allSprites.GetExpandedSprite(id).sourcerect.Y - stampsourcerect.Y) / TILE_SIZE]                   
                       = id;
                }
            }
            else
            {
                return null;
            }

            return t;
        }
        public void ClearSelected()
        {
            SelectedTileIndices.Clear();
        }

        /// <summary>
        /// Maps a press at startPos to a cell and returns the sprite index there, or -1 when the
        /// press missed the grid; an empty cell also returns -1. Without Ctrl, the selection is
        /// replaced by that cell. With Ctrl, clicking a selected cell removes it and any other cell
        /// is added. The cell also becomes the drag anchor.
        /// </summary>
        public int SelectTilesJustDown(Point startPos, bool gameWindowSpace)
        {
            Point p = GetTileOver(startPos.X, startPos.Y, gameWindowSpace);
            int found = -1; //don't select another sprite if return is -1
            if (p.X != -1 && p.Y != -1)
            {
                found = tileCollection[p.X, p.Y];

                if (!BaseGame.IsCtrlDown(false))
                {
                    SelectedTileIndices.Clear();
                }
                if(SelectedTileIndices.Count >0 && SelectedTileIndices.Contains(p))
                {
                    SelectedTileIndices.Remove(p); //remove from list since the click is the same tile twice
                }
                else
                {
                    SelectedTileIndices.Add(p);
                }
                
                starttile = p;
            }

            return found;
        }
        /// <summary>
        /// Rebuilds the selection as the full rectangle between the anchor and the cell under
        /// startPos, but only when that cell is new and differs from the anchor. Example: anchor
        /// (3, 1) and cell (1, 2) select the 3 by 2 block from (1, 1) to (3, 2).
        /// </summary>
        public void SelectTilesDrag(Point startPos, bool gameWindowSpace)
        {
            if (starttile.X != -1)
            {
                Point p = GetTileOver(startPos.X, startPos.Y, gameWindowSpace);
                // A pointer outside the grid leaves the last rectangle in place.
                if (p != starttile && p != currentTile && p.X != -1 && p.Y != -1)
                {
                    SelectedTileIndices.Clear();
                    Point topleft = new Point(Math.Min(p.X, starttile.X), Math.Min(p.Y, starttile.Y));

                    for(int x =0;x<= Math.Abs(p.X - starttile.X);x++)
                    {
                        for (int y = 0; y <= Math.Abs(p.Y - starttile.Y); y++)
                        {
                            Point newpoint = new Point(topleft.X + x, topleft.Y + y);
                            if (SelectedTileIndices.Contains(newpoint) == false)
                            {
                                SelectedTileIndices.Add(newpoint);
                            }
                        }
                    }

                    currentTile = p;
                }
            }
        }

        /// <summary>
        /// Replaces every cell whose value is a key in the map with the mapped value. Each cell is
        /// looked up once, so replacement values are not mapped again. One banner is shown if
        /// anything changed.
        /// </summary>
        public void FixPlaceholder(Dictionary<int, int> placeholderToCurrentTiles)
        {
            bool foundplaceholdersomewhere = false;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x, y] != -1 && placeholderToCurrentTiles.ContainsKey(tileCollection[x, y]) )
                    {
                        foundplaceholdersomewhere = true;
                        tileCollection[x, y] = placeholderToCurrentTiles[tileCollection[x, y]];
                    }
                }
            }

            if(foundplaceholdersomewhere)
            {
                BaseGame.AddBanner("Fixed placeholder in interior");
            }
        }
        /// <summary>
        /// Returns the OverallImageIndex of the first non-empty cell in row-major order, top row
        /// first, or -1 if the stamp is empty; other cells are not checked.
        /// </summary>
        public int GetImageInTileStamp()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x, y] != -1 )
                    {
                        return (BaseGame.allSprites.GetExpandedSprite(tileCollection[x, y]).OverallImageIndex);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the grid with each distinct non-empty sprite once, laid out five to a row in
        /// the set's enumeration order, with leftover cells set to -1. Example: 7 distinct sprites
        /// give a 5 by 2 grid, filling row 0 and the first two cells of row 1; no sprites give a 0
        /// by 0 grid.
        /// </summary>
        public void ConvertToPalette()
        {
            
            HashSet<int> uniqueValues = new HashSet<int>();

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x,y] != -1 && uniqueValues.Contains(tileCollection[x,y]) == false)
                    {
                        uniqueValues.Add(tileCollection[x, y]);
                    }
                }
            }


            // Width is at most 5, and height is the count divided by 5, rounded up.
            tileCollection = new int[uniqueValues.Count > 5 ? 5 : uniqueValues.Count, uniqueValues.Count / 5 + (uniqueValues.Count %5 == 0 ? 0 : 1) ];
            InitCollection();
            int index = 0;
            foreach (int t in uniqueValues)
            {
                tileCollection[index%5, index /5] = t;
                index++;
            }
        }
        /// <summary>
        /// Cells are tested at TILE_SIZE spacing from (startX, startY); returns (-1, -1) when no
        /// cell contains the mouse.
        /// </summary>
        private Point GetTileOver(int startX, int startY, bool gameWindowSpace)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Rectangle dest = new Rectangle(startX + x * TILE_SIZE, startY + y * TILE_SIZE, TILE_SIZE, TILE_SIZE);
                    if (CheckIsMouseInside(dest, gameWindowSpace))
                    {
                        return new Point(x, y);
                    }
                }
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// When gameWindowSpace is true the raw mouse position is tested; otherwise
        /// BaseGame.MouseRelativePosition is used.
        /// </summary>
        bool CheckIsMouseInside(Rectangle dest, bool gameWindowSpace)
        {
            return (gameWindowSpace == false && BaseGame.MouseRelativePosition.Intersects(dest)) ||
                (gameWindowSpace == true && BaseGame.mouseInput.MousePosition.Intersects(dest));
        }

        /// <summary>
        /// -1 marks an empty cell throughout this class, so every new grid is filled with it.
        /// </summary>
        void InitCollection()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    tileCollection[x, y] = -1;
                }
            }
        }
        /// <summary>
        /// Applies mouse or gamepad edits to the cell under the pointer, with cells laid out at
        /// TILE_SIZE from (startX, startY). A press picks the cell up into mouseSpriteHeld and a
        /// release drops it. A plain drag therefore moves a sprite, Alt or X copies it, and Ctrl or
        /// B swaps the two cells. With Shift, a release paints inPaletteSprite instead, and Shift
        /// with a right click or Y clears the cell.
        /// </summary>
        public void Update(int startX, int startY, int inPaletteSprite, bool gameWindowSpace)
        {
            //perform move/delete action
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Rectangle dest = new Rectangle(startX + x * TILE_SIZE, startY + y * TILE_SIZE, TILE_SIZE, TILE_SIZE);
                    if (CheckIsMouseInside(dest, gameWindowSpace))
                    {
                        if ((BaseGame.IsShiftDown(false)) && (BaseGame.mouseInput.mouseRightClicked || BaseGame.WasButtonPressed_Old(Buttons.Y)))
                        {
                            tileCollection[x, y] = -1;
                        }

                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A) || BaseGame.IsButtonJustDown_Old(Buttons.X))
                        {
                            //start a move action
                            mouseSpriteHeld = tileCollection[x, y];
                            // Any earlier swap source is cleared on every new press.
                            starttileEdit.X = -1;

                            if(BaseGame.IsAltDown(false) || BaseGame.IsButtonJustDown_Old(Buttons.X))
                            {
                            }
                            else if (BaseGame.IsCtrlDown(false) || BaseGame.IsButtonJustDown_Old(Buttons.B))
                            {
                                starttileEdit = new Point(x, y);
                            }
                            else if(!BaseGame.IsShiftDown(false))  //if holding shift, jsut set to inpalettesprite
                            {
                                tileCollection[x, y] = -1;
                            }                            
                        }
                        // This handles a release over a cell. If the press began outside the grid,
                        // mouseSpriteHeld is -1 and the drop clears the target cell. A release
                        // outside every cell leaves mouseSpriteHeld set.
                        if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed_Old(Buttons.A) || BaseGame.WasButtonPressed_Old(Buttons.X))
                        {
                            //end move action
                            if (inPaletteSprite != -1 &&  BaseGame.IsShiftDown(false))
                            {
                                tileCollection[x, y] = inPaletteSprite;
                            }
                            else
                            {

                                if (starttileEdit.X != -1)
                                {
                                    // Swap: the source cell takes the target's old value before
                                    // the target is overwritten. Example: Ctrl-dragging 5 at (0,
                                    // 0) onto 9 at (2, 0) leaves 9 at (0, 0) and 5 at (2, 0).
                                    tileCollection[starttileEdit.X, starttileEdit.Y] = tileCollection[x, y];                                  
                                }
                                
                                tileCollection[x, y] = mouseSpriteHeld;
                            }
                            mouseSpriteHeld = -1;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Resizes while keeping the top-left corner fixed; cells beyond the new size are dropped
        /// and new cells are -1.
        /// </summary>
        void AlterTileCollectionSize(int width, int height)
        {
            int[,] oldcollection = tileCollection;

            tileCollection = new int[width, height];
            InitCollection();
            for (int y = 0; y < oldcollection.GetLength(1); y++)
            {
                for (int x = 0; x < oldcollection.GetLength(0); x++)
                {
                    if (x < width && y < height)
                    {
                        tileCollection[x, y] = oldcollection[x, y];
                    }                  
                }
            }
        }

        /// <summary>
        /// The frame extends BorderSize pixels past the grid on every side. Hovering it adds a
        /// thinner gold outline and sets InTileStamp. The background fills only the grid area
        /// inside the frame.
        /// </summary>
        public void DrawBorder(BaseGame game, Point startPos, Color outline, Color background, bool gameWindowSpace)
        {
            Rectangle dest = new Rectangle(startPos.X - BorderSize, startPos.Y - BorderSize, (Width * TILE_SIZE) + BorderSize * 2, (Height * TILE_SIZE) + BorderSize * 2);
            game.DrawRectOutline(outline, dest, BorderSize);
            if (CheckIsMouseInside(dest, gameWindowSpace))
            {
                game.DrawRectOutline(Color.Gold, dest, BorderSize/2);
                InTileStamp = true;
            }
            else
            {
                InTileStamp = false;
            }
            game.DrawColoredRectangle(new Rectangle(startPos.X, startPos.Y, Width * TILE_SIZE, Height * TILE_SIZE), background);
        }
        /// <summary>
        /// Cells are drawn at tileSizeToDraw spacing, so hover here follows that size while Update
        /// uses TILE_SIZE. showCurrentSeason routes drawing through SeasonSpriteManager. A sprite
        /// whose texture file path contains "Placeholder" is tinted red when highlightPlaceholder
        /// is set, and a warning is then printed above the grid.
        /// </summary>
        public void Draw(BaseGame game, Point startPos, Color color, bool mouseoutlineonly, int tileSizeToDraw, bool gameWindowSpace, bool highlightPlaceholder, bool showCurrentSeason)
        {
            bool foundplaceholder = false;

 



            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Rectangle dest = new Rectangle(startPos.X + x * tileSizeToDraw, startPos.Y + y * tileSizeToDraw, tileSizeToDraw, tileSizeToDraw);
                    if (tileCollection[x, y] != -1)
                    {
                        if (showCurrentSeason)
                        {
                            SeasonSpriteManager.DrawExpandedSprite(game,tileCollection[x, y], dest, color, false);
                        }
                        else
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tileCollection[x, y]), dest, color);
                        }

                        if(BaseGame.GetAutoReloadedTexture(BaseGame.allSprites.GetExpandedSprite(tileCollection[x, y]).OverallImageIndex).FilePath.Contains("Placeholder"))
                        {
                            foundplaceholder = true;
                            if (highlightPlaceholder)
                            {
                                game.DrawColoredRectangle(dest, Color.Red * 0.4f);
                            }
                        }
                    }

                    // The hovered cell gets a purple outline with the sprite held by Update drawn
                    // on top. Other cells are outlined only when mouseoutlineonly is false.
                    if (CheckIsMouseInside(dest, gameWindowSpace))
                    {
                        game.DrawRectOutline(Color.Purple, dest, OutlineThickness);
                        if (mouseSpriteHeld != -1)
                        {
                            if (showCurrentSeason)
                            {
                                SeasonSpriteManager.DrawExpandedSprite(game, mouseSpriteHeld, dest, color, false);
                            }
                            else
                            {
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(mouseSpriteHeld), dest, color);
                            }
                        }
                    }
                    else if(mouseoutlineonly == false)
                    {
                        game.DrawRectOutline(color, dest, OutlineThickness);
                    }
                }
            }

            if (foundplaceholder && highlightPlaceholder)
            {
                game.DrawString("Found placeholder tiles", new Vector2(startPos.X, startPos.Y - 50), Color.Red);
            }

            // In mouseoutlineonly mode, one outline frames the whole grid, sized with TILE_SIZE
            // rather than tileSizeToDraw.
            if (mouseoutlineonly )
            {
                game.DrawRectOutline(color, new Rectangle(startPos.X, startPos.Y, Width * TILE_SIZE, Height * TILE_SIZE), 1);
            }
        }

        /// <summary>
        /// Returns true if any non-empty cell's sprite is a placeholder or dead. A banner is shown
        /// for each such cell unless convertingsetup maps its index to a value of 0 or more, or to
        /// -3. When TileAnalysis is given, the count under key 999 in that sprite's inner
        /// dictionary goes up once per cell.
        /// </summary>
        public bool ContainsPlaceholder(Dictionary<int,int> convertingsetup, Dictionary<int, Dictionary<int, int>> TileAnalysis)
        {
            bool foundplaceholder = false;

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x,y] != -1)
                    {
                        Sprite compareTexture = BaseGame.allSprites.GetExpandedSprite(tileCollection[x,y]);
                        if (compareTexture.IsPlaceholder() || compareTexture.Dead)
                        {
                            if (compareTexture.Dead)
                            {
                                Command.Print("Dead sprite found");
                            }
                            //check conversion list
                            if(convertingsetup != null && convertingsetup.ContainsKey(tileCollection[x,y]) && (convertingsetup [tileCollection[x,y]] >= 0 || convertingsetup[tileCollection[x, y]] == -3))
                            {

                            }
                            else
                            {


                                BaseGame.AddBanner("Non convertable interior tilestamp found");
                            }

                            if (TileAnalysis != null)
                            {
                                //keep track of how many times this sprite was used
                                if (TileAnalysis.ContainsKey(tileCollection[x, y]) == false)
                                {
                                    TileAnalysis.Add(tileCollection[x, y], new Dictionary<int, int>());
                                }
                                if (TileAnalysis[tileCollection[x, y]].ContainsKey(999) == false)
                                {
                                    TileAnalysis[tileCollection[x, y]].Add(999, 0);
                                }
                                TileAnalysis[tileCollection[x, y]][999]++;
                            }
                            foundplaceholder = true;
                        }
                    }
                }
            }

            return foundplaceholder;
        }
        /// <summary>
        /// Plain drawing of the filled cells in white, with no outlines, hover or placeholder
        /// handling.
        /// </summary>
        public void DrawIngame(BaseGame game, Point startPos, int tileSizeToDraw)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Rectangle dest = new Rectangle(startPos.X + x * tileSizeToDraw, startPos.Y + y * tileSizeToDraw, tileSizeToDraw, tileSizeToDraw);
                    if (tileCollection[x, y] != -1)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tileCollection[x, y]), dest, Color.White);
                    }
                }
            }
        }
        /// <summary>
        /// Tints and outlines each selected cell in blue at TILE_SIZE spacing from startPos.
        /// </summary>
        public void DrawSelected( BaseGame game, Point startPos, Color color)
        {            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Rectangle dest = new Rectangle(startPos.X + x * TILE_SIZE, startPos.Y + y * TILE_SIZE, TILE_SIZE, TILE_SIZE);
                  
                    if (SelectedTileIndices.Contains(new Point(x, y)))
                    {
                        game.DrawColoredRectangle(dest, Color.Blue * 0.2f);
                        game.DrawRectOutline(Color.Blue, dest, OutlineThickness);
                    }
                }
            }
        }

        /// <summary>
        /// Check whether this tilestamp contains the specified spriteIdx
        /// </summary>
        public bool Contains(int spriteIdx)
        {
            // Passing -1 returns true when the stamp has any empty cell.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (tileCollection[x, y] == spriteIdx)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the bounding box of the selection into a new array, with unselected cells inside
        /// the box set to -1. Example: selected cells (2, 1) and (3, 3) give a 2 by 3 array holding
        /// them at (0, 0) and (1, 2).
        /// </summary>
        public int[,] GetTilesToPlaceInRelativeLocations()
        {
            // The minimums start at the grid size and the maximums at 0, so the first selected
            // point sets both.
            int minX = Width ;
            int maxX = 0;
            int minY = Height;
            int maxY = 0;
            foreach (Point p in SelectedTileIndices)
            {
                if(p.X > maxX)
                {
                    maxX = p.X;
                }
                if(p.X < minX)
                {
                    minX = p.X;
                }
                if(p.Y > maxY)
                {
                    maxY = p.Y;
                }
                if(p.Y < minY)
                {
                    minY = p.Y;
                }
            }

            int[,] tilestocopy = new int[maxX - minX+1 , maxY - minY+1];

            for(int y =0;y<tilestocopy.GetLength(1);y++)
            {
                for(int x = 0;x<tilestocopy.GetLength(0);x++)
                {
                    tilestocopy[x, y] = -1;
                }
            }
            foreach (Point p in SelectedTileIndices)
            {
                tilestocopy[p.X - minX, p.Y - minY] = tileCollection[p.X, p.Y];
            }
            return tilestocopy;
        }

    }
}
