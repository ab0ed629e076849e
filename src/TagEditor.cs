/*
 * Runs a tag-picking screen that is updated and drawn once per frame. It switches between browsing
 * with the mouse and typing a new tag, a rename or a filter. AllTags and AssignedTags are the
 * lists passed to the constructor, used directly, so additions, renames and assignments land in
 * them; AssignedTags holds indexes into AllTags. FilteredTags is a sorted copy of the matching
 * names, and clicks map a filtered position back to AllTags by name through IndexOf. Draw lays out
 * the grid and the assigned row with the same arithmetic the hit-tests use, so those numbers must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class TagEditor
    {
        /// <summary>
        /// Indexes into AllTags, kept in display order; a left click adds an index only if it is
        /// not already present.
        /// </summary>
        public List<int> AssignedTags;
        public List<string> AllTags;
        public List<string> FilteredTags;
        public string TagFilterName;
        public string NewTagName;

        public bool IsFinished = false;
        private TagMode CurrentMode = TagMode.MOUSE_BROWSIN;

        /// <summary>
        /// Position in AllTags of the tag being renamed; a middle click sets it, and it is -1
        /// before any.
        /// </summary>
        private int editingTagIdx = -1;

        private HashSet<int> TaggingSprites = null;

        /// <summary>
        /// Tag grid geometry: cells 170 wide are placed every 180 pixels from x = 10, leaving a
        /// 10-pixel gap between cells.
        /// </summary>
        private int tagXStart = 10;
        private int tagWidth = 170;
        private int tagWithSpace = 180;

        private int spriteCount = 0;

        public TagEditor(List<int> assignedTags, List<string> allTags)
        {
            AssignedTags = assignedTags;
            // A null list is replaced by a fresh empty one, which the code that passed null does
            // not hold.
            if (allTags == null)
            {
                AllTags = new List<string>();
            }
            else
            {
                AllTags = allTags;
            }
            
            FilteredTags = new List<string>();
            TagFilterName = "";
            NewTagName = "";

            RefreshFilteredTags();
        }

        private void RefreshFilteredTags()
        {
            FilteredTags.Clear();
            for (int i = 0; i < AllTags.Count; i++)
            {
                // Matching is a case-sensitive substring test, and a blank or whitespace filter
                // keeps every tag. The result is sorted, so filtered positions can differ from
                // AllTags positions.
                if (String.IsNullOrWhiteSpace(TagFilterName) || AllTags[i].Contains(TagFilterName))
                {
                    FilteredTags.Add(AllTags[i]);
                }                    
            }
            FilteredTags.Sort();
        }

        public void Update()
        {
            switch (CurrentMode)
            {
                case TagMode.MOUSE_BROWSIN:
                    HandleMouseBrowsin();
                    break;
                case TagMode.ADDING_TAG:
                    HandleAddingTag();
                    break;
                case TagMode.FILTERING_TAGS:
                    HandleFilteringTags();
                    break;
                case TagMode.EDITING_TAG:
                    HandleEditingTag();
                    break;
            }
        }

        /// <summary>
        /// Renaming replaces the name in place, so the tag keeps its index in AllTags and every
        /// assignment of it. An empty name, or one that already exists, leaves the list unchanged
        /// and still returns to browsing.
        /// </summary>
        private void HandleEditingTag()
        {
            BaseGame.IsInputtingText = true;
            bool dummy;
            NewTagName = BaseGame.CheckForTextInput(NewTagName, out dummy, true, maxlength: 32);
            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                if (!String.IsNullOrWhiteSpace(NewTagName) && !AllTags.Contains(NewTagName))
                {
                    AllTags[editingTagIdx] = NewTagName;
                    NewTagName = "";
                    TagFilterName = "";
                    RefreshFilteredTags();
                }

                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
        }

        private void HandleFilteringTags()
        {
            BaseGame.IsInputtingText = true;
            bool dummy;
            TagFilterName = BaseGame.CheckForTextInput(TagFilterName, out dummy, true, maxlength: 32);
            RefreshFilteredTags();
            // Enter leaves filtering but keeps the filter text, so the grid stays narrowed. Escape
            // leaves only once the filter is empty. Left clicks still assign tags while the filter
            // is being typed.
            if (BaseGame.WasKeyPressed_Old(Keys.Enter) || (BaseGame.WasKeyPressed_Old(Keys.Escape) && TagFilterName == ""))
            {
                CurrentMode = TagMode.MOUSE_BROWSIN;
            }

            if (BaseGame.mouseInput.mouseLeftClicked)
                HandleMouseLeftClick();
        }

        private void HandleAddingTag()
        {
            BaseGame.IsInputtingText = true;
            bool dummy;
            NewTagName = BaseGame.CheckForTextInput(NewTagName, out dummy, true, maxlength: 32);
            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                if (!String.IsNullOrWhiteSpace(NewTagName) && !AllTags.Contains(NewTagName))
                {
                    // New names are appended, so the indexes already in AssignedTags stay valid.
                    // The filter is cleared so that the new tag shows in the grid.
                    AllTags.Add(NewTagName);
                    NewTagName = "";
                    TagFilterName = "";
                    RefreshFilteredTags();
                }

                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
            // Escape abandons the entry without clearing NewTagName, so the typed text is still
            // there the next time A is pressed.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
        }

        private void HandleMouseBrowsin()
        {
            BaseGame.IsInputtingText = false;
            // The keys are checked in order within one frame, so if A and F are both pressed,
            // filtering wins. T or Escape only raises IsFinished; nothing here lowers it or stops
            // Update from running.
            if (BaseGame.WasKeyPressed_Old(Keys.A))
            {
                CurrentMode = TagMode.ADDING_TAG;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.F))
            {
                CurrentMode = TagMode.FILTERING_TAGS;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.T) || BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                IsFinished = true;
            }

            // Only one mouse button is handled per frame: left takes precedence over middle, and
            // middle over right.
            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                HandleMouseLeftClick();         
            }
            else if (BaseGame.mouseInput.mouseMiddleClicked)
            {
                int idx = FindFilteredTagAtMousePos();
                if (idx != -1)
                {
                    // The filtered position is turned back into an AllTags index by name, and the
                    // rename starts from the tag's current name.
                    int allidx = AllTags.IndexOf(FilteredTags[idx]);
                    editingTagIdx = allidx;
                    NewTagName = AllTags[allidx];

                    CurrentMode = TagMode.EDITING_TAG;
                }
            }
            else if (BaseGame.mouseInput.mouseRightClicked)
            {
                int idx = FindFilteredTagAtMousePos();
                if (idx != -1)
                {
                    int allidx = AllTags.IndexOf(FilteredTags[idx]);
                }
            }
        }

        private void HandleMouseLeftClick()
        {
            int idx = FindFilteredTagAtMousePos();
            if (idx != -1)
            {
                int allidx = AllTags.IndexOf(FilteredTags[idx]);

                if (!AssignedTags.Contains(allidx))
                {
                    AssignedTags.Add(allidx);
                }
            }

            int x = 50;

            // Same row arithmetic as Draw. With a window 1280 wide, (1280 - 10) / 180 gives 7 tags
            // per row.
            int tagsPerRow = (BaseGame.GameWindowWidth - tagXStart) / tagWithSpace;

            // Matches Draw's y for the first assigned row: 150 + rows * 30, plus 30 for the
            // header, plus 30 more. With 10 filtered tags at 7 per row, 10 / 7 = 1, so the row
            // starts at 240.
            int y = 210 + FilteredTags.Count / tagsPerRow * 30;

            for (int i = 0; i < AssignedTags.Count; i++)
            {
                int length = (int)GlobalFonts.EditorFont.MeasureString(AllTags[AssignedTags[i]]).X;
                // Assigned tags drop 30 pixels for every eight entries and start again at the
                // left, as in Draw.
                if (i % 8 == 0) x = 50;
                int yy = y + i / 8 * 30;

                // The hit box is the 15 by 20 remove marker that Draw puts right after the tag's
                // measured text width.
                Rectangle rect = new Rectangle(x + length, yy, 15, 20);
                
                if (BaseGame.mouseInput.MousePosition.Intersects(rect))
                {
                    // Returning at once removes a single tag per click and stops the loop from
                    // running on with shifted indexes.
                    AssignedTags.RemoveAt(i);
                    return;
                }

                x += length + 25;
            }
        }

        private int FindFilteredTagAtMousePos()
        {
            int tagsPerRow = (BaseGame.GameWindowWidth - tagXStart) / tagWithSpace;
            for (int i = 0; i < FilteredTags.Count; i++)
            {
                // Tag i sits in column i % tagsPerRow and row i / tagsPerRow. With 7 per row, tag
                // 9 is at x = 10 + 2 * 180 = 370 and y = 150 + 30 = 180.
                Rectangle rect = new Rectangle(tagXStart + (i % tagsPerRow) * tagWithSpace, 150 + (i / tagsPerRow) * 30,
                                               tagWidth, 20);

                if (BaseGame.mouseInput.MousePosition.Intersects(rect))
                {
                    return i;
                }
            }
            // Returns -1 when the pointer is over no tag; every caller in this class checks for it
            // before indexing.
            return -1;
        }

        public void Draw(BaseGame game)
        {
            game.DrawString("TAG MODE = " + CurrentMode.ToString(), new Vector2(100, 30), Color.White, GlobalFonts.EditorFont);

            game.DrawString("Press A to Create New Tag", new Vector2(100, 60), Color.White, GlobalFonts.EditorFont);
            
            game.DrawString("Press F to Filter Tags", new Vector2(500, 60), Color.White, GlobalFonts.EditorFont);

            // A non-blank filter takes this line over in every mode, so a name being typed for an
            // add or a rename shows only while no filter text remains. Adding and renaming both
            // use the "Adding" caption.
            if (!String.IsNullOrWhiteSpace(TagFilterName) || CurrentMode == TagMode.FILTERING_TAGS)
            {
                game.DrawString("Filtering tags with name: " + TagFilterName, new Vector2(100, 90), Color.White, GlobalFonts.EditorFont);        
            }
            else if (CurrentMode == TagMode.ADDING_TAG || CurrentMode == TagMode.EDITING_TAG)
            {
                game.DrawString("Adding tag with name: " + NewTagName, new Vector2(100, 90), Color.White, GlobalFonts.EditorFont);        
            }


            game.DrawString("Available Tags: ", new Vector2(100, 130), Color.White, GlobalFonts.EditorFont);

            int tagsPerRow = (BaseGame.GameWindowWidth - tagXStart) / tagWithSpace;

            for (int i = 0; i < FilteredTags.Count; i++)
            {
                Rectangle rect = new Rectangle(tagXStart + (i % tagsPerRow) * tagWithSpace, 150 + (i / tagsPerRow) * 30,
                                               tagWidth, 20);

                if (BaseGame.mouseInput.MousePosition.Intersects(rect))
                {
                    game.DrawColoredRectangle(rect, Color.Orange);
                }
                else
                {
                    game.DrawColoredRectangle(rect, Color.Navy);
                }

                game.DrawStyledString(FilteredTags[i], new Vector2(tagXStart + 5 + (i % tagsPerRow) * tagWithSpace, 150 + (i / tagsPerRow) * 30),
                    TextStyleEnum.OUTLINED_PARTIAL, GUI.TextAlignment.Default, GlobalFonts.EditorFont);
            }

            // The header sits one row below the last filtered row. Because of integer division,
            // exactly 7 tags at 7 per row still push it down a further row.
            int y = 150 + FilteredTags.Count / tagsPerRow * 30 + 30;
            game.DrawString("Assigned Tags: ", new Vector2(100, y), Color.White, GlobalFonts.EditorFont);

            int x = 50;

            y += 30;
            for (int i = 0; i < AssignedTags.Count; i++)
            {
                int length = (int) GlobalFonts.EditorFont.MeasureString(AllTags[AssignedTags[i]]).X;
                if (i % 8 == 0) x = 50;
                int yy = y + i / 8 * 30;
                game.DrawColoredRectangle(new Rectangle(x, yy, length, 20), Color.Navy);

                Rectangle rect = new Rectangle(x + length, yy, 15, 20);
                if (BaseGame.mouseInput.MousePosition.Intersects(rect))
                {
                    game.DrawColoredRectangle(rect, Color.Orange);
                }
                else
                {
                    game.DrawColoredRectangle(rect, Color.Red);
                }

                game.DrawString(AllTags[AssignedTags[i]], new Vector2(x, yy), Color.Beige, GlobalFonts.EditorFont);
                x += length + 25;
            }

            x = 50;

            // The sprite area starts one row below the last assigned row, using the same count of
            // eight per row.
            y = y + AssignedTags.Count / 8 * 30 + 30;

            if (TaggingSprites != null)
            {
                int highestPresent = 0;

                // Sprites flow left to right with 10-pixel gaps. When x passes the window width
                // less 100, the next row starts below the tallest sprite of the row just finished.
                foreach (int num in TaggingSprites)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[num], new Vector2(x, y), Color.White);
                    if (BaseGame.allSprites.sprites[num].sourcerect.Height > highestPresent)
                        highestPresent = BaseGame.allSprites.sprites[num].sourcerect.Height;
                    x += BaseGame.allSprites.sprites[num].sourcerect.Width + 10;
                    if (x > BaseGame.GameWindowWidth - 100)
                    {
                        x = 50;
                        y += highestPresent;
                        highestPresent = 0;
                    }
                }
            }

            game.DrawString("Tagging " + spriteCount + " sprites", new Vector2(BaseGame.GameWindowWidth - 200, 100), Color.White, GlobalFonts.EditorFont);
        }

        /// <summary>
        /// Keeps the set by reference, so Draw shows its current contents each frame. total is only
        /// the number printed in the caption.
        /// </summary>
        internal void SetSprite(HashSet<int> sprites, int total)
        {
            this.TaggingSprites = sprites;
            this.spriteCount = total;
        }

        private enum TagMode
        {
            MOUSE_BROWSIN,
            ADDING_TAG,
            EDITING_TAG,
            FILTERING_TAGS
        }
    }
}
