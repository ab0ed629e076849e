/*
 * Runs an on-screen debug menu: a vertical column of MenuItem entries drawn from a fixed origin,
 * driven by the keyboard arrows, the D-pad, Enter, Backspace, Escape and left mouse clicks. Update
 * reads input each frame and routes it to the highlighted top-level item, whose Interpret methods
 * pass it further down into open sections. Draw and GetMouseOverMenuItem lay items out the same
 * way, stacking them downward by each item's Height, so clicks hit what was drawn. Held direction
 * keys repeat at a shrinking interval, tracked across frames by the optionheld fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;


namespace MonoProtoFramework.Debug
{
    public class DebugMenu
    {
        /// <summary>
        /// Most branches index menuItems[highlightedoption] directly, so at least one item must
        /// have been added before input arrives.
        /// </summary>
        public void Update(GameTime gametime)
        {
            if (BaseGame.WasKeyPressed(Keys.Escape, true))
            {
                BaseGame.DebugMenuActive = false;
                return; //we don t want the values to be updated, cuz it would wipe out all inputs
            }

            // Backspace closes the highlighted top-level section if it is open, and
            // ToggleSectionOpen also backs that section's highlighted child out of editing; the
            // Selected flag is cleared and set again around this.
            if (BaseGame.WasKeyPressed(Keys.Back, true))
            {
                menuItems[highlightedoption].Selected = false;
                if (menuItems[highlightedoption] is MenuSection && ((MenuSection)menuItems[highlightedoption]).SectionOpen)
                {
                    ((MenuSection)menuItems[highlightedoption]).ToggleSectionOpen();
                }
                menuItems[highlightedoption].Selected = true;
            }

            // Enter acts like a single Right press on the highlighted entry, with no key repeat:
            // it opens a section, moves a variable into editing, or fires a callback.
            if (BaseGame.WasKeyPressed(Keys.Enter, true))
            {
                menuItems[highlightedoption].InterpretRight();
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                MenuItem mouseOverItem = GetMouseOverMenuItem();
                if (mouseOverItem != null)
                {
                    // A click opens a section without forwarding to its children, unlike
                    // InterpretRight, which would pass the action into an already open section.
                    if (mouseOverItem is MenuSection)
                    {
                        ((MenuSection)mouseOverItem).Expand();
                    }
                    else
                    {
                        mouseOverItem.InterpretRight();
                    }

                    // When the click lands outside the previously active item and its descendants,
                    // that item gets a Left. Each ancestor that does not contain the clicked item
                    // then gets one too, walking up through Parent. This closes the branch the
                    // user clicked away from and leaves shared ancestors of the new target open.
                    if (activeState != null)
                        if (mouseOverItem != activeState && !activeState.IsChild(mouseOverItem))
                        {
                            activeState.InterpretLeft();
                            if (activeState.Parent != null)
                            {
                                while (activeState.Parent != null && !activeState.Parent.IsChild(mouseOverItem))
                                {
                                    activeState.Parent.InterpretLeft();
                                    activeState = activeState.Parent;
                                }
                            } 
                        }

                    // Only sections and variables become the active state; clicking a callback
                    // fires it and leaves activeState unchanged.
                    if (mouseOverItem is MenuSection || mouseOverItem is MenuVariable)
                    {
                        activeState = mouseOverItem;
                    }
                }
                
            }

            // theresinput records whether any direction is held this frame; if none is, the repeat
            // state is reset at the end of Update.
            bool theresinput = false;
            if (BaseGame.IsKeyDown(Keys.Up, true) || BaseGame.IsKeyDown(Keys.Down, true)
                || BaseGame.IsKeyDown(Keys.Left, true) || BaseGame.IsKeyDown(Keys.Right, true)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight)
                )
            {
                theresinput = true;
                if (optionheld == false)
                {
                    optionheld = true;
                    optionheldtickstart = gametime.TotalGameTime.TotalSeconds;
                }

                // First press is handled by the quick path; after optionheldticklength seconds
                // ReactToKeyHeld fires and the interval steps down. Example holding from t=0:
                // ticks at 0.25 s, then 0.15 later (0.4), 0.1 later (0.5), 0.08 later (0.58), then
                // every 0.05 s, since no branch lowers it further.
                if (optionheldtickstart + optionheldticklength < gametime.TotalGameTime.TotalSeconds)
                {
                    ReactToKeyHeld();
                    // Advancing the start by the interval, rather than setting it to the current
                    // time, keeps the tick cadence steady when a frame arrives late.
                    optionheldtickstart += optionheldticklength;
                    tickedonce = true;

                    if (optionheldticklength > 0.15) optionheldticklength = 0.15;
                    else if (optionheldticklength > 0.1) optionheldticklength = 0.1;
                    else if (optionheldticklength > 0.08) optionheldticklength = 0.08;
                    else if (optionheldticklength > 0.05) optionheldticklength = 0.05;
                }
            }

            // Until the first held tick, edge-triggered presses are still handled, so quick taps
            // move one step each; once repeating starts, only the held path acts until every
            // direction is released.
            if (!tickedonce)
            {
                ReactToKeyPressedQuick();
            }

            if (!theresinput)
            {
                //reset key after use
                tickedonce = false;
                optionheld = false;
                optionheldticklength = 0.25;
            }
        }



        /// <summary>
        /// Hit-tests the top-level column in drawing order, starting at the same origin as Draw and
        /// adding each item's Height; the first item, or open-section child, under the mouse wins,
        /// otherwise null.
        /// </summary>
        private MenuItem GetMouseOverMenuItem()
        {
            MenuItem mouseOverItem = null;

            int posx = START_POS_X;
            int posy = START_POS_Y;
            foreach (MenuItem item in menuItems)
            {
                mouseOverItem = item.GetMouseOverItem(posx, posy);

                if (mouseOverItem != null)
                {
                    break;
                }

                posy += item.Height;
            }

            return mouseOverItem;
        }
        /// <summary>
        /// Level-triggered handler used by key repeat; the else-if chain gives Up priority over
        /// Down, Left and Right when several are held.
        /// </summary>
        private void ReactToKeyHeld()
        {
            if (BaseGame.IsKeyDown(Keys.Up, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp))
            {
                // The item first gets a chance to consume Up (an open section moves its own
                // highlight, an editing variable changes its value); only when it returns false
                // does the top-level highlight move, wrapping from the first entry to the last.
                if (!menuItems[highlightedoption].InterpretUp())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption > 0) highlightedoption--;
                    else highlightedoption = (menuItems.Count - 1);
                    menuItems[highlightedoption].Selected = true;
                }
            }
            else if (BaseGame.IsKeyDown(Keys.Down, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown))
            {
                if (!menuItems[highlightedoption].InterpretDown())
                {
                    menuItems[highlightedoption].Selected = false;
                    // Wraps around: with four items, Down on index 3 goes to index 0.
                    if (highlightedoption < (menuItems.Count - 1)) highlightedoption++;
                    else highlightedoption = 0;
                    menuItems[highlightedoption].Selected = true;
                }
            }
            else if (BaseGame.IsKeyDown(Keys.Left, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                menuItems[highlightedoption].InterpretLeft();
            }
            else if (BaseGame.IsKeyDown(Keys.Right, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight))
            {
                menuItems[highlightedoption].InterpretRight();
            }
        }

        /// <summary>
        /// Edge-triggered twin of ReactToKeyHeld: it reacts only on the frame a key or D-pad button
        /// went down, with the same item-first, then-wrap navigation.
        /// </summary>
        private void ReactToKeyPressedQuick()
        {
            if (BaseGame.WasKeyPressed(Keys.Up, true) || BaseGame.WasButtonPressed(Buttons.DPadUp))
            {
                if (!menuItems[highlightedoption].InterpretUp())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption > 0) highlightedoption--;
                    else highlightedoption = (menuItems.Count - 1);
                    menuItems[highlightedoption].Selected = true;
                }
            }
            else if (BaseGame.WasKeyPressed(Keys.Down, true) || BaseGame.WasButtonPressed(Buttons.DPadDown))
            {
                if (!menuItems[highlightedoption].InterpretDown())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption < (menuItems.Count - 1)) highlightedoption++;
                    else highlightedoption = 0;
                    menuItems[highlightedoption].Selected = true;
                }

            }
            else if (BaseGame.WasKeyPressed(Keys.Left, true) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
            {
                menuItems[highlightedoption].InterpretLeft();
            }
            else if (BaseGame.WasKeyPressed(Keys.Right, true) || BaseGame.WasButtonPressed(Buttons.DPadRight))
            {
                menuItems[highlightedoption].InterpretRight();
            }

        }

        /// <summary>
        /// Resets the highlight and forgets the active item so neither refers to entries of the
        /// cleared list.
        /// </summary>
        public void ClearMenuItems()
        {
            menuItems.Clear();
            highlightedoption = 0;
            activeState = null;
        }

        public void AddMenuItem(MenuItem mitem)
        {
            menuItems.Add(mitem);
            // The first item added is highlighted, matching highlightedoption starting at 0,
            // including after ClearMenuItems.
            if (menuItems.Count == 1)
            {
                mitem.Selected = true;
            }
        }

        /// <summary>
        /// Only the top-level list is searched for a MenuSection with this name, and a matching
        /// name on a non-section item is passed over. If none is found, a new section holding the
        /// item is appended at the bottom.
        /// </summary>
        public void AddMenuItem(string sectionName, MenuItem mitem)
        {
            //erst schauen ob die section schon exisitiert
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].Name == sectionName)
                {
                    MenuSection temp2 = menuItems[i] as MenuSection;
                    if(temp2 != null)
                    {
                        temp2.AddSubsection(mitem);
                        return;
                    }
                }
            }

            MenuSection msection = new MenuSection(sectionName, new List<MenuItem>());
            msection.AddSubsection(mitem);
            AddMenuItem(msection);
        }
        /// <summary>
        /// Shared origin of the column, used by both Draw and GetMouseOverMenuItem so their layouts
        /// match.
        /// </summary>
        static int START_POS_X = 15;
        static int START_POS_Y = 15;
        public void Draw(BaseGame game)
        {
            int posx = START_POS_X;
            int posy = START_POS_Y;
            foreach (MenuItem item in menuItems)
            {
                item.Draw(game, posx, posy);
                posy += item.Height;
            }

            // Draws the mouse pointer as an 8 by 8 white square at the mouse position, on top of
            // the menu because it is drawn last.
            game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(8)), Color.White);
        }

        #region Variablen

        private List<MenuItem> menuItems = new List<MenuItem>();

        /// <summary>
        /// Index into menuItems of the top-level entry receiving keyboard input; the navigation
        /// methods keep it in range by wrapping.
        /// </summary>
        int highlightedoption = 0;


        /// <summary>
        /// Start time in seconds of the current hold tick; optionheldticklength is the wait until
        /// the next tick and returns to 0.25 on release.
        /// </summary>
        double optionheldtickstart = 0;
        double optionheldticklength = 0.25;
        bool optionheld = false;
        bool tickedonce = false;

        #endregion

        /// <summary>
        /// Sets a toggle's stored value to off without firing its handler; does nothing if the name
        /// is not found or names another kind of item.
        /// </summary>
        internal void ToggleOffOption(string menuitemname)
        {
            MenuCallbackToggle temp = FindMenuItem(menuitemname) as MenuCallbackToggle;
            if (temp != null)
            {
                temp.SetValue(false);
            }            
        }

        //RECURSIVE!
        private MenuItem FindMenuItem(string menuitemname)
        {
            // Depth-first search: each top-level item's own name is checked before its
            // descendants, and the first match in list order is returned, so duplicate names
            // resolve to the earliest.
            for (int i = 0; i < menuItems.Count; i++)
            {
                if(menuItems[i].Name == menuitemname)
                {
                    return menuItems[i];
                }

                MenuItem findResult = menuItems[i].FindMenuItem(menuitemname);
                if (findResult != null)
                {
                    return findResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Last clicked section or variable, used by the mouse path to close the previously opened
        /// branch when a click lands elsewhere.
        /// </summary>
        MenuItem activeState = null;
    }
}
