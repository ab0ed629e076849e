/*
 * Shows a horizontal strip of image buttons, one per entry in options, on a filled rectangle, with
 * optional left and right arrow buttons that scroll the strip. Both constructors hand the layout
 * to CommonInit, which works out how many buttons fit and where the first one goes, and then
 * create the buttons; after that, LayoutButtons repositions every button from displayindex. index
 * is the selected choice, and its button is kept inactive; displayindex is the first visible
 * button, and Update and Draw touch only the buttons from displayindex up to optionsonscreen of
 * them. Clicking a button goes through HandleChoiceClickEvent to SetChoice, which raises
 * ChangedIndex.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MonoProtoFramework;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Row of image buttons, one per choice. Only the first optionsonscreen buttons start on
    /// screen; the rest are placed when the arrows scroll.
    /// </summary>
    public class GUIControlMultiChoiceLarge : GUIControlBase
    {
        /// <summary>
        /// Number of option slots that fit across the control, capped at the option count; set by
        /// CommonInit.
        /// </summary>
        private int optionsonscreen;
        private string[] options;

        /// <summary>
        /// Arrow buttons; they are created only when EnableLeftRight is true and are null
        /// otherwise, so their uses are guarded by that flag or a null check.
        /// </summary>
        private GUIControlButton leftbutton, rightbutton;
        /// <summary>
        /// One button per option, in the same order, so a position in this list is also the option
        /// index.
        /// </summary>
        private List<GUIControlButton> buttons;
        private bool EnableLeftRight;

        /// <summary>
        /// Raised by SetChoice after index changes and before the arrow states are refreshed.
        /// </summary>
        public Action ChangedIndex;

        public int Index { get { return index; } }

        public int Count { get { return options.Length; } }

        /// <summary>
        /// idx is a position in the button list, which matches the option index.
        /// </summary>
        public int GetSpriteIndex(int idx) {
            return buttons[idx].sprite;
        }

        public string CurrentOption { get { return options[index]; } }

        public static Rectangle choicerect = new Rectangle(0, 0, 32, 32);
        private int index = 0;
        /// <summary>
        /// Position of the first visible button; only the arrow handlers change it.
        /// </summary>
        private int displayindex = 0;
        Color fill = Color.White;
        /// <summary>
        /// Kept so that LayoutButtons and UpdateLocation can redo the layout after construction.
        /// </summary>
        private int OptionWidth = 1;
        private int OptionHeight = 1;

        public GUIControlMultiChoiceLarge(Rectangle loc, string text, string[] choices, List<Rectangle> sourceImages, int initialchoice, int optionwidth, int optionheight, bool EnableLeftRight, Color fillColor)
        {
            int x;
            int optiongap;
            CommonInit(loc, text, choices, initialchoice, optionwidth, optionheight, EnableLeftRight, fillColor, out optiongap, out x);

            buttons = new List<GUIControlButton>();
            int optionidx = 0;
            // sourceImages must have one rectangle per choice; otherwise this throws before any
            // button is created.
            if (choices.Length != sourceImages.Count) throw new Exception("Choice count doesn't match source images");
            for (int i = 0; i < choices.Length; i++)
            {
                // Buttons that fit are placed left to right with an optiongap gap and centred
                // vertically; the rest get a rectangle at the origin and stay hidden, because
                // Update and Draw skip them until scrolling brings them into range.
                if (optionidx < optionsonscreen)
                {
                    buttons.Add(new GUIControlButton(sourceImages[i],
                        new Rectangle(x + (optionwidth + optiongap) * optionidx, loc.Center.Y - optionheight / 2, optionwidth, optionheight), choices[i]));
                }
                else {
                    buttons.Add(new GUIControlButton(sourceImages[i],
                        new Rectangle(0, 0, optionwidth, optionheight), choices[i]));
                }

                // optionidx always equals i, so this wires up the button just added.
                buttons[optionidx].Clicked += HandleChoiceClickEvent;

                optionidx++;
            }

            // The chosen button is disabled so it shows as selected and cannot be clicked again;
            // initialchoice must be a valid option index for this lookup.
            buttons[index].Active = false;
        }

        /// <summary>
        /// Same layout as the rectangle-based constructor, but each button takes a sprite index;
        /// sourceSprites needs at least as many entries as choices.
        /// </summary>
        public GUIControlMultiChoiceLarge(Rectangle loc, string text, string[] choices, List<int> sourceSprites, int initialchoice, int optionwidth, int optionheight, bool EnableLeftRight, Color fillColor)
        {
            int x;
            int optiongap;
            CommonInit(loc, text, choices, initialchoice, optionwidth, optionheight, EnableLeftRight, fillColor, out optiongap, out x);

            buttons = new List<GUIControlButton>();
            int optionidx = 0;
            for (int i = 0; i < choices.Length; i++)
            {
                if (optionidx < optionsonscreen)
                {
                    buttons.Add(new GUIControlButton(sourceSprites[i],
                        new Rectangle(x + (optionwidth + optiongap) * optionidx, loc.Center.Y - optionheight / 2, optionwidth, optionheight), choices[i]));
                }
                else
                {
                    buttons.Add(new GUIControlButton(sourceSprites[i],
                        new Rectangle(0, 0, optionwidth, optionheight), choices[i]));
                }

                buttons[optionidx].Clicked += HandleChoiceClickEvent;

                optionidx++;
            }

            buttons[index].Active = false;
        }

        public override void ResetToDefault()
        {
            throw new NotImplementedException();
        }

        public override void SetNewDefault()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores the settings, builds the arrows, works out how many options fit and returns in
        /// startx the left edge of the first slot. Example: a width of 300 with 32-wide arrows
        /// leaves 300 - 10 - 64 = 226; options 40 wide get a gap of 10, so 226 / 50 floors to 4
        /// slots. UpdateLocation reruns it, which recreates the arrow buttons.
        /// </summary>
        void CommonInit(Rectangle loc, string text, string[] choices, int initialchoice, int optionwidth, int optionheight, bool EnableLeftRight, Color fillColor, out int optiongap, out int startx) {
            controlRect = loc;
            name = text;
            options = choices;
            fill = fillColor;
            // The label sits a third of the way across the control and 6 pixels below it.
            namelocation = new Vector2(loc.X + loc.Width / 3, loc.Y + loc.Height + 6);
            OptionWidth = optionwidth;
            OptionHeight = optionheight;
            this.EnableLeftRight = EnableLeftRight;

            if (EnableLeftRight)
            {
                // The arrows are 32 wide, span the full height of the control and sit flush with
                // its left and right edges.
                leftbutton = new GUIControlButton(new Rectangle(0 * 32, 0, 32, 64), new Rectangle(loc.X, loc.Y, 32, loc.Height));
                leftbutton.Clicked += HandleLeftOptionEvent;

                rightbutton = new GUIControlButton(new Rectangle(1 * 32, 0, 32, 64), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height));
                rightbutton.Clicked += HandleRightOptionEvent;
            }

            index = initialchoice;


            optiongap = optionwidth / 4;

            int extrawidth = loc.Width - 10;
            if (EnableLeftRight) extrawidth -= (leftbutton.Location.Width + rightbutton.Location.Width);

            optionsonscreen = (int)Math.Floor((double)extrawidth / (optionwidth + optiongap));
            if (choices.Length < optionsonscreen) optionsonscreen = choices.Length;

            startx = 0;

            if (EnableLeftRight)
            {
                startx = loc.X + leftbutton.Location.Width + 10;
                // The arrow states start from the selected index: left is off at the first option,
                // and right is off when the strip starting at index already reaches the end. For
                // example, 5 options with 4 slots at index 1 gives 5 <= 5.
                if (index == 0) leftbutton.Active = false;
                if (options.Length <= index + optionsonscreen) rightbutton.Active = false;
            }
            else {
                startx = loc.X + 10;
            }
        }

        /// <summary>
        /// CommonInit replaces the arrow buttons and resets their states from index, and
        /// LayoutButtons then places every option for the current displayindex.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;

            if (leftbutton != null)
            {
                leftbutton.UpdateLocation(leftbutton.Location.X, y);
            }

            if (rightbutton != null)
            {
                rightbutton.UpdateLocation(rightbutton.Location.X, y);
            }

            int x2;
            int optiongap;
            CommonInit(controlRect, name, options, index, OptionWidth, OptionHeight, EnableLeftRight, fill, out optiongap, out x2);
            // This lays out all buttons, including the ones outside the visible range, which are
            // not drawn.
            LayoutButtons();

            namelocation = new Vector2(controlRect.X + controlRect.Width / 3, controlRect.Y + controlRect.Height + 6);
        }

        public override void Update()
        {
            // Hover is judged against the whole control rectangle, not against individual buttons.
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                mouseover = true;
            }
            else
            {
                mouseover = false;
            }


            if (EnableLeftRight)
            {
                leftbutton.Update();
                rightbutton.Update();
            }

            // Only the visible buttons are updated, so off-screen ones cannot be clicked.
            for (int i = displayindex; i < buttons.Count && i < displayindex + optionsonscreen; i++)
            {
                buttons[i].Update();
            }
        }
        
        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            // The fill is drawn first so that the arrows and buttons appear on top of it.
            game.DrawColoredRectangle(controlRect, fill);

            if (EnableLeftRight)
            {
                leftbutton.Draw(game);
                rightbutton.Draw(game);
            }


            for (int i = displayindex; i < buttons.Count && i < displayindex + optionsonscreen; i++)
            {
                buttons[i].Draw(game);
            }
        }


        /// <summary>
        /// Moves displayindex, the arrow states and the button positions. The current choice does
        /// not change.
        /// </summary>
        void HandleLeftOptionEvent(object sender)
        {
            // Left stops at 0.
            if (displayindex > 0)
                displayindex--;
            if (displayindex == 0)
                leftbutton.Active = false;

            rightbutton.Active = true;
            LayoutButtons();
        }

        void HandleRightOptionEvent(object sender)
        {
            // Right steps until displayindex reaches the last option, so the strip can scroll
            // until only the last button is in the leftmost slot.
            if (displayindex < options.Length - 1)
                displayindex++;
            if (displayindex == options.Length - 1)
                rightbutton.Active = false;

            leftbutton.Active = true;
            LayoutButtons();
        }

        /// <summary>
        /// Places every button relative to displayindex, using the same start and gap as
        /// CommonInit, so buttons before displayindex land to the left of the strip. Example: a
        /// width of 40 gives a step of 50, so with displayindex 2, button 0 sits at startx - 100
        /// and button 2 at startx.
        /// </summary>
        private void LayoutButtons()
        {
            int startx = controlRect.X + 10 + (EnableLeftRight ? leftbutton.Location.Width : 0);
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].UpdateLocation(startx + (OptionWidth + OptionWidth / 4) * (i - displayindex), controlRect.Center.Y - OptionHeight / 2);
        }



        /// <summary>
        /// Disables the clicked button and enables all the others; for the match, SetChoice also
        /// re-enables the previously chosen button and raises ChangedIndex.
        /// </summary>
        void HandleChoiceClickEvent(object sender)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i] == (GUIControlButton)sender)
                {
                    buttons[i].Active = false;
                    SetChoice(i);
                }
                else
                {
                    buttons[i].Active = true;
                }
            }
        }

        /// <summary>
        /// An out-of-range index is ignored and does not raise ChangedIndex.
        /// </summary>
        public void SetChoice(int newindex) {
            if (newindex >= 0 && newindex < options.Length) {
                buttons[index].Active = true;
                index = newindex;
                buttons[index].Active = false;
                if (ChangedIndex != null) {
                    ChangedIndex();
                }
                UpdateActiveButtons();
            }
        }

        /// <summary>
        /// The arrow states here follow the selected index rather than displayindex: left is off at
        /// the first option, and right is off at the last.
        /// </summary>
        void UpdateActiveButtons() {
            if (EnableLeftRight) {
                leftbutton.Active = index != 0;
                rightbutton.Active = index != options.Length - 1;
            }
        }
    }
}
