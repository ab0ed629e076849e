/*
 * Shows a scrollable, resizable panel of sprites from BaseGame.allSprites, filtered by a two-level
 * category choice, and turns mouse and gamepad input over it into callbacks. Setup must run before
 * Update or Draw, because it builds the scrollbar and both choice controls that the other methods
 * use. Changing either choice rebuilds FilteredSpriteList, a list of indices into
 * allSprites.sprites. Update and Draw each walk that list with the same left-to-right wrapping
 * layout. Update uses it to hit-test and to total the content height that drives yOffset; Draw
 * uses it to paint the sprites, cycling frames for categories named Animated_N.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    public class SpritePicker
    {
        /// <summary>
        /// Gives the allSprites index of the sprite the left button went down on. It gives -1 when
        /// no press is in progress or while the relative mouse position is still over the sprite
        /// area, so a sprite counts as picked only once it is dragged out of the panel.
        /// </summary>
        public int PickedSprite { get {
                if (InitialClickSprite == -1)
                {
                    return -1;
                }
                else
                {
                    return BaseGame.MouseRelativePosition.Intersects(pickerStart) ? -1 : FilteredSpriteList[InitialClickSprite]; } } }
        public System.Action<int> LeftClickedSprite;
        public System.Action<int> RightClickedSprite;
        /// <summary>
        /// Index into FilteredSpriteList, not into allSprites; Update sets it back to -1 on every
        /// frame the left button is not held.
        /// </summary>
        public int InitialClickSprite = -1;
        public GUIControlMultiChoice category;
        public GUIControlMultiChoice supercategory;
        private int yOffset = 0;
        /// <summary>
        /// True while the mouse X lies strictly between five pixels left of the panel and its right
        /// edge, or during a resize drag; the Y position is not checked.
        /// </summary>
        public bool MouseInUse { get { return !(BaseGame.mouseInput.MousePosition.X <= pickerStart.X - 5  || BaseGame.mouseInput.MousePosition.X >= pickerStart.Right) || AdjustingPickerSize; } }
        /// <summary>
        /// Ascending indices into BaseGame.allSprites.sprites for the current sub-category.
        /// </summary>
        private List<int> FilteredSpriteList = new List<int>();
        private int selectedSpriteIdx = -1;
        public GUIControlScrollBar scrollbar;
        Rectangle highlightBox;
        /// <summary>
        /// Sprite area only. Setup and ChangedResolution place its top 60 pixels below the two
        /// 30-pixel choice controls; width and height keep these starting values until resized.
        /// </summary>
        private Rectangle pickerStart = new Rectangle(500, 40, 250, BaseGame.GameWindowHeight);
        static int ScrollWidth = 8;
        private bool CanResize = false;
        /// <summary>
        /// Together with MouseStartX, this records the panel X and the mouse X at the moment a
        /// resize drag starts, so the drag can be applied as a delta.
        /// </summary>
        private int MoveStartX = -1;
        private int MouseStartX = -1;
        private bool AdjustingPickerSize = false;

        /// <summary>
        /// Draw advances an animation frame once every this many Draw calls.
        /// </summary>
        public static int DEFAULT_ANIMATED_SPEED = 20;
        private int framecount = 0;
        private int timetillnextframe = DEFAULT_ANIMATED_SPEED;

        public SpritePicker()
        {
        }

        public Rectangle Location { get { return pickerStart; } }

        /// <summary>
        /// Rebuilds the list, scrolls back to the top and restarts the animation; it needs the
        /// scrollbar, so it only works after Setup.
        /// </summary>
        public void CategoryChanged(int newvalue)
        {
            RefreshFilteredSpriteList();
            yOffset = 0;
            scrollbar.SetPercentScrolled(0);
            framecount = 0;
        }

        /// <summary>
        /// Order matters: category must exist before GetSuperCategories reads its options, and
        /// ChangedResolution then positions everything using pickerStart's current width and
        /// height.
        /// </summary>
        public void Setup(Point startPoint, bool canResize)
        {
            CanResize = canResize;
            scrollbar = new GUIControlScrollBar(new Rectangle(startPoint.X + pickerStart.Width - ScrollWidth, startPoint.Y,
                ScrollWidth, pickerStart.Height), pickerStart.Height, 20);
            category = new GUIControlMultiChoice(new Rectangle(startPoint.X, startPoint.Y + 30, pickerStart.Width, 30), "SubCategory",
                BaseGame.allSprites.GetSortedUsedTagNames().ToArray(), 10);
            category.ChoiceChanged += CategoryChanged;

            supercategory = new GUIControlMultiChoice(new Rectangle(startPoint.X, startPoint.Y, pickerStart.Width, 30), "Category",
                GetSuperCategories().ToArray(), 0);
            supercategory.ChoiceChanged += SuperCategoryChanged;
            ChangedResolution(startPoint.X, startPoint.Y, pickerStart.Width, pickerStart.Height);
            RefreshFilteredSpriteList();
        }

        /// <summary>
        /// Choosing "Any" restores every sub-category option; any other choice limits the
        /// sub-category dropdown to options matching that text.
        /// </summary>
        private void SuperCategoryChanged(int newvalue)
        {
            if (supercategory.CurrentOption == "Any")
            {
                category.Dropdown.ClearFilterText();
            }
            else
            {
                category.Dropdown.ShowFilterTextOnly(supercategory.CurrentOption);
            }
            RefreshFilteredSpriteList();
        }

        /// <summary>
        /// Builds super-category names from the text before the first underscore of each
        /// sub-category option, so "Animated_4" yields "Animated". The set drops duplicates, and
        /// options without an underscore add nothing.
        /// </summary>
        private List<string> GetSuperCategories()
        {
            HashSet<string> categories = new HashSet<string>();
            categories.Add("Any");
            for (int i = 0; i < category.Dropdown.OptionCount; i++)
            {
                if (category.Dropdown.GetOption(i).Contains("_"))
                {
                    categories.Add(category.Dropdown.GetOption(i).Remove(category.Dropdown.GetOption(i).IndexOf("_")));
                }
            }
            return categories.ToList();
        }

        /// <summary>
        /// (x, y) is the top of the choice controls. The sprite area starts at y + 60 with the
        /// given height, and the scrollbar is pinned to its right edge.
        /// </summary>
        public void ChangedResolution(int x, int y, int width, int height)
        {
            supercategory.UpdateLocationSize(width, supercategory.Location.Height);
            supercategory.UpdateLocation(x, y);
            category.UpdateLocationSize(width, category.Location.Height);
            category.UpdateLocation(x, y + 30);
            pickerStart.X = x;
            pickerStart.Y = y + 60;
            pickerStart.Width = width;
            pickerStart.Height = height;
            scrollbar.UpdateLocation(pickerStart.Right - ScrollWidth, pickerStart.Y);
        }

        public void Update()
        {
            supercategory.Update();
            category.Update();
            // Cleared on every frame; it is set again only if the mouse is over a visible sprite.
            highlightBox.Width = 0;
            highlightBox.Height = 0;

            int y = pickerStart.Y + yOffset;
            int x = pickerStart.X;
            int height = 0;
            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                InitialClickSprite = -1;
            }

            // Sum of every row's height plus a 5-pixel gap, including rows scrolled out of view;
            // it becomes the scrollbar's content height.
            int totalheight = 0;
            for (int si = 0; si < FilteredSpriteList.Count; si++)
            {
                {
                    int width = BaseGame.allSprites.sprites[FilteredSpriteList[si]].sourcerect.Width;
                    int thisheight = BaseGame.allSprites.sprites[FilteredSpriteList[si]].sourcerect.Height;
                    if (thisheight > height)
                    {
                        height = thisheight;
                    }
                    // Only sprites that start no lower than the panel bottom and reach below the
                    // sub-category control are hit-tested, so sprites scrolled under the choice
                    // controls can't be clicked.
                    if (y <= pickerStart.Bottom && y + thisheight > category.Location.Bottom)
                    {
                        Rectangle r = new Rectangle(x,y,width, thisheight);
                        if (BaseGame.mouseInput.MousePosition.Intersects(r) && BaseGame.mouseInput.MousePosition.Y > category.Location.Bottom)
                        {
                            highlightBox = r;
                            // A fresh press only marks a possible drag for PickedSprite; a
                            // completed click selects the sprite and reports its allSprites index.
                            if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                            {
                                InitialClickSprite = si;
                            }
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                            {
                                selectedSpriteIdx = si;
                                LeftClickedSprite?.Invoke(FilteredSpriteList[si]);
                            }
                            if (BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.Y))
                            {
                                RightClickedSprite?.Invoke(FilteredSpriteList[si]);
                            }
                            // A middle click switches to the sprite list editor with this sprite
                            // selected.
                            if (BaseGame.mouseInput.mouseMiddleClicked)
                            {
                                BaseGame.ToggleSpriteListEditorMode();
                                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED, true);
                                BaseGame.spriteListEditor.SetSelectedSpriteIndex(FilteredSpriteList[si]);
                            }
                        }
                    }
                    x += width + 5;
                    // A row continues only while the next sprite would end before the right edge.
                    // Example: with X 500 and Right 750 and sprites 100 wide, the second sprite
                    // goes at 605; then 710 + 100 passes 750, so the third starts a new row.
                    if (si < FilteredSpriteList.Count - 1 && x + BaseGame.allSprites.sprites[FilteredSpriteList[si + 1]].sourcerect.Width < pickerStart.Right)
                    {
                        //do nothing
                    }
                    else
                    {
                        x = pickerStart.X;
                        y += height + 5;
                        totalheight += height + 5;
                        // On the last sprite the row height is kept rather than reset, so the
                        // block below adds it to totalheight once more and the scroll range can
                        // use it.
                        height = si == FilteredSpriteList.Count -1 ? height : 0;

                    }
                    if (si == FilteredSpriteList.Count - 1)
                    {
                        totalheight += height + 5;
                    }
                }
            }
            // The scrollbar takes input only while the mouse X is inside the panel.
            if (BaseGame.mouseInput.MousePosition.X > pickerStart.X && BaseGame.mouseInput.MousePosition.X < pickerStart.Right)
            {
                scrollbar.Update(GetScrollHeight(), totalheight);
            }
            // Turns the scroll fraction into a negative offset. Example: 0.5 scrolled, totalheight
            // 1000 and a last row 100 high give -400; the range is clamped at zero.
            yOffset = (int)(-scrollbar.PercentScrolled * Math.Max(0, totalheight - height * 2));
            if (CanResize)
            {
                // The resize handle is the 5-pixel strip just left of the panel.
                if (BaseGame.mouseInput.MousePosition.X >= pickerStart.X - 5 && BaseGame.mouseInput.MousePosition.X <= pickerStart.X)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.StretchX);
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    {
                        AdjustingPickerSize = true;
                        MouseStartX = BaseGame.mouseInput.MousePosition.X;
                        MoveStartX = pickerStart.X;
                    }
                }

                if (AdjustingPickerSize)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.StretchX);
                    // Shifts the left edge by the mouse movement since the drag began and keeps
                    // the right edge at the window's right. Example: start X 500, mouse start 498,
                    // mouse now 450 gives X 452.
                    pickerStart.X = MoveStartX - (MouseStartX - BaseGame.mouseInput.MousePosition.X);
                    pickerStart.Width = BaseGame.GameWindowWidth - pickerStart.X;
                    // ChangedResolution expects the top of the choice controls, so 60 is taken off
                    // to undo the offset it adds back.
                    ChangedResolution(Location.X, Location.Y-60, Location.Width, Location.Height);
                    if (!BaseGame.mouseInput.mouseLeftPressed)
                    {
                        AdjustingPickerSize = false;
                    }
                }
            }
        }

        /// <summary>
        /// The visible scroll height is the panel height minus the 60 pixels taken by the two
        /// choice controls.
        /// </summary>
        private int GetScrollHeight()
        {
            return pickerStart.Height - 60;
        }

        public void DrawDebug(BaseGame game)
        {
            scrollbar.DrawDebug(game);
        }

        /// <summary>
        /// After stepping the sub-category choice, reports the first entry of FilteredSpriteList;
        /// nothing is reported when the list is empty.
        /// </summary>
        public void UpCategory()
        {
            category.HandleLeftOptionEvent(null);
            if (FilteredSpriteList.Count > 0)
            {
                LeftClickedSprite?.Invoke(FilteredSpriteList[0]);
            }
        }

        public void DownCategory()
        {
            category.HandleRightOptionEvent(null);
            if (FilteredSpriteList.Count > 0)
            {
                LeftClickedSprite?.Invoke(FilteredSpriteList[0]);
            }
        }

        public void Draw(BaseGame game)
        {
            DrawCheckerboard(game);

            int y = pickerStart.Y + yOffset;
            int x = pickerStart.X;
            int height = 0;

            // Counts down once per Draw call.
            timetillnextframe--;

            if (timetillnextframe <= 0)
            {
                timetillnextframe = DEFAULT_ANIMATED_SPEED;
                // For an "Animated_N" category, N is the frame count. Example: N = 4 cycles
                // framecount 0, 1, 2, 3, 0. Any other category stays on frame 0.
                if (category.CurrentOption.StartsWith("Animated_"))
                {
                    framecount++;
                    int numframes = UtilityFunctions.ParseInt(category.CurrentOption.Replace("Animated_", ""));
                    if (framecount >= numframes)
                    {
                        framecount = 0;
                    }
                }
                else
                {
                    framecount = 0;
                }
            }
            // On frame 0 the Frameskip tag lookup is skipped, since every offset would be zero.
            bool hasAnims = (framecount != 0);

            if (CanResize)
            {
                game.DrawLine(Color.Black, new Vector2(pickerStart.X - 2, pickerStart.Y), new Vector2(pickerStart.X - 2, pickerStart.Bottom), 2);
            }
            for (int si = 0; si < FilteredSpriteList.Count; si++)
            {
                // Frames are taken as the sprites that follow the base sprite in allSprites; an
                // index past the end stops drawing.
                int spriteIdx = FilteredSpriteList[si] + framecount;
                int frameskip = 1;
                if (spriteIdx >= BaseGame.allSprites.sprites.Count)
                {
                    break;
                }
                if (hasAnims)
                {
                    List<string> tags = BaseGame.allSprites.GetTagsForSprite(FilteredSpriteList[si]);
                    foreach(string tag in tags)
                    {
                        if(tag.StartsWith("Frameskip_"))
                        {
                            // A "Frameskip_N" tag spaces frames N sprites apart, so frame 2 with
                            // skip 3 uses base + 6. This index is bounds-checked like the one
                            // above.
                            frameskip = UtilityFunctions.ParseInt(tag.Replace("Frameskip_",""));
                            break;
                        }
                    }
                    spriteIdx = FilteredSpriteList[si] + (framecount*frameskip);
                    if (spriteIdx >= BaseGame.allSprites.sprites.Count)
                    {
                        break;
                    }
                }
                int width = BaseGame.allSprites.sprites[spriteIdx].sourcerect.Width;
                int thisheight = BaseGame.allSprites.sprites[spriteIdx].sourcerect.Height;
                if (thisheight > height)
                {
                    height = thisheight;
                }
                // Sprites wholly above the area are still laid out but not drawn; drawing stops
                // once a row starts below the bottom.
                if (y + thisheight > pickerStart.Y)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[spriteIdx], new Vector2(x, y), Color.White);
                }
                x += width + 5;
                // Uses the same wrap rule as Update, measured on the next base sprite's width, so
                // the layout matches the hit-testing.
                if (si < FilteredSpriteList.Count - 1 && x + BaseGame.allSprites.sprites[FilteredSpriteList[si + 1]].sourcerect.Width < pickerStart.Right)
                {
                    //do nothing
                }
                else
                {
                    x = pickerStart.X;
                    y += height + 5;
                    height = 0;
                }
                if (y > pickerStart.Bottom)
                {
                    break;
                }
            }
            game.DrawRectOutline(Color.Black, highlightBox, 1);
            // While a press is held, draws the pressed sprite at twice its size at the mouse as a
            // drag preview.
            if (InitialClickSprite != -1)
            {
                Point extrapadding = BaseGame.allSprites.sprites[FilteredSpriteList[InitialClickSprite]].GetSize() * new Point(2);
                game.DrawSprite(BaseGame.allSprites.sprites[FilteredSpriteList[InitialClickSprite]], new Rectangle(BaseGame.MouseRelativePosition.Location, extrapadding), Color.White);
            }

            category.Draw(game, TextStyleEnum.BODY, null);
            supercategory.Draw(game, TextStyleEnum.BODY, null);
            scrollbar.Draw(game, TextStyleEnum.BODY, null);
        }

        /// <summary>
        /// Narrows the super-category options to the filter text, with null or empty showing all of
        /// them, then reapplies the current super-category to the sub-category list.
        /// </summary>
        internal void FilterCategory(string filter)
        {
            if (String.IsNullOrEmpty(filter))
            {
                supercategory.Dropdown.ClearFilterText();
            }
            else
            {
                supercategory.Dropdown.ShowFilterTextOnly(filter);
            }
            SuperCategoryChanged(-1);
        }

        /// <summary>
        /// Draws 8-pixel squares that alternate grey and white along each row, with the starting
        /// colour flipping on each new row.
        /// </summary>
        private void DrawCheckerboard(BaseGame game)
        {
            int checksize = 8;
            bool set = false;
            bool firstcol = false;
            for (int y = Location.Y; y < Location.Bottom; y += checksize)
            {
                set = !firstcol;
                firstcol = !firstcol;
                for (int x = Location.X; x < Location.Right; x += checksize)
                {
                    game.DrawColoredRectangle(new Rectangle(x, y, checksize, checksize), set ? Color.LightGray : Color.White);
                    set = !set;
                }
            }
        }

        /// <summary>
        /// Steps by change within FilteredSpriteList and jumps to the other end once the index
        /// leaves the range. Example: with 5 entries, index 4 plus 3 gives 0, not 2. A sprite not
        /// in the list yields the first entry, and both paths index the list, so it must not be
        /// empty.
        /// </summary>
        public int ChangeSprite(int change, int currentSprite)
        {
            int currentIndex = FilteredSpriteList.IndexOf(currentSprite);
            if (currentIndex != -1)
            {
                currentIndex += change;
                if (currentIndex < 0)
                {
                    currentIndex = FilteredSpriteList.Count - 1;
                }
                else if (currentIndex >= FilteredSpriteList.Count)
                {
                    currentIndex = 0;
                }
                return FilteredSpriteList[currentIndex];
            }
            else
            {
                return FilteredSpriteList[0];
            }
        }

        /// <summary>
        /// When the current sub-category names a tag, only sprites carrying that tag index are
        /// kept; otherwise every sprite is listed.
        /// </summary>
        public void RefreshFilteredSpriteList()
        {
            FilteredSpriteList.Clear();
            selectedSpriteIdx = 0;
            framecount = 0;
            for (int i = 0; i < BaseGame.allSprites.sprites.Count; i++)
            {
                if (BaseGame.allSprites.tagNames.IndexOf(category.CurrentOption) != -1)
                {
                    if (BaseGame.allSprites.sprites[i].Tags.Contains(BaseGame.allSprites.tagNames.IndexOf(category.CurrentOption)))
                    {
                        FilteredSpriteList.Add(i);
                    }
                }
                else
                {
                    FilteredSpriteList.Add(i);
                }
            }
        }

        /// <summary>
        /// Uses only the sprite's first tag; a sprite with no tags leaves the category unchanged.
        /// </summary>
        public void SetCategoryBasedOnSprite(int spriteIdx)
        {
            if (BaseGame.allSprites.sprites[spriteIdx].Tags != null && BaseGame.allSprites.sprites[spriteIdx].Tags.Count > 0)
            {
                category.SetChoice(BaseGame.allSprites.tagNames[BaseGame.allSprites.sprites[spriteIdx].Tags[0]]);
            }
        }

        internal void SetCategory(string category)
        {
            this.category.SetChoice(category);
        }
    }
}
