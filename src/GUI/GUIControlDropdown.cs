/*
 * Implements a drop-down selector over a string array that keeps a filtered, optionally sorted
 * view of the options and tracks the selection as a position in that view. RefreshFilteredList
 * rebuilds the view whenever the choices, filter text, custom filter or sorting change, and tries
 * to keep the previously selected option selected. Each frame Update reads the shared BaseGame
 * mouse and keyboard state to open or close the list, take typed filter text, move a hover
 * highlight and confirm a choice. Draw renders either the closed box or the open list, shifted by
 * the scroll bar. Changes are reported through ChangedIndex and setValue with the option's index
 * in the unfiltered array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework.GUI
{
    public class GUIControlDropdown : GUIControlBase
    {
        /// <summary>
        /// Position within FilteredOptions, not within options; CurrentIndex translates it back.
        /// Rebuilds and key handlers clamp or remap it so it stays a valid position while the list
        /// is non-empty.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Maps the selected filtered position to that option's index in the unfiltered options
        /// array.
        /// </summary>
        public int CurrentIndex => FilteredOptions[index].index;
        public string CurrentOption => options[CurrentIndex];

        /// <summary>
        /// Drawn at the right edge inside controlRect; opening and closing are driven by the click
        /// test on controlRect in Update, which covers the button's area.
        /// </summary>
        private GUIControlButton dropdownButton;

        /// <summary>
        /// When false, confirming an option keeps the list open (see ReactToConfirm).
        /// </summary>
        public bool HideDropDownOnClick = true;
        /// <summary>
        /// Receives the unfiltered index after a selection change made through Update, DownList or
        /// UpList; SetCurrentOption does not raise it.
        /// </summary>
        public Action<int> ChangedIndex;
        /// <summary>
        /// Raised on every SetDropdown call, including when the open state does not actually
        /// change.
        /// </summary>
        public Action ChangedDropDown;
        public bool ShowingDropdown = false;

        public Action RightClicked;

        /// <summary>
        /// Maximum visible list height in pixels when OverrideHeight is -1; with 25-pixel rows, 8
        /// rows fit before a scroll bar is needed.
        /// </summary>
        static int MAX_DROPDOWN_HEIGHT = 200;
        static int OPTION_HEIGHT = 25;
        /// <summary>
        /// Vertical gap from a row's top edge to its text; row highlights and separators are drawn
        /// this far above the text position.
        /// </summary>
        static int OPTION_TEXT_YMARGIN = 6;
        static int SCROLLBAR_WIDTH = 16;
        static int MAIN_TEXT_OFFSET = 10;

        private GUIControlScrollBar scrollBar;

        /// <summary>
        /// Receives CurrentOption and AssociatedObject on each selection change that
        /// ActionsForChange reports.
        /// </summary>
        public Action<string, object> setValue;

        private bool SortByName = false;
        private string[] options;
        private bool AllowFiltering = true;
        /// <summary>
        /// The visible options, each paired with its index into options; rebuilt by
        /// RefreshFilteredList and reordered by name when sorting is on.
        /// </summary>
        private List<DropdownOption> FilteredOptions = new List<DropdownOption>();
        private string FilterText = "";

        private Rectangle selectedRect = new Rectangle(0, 0, 0, 0);
        public int OptionCount => FilteredOptions.Count;
        /// <summary>
        /// Highlighted row in FilteredOptions, driven by hover and the Up/Down keys, -1 when
        /// nothing is highlighted; it becomes the selection only on confirm.
        /// </summary>
        private int MouseSelection = -1;
        /// <summary>
        /// -1 means use MAX_DROPDOWN_HEIGHT; any other value replaces that limit in the height,
        /// hit-test and scroll-bar calculations.
        /// </summary>
        public int OverrideHeight = -1;
        /// <summary>
        /// Takes an unfiltered index; options for which it returns false are excluded even if they
        /// are the current selection.
        /// </summary>
        private Func<int, bool> customFilter = null;

        /// <summary>
        /// Choices are set before initialchoice is assigned, so the first rebuild runs with index
        /// 0; initialchoice is then taken as a position in an unsorted, unfiltered list, which
        /// equals its index in choices. Sorting runs last so its rebuild can re-find that option by
        /// its original index. The scroll bar is created after SetChoices, which is why
        /// RefreshFilteredList checks scrollBar for null.
        /// </summary>
        public GUIControlDropdown(Rectangle loc, string text, string[] choices, int initialchoice, int overrideHeight = -1, bool sortAlphabetically = false)
        {
            controlRect = loc;
            name = text;
            SetChoices(choices);

            namelocation = new Vector2();
            index = initialchoice;

            dropdownButton = new GUIControlButton(DROPDOWN, new Rectangle(loc.X + loc.Width - 20, loc.Y, 20, loc.Height));
            dropdownButton.Clicked += DropdownButton_Clicked;

            OverrideHeight = overrideHeight;
            // The scroll bar sits under the control at its right edge, as tall as the visible
            // list: for example 12 options give 300 pixels of rows, capped to 200.
            scrollBar = new GUIControlScrollBar(new Rectangle(loc.X + loc.Width - SCROLLBAR_WIDTH, loc.Y + loc.Height, SCROLLBAR_WIDTH, Math.Min(OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT, FilteredOptions.Count * OPTION_HEIGHT)), FilteredOptions.Count * OPTION_HEIGHT, 20);
            scrollBar.ChangedScrollPosition += ChangedScrollPosition;
            // UpdateLocation positions selectedRect, the button, the scroll bar and the name
            // label; UpdateLocationSize then sizes selectedRect.
            UpdateLocation(loc.X, loc.Y);
            UpdateLocationSize(loc.Width, loc.Height);

            if (sortAlphabetically) SortAlphabetically();
        }

        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            // Highlight rows leave room for the scroll bar column; Draw recomputes this width
            // depending on whether the scroll bar is shown.
            selectedRect.Width = controlRect.Width - SCROLLBAR_WIDTH;
            selectedRect.Height = OPTION_HEIGHT;
        }

        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        public override void UpdateLocation(int x, int y)
        {
            this.controlRect.X = x;
            this.controlRect.Y = y;

            this.selectedRect.X = this.controlRect.X;
            dropdownButton.UpdateLocation(this.controlRect.X + this.controlRect.Width - 20, y);
            // Keeps the scroll bar directly below the control's bottom edge.
            scrollBar.UpdateLocation(this.controlRect.X + this.controlRect.Width - SCROLLBAR_WIDTH, this.controlRect.Y + this.controlRect.Height);

            // The name label is centred horizontally, 8 pixels below the top.
            namelocation.X = x + this.controlRect.Width / 2;
            namelocation.Y = y + 8;
        }

        private void ChangedScrollPosition()
        {
        }

        public string GetOption(int index)
        {
            return options[index];
        }

        /// <summary>
        /// Clears the filter so the whole new list shows. The following rebuild still reads the old
        /// FilteredOptions, so it reselects the new option that shares the old selection's
        /// unfiltered index; if there is none, index keeps its position or falls back to 0.
        /// </summary>
        public void SetChoices(string[] choices)
        {
            FilterText = "";
            this.options = choices;

            //reset back to first option if out of bounds
            if (index >= options.Length && options.Length != 0)
            {
                index = 0;
            }

            RefreshFilteredList();
        }

        public void SetFilterText(string newfilter)
        {
            this.FilterText = newfilter;
            RefreshFilteredList();
        }

        /// <summary>
        /// Unlike SetFilterText, the current selection is not forced into the list, so it can be
        /// filtered out and the selection moves to another visible option.
        /// </summary>
        public void ShowFilterTextOnly(string newfilter)
        {
            this.FilterText = newfilter;
            RefreshFilteredList(false);
        }

        public void ClearFilterText()
        {
            this.FilterText = "";
            RefreshFilteredList();
        }

        public void SortAlphabetically()
        {
            // The flag is never cleared in this class, so every later rebuild sorts.
            SortByName = true;
            RefreshFilteredList();
        }

        override public bool IsFocused
        {
            // Reports focus only while the list is open.
            get => ShowingDropdown;
        }

        /// <summary>
        /// update control when the list changes
        /// </summary>
        private void RefreshFilteredList(bool alwaysInclude = true)
        {
            //pre work
            if (index >= FilteredOptions.Count && FilteredOptions.Count > 0)
            {
                // Clamps index against the previous list so CurrentIndex can be read below.
                index = FilteredOptions.Count - 1;
            }
            // Remembers the selection by unfiltered index; with an empty previous list, as on the
            // constructor's first call, index itself is taken as that unfiltered index.
            int lastindex = FilteredOptions.Count > 0 ? CurrentIndex : index;

            if(!alwaysInclude)
            {
                // -1 matches no option, so the selection gets no special treatment in the loop.
                lastindex = -1;
            }

            //rebuild list
            this.FilteredOptions.Clear();
            for (int i = 0; i < this.options.Length; i++)
            {
                // The custom filter is applied before the text filter and the selection rule, so
                // it can remove even the current selection.
                if(customFilter != null && customFilter(i) == false)
                {
                    continue;
                }

                // An option is kept when there is no filter, when it is the remembered selection,
                // or when its text contains the filter case-insensitively. Example: options Apple,
                // Banana, Cherry with Cherry selected and filter "an" give [Banana, Cherry] and
                // index 1; through ShowFilterTextOnly the list is [Banana] and index, left at 2,
                // is reset to 0.
                if ((FilterText == "" || lastindex == i) ||
                    options[i].IndexOf(FilterText, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    this.FilteredOptions.Add(new DropdownOption() { index = i, Option = this.options[i] });

                    if (lastindex == i)
                    {
                        // Moves index to the remembered option's new position.
                        index = FilteredOptions.Count - 1;
                    }
                }
            }

            //reset selections
            if (index > FilteredOptions.Count - 1 || index < 0)
            {
                // When the selection did not survive, index keeps its old position if that is
                // still valid, otherwise it falls to the first row; an empty list also ends at 0.
                index = 0;
            }
            if (MouseSelection > FilteredOptions.Count - 1)
            {
                // Pulls the highlight onto the last row when the list shrank; an empty list sets
                // it to -1.
                MouseSelection = FilteredOptions.Count - 1;
            }

            if (SortByName && FilteredOptions.Count > 0)
            {
                int currentindex = CurrentIndex;
                // Orders by string.CompareTo, a culture-sensitive comparison, then re-finds the
                // saved unfiltered index so the same option stays selected after reordering.
                this.FilteredOptions.Sort((DropdownOption setA, DropdownOption setB) => { return setA.Option.CompareTo(setB.Option); });
                SetCurrentOption(currentindex);

            }

            //reset scroll
            if (!NeedsScrollbar() && scrollBar != null)
            {
                // Once all rows fit, scrolling is reset so no rows stay hidden above the top.
                scrollBar.SetPercentScrolled(0);
            }
        }

        public void SetCustomFilter(Func<int, bool> filter)
        {
            this.customFilter = filter;
            RefreshFilteredList();
        }

        /// <summary>
        /// Takes an unfiltered index and selects its position in the filtered list; returns false,
        /// leaving the selection unchanged, when that option is filtered out or out of range. No
        /// change events are raised.
        /// </summary>
        public bool SetCurrentOption(int newindex)
        {
            for (int i = 0; i < this.FilteredOptions.Count; i++)
            {
                if (FilteredOptions[i].index == newindex)
                {
                    this.index = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Selects the first visible option whose text equals optionName exactly, case-sensitive;
        /// it returns and raises events the same way as the index overload.
        /// </summary>
        public bool SetCurrentOption(string optionName)
        {
            for (int i = 0; i < this.FilteredOptions.Count; i++)
            {
                if (FilteredOptions[i].Option.Equals(optionName))
                {
                    this.index = i;
                    return true;
                }
            }

            return false;
        }

        private void DropdownButton_Clicked(object sender)
        {

        }

        /// <summary>
        /// Closing hands text input back to the rest of the game only when filtering is enabled,
        /// since only then does Update claim it.
        /// </summary>
        private void SetDropdown(bool dropdownShowing)
        {
            this.ShowingDropdown = dropdownShowing;

            if (ShowingDropdown == false && this.AllowFiltering)
            {
                BaseGame.IsInputtingText = false;
            }

            ChangedDropDown?.Invoke();
        }

        /// <summary>
        /// Steps run in a fixed order each frame: hover and Shift-wheel on the box, the move-away
        /// and click toggles, then, only while open, typing, keys and list hit-testing. Returning
        /// early while other code owns text input keeps typed keys from reaching this closed
        /// dropdown.
        /// </summary>
        public override void Update()
        {
            if (!this.active) return;

            //ignore input if text is being input elsewhere, and dropdown isn't open
            if (!ShowingDropdown && BaseGame.IsInputtingText)
            {
                return;
            }

            //main item
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                this.mouseover = true;

                // Shift plus wheel-up moves the selection one row up and reports it immediately;
                // the wheel difference is reset even when already on the first row.
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown(true))
                {
                    if (index > 0)
                    {
                        index--;
                        ActionsForChange();
                    }
                    BaseGame.mouseInput.ResetScrollWheel();
                }

                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown(true))
                {
                    if (index < FilteredOptions.Count - 1)
                    {
                        index++;
                        ActionsForChange();
                    }
                    BaseGame.mouseInput.ResetScrollWheel();
                }
            }
            else
            {
                this.mouseover = false;
            }

            dropdownButton.Update();

            // check if we are not near... anything 
            if ((MouseSelection != -1 || ShowingDropdown) &&
                (BaseGame.mouseInput.MousePosition.X < controlRect.X || BaseGame.mouseInput.MousePosition.X > controlRect.Right + 10))
            {
                // Only the horizontal position is tested: anywhere left of the control, or more
                // than 10 pixels past its right edge, drops the highlight and closes the list
                // whatever the vertical position.
                MouseSelection = -1;

                SetDropdown(false);
            }

            if (mouseover && BaseGame.mouseInput.mouseLeftClicked)
            {
                // A left click on the box, which includes the arrow button area, toggles the list.
                SetDropdown(!ShowingDropdown);
            }
            
            if(mouseover && BaseGame.mouseInput.mouseRightClicked)
            {
                RightClicked?.Invoke();
            }

            if (ShowingDropdown)
            {
                if (this.AllowFiltering)
                {
                    // Claimed every frame while open so other input handling skips typed text;
                    // SetDropdown(false) releases it.
                    BaseGame.IsInputtingText = true;

                    bool newValue;

                    // Typed keys edit the filter; the list is rebuilt only when the text actually
                    // changed.
                    FilterText = BaseGame.CheckForTextInput(FilterText, out newValue, false);
                    if (newValue)
                    {
                        RefreshFilteredList();
                    }
                }

                //check inputs
                if (BaseGame.WasKeyPressed(Keys.Down))
                {
                    // Down and Up move only the highlight, not the selection.
                    if (MouseSelection < FilteredOptions.Count - 1)
                    {
                        MouseSelection++;
                    }
                }
                if (BaseGame.WasKeyPressed(Keys.Up))
                {
                    if (MouseSelection > 0)
                    {
                        MouseSelection--;
                    }
                    else
                    {
                        // Up with no highlight (-1) or on the first row lands on row 0.
                        MouseSelection = 0;
                    }
                }

                if(BaseGame.WasKeyPressed(Keys.PageDown))
                {
                    // Page keys scroll by the scroll bar's own step without moving the highlight
                    // or selection.
                    this.scrollBar.SetPercentScrolled(this.scrollBar.PercentScrolled + this.scrollBar.percentPerScroll);
                }
                if(BaseGame.WasKeyPressed(Keys.PageUp))
                {
                    this.scrollBar.SetPercentScrolled(this.scrollBar.PercentScrolled - this.scrollBar.percentPerScroll);
                }

                if(BaseGame.WasKeyPressed(Keys.Home) && FilteredOptions.Count > 0)
                {
                    // Home and End change the selection itself and report it at once, scrolling to
                    // the matching end.
                    index = 0;
                    scrollBar.SetPercentScrolled(0);

                    ActionsForChange();
                }
                if(BaseGame.WasKeyPressed(Keys.End) && FilteredOptions.Count > 0)
                {
                    // Skipped on an empty list, where index would become -1 and CurrentIndex
                    // would throw in ActionsForChange.
                    index = FilteredOptions.Count - 1; 
                    scrollBar.SetPercentScrolled(1);

                    ActionsForChange();
                }

                if (BaseGame.WasKeyPressed(Keys.Enter))
                {
                    // Enter confirms only a highlight pointing at an existing row; hovering below
                    // the last row can leave MouseSelection past the end.
                    if(MouseSelection != -1 && FilteredOptions.Count > MouseSelection)
                    {
                        ReactToConfirm();
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.Escape))
                {
                    if (FilterText != "")
                    {
                        // Clearing the filter before closing brings back the full list for the
                        // next opening.
                        FilterText = "";
                        RefreshFilteredList();
                    }
                    SetDropdown(false);
                }

                // The hover area starts one text margin below the box and extends to the maximum
                // list height, not the actual list height.
                int listTop = this.controlRect.Bottom + OPTION_TEXT_YMARGIN;
                int listBottom = controlRect.Bottom + (OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT);

                //check for clicks

                if (BaseGame.mouseInput.MousePosition.X >= controlRect.X &&
                    BaseGame.mouseInput.MousePosition.X <= controlRect.Right &&
                    BaseGame.mouseInput.MousePosition.Y >= listTop &&
                    BaseGame.mouseInput.MousePosition.Y <= listBottom)
                {
                    // Row under the cursor, from integer division by the row height after removing
                    // the scroll offset. Example: box bottom at 130, no scroll, mouse Y 180 gives
                    // (180 - 130) / 25 = 2, the third row, whose top cursorY is 180.
                    MouseSelection = (BaseGame.mouseInput.MousePosition.Y - (controlRect.Bottom + GetScrollOffset())) / OPTION_HEIGHT;
                    int cursorY = controlRect.Y + controlRect.Height + (MouseSelection) * OPTION_HEIGHT + GetScrollOffset();

                    // Only rows that exist and lie below the box get the hover rectangle and can
                    // be confirmed.
                    if (MouseSelection < FilteredOptions.Count && cursorY >= controlRect.Bottom)
                    {
                        selectedRect.Y = cursorY;

                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            // Clicks in the scroll bar column on the right are left to the scroll
                            // bar instead of selecting a row.
                            if (BaseGame.mouseInput.MousePosition.X < controlRect.Right - SCROLLBAR_WIDTH)
                            {
                                ReactToConfirm();
                            }
                        }
                    }

                    if (NeedsScrollbar())
                    {
                        // The scroll bar is updated only while the mouse is over the list area,
                        // given how many pixels of rows overflow and the visible height.
                        scrollBar.Update(FilteredOptions.Count * OPTION_HEIGHT - GetDropdownHeight(), GetDropdownHeight());

                    }
                }
                else if (BaseGame.mouseInput.mouseLeftClicked)
                {
                    // A click outside both the list area and the box closes the list; clicks on
                    // the box were already handled by the toggle.
                    if(!mouseover)
                    {
                        SetDropdown(false);
                    }
                }
            }
        }

        /// <summary>
        /// on change, set Value and call events
        /// </summary>
        private void ActionsForChange()
        {
            // Reports the unfiltered index first, then the option text together with
            // AssociatedObject.
            ChangedIndex?.Invoke(CurrentIndex);
            setValue?.Invoke(CurrentOption, AssociatedObject);
        }

        /// <summary>
        /// on Confirm, set Value and close
        /// </summary>
        private void ReactToConfirm()
        {
            // Pending gamepad input and the left click are cleared before committing, so the
            // confirming press is not left for later checks to act on.
            BaseGame.ClearOldGamepadInput();
            BaseGame.mouseInput.ClearLeftClickedStatus();
            // The highlighted row becomes the selection.
            index = MouseSelection;

            if (HideDropDownOnClick)
            {
                SetDropdown(false);
            }

            ActionsForChange();
        }

        public bool IsMouseInUse()
        {
            Rectangle calcRect = this.controlRect;
            if (ShowingDropdown)
            {
                // While open, the hit area extends downward by the visible list height, so the
                // mouse over the list counts as over this control.
                calcRect.Height += Math.Min(OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT, FilteredOptions.Count * OPTION_HEIGHT);
            }

            return calcRect.Intersects(BaseGame.mouseInput.MousePosition);
        }

        /// <summary>
        /// Adjusts Dropdown selection from Keyboard
        /// </summary>
        public void DownList()
        {
            // Wraps from the last row to the first; UpList wraps the other way. Both report the
            // change.
            index++;
            if (index >= FilteredOptions.Count)
            {
                index = 0;
            }
            ActionsForChange();
        }

        /// <summary>
        /// Adjusts Dropdown selection from Keyboard
        /// </summary>
        public void UpList()
        {
            index--;
            if (index < 0)
            {
                index = FilteredOptions.Count - 1;
            }

            ActionsForChange();
        }

        public override int GetHeight()
        {
            int calcHeight= base.GetHeight();

            if (this.ShowingDropdown)
            {
                // While open, the visible list height is added so layout can make room for it.
                return calcHeight + GetDropdownHeight();
            }
            else
            {
                return calcHeight;
            }
        }

        private int GetDropdownHeight()
        {
            // Visible list height is all rows capped at the height limit: 3 options give 75, 20
            // options give 200.
            return Math.Min(OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT, FilteredOptions.Count * OPTION_HEIGHT);
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            //fill
            game.DrawColoredRectangle(this.controlRect, this.Active ? Color.White : Color.Gray);

            // The black outline appears only while the mouse is over the box.
            if (BaseGame.mouseInput.MousePosition.Intersects(this.controlRect))
            {
                game.DrawRectOutline(Color.Black, controlRect, 2);
            }

            if (string.IsNullOrEmpty(name) == false)
            {
                if (font == null)
                {
                    // The name label is drawn only when no font is passed.
                    game.DrawSmallString(name, namelocation, Color.Gray, true);
                }
            }

            // With no visible options, the text, arrow button and list are all skipped.
            if(FilteredOptions.Count == 0)
            {
                return;
            }

            // While the list is open and a filter has been typed, the box shows the filter text in
            // place of the selected option.
            if (FilterText != "" && ShowingDropdown)
            {
                //show filter text when dropdown is open
                game.DrawStyledString(FilterText,
                    new Vector2(controlRect.X + MAIN_TEXT_OFFSET, controlRect.Y + controlRect.Height / 2),
                    TextStyleEnum.SMALL);
            }
            else
            {
                //show selected option text
                game.DrawStyledString(CurrentOption,
                    new Vector2(controlRect.X + MAIN_TEXT_OFFSET, controlRect.Y + controlRect.Height / 2),
                    TextStyleEnum.SMALL);
            }

            dropdownButton.Draw(game, TextStyleEnum.BODY, null);

            if (ShowingDropdown)
            {
                // The list background spans the visible list height below the box, narrowed by the
                // scroll bar width when one is shown.
                Rectangle drawRect = new Rectangle(controlRect.X, controlRect.Y + controlRect.Height, controlRect.Width - (NeedsScrollbar() ? scrollBar.Width : 0), GetDropdownHeight());
                game.DrawColoredRectangle(drawRect, Color.LightGray);

                game.DrawRectOutline(Color.Black, drawRect);

                selectedRect.Width = controlRect.Width - (NeedsScrollbar() ? scrollBar.Width : 0);

                //draw options
                int indexYval = controlRect.Y + controlRect.Height + (OPTION_TEXT_YMARGIN) + GetScrollOffset();
                // indexYval is the text line of the current row, starting one margin below the box
                // and shifted by the whole-row scroll offset.
                for (int i = 0; i < FilteredOptions.Count; i++)
                {
                    // Rows are drawn only when their text line falls strictly inside the list
                    // area, which clips scrolled-out rows.
                    if (indexYval > controlRect.Bottom && indexYval < controlRect.Bottom + (OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT))
                    {
                        if (i == index && indexYval > controlRect.Bottom)
                        {
                            game.DrawColoredRectangle(new Rectangle(selectedRect.X, indexYval - OPTION_TEXT_YMARGIN, selectedRect.Width, selectedRect.Height), Color.White);
                        }
                        if (MouseSelection != -1 && MouseSelection == i)
                        {
                            // The hover highlight is drawn after, and so over, the selection
                            // highlight.
                            game.DrawColoredRectangle(new Rectangle(selectedRect.X, indexYval - OPTION_TEXT_YMARGIN, selectedRect.Width, selectedRect.Height), Color.Yellow);
                        }

                        // Separator along the top of each row.
                        game.DrawLine(Color.Black,
                            new Vector2(selectedRect.X, indexYval - OPTION_TEXT_YMARGIN),
                            new Vector2(selectedRect.Right, indexYval - OPTION_TEXT_YMARGIN),
                            1);

                        game.DrawSmallString(FilteredOptions[i].Option, new Vector2(controlRect.X + MAIN_TEXT_OFFSET, indexYval), Color.Black);
                    }
                    
                    indexYval += OPTION_HEIGHT;
                }

                // Closes the last row with a bottom separator when that line is still inside the
                // list area.
                if (indexYval > controlRect.Bottom && indexYval < controlRect.Bottom + (OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT))
                {
                    game.DrawLine(Color.Black,
                    new Vector2(selectedRect.X, indexYval - OPTION_TEXT_YMARGIN),
                    new Vector2(selectedRect.Right, indexYval - OPTION_TEXT_YMARGIN),
                    1);
                }

                if (NeedsScrollbar())
                {
                    scrollBar.Draw(game);
                }
            }
            else
            {
                // The tooltip is shown only while the list is closed.
                DrawTooltip(game);
            }
        }

        /// <summary>
        /// Tests against OverrideHeight when set, otherwise the fixed limit.
        /// </summary>
        private bool NeedsScrollbar()
        {
            // Example: 8 options need 200 pixels, which is not more than the 200 limit, so no
            // scroll bar; 9 options need 225 and get one.
            return (OverrideHeight != -1 ? OverrideHeight : MAX_DROPDOWN_HEIGHT) < (FilteredOptions.Count * OPTION_HEIGHT);
        }

        private int GetScrollOffset()
        {
            // Snaps the scroll offset toward zero to a whole number of rows: 60 gives 50, and -60
            // gives -50 because % keeps the sign of the dividend.
            return scrollBar.OffsetPixels - (scrollBar.OffsetPixels % OPTION_HEIGHT);
        }
    }
}
