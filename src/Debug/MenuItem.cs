/*
 * Defines the debug menu's entry types around an abstract base that every entry derives from. The
 * base draws a textured box with hover and selection highlighting and does mouse hit-testing,
 * while subclasses decide what Left, Right, Up and Down mean. MenuSection holds child entries,
 * shows them in a column to its right when open, and forwards input to its highlighted child, so
 * input travels down through nested open sections. MenuVariable edits one of several values of a
 * VariableBase, and MenuCallback and MenuCallbackToggle run a handler when activated. Drawing and
 * hit-testing share static rectangles that each call overwrites before use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MonoProtoFramework.Debug
{
    public abstract class MenuItem
    {
        /// <summary>
        /// Texture region used for each entry's box and for its inner shading; both regions are
        /// identical.
        /// </summary>
        protected static Rectangle source = new Rectangle(128, 0, 496, 64);
        protected static Rectangle smallersource = new Rectangle(128, 0, 496, 64);
        /// <summary>
        /// Shared scratch rectangles: Draw and GetMouseOverItem overwrite X, Y and Height on every
        /// call, and MenuSection reads position.Width (300) and position.Height right after, so the
        /// values hold only until the next item is drawn or tested.
        /// </summary>
        protected static Rectangle position = new Rectangle(0, 0, 300, source.Height);
        protected static Rectangle smallerposition = new Rectangle(0, 0, 300, smallersource.Height);

        public static int SUBSECTION_START_HEIGHT = 40;
        public bool Selected = false;
        public bool Editing = false;
        public int Height = 24;
        public string Name;

        /// <summary>
        /// When set, the next Draw renders the box at full opacity instead of 0.8 and clears the
        /// flag, giving a one-frame highlight.
        /// </summary>
        protected bool Flash = false;

        internal abstract void InterpretLeft();

        internal abstract void InterpretRight();

        internal abstract void ValueDown();

        internal abstract void ValueUp();

        /// <summary>
        /// Returns true when the entry consumed the input itself; false tells the container to move
        /// its own highlight instead.
        /// </summary>
        internal abstract bool InterpretUp();

        internal abstract bool InterpretDown();

        /// <summary>
        /// Set by MenuSection.AddSubsection; entries not added that way keep null, which ends the
        /// upward walk in DebugMenu's click handling.
        /// </summary>
        public MenuItem Parent { get; set; }

        internal virtual void Draw(BaseGame game, int posx, int posy)
        {
            position.X = posx;
            position.Y = posy;
            position.Height = Height;
            smallerposition.X = posx + 1;
            smallerposition.Y = posy + 1;
            smallerposition.Height = Height;
            Color col = Color.White;
            if (Editing)
            {
                col = Color.LightGreen;
            }
            // Mouse hover overrides the editing tint.
            if (position.Intersects(BaseGame.mouseInput.MousePosition))
            {
                col = Color.YellowGreen;
            }

            game.DrawBaseGUITexture(source, position, col * (Flash ? 1f : 0.8f));

            if (Flash)
            {
                Flash = !Flash;
            }

            if (Selected) {
                // Selected entries get a one-pixel white outline; others get a half-transparent
                // black layer shifted one pixel right and down.
                game.DrawRectOutline(Color.White, position, 1);
            }
            else
            {
                game.DrawBaseGUITexture(smallersource, smallerposition, Color.Black * 0.5f); //the little distance to the "border" of the textbox
            }
        }

        /// <summary>
        /// Reports whether the given item lies somewhere below this one; leaf entries have no
        /// children, so they return false.
        /// </summary>
        internal virtual bool IsChild(MenuItem selectedItem)
        {
            return false;
        }

        internal virtual Color GetTextColor()
        {
            if (Editing)
            {
                return Color.Green;
            }
            else if (Selected)
            {
                return Color.SlateGray;
            }
            else
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Hit-tests the single box at the given position, using this entry's Height and the shared
        /// 300-pixel width.
        /// </summary>
        internal virtual MenuItem GetMouseOverItem(int posx, int posy)
        {
            position.X = posx;
            position.Y = posy;
            position.Height = Height;

            if (position.Intersects(BaseGame.mouseInput.MousePosition))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        //only MenuSection really uses this
        internal virtual MenuItem FindMenuItem(string menuitemname)
        {
            return null;
        }
    }



    public class MenuSection : MenuItem
    {
        private List<MenuItem> menusubsections = new List<MenuItem>();
        public bool SectionOpen = false;
        private int highlightedoption = 0;

        /// <summary>
        /// Items in the passed list get no Parent here; only AddSubsection sets it. The first item,
        /// if any, starts highlighted.
        /// </summary>
        public MenuSection(string name, List<MenuItem> menusubsections)
        {
            Name = name;
            this.menusubsections = menusubsections;
            if (menusubsections.Count > highlightedoption)
            {
                menusubsections[highlightedoption].Selected = true;
            }
        }

        internal override MenuItem FindMenuItem(string menuitemname)
        {
            for (int i = 0; i < menusubsections.Count; i++)
            {
                if (menusubsections[i].Name == menuitemname)
                {
                    return menusubsections[i];
                }
                else
                {
                    MenuItem findResult = menusubsections[i].FindMenuItem(menuitemname);
                    if(findResult != null)
                    {
                        return findResult;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An open section tests its own box first, then each child in the column to its right
        /// using the same offsets as Draw; a closed section tests only its own box.
        /// </summary>
        internal override MenuItem GetMouseOverItem(int posx, int posy)
        {
            if (SectionOpen)
            {
                //first check wether we d find it higher up. this allows it to have a higher priority over the subsections.
                MenuItem mouseOverItem = base.GetMouseOverItem(posx, posy);
                if (mouseOverItem != null)
                {
                    return mouseOverItem;
                }
                else
                {
                    int off_PosX = posx + position.Width + 5;
                    // Clamps the column's top so the column ends at the window's bottom edge.
                    // Example: window height 720, 10 children and position.Height 24 give 720 -
                    // 240 = 480, so a section at y 600 lists its children from y 480.
                    int off_PosY = Math.Min(posy, BaseGame.GameWindowHeight - (menusubsections.Count * position.Height));

                    foreach (MenuItem item in menusubsections)
                    {
                        mouseOverItem = item.GetMouseOverItem(off_PosX, off_PosY);
                        if (mouseOverItem != null)
                        {
                            return mouseOverItem;
                        }
                        off_PosY += position.Height;
                    }
                    return null;
                }
            }
            else
            {
                return base.GetMouseOverItem(posx, posy);
            }
        }

        /// <summary>
        /// Recursive: true if the item is a direct child or lies anywhere under a child section,
        /// open or closed.
        /// </summary>
        internal override bool IsChild(MenuItem selectedItem)
        {
            foreach (MenuItem child in menusubsections)
            {
                if (child == selectedItem || child.IsChild(selectedItem))
                {
                    return true;
                }
            }
            return false;
        }

        public void AddSubsection(MenuItem newitem)
        {
            menusubsections.Add(newitem);
            newitem.Parent = this;
            // Marks the highlighted child as selected again, so the first child added to an empty
            // section becomes highlighted.
            if (menusubsections.Count > highlightedoption)
            {
                menusubsections[highlightedoption].Selected = true;
            }
        }

        /// <summary>
        /// Closing a section sends three Left inputs to its highlighted child, backing out up to
        /// three levels of variable editing or nested open sections.
        /// </summary>
        public void ToggleSectionOpen()
        {
            SectionOpen = !SectionOpen;

            if (!SectionOpen)
            {
                menusubsections[highlightedoption].InterpretLeft();
                menusubsections[highlightedoption].InterpretLeft();
                menusubsections[highlightedoption].InterpretLeft();
            }
        }

        /// <summary>
        /// Left goes to the highlighted child while that child is editing or is itself an open
        /// section; only when neither holds does this section close, so each press peels one level.
        /// </summary>
        internal override void InterpretLeft()
        {
            if (!menusubsections[highlightedoption].Editing && !(menusubsections[highlightedoption] is MenuSection && ((MenuSection)menusubsections[highlightedoption]).SectionOpen))
                SectionOpen = false;
            else
                menusubsections[highlightedoption].InterpretLeft();
        }

        /// <summary>
        /// Right opens a closed section and flashes it; once the section is open, Right goes to the
        /// highlighted child instead.
        /// </summary>
        internal override void InterpretRight()
        {
            if (!SectionOpen)
            {
                SectionOpen = true;
                Flash = true;
            }
            else
                menusubsections[highlightedoption].InterpretRight();
        }

        /// <summary>
        /// Opens without forwarding to a child, used by mouse clicks so a click on an open section
        /// does not also act on its child.
        /// </summary>
        internal void Expand()
        {
            SectionOpen = true;
            Flash = true; 
        }

        internal override void ValueDown()
        {
            menusubsections[highlightedoption].ValueDown();
        }

        internal override void ValueUp()
        {
            menusubsections[highlightedoption].ValueUp();
        }

        /// <summary>
        /// Gold while open takes precedence over the selected colour; the base editing colour is
        /// not used for sections.
        /// </summary>
        internal override Color GetTextColor()
        {
            if(SectionOpen)
            {
                return Color.Gold;
            }
            else if(Selected)
            {
                return Color.SlateGray;
            }
            else
            {
                return Color.White;
            }
        }
        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);

            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(Name, textposition, GetTextColor());


            //here i can draw subsections
            if (SectionOpen)
            {
                int posx_off = posx + position.Width + 5;
                // position.Height here is this section's Height, set by base.Draw; each child's
                // Draw rewrites it, so each step down uses the Height of the most recently drawn
                // item.
                int posy_off = Math.Min(posy, BaseGame.GameWindowHeight - (menusubsections.Count * position.Height));
                foreach (MenuItem mitem in menusubsections)
                {
                    mitem.Draw(game, posx_off, posy_off);
                    posy_off += position.Height;
                }
            }
        }

        /// <summary>
        /// Closed sections return false so the parent moves its own highlight. Open ones let the
        /// highlighted child consume Up first, otherwise move their own highlight with wrap-around
        /// (with three children, Up from index 0 goes to 2), and report the input as consumed.
        /// </summary>
        internal override bool InterpretUp()
        {
            if (!SectionOpen)
                return false;
            else
            {
                if (!menusubsections[highlightedoption].InterpretUp())
                {
                    menusubsections[highlightedoption].Selected = false;
                    if (highlightedoption > 0) highlightedoption--;
                    else highlightedoption = (menusubsections.Count - 1);
                    menusubsections[highlightedoption].Selected = true;
                }
            }
            return true;
        }

        internal override bool InterpretDown()
        {
            if (!SectionOpen)
                return false;
            else
            {
                if (!menusubsections[highlightedoption].InterpretDown())
                {
                    menusubsections[highlightedoption].Selected = false;
                    if (highlightedoption < (menusubsections.Count - 1)) highlightedoption++;
                    else highlightedoption = 0;
                    menusubsections[highlightedoption].Selected = true;
                }
            }
            return true;
        }
    }



    public class MenuVariable : MenuItem
    {
        VariableBase variable;
        /// <summary>
        /// -1 means not editing; 0 to ValuesToSet - 1 picks which of the variable's values Up and
        /// Down change.
        /// </summary>
        private int editingindex = -1;

        public MenuVariable(string name, VariableBase var)
        {
            Name = name;
            variable = var;
        }

        internal override void InterpretLeft()
        {
            if (editingindex > -1)
                editingindex--;
            if (editingindex == -1)
                Editing = false;
        }

        /// <summary>
        /// Example with ValuesToSet 3: Right moves the index from -1 to 0 and turns Editing on,
        /// then to 1 and 2, and stops at 2; Left walks back down and clears Editing on reaching -1.
        /// </summary>
        internal override void InterpretRight()
        {
            if (editingindex < (variable.ValuesToSet - 1))
                editingindex++;
            if(editingindex > -1)
                Editing = true;
        }

        internal override void ValueDown()
        {
            if (editingindex == -1) return;

            // Holding right Shift gives the small step and right Control the large step, read
            // through BaseGame.IsKeyDown_Old; Shift wins if both are held.
            if (BaseGame.IsKeyDown_Old(Keys.RightShift, true))
            {
                variable.DecSmall(editingindex);
            }
            else if (BaseGame.IsKeyDown_Old(Keys.RightControl, true))
            {
                variable.DecLarge(editingindex);
            }
            else
                variable.DecNormal(editingindex);
        }

        internal override void ValueUp()
        {
            if (editingindex == -1) return;

            if (BaseGame.IsKeyDown_Old(Keys.RightShift, true))
            {
                variable.IncSmall(editingindex);
            }
            else if (BaseGame.IsKeyDown_Old(Keys.RightControl, true))
            {
                variable.IncLarge(editingindex);
            }
            else
                variable.IncNormal(editingindex);
        }
        
        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);

            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            // Shows the variable's own text rather than Name.
            game.DrawString(variable.GetStringToDraw(), textposition, GetTextColor());
        }

        /// <summary>
        /// While editing, Up changes the selected value and is consumed, so the container keeps its
        /// highlight; otherwise it returns false and the highlight moves.
        /// </summary>
        internal override bool InterpretUp()
        {
            if (editingindex == -1)
                return false;
            else
            {
                ValueUp();
                return true;
            }
        }

        internal override bool InterpretDown()
        {
            if (editingindex == -1)
                return false;
            else
            {
                ValueDown();
                return true;
            }
        }

        
    }

    /// <summary>
    /// A callback entry that also keeps an on/off value shown after its name.
    /// </summary>
    public class MenuCallbackToggle : MenuCallback
    {
        bool Value;

        public MenuCallbackToggle(string name, MenuCallbackHandler callbackevent, bool closeOnUse, bool togglevalue) : base(name, callbackevent, closeOnUse)
        {
            Value = togglevalue;
        }

        /// <summary>
        /// The handler runs first, then the stored value flips.
        /// </summary>
        internal override void InterpretRight()
        {
            base.InterpretRight();
            Value = !Value;
        }

        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);

            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(Name + " " + (Value ? "On" : "Off"), textposition, GetTextColor());
        }

        /// <summary>
        /// Sets the shown value directly without running the handler; DebugMenu.ToggleOffOption
        /// uses this.
        /// </summary>
        public void SetValue(bool newval)
        {
            Value = newval;
        }
    }

    public class MenuCallback : MenuItem
    {
        /// <summary>
        /// Handler invoked on Right or Enter; the constructor subscribes the handler passed in.
        /// </summary>
        protected event MenuCallbackHandler callbackevent;
        protected bool CloseDebugMenuOnUse = false;

        public MenuCallback(string name, MenuCallbackHandler callbackevent, bool closeOnUse)
        {
            Name = name;
            this.callbackevent += callbackevent;
            CloseDebugMenuOnUse = closeOnUse;
        }

        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);

            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(Name, textposition, GetTextColor());
        }

        /// <summary>
        /// Fires the handler, flashes the entry for one frame and, if requested, turns the whole
        /// debug menu off through BaseGame.DebugMenuActive.
        /// </summary>
        internal override void InterpretRight()
        {
            callbackevent();
            Flash = true;
            if (CloseDebugMenuOnUse)
            {
                BaseGame.DebugMenuActive = false;
            }
        }

        /// <summary>
        /// Callbacks never consume Up or Down, so the containing list moves its highlight; Left
        /// does nothing, so a parent section sees a child that is not editing and closes.
        /// </summary>
        internal override bool InterpretDown()
        {
            return false;
        }
        internal override void InterpretLeft() { }
        internal override bool InterpretUp()
        {
            return false;
        }
        internal override void ValueDown() { }

        internal override void ValueUp() { }
    }
}
