/*
 * Shows a scrollable list of tickable text options with All and None buttons, a text filter and
 * optional alphabetical sorting. Each option keeps its position in the choices array as its id, so
 * lookups by id still work after sorting or filtering. The full list holds every option, and the
 * filtered list holds only those whose text contains the filter. Only the filtered list is drawn,
 * starting at the scroll offset. Draw records which row is under the mouse, and the next Update
 * acts on that row for left, right and middle clicks, raising ChangedCheckOnList.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework.GUI
{
    public class GUIControlChecklist : GUIControlBase
    {
        static int SCROLLBAR_WIDTH = 16;

        GUIControlScrollBar scrollBar;
        GUIControlButton allBtn;
        GUIControlButton noneBtn;

        /// <summary>
        /// Every option in its current order. The filtered list shares these same option objects,
        /// so ticking through either list changes both.
        /// </summary>
        List<ChecklistOption> fullOptions = new List<ChecklistOption>();
        List<ChecklistOption> FilteredOptions = new List<ChecklistOption>();
        string FilterText = "";
        private bool AlphabeticalSort = false;

        public System.Action ChangedCheckOnList;

        public int FullOptionCount => fullOptions.Count;
        public int OptionCount => FilteredOptions.Count;

        public GUIControlChecklist(Rectangle loc, string text, string[] choices)
        {

            controlRect = loc;
            name = text;
            SetChoices(choices);
            namelocation = new Vector2(loc.X + loc.Width / 2, loc.Y + 5);

            scrollBar = new GUIControlScrollBar(new Rectangle(loc.X + loc.Width - SCROLLBAR_WIDTH, loc.Y + loc.Height, SCROLLBAR_WIDTH, loc.Height), loc.Height, 20);
            allBtn = new GUIControlButton(new Rectangle(loc.Right - 80, loc.Y + 5, 25, 25), "All", SelectAll);
            noneBtn = new GUIControlButton(new Rectangle(loc.Right - 30, loc.Y + 5, 25, 25), "None", SelectNone);
            UpdateLocation(loc.X, loc.Y);
            UpdateLocationSize(loc.Width, loc.Height);
        }

        /// <summary>
        /// Handler for the None button; like All, it covers options hidden by the filter and then
        /// notifies listeners.
        /// </summary>
        private void SelectNone()
        {
            UntickAll();
            ChangedCheckOnList?.Invoke();
        }

        private void SelectAll()
        {
            TickAll();
            ChangedCheckOnList?.Invoke();
        }

        public void SortAlphabetically()
        {
            AlphabeticalSort = true;
            RefreshFilteredList();
        }

        /// <summary>
        /// Index into the filtered list of the first row drawn; kept between 0 and the last
        /// filtered index, or 0 when nothing matches.
        /// </summary>
        int filteroffset = 0;


        /// <summary>
        /// Replaces all options, ticks every one and clears the filter. Ids follow array order, so
        /// choices b, a give b id 0 and a id 1, even after sorting puts a first.
        /// </summary>
        public void SetChoices(string[] choices)
        {
            FilterText = "";
            fullOptions.Clear();
            for (int a=0; a<choices.Length;a++)
            {
                fullOptions.Add(new ChecklistOption() { Option = choices[a], Active = true, index = a });
            }
            RefreshFilteredList();
        }

        //Ticks all.
        public void TickAll()
        {
            // Raises no ChangedCheckOnList; only the All button's handler adds that afterwards.
            for (int a=0;a<fullOptions.Count;a++)
            {
                fullOptions[a].Active = true;
            }
        }

        //unticks all.
        public void UntickAll()
        {
            for (int a = 0; a < fullOptions.Count; a++)
            {
                fullOptions[a].Active = false;
            }
        }

        //Shows only certain options and adds them to the filteredoptions.
        public void SetFilterText(string newfilter)
        {
            // Matching is a case-insensitive substring test, and the refresh also ticks every
            // matching option.
            FilterText = newfilter;
            RefreshFilteredList();
        }

        //shows only certain ones, but doesn't hide the rest.
        public void ShowFilterTextOnly(string newfilter)
        {
            FilterText = newfilter;
            RefreshFilteredList(false);
        }

        public void ClearFilterText()
        {
            FilterText = "";
            RefreshFilteredList();
        }

        /// <summary>
        /// Searches by original array position, not by current row; an id with no option reads as
        /// unchecked.
        /// </summary>
        public bool IsIDChecked(int id)
        {
            for (int a=0;a<fullOptions.Count;a++)
            {
                if (fullOptions[a].index == id)
                {
                    return fullOptions[a].Active;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when no option has that id.
        /// </summary>
        public string GetOption(int id)
        {
            for (int a = 0; a < fullOptions.Count; a++)
            {
                if (fullOptions[a].index == id)
                {
                    return fullOptions[a].Option;
                }
            }

            return "";
        }

        //Sets the ID to a new value.
        public void SetIDChecked(int id, bool newvalue)
        {
            // Scans the whole list instead of stopping at the first match; an unknown id changes
            // nothing and raises no event.
            for (int a = 0; a < fullOptions.Count; a++)
            {
                if (fullOptions[a].index == id)
                {
                    fullOptions[a].Active = newvalue;
                }
            }
        }

        /// <summary>
        /// Row under the mouse as found by the last Draw, or null. Update reads it, so clicks act
        /// on the row drawn in the previous frame.
        /// </summary>
        ChecklistOption highlightedOption = null;

        /// <summary>
        /// Rebuilds the filtered list from scratch. Once SortAlphabetically has been called, every
        /// later refresh re-sorts the full list in place with string.CompareTo, which is
        /// culture-sensitive.
        /// </summary>
        void RefreshFilteredList(bool alwaysInclude = true)
        {
            FilteredOptions.Clear();

            if (AlphabeticalSort)
            {
                fullOptions.Sort(delegate (ChecklistOption setA, ChecklistOption setB)
                {
                    return setA.Option.CompareTo(setB.Option);
                });
            }

            for (int a=0;a<fullOptions.Count;a++)
            {
                // An empty filter keeps every option. With filter ab, Cabin and ABC match and Bay
                // does not. Each kept option is ticked, so a refresh re-ticks matching options the
                // user had unticked.
                if (FilterText == "" || fullOptions[a].Option.IndexOf(FilterText, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    FilteredOptions.Add(fullOptions[a]);
                    fullOptions[a].Active = true;
                }
            }

            // Pulls the scroll offset back when the list shrank: offset 7 with 3 matches becomes
            // 2, and with no matches it becomes 0.
            if (filteroffset > FilteredOptions.Count - 1)
            {
                filteroffset = Math.Max(0, FilteredOptions.Count - 1);
            }
        }
        
        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public override void Update()
        {
            allBtn.Update();
            noneBtn.Update();
            mouseover = controlRect.Intersects(BaseGame.mouseInput.MousePosition);
            if (mouseover)
            {
                // Wheel down moves one row further into the list, wheel up one row back;
                // filteroffset is clamped when the filter shrinks the list.
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    if (filteroffset < FilteredOptions.Count - 1)
                    {
                        filteroffset++;
                    }
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    if (filteroffset > 0)
                    {
                        filteroffset--;
                    }
                }
            }

            if (highlightedOption != null)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    highlightedOption.Active = !highlightedOption.Active;
                    ChangedCheckOnList?.Invoke();
                }
                else if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    //Deselect others on right click
                    for (int a = 0; a < fullOptions.Count; a++)
                    {
                        fullOptions[a].Active = false;
                    }

                    // Right click leaves the hovered option as the only ticked one in the full
                    // list, hidden options included.
                    highlightedOption.Active = true;
                    ChangedCheckOnList?.Invoke();
                }
                //Select on middle click clicked.
                else if (BaseGame.mouseInput.mouseMiddleClicked)
                {
                    // Middle click is the reverse of right click: every option is ticked except
                    // the hovered one.
                    for (int a = 0; a < fullOptions.Count; a++)
                    {
                        fullOptions[a].Active = true;
                    }

                    highlightedOption.Active = false;
                    ChangedCheckOnList?.Invoke();
                }
            }
        }

        public override void UpdateLocation(int x, int y)
        {
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            //draw a black background
            game.DrawColoredRectangleWithOutline(controlRect, Color.Black, Color.White);
            //Draw title and subtitle button
            game.DrawString(name, new Vector2(controlRect.X + 10, controlRect.Y + 10), Color.Black);
            allBtn.Draw(game);
            noneBtn.Draw(game);

            // Rows start 40 pixels below the top, leaving room for the title and buttons, and are
            // 36 pixels apart. The inner tick square is 28 - 2 * 6 = 16 pixels.
            int currentY = controlRect.Y + 40;
            int boxborder = 6;
            int boxsize = 28;

            // Hover is recomputed every frame. A row counts as hovered when the mouse is inside
            // the control and its Y falls within that row's 36-pixel band.
            highlightedOption = null;

            for (int a=filteroffset;a<FilteredOptions.Count;a++)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(controlRect) && BaseGame.mouseInput.MousePosition.Y >= currentY && BaseGame.mouseInput.MousePosition.Y < currentY + 36)
                {
                    highlightedOption = FilteredOptions[a];
                }

                game.DrawColoredRectangle(new Rectangle(controlRect.X + 10, currentY, boxsize, boxsize), highlightedOption == FilteredOptions[a] ? Color.LightGreen : Color.Black);
                game.DrawColoredRectangle(new Rectangle(controlRect.X + 10 + boxborder, currentY + boxborder, boxsize-boxborder*2, boxsize-boxborder*2), FilteredOptions[a].Active ? Color.LightGreen : Color.DarkGray);
                game.DrawString(FilteredOptions[a].Option, new Vector2(controlRect.X + 50, currentY + 8), Color.Black, GlobalFonts.GUIFontSmall);
                currentY += 36;

                // Drawing stops once the next row would start below the bottom edge. With Y 0 and
                // height 200, rows start at 40, 76, 112, 148 and 184.
                if (currentY > controlRect.Bottom) return;
            }
        }
    }
}
