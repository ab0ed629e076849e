/*
 * Shows a scrollable list of string options inside controlRect, one 36-pixel row each, with a box
 * marking the hovered and the selected entry. fullOptions keeps every choice and FilteredOptions
 * the ones containing FilterText, ignoring case; filteroffset is the first filtered row drawn.
 * Draw works out which row is under the mouse, and the next Update turns a click into a new
 * selection and raises ChangedSelection, so Draw must run between Updates for clicks to register.
 * The mouse wheel moves filteroffset by one row per frame in which it reports movement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Filterable list of options with single selection. "selected" is an index into the filtered
    /// list, not into the full list. SetFilterText and ClearFilterText remap it to the same
    /// option; ShowFilterTextOnly leaves the index as it is.
    /// </summary>
    public class GUIControlListView : GUIControlBase
    {
        GUIControlScrollBar scrollBar;
        public Action ChangedSelection;
        public int FullOptionCount => fullOptions.Count;
        public int OptionCount => FilteredOptions.Count;
        List<ChecklistOption> fullOptions = new List<ChecklistOption>();
        List<ChecklistOption> FilteredOptions = new List<ChecklistOption>();

        private string FilterText="";
        public int selected=0;
        ChecklistOption highlightedOption = null;
        int filteroffset = 0;
        public GUIControlListView(Rectangle loc, string text, List<string> choices)
        {
            controlRect = loc;
            name = text;
            SetChoices(choices);
            this.namelocation = new Vector2(loc.X + (loc.Width / 2) , loc.Y + 5);
            scrollBar = new GUIControlScrollBar(new Rectangle(loc.X+loc.Width-SCROLLBAR_WIDTH,loc.Y,SCROLLBAR_WIDTH,loc.Height), loc.Height,20);
            UpdateLocation(loc.X, loc.Y);
            UpdateLocationSize(loc.Width, loc.Height);
        }
        private static int SCROLLBAR_WIDTH = 16;
        /// <summary>
        /// Rebuilds the options with index equal to the position in choices and clears the filter.
        /// selected keeps its value, and filteroffset is clamped to the new list by the refresh.
        /// </summary>
        public void SetChoices(List<string> choices)
        {
            FilterText = "";
            fullOptions.Clear();
            for (int i = 0; i < choices.Count; i++)
            {
                fullOptions.Add(new ChecklistOption() { Option = choices[i], Active = true, index = i });
            }
            RefreshFilteredList();
        }
        public void SetFilterText(string newfilter)
        {
            // Remembers the selected option itself rather than its index, so it can be found again
            // after filtering.
            ChecklistOption selectedOption = selected >= 0 && selected < FilteredOptions.Count ? FilteredOptions[selected] : null;
            FilterText = newfilter;
            RefreshFilteredList();
            if (selectedOption != null)
            {
                // Example: with Apple, Berry and Cherry and Cherry selected at 2, the filter "er"
                // keeps Berry and Cherry, so selected becomes 1. If the selected option is
                // filtered out, IndexOf gives -1 and no row shows as selected.
                selected = FilteredOptions.IndexOf(selectedOption);
            }

        }

        /// <summary>
        /// Refilters without remapping selected, so the same index may now point to a different
        /// option or past the end.
        /// </summary>
        public void ShowFilterTextOnly(string newfilter)
        {
            FilterText = newfilter;
            RefreshFilteredList(false);
        }

        public void ClearFilterText()
        {
            SetFilterText("");
        }
        private void RefreshFilteredList(bool alwaysInclude=true)
        {
            FilteredOptions.Clear();
            for (int i = 0; i < fullOptions.Count; i++)
            {
                // An empty filter keeps every option; otherwise an option is kept on a
                // case-insensitive substring match. Every kept option is marked Active.
                if (FilterText == "" || fullOptions[i].Option.IndexOf(FilterText,StringComparison.InvariantCultureIgnoreCase)!=-1)
                {
                    FilteredOptions.Add(fullOptions[i]);
                    fullOptions[i].Active = true;
                }
            }

            // Keeps the first drawn row inside the new list; an empty list resets the offset to 0.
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

            mouseover = controlRect.Intersects(BaseGame.mouseInput.MousePosition);
            if (mouseover)
            {
                if (BaseGame.mouseInput.GetScrollWheelDifference()<0)
                {
                    // Scrolling stops with the last filtered option still at the top, so the list
                    // never scrolls to empty. The offset is clamped when the filter shrinks the
                    // list.
                    if (filteroffset<FilteredOptions.Count-1)
                    {
                        filteroffset++;
                    }
                }else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    if (filteroffset > 0)
                    {
                        filteroffset--;
                    }
                }
                // The scroll bar receives the total height of the filtered rows at 36 pixels each,
                // plus the window height.
                scrollBar.Update(FilteredOptions.Count*36,BaseGame.GameWindowHeight);
            }

            // highlightedOption was set by the previous Draw. A click anywhere on screen while a
            // row is highlighted selects that row.
            if (highlightedOption!=null)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    selected = FilteredOptions.IndexOf(highlightedOption);
                    ChangedSelection?.Invoke();
                }
            }
        }

        public override void UpdateLocation(int x, int y)
        {
          
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            game.DrawColoredRectangleWithOutline(controlRect, Color.Black, Color.White);
            game.DrawString(name, new Vector2(controlRect.X + 10, controlRect.Y + 10), Color.Black);
            int yshift = controlRect.Y + 40;
            int bordersize = 6;
            int boxsize = 28;
            highlightedOption = null;
            // Rows start 40 pixels below the top and step 36 pixels from filteroffset on. The
            // hovered row is the one whose 36-pixel band holds the mouse, checked only while the
            // mouse is inside controlRect.
            for (int i = filteroffset; i < FilteredOptions.Count; i++)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
                {
                    if (BaseGame.mouseInput.MousePosition.Y >= yshift && BaseGame.mouseInput.MousePosition.Y < yshift+36)
                    {
                        highlightedOption = FilteredOptions[i];
                    }
                }
                game.DrawColoredRectangle(new Rectangle(controlRect.X + 10, yshift, boxsize, boxsize), highlightedOption==FilteredOptions[i]?Color.Gold:Color.Black);
                // The inner box is inset 6 pixels on each side of the 28-pixel outer box, leaving
                // a 16-pixel square.
                game.DrawColoredRectangle(new Rectangle(controlRect.X + 10+bordersize, yshift+bordersize, boxsize-bordersize*2, boxsize - bordersize*2), i==selected?Color.LightGreen:Color.DarkGray);
                game.DrawString(FilteredOptions[i].Option, new Vector2(controlRect.X + 50, yshift + 8), Color.Black,GlobalFonts.GUIFontSmall);
                yshift += 36;
            }
            scrollBar.Draw(game);
        }
    }
}
