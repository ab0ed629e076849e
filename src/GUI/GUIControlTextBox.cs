/*
 * Implements a single-line text field that switches between showing its text and editing it
 * through a GameStateEnterName editor. Clicking inside it starts editing, and clicking outside it
 * commits and stops editing. The editor's ReadyToGo also commits. Every commit copies the editor
 * text into name and raises NameChanged; with ReturnEachChange, each edit commits as it happens.
 * The shared BaseGame.IsInputtingText flag keeps other idle text boxes from reacting while one is
 * editing. An optional clear button to the right empties the text and leaves edit mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.GUI
{
    public class GUIControlTextBox : GUIControlBase
    {
        GameStateEnterName enterName;
        bool enterNameMode = false;
        /// <summary>
        /// True while the editor is active; IsEditingText returns the same value.
        /// </summary>
        public bool EnterNameMode {  get { return enterNameMode; } }

        public Action<string> NameChanged;

        /// <summary>
        /// Copied into the editor's MaxLength once, in the constructor.
        /// </summary>
        public int TextLimit = 100;
        public bool ReturnEachChange = false;

        /// <summary>
        /// When non-empty, the editor is given the prompt "&lt;ValueVar&gt; is:" on entering edit
        /// mode.
        /// </summary>
        public string ValueVar = "";

        public Action RightClicked = null;

        GUIControlButton clearButton;

        public GUIControlTextBox(Rectangle loc, string text, bool returnEachChange, bool wholeNumbersOnly = false, bool includeClear = true)
        {
            // The editor must exist before UpdateLocation, which positions it. clearButton is
            // still null at that point, which the null-conditional call tolerates.
            enterName = new GameStateEnterName(GlobalFonts.GUIFont);
            enterName.textboxInput = wholeNumbersOnly ? TextboxInput.WholeNumbersOnly : TextboxInput.Any;
            this.controlRect = loc;
            this.name = text;
            this.ReturnEachChange = returnEachChange;
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
            enterName.MaxLength = TextLimit;

            if (includeClear)
                this.clearButton = new GUIControlButton(new Rectangle(loc.Right, loc.Y, 20, loc.Height), "X", ClearAction);
        }
        /// <summary>
        /// Empties the text, notifies NameChanged with the empty string and leaves edit mode.
        /// </summary>
        void ClearAction()
        {
            this.SetName("");
            ReactToChange();
            enterNameMode = false;
            BaseGame.IsInputtingText = false;
        }
        public override void ResetToDefault()
        {
            
        }

        public override void SetNewDefault()
        {
            
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            game.DrawColoredRectangle(controlRect, !enterNameMode ? Color.DarkSlateGray : Color.LightSlateGray);
            if (controlRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                game.DrawRectOutline(Color.White, controlRect, 1);
            }
            if (enterNameMode)
            {
                enterName.Draw(game);
                this.clearButton?.Draw(game);
            }else
            {
                game.DrawStyledString(name, this.namelocation, TextStyleEnum.BODY_CONTRAST, TextAlignment.Default, null, controlRect.Width);
            }
            DrawTooltip(game);
        }

        public bool IsEditingText()
        {
            return enterNameMode;
        }
        public override void Update()
        {
            mouseover = false;
            // Disabled boxes are ignored, and so is any idle box while some text box is inputting
            // text.
            if (!this.Active || (!this.enterNameMode && BaseGame.IsInputtingText))
            {
                return;
            }
            if (enterNameMode)
            {
                clearButton?.Update();
                // Each editor update that reports a change commits immediately when
                // ReturnEachChange is set.
                if (enterName.Update()&&ReturnEachChange)
                {
                    ReactToChange();
                }
                // A click outside the box commits the current text before leaving edit mode, so
                // the edit is not lost.
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen&&!BaseGame.mouseInput.MousePosition.Intersects(this.controlRect))
                {
                    ReactToChange();
                    CancelTextEditMode();
                }
                if (enterName.ReadyToGo)
                {
                    ReactToChange();
                    enterNameMode = false;
                }

            }else if (BaseGame.mouseInput.MousePosition.Intersects(this.controlRect))
            {
                mouseover = true;
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    EnterTextEditMode();
                }else if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    this.RightClicked?.Invoke();
                }
            }
        }
        private void ReactToChange()
        {
            this.SetName(enterName.currentName);
            this.NameChanged?.Invoke(enterName.currentName);
        }
        /// <summary>
        /// Seeds the editor with the current text and moves it to the text position before
        /// switching modes.
        /// </summary>
        public void EnterTextEditMode()
        {
            if (this.ValueVar != "")
            {
                enterName.introString = ValueVar + " is:";
            }
            enterName.EnterMode(name);
            enterName.SetLocation(namelocation);
            enterNameMode = true;
        }
        public void CancelTextEditMode()
        {
            BaseGame.IsInputtingText = false;
            enterNameMode = false;
        }
        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            namelocation.X = controlRect.X + 10;
            namelocation.Y = controlRect.Center.Y - 10;
            enterName.SetLocation(namelocation);
            clearButton?.UpdateLocation(controlRect.Right, controlRect.Y);
        }
        /// <summary>
        /// Keeps the displayed text and the editor's text in step.
        /// </summary>
        public void SetName(string text)
        {
            name = text;
            enterName.currentName = text;
        }
        public void SetFont(SpriteFont font)
        {
            enterName.SetFont(font);
        }
    }

}
