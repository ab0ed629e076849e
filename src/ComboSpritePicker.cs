/*
 * Shows every combo sprite as a scrollable, wrapping grid in a side panel, with a category chooser
 * above it and a scrollbar on its right edge. Call Setup first, since it creates the scrollbar and
 * category control that every other method uses. Update and Draw each lay out the same grid on
 * their own: sprites go left to right with 5-pixel gaps and wrap to a new row. Update handles
 * hover, clicks, drag-picking, scrolling and panel resizing, then stores the state that Draw
 * renders. Callers receive the chosen sprite indices through the LeftClickedSprite and
 * RightClickedSprite actions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public class ComboSpritePicker
    {
        //For applying a sprite to an area on the field
        //Same event as spriteListEditor.LeftClickedSprite
        public Action<int> LeftClickedSprite;
        /// <summary>
        /// Receives the comboSprites index of a sprite that was right-clicked or picked with
        /// gamepad Y.
        /// </summary>
        public Action<int> RightClickedSprite;

        public GUIControlMultiChoice category;
        public GUIControlScrollBar scrollbar;
        /// <summary>
        /// Width in pixels of the scrollbar strip along the panel's right edge.
        /// </summary>
        static int ScrollWidth = 8;
        /// <summary>
        /// Number of Draw calls between animation frame steps.
        /// </summary>
        public static int DEFAULT_ANIMATED_SPEED = 20;
        
        /// <summary>
        /// Vertical scroll shift of the grid, zero or negative, recomputed by Update from the
        /// scrollbar.
        /// </summary>
        int yOffset = 0;
        List<int> FilteredSpriteList = new List<int>();
        /// <summary>
        /// Position in FilteredSpriteList, not a comboSprites index, of the sprite pressed while
        /// the left button is still held, or -1.
        /// </summary>
        public int InitialClickSprite = -1;
        public int PickedSprite
        {
            // Drag-out pick: gives a sprite only while a press that began on a sprite is held and
            // the mouse has left the panel, otherwise -1.
            get
            {
                if (InitialClickSprite == -1) return -1;
                if (!BaseGame.MouseRelativePosition.Intersects(pickerStart))
                {
                    return FilteredSpriteList[InitialClickSprite];
                }
                return -1;
            }
        }
        ComboSpriteData dataToUse;
        /// <summary>
        /// Position in FilteredSpriteList that Draw outlines in gold.
        /// </summary>
        int selectedSpriteIdx = -1;
        Rectangle pickerStart = new Rectangle(500, 40, 250, BaseGame.GameWindowHeight);
        Rectangle highlightBox;
        bool CanResize = false;
        /// <summary>
        /// True when the mouse is over the panel or the 5-pixel resize grip to its left, or while a
        /// resize drag is in progress.
        /// </summary>
        public bool MouseInUse { get { return (BaseGame.mouseInput.MousePosition.X > pickerStart.X - 5 && BaseGame.mouseInput.MousePosition.X < pickerStart.Right) || AdjustingPickerSize; } }
        /// <summary>
        /// MoveStartX and MouseStartX hold the panel X and mouse X from when a resize drag began.
        /// </summary>
        int MoveStartX = -1;
        int MouseStartX = -1;
        bool AdjustingPickerSize = false;
        int framecount = 0;
        int timetillnextframe = DEFAULT_ANIMATED_SPEED;

        public ComboSpritePicker()
        {
            
        }

        /// <summary>
        /// Any category change scrolls back to the top and restarts the animation frame count.
        /// </summary>
        public void CategoryChanged(int newvalue)
        {
            RefreshFilteredSpriteList();
            yOffset = 0;
            scrollbar.SetPercentScrolled(0);
            framecount = 0;
        }

        /// <summary>
        /// Builds the scrollbar and category with the default 250-pixel width, then
        /// ChangedResolution moves them to startPoint. The 30-pixel category bar takes the top of
        /// the area.
        /// </summary>
        public void Setup(Point startPoint, Point size, bool canResize, ComboSpriteData data)
        {
            dataToUse = data;
            CanResize = canResize;
            scrollbar = new GUIControlScrollBar(new Rectangle(startPoint.X + pickerStart.Width - ScrollWidth, startPoint.Y, ScrollWidth, size.Y), size.Y, 20);
            category = new GUIControlMultiChoice(new Rectangle(startPoint.X, startPoint.Y, pickerStart.Width, 30), "Category", data.GetSortedTagNames().ToArray(), 0);
            category.ChoiceChanged += CategoryChanged;
            ChangedResolution(startPoint.X, startPoint.Y, size.X, size.Y);
            RefreshFilteredSpriteList();
        }

        /// <summary>
        /// Moves only the category and scrollbar, without resizing them; the grid area begins 30
        /// pixels below y.
        /// </summary>
        public void ChangedResolution(int x, int y, int width, int height)
        {
            category.UpdateLocation(x, y);
            pickerStart.X = x;
            pickerStart.Y = y + 30;
            pickerStart.Width = width;
            pickerStart.Height = height - 30;
            scrollbar.UpdateLocation(pickerStart.Right - ScrollWidth, pickerStart.Y);

        }

        public void Update()
        {
            category.Update();
            // A zero-size highlight means no sprite is hovered this frame.
            highlightBox.Width = 0;
            highlightBox.Height = 0;

            int v_offset = pickerStart.Y + yOffset;
            int start_at_x = pickerStart.X;
            int maxHeightThisRow = 0;
            // Releasing the left button ends any drag-pick.
            if (!BaseGame.mouseInput.mouseLeftPressed) InitialClickSprite = -1;
            int fullHeight = 0;
            // fullHeight adds up row heights so the scrollbar can size its range.
            for (int i = 0; i < FilteredSpriteList.Count; ++i)
            {
                
                Point sprite_size = dataToUse.comboSprites[FilteredSpriteList[i]].GetSize();
                if (sprite_size.Y > maxHeightThisRow)
                {
                    maxHeightThisRow = sprite_size.Y;
                }

                // Input is checked only for sprites that overlap the area between the category
                // bar's bottom and the panel's bottom.
                if (v_offset <= pickerStart.Bottom && v_offset + sprite_size.Y > category.Location.Bottom)
                {
                    //We draw the sprites, we do our input here
                    Rectangle spriteRect = new Rectangle(start_at_x, v_offset, sprite_size.X, sprite_size.Y);;
                    if (BaseGame.mouseInput.MousePosition.Intersects(spriteRect) && BaseGame.mouseInput.MousePosition.Y > category.Location.Bottom)
                    {
                        highlightBox = spriteRect;

                        // A fresh press marks the sprite for a possible drag-pick, and a completed
                        // click selects it.
                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                        {
                            InitialClickSprite = i;
                        }
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                        {
                            selectedSpriteIdx = i;
                            LeftClickedSprite?.Invoke(FilteredSpriteList[i]);
                        }
                        if (BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.Y))
                        {
                            RightClickedSprite?.Invoke(FilteredSpriteList[i]);
                        }
                        // Middle click switches to the sprite list editor and opens it on this
                        // sprite.
                        if (BaseGame.mouseInput.mouseMiddleClicked)
                        {
                            BaseGame.ToggleSpriteListEditorMode();
                            BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED, true);
                            BaseGame.spriteListEditor.SetSelectedSpriteIndex(FilteredSpriteList[i]);
                        }
                    }

                }
                start_at_x += sprite_size.X + 5;
                // Stays on the row only when the next sprite's right edge would end strictly
                // before the panel's right edge. The last sprite always falls to the else branch
                // and closes its row.
                if (i < FilteredSpriteList.Count - 1 && start_at_x + dataToUse.comboSprites[FilteredSpriteList[i + 1]].GetSize().X < pickerStart.Right)
                {

                }
                else
                {
                    start_at_x = pickerStart.X;
                    v_offset += maxHeightThisRow + 5;
                    fullHeight += maxHeightThisRow + 5;
                    maxHeightThisRow = 0;
                    
                }
                // The else branch has already reset maxHeightThisRow, so this adds only 5 more
                // pixels.
                if (i == FilteredSpriteList.Count - 1) fullHeight += maxHeightThisRow + 5;
            }
            // The scrollbar reacts only while the mouse is right of the panel's left edge.
            if (pickerStart.X < BaseGame.mouseInput.MousePosition.X)
                scrollbar.Update(pickerStart.Height, fullHeight);
            // Example: fullHeight 1000, panel height 400, scrolled 0.5 gives yOffset -300. Content
            // that fits gives 0.
            yOffset = (int)-(scrollbar.PercentScrolled * Math.Max(0, fullHeight - pickerStart.Height));

            if (CanResize)
            {
                // The 5-pixel strip just left of the panel acts as a resize grip.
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
                    // The panel's left edge follows the mouse's movement since the press, and the
                    // right edge stays at the window's right. Example: X 500, drag from 498 to 450
                    // gives X 452 and width window minus 452.
                    pickerStart.X = MoveStartX - (MouseStartX - BaseGame.mouseInput.MousePosition.X);
                    pickerStart.Width = BaseGame.GameWindowWidth - pickerStart.X;


                    if (!BaseGame.mouseInput.mouseLeftPressed)
                    {
                        AdjustingPickerSize = false;
                    }
                }
            }
        }
        /// <summary>
        /// Steps the category backward and then reports the first listed sprite as if it were
        /// left-clicked.
        /// </summary>
        public void UpCategory()
        {
            category.HandleLeftOptionEvent(null);
            if (FilteredSpriteList.Count > 0)
                LeftClickedSprite?.Invoke(FilteredSpriteList[0]);
        }
        public void DownCategory()
        {
            category.HandleRightOptionEvent(null);
            if (FilteredSpriteList.Count > 0)
                LeftClickedSprite?.Invoke(FilteredSpriteList[0]);
        }
        public void Draw(BaseGame game)
        {
            // Example: a category named Animated_4 advances framecount 0, 1, 2, 3, 0 once every
            // DEFAULT_ANIMATED_SPEED calls.
            timetillnextframe--;
            if (timetillnextframe <= 0)
            {
                timetillnextframe = DEFAULT_ANIMATED_SPEED;

                if (category.CurrentOption.StartsWith("Animated_"))
                {
                    framecount++;

                    int maxcount = (UtilityFunctions.ParseInt(category.CurrentOption.Replace("Animated_", "")));
                    if (framecount >= maxcount)
                    {
                        framecount = 0;
                    }
                }
            }

            // Repeats Update's layout so that drawn positions match hit-tested ones.
            int v_offset = pickerStart.Y + yOffset;
            int start_at_x = pickerStart.X;
            int maxHeightThisRow = 0;

            if (CanResize)
            {
                game.DrawLine(Color.Black, new Vector2(pickerStart.X - 2, pickerStart.Y), new Vector2(pickerStart.X - 2, pickerStart.Bottom), 2);
            }
            
            game.DrawRectOutline(Color.White, highlightBox, 1f);

            for (int i = 0; i < FilteredSpriteList.Count; ++i)
            {
                Point sprite_size = dataToUse.comboSprites[FilteredSpriteList[i]].GetSize();
                
                if (sprite_size.Y > maxHeightThisRow)
                {
                    maxHeightThisRow = sprite_size.Y;
                }

                // Skips sprites that lie wholly above the panel's top after scrolling.
                if (v_offset + sprite_size.Y > pickerStart.Y)
                {
                    dataToUse.comboSprites[FilteredSpriteList[i]].EditorDraw(game, new Point(start_at_x,v_offset), -1, false, false);
                    if (selectedSpriteIdx == i)
                    {
                        game.DrawRectOutline(Color.Gold, new Rectangle(start_at_x, v_offset, sprite_size.X, sprite_size.Y), 1f);
                    }
                }
                start_at_x += sprite_size.X + 5;
                if (i < FilteredSpriteList.Count - 1 && start_at_x + dataToUse.comboSprites[FilteredSpriteList[i + 1]].GetSize().X < pickerStart.Right)
                {

                }
                else
                {
                    start_at_x = pickerStart.X;
                    v_offset += maxHeightThisRow + 5;
                    maxHeightThisRow = 0;

                }
                // Stops once the next row would start below the panel.
                if (v_offset > pickerStart.Bottom)
                {
                    break;
                }
                
            }

            // While a drag-pick is held, the pressed sprite is drawn at the mouse position.
            if (InitialClickSprite != -1)
            {
                Point sprite_size = dataToUse.comboSprites[FilteredSpriteList[InitialClickSprite]].GetSize() * new Point(2);
                dataToUse.comboSprites[FilteredSpriteList[InitialClickSprite]].EditorDraw(game, BaseGame.MouseRelativePosition.Location, -1, false, false);
            }

            //category filtering
            category.Draw(game, TextStyleEnum.BODY, null);

            //scrollbar
            scrollbar.Draw(game, TextStyleEnum.BODY, null);
        }

        /// <summary>
        /// Steps through FilteredSpriteList by change, wrapping past either end, and returns a
        /// comboSprites index. A sprite not in the list maps to the first entry, so the list must
        /// not be empty.
        /// </summary>
        public int ChangeSprite(int change, int currentSprite)
        {
            //If this is -1, it means we're in ANIM mode, which will be always false for the currently
            //selected ANIM
            int idxInList = FilteredSpriteList.IndexOf(currentSprite);
            
            if (idxInList == -1)
            {
                return FilteredSpriteList[0];
            }

            idxInList += change;
            
            // Example: with 5 entries, position 0 and change -1 wraps to 4, and position 4 and
            // change +1 wraps to 0.
            if (idxInList < 0)
            {
                idxInList = FilteredSpriteList.Count-1;
            }
            else if (idxInList >= FilteredSpriteList.Count)
            {
                idxInList = 0;
            }

            return FilteredSpriteList[idxInList];
        }

        /// <summary>
        /// Lists every comboSprites index in order, so a list position equals its sprite index. It
        /// also resets the gold selection to the first sprite.
        /// </summary>
        public void RefreshFilteredSpriteList()
        {
            FilteredSpriteList.Clear();
            selectedSpriteIdx = 0;
            for (int i = 0; i < dataToUse.comboSprites.Count; ++i)
            {
                FilteredSpriteList.Add(i);
            }
        }
    }
}
