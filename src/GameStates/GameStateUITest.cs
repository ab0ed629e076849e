/*
 * Runs an interactive test screen for the GUI controls. A dropdown names fourteen controls, and
 * GetActiveControl maps its CurrentIndex 0 to 13 onto one field, falling back to the dropdown
 * itself. Each Update handles the dropdown and then only the chosen control. While the right
 * button is held the control moves to the mouse, and while the middle button is held it is resized
 * from its corner. Draw paints the background, a count of draws since the last Update, the
 * dropdown, and the chosen control with a gold outline of its Location.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using MonoProtoFramework.GUI;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework.GameStates
{
    public class GameStateUITest:GameStateBase
    {
        /// <summary>
        /// Field initializers read BaseGame.GameWindowWidth, so the window size has to be known
        /// before this state is constructed.
        /// </summary>
        GUIControlCheckbox gameCB = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Game CB", false, true, Color.DarkGray, null);
        GUIControlCheckbox editorCB = new GUIControlCheckbox(new Rectangle(30, 85, 180, 25), "Editor CB", false, false, Color.Purple, null);
        GUIControlDropdown uIControlDropdown;
        GUIControlScrollBar scrollbar;
        GUIControlDropdown dropdown;
        GUIControlMultiChoice multiChoice;
        GUIControlButton editorButton;
        GUIControlButton gameButton;
        GUIControlCollection collection;
        Rectangle scrollbarArea = new Rectangle(380, 10, 40, 400);
        GUIControlTextBox textBox = new GUIControlTextBox(new Rectangle(1000,180,250,30), "Test text edit", true, false, true);
        GUIControlPositionEdit positionedit = new GUIControlPositionEdit(new Rectangle(100,100,200,30), "Position", null, null);
        public IntVariable testSliderVar;
        public GUIControlSlider testSlider;
        GUIControlSlider volumeSlider;
        GUIControlChecklist checklist;
        GUIControlToggle toggle;

        IntVariable volumeVariable=new IntVariable(80,0,100,1, "{0}");

        GUIControlSlider notherslider = new GUIControlSlider(new Rectangle(180, 20, 160, 30), 20, "FrameRate", new IntVariable(100, 60, 2000, 10, "{0}"), false, TextAlignment.BottomRightJ, SetFrameRate);
        public GameStateUITest()
        {
            
            toggle = new GUIControlToggle(new Rectangle(150, 150, BaseGame.GameWindowWidth - 300, 30), "Test", new List<string> { "Option1", "Option2", "Option3" }, 100,true);

            checklist = new GUIControlChecklist(new Rectangle(150, 150, BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 200), "Test Checklist", new string[] { "Option1", "Option2", "Option3", "Option4", "Option5", "Option6", "Option7", "Option8", "Option9", "Option10", "Option11", "Option12" });
            uIControlDropdown = new GUIControlDropdown(new Rectangle(440, 10, 150, 25), "Control Choice", new string[] { "Scrollbar", "Dropdown", "Multichoice", "EditorButton", "GameButton", "Collection", "Slider","SpriteSlider","EditorCheckbox","GameCheckbox","Textbox","Checklist","Toggle","Position Edit" }, 13, -1); ;
            scrollbar = new GUIControlScrollBar(new Rectangle(400, 10, 20, 400), 1000, 20);
            dropdown = new GUIControlDropdown(new Rectangle(440, 250, 150, 25), "Drop Test", new string[] { "Option1", "Option2", "Option3", "Option4", "Option5", "Option6", "Option7", "Option8", "Option9", "Option10", "Option11", "Option12" }, 0, -1);
            multiChoice = new GUIControlMultiChoice(new Rectangle(100, 300, 200, 30), "Multichoice", new string[] { "Option1", "Option2", "Option3", "Option4", "Option5", "Option6", "Option7", "Option8", "Option9", "Option10", "Option11", "Option12" }, 0);

            positionedit.UpdateLocation(100, 100);

            // Clears the drag owner shared by all GUI2DControlWidget instances. If a widget were
            // still recorded there, no widget could claim a new drag.
            GUI2DControlWidget.ClearActiveWidget();
            collection = new GUIControlCollection("Test Collection",new Point(10,100));
            collection.SetOnscreenArea(new Point(BaseGame.GameWindowWidth-20, 400));
            // Builds two inner collections of seven buttons each. Their offsets are at Y 130 and
            // at 130 + 7*30 + 30 = 370. Each collection's buttons start 30 pixels below its offset
            // and step 30 pixels, so the first group spans Y 160 to 340.
            for (int i=0;i<2;i++)
            {
                int optionCount = 7;
                Point offset = new Point(100, 130 + i * optionCount * 30 + i*30);
                GUIControlCollection innerCollection = new GUIControlCollection("Test Inner Collection"+i, offset);
                for (int j=0;j<optionCount;j++)
                {
                    innerCollection.AddControl(new GUIControlButton(new Rectangle(10, offset.Y + 30 +  j * 30, 200, 25), "Test"+j,TextAlignment.Centre)); 
                }
                collection.AddControl(innerCollection);
            }
            editorButton = new GUIControlButton(new Rectangle(30, 270, 110, 40), "Pick",TextAlignment.Centre);
            gameButton= new GUIControlButton(552, false, new Rectangle(500, 400, 250, 100), "Options");
            testSliderVar = new IntVariable(5, 1, 500, 1, "{0}");
            testSlider = new GUIControlSlider(new Rectangle(30, 400, 130, 25), 20, "Distance Radius", testSliderVar, false);
            volumeSlider = new GUIControlSlider(new Rectangle(500, 600, 250, 100), 50, "Volume", volumeVariable, false);
            volumeSlider.SetSprite(552, false);
            // Loads and sets up the shared sprite list only when it is still null, so entering
            // this state again reuses the loaded list.
            if (BaseGame.allSprites == null)
            {
                BaseGame.allSprites = SpriteList.LoadList(BaseGame.DataPath + "\\AllSpritesList");
                BaseGame.allSprites.Setup();
            }
        }

        public override void Update(GameTime gameTime, BaseGame game)
        {
            // Clears the global text-input flag before returning to the menu, so it does not carry
            // over to the next state.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape)) 
            {
                BaseGame.IsInputtingText = false;
                game.ReturnToMenu();
            }
            // The dropdown is updated before the chosen control is looked up, so a new choice
            // takes effect on the same frame.
            uIControlDropdown.Update();
            var activecontrol = GetActiveControl();
            // The scroll bar is updated only while the mouse is inside scrollbarArea, which covers
            // the bar at X 400 and the 20-pixel strip of markers to its left. It is given the same
            // 1000 used at construction and the area's 400-pixel height.
            if (scrollbar==activecontrol)
            {
                if (scrollbarArea.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    scrollbar.Update(1000, 400);
                }
            }
            else activecontrol.Update();
            // Holding the right button moves the chosen control's position to the mouse every
            // frame.
            if (BaseGame.mouseInput.mouseRightPressed)
            {
                activecontrol.UpdateLocation(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y);
            }

            if (BaseGame.mouseInput.mouseMiddlePressed)
            {
                // Size is measured from the control's Location corner to the mouse: Location
                // (100,300) with the mouse at (350,340) gives 250 by 40.
                activecontrol.UpdateLocationSize(BaseGame.mouseInput.MousePosition.X - activecontrol.Location.X, BaseGame.mouseInput.MousePosition.Y - activecontrol.Location.Y);
            }
            // The counter is reset on each Update and incremented on each Draw, so the shown count
            // is the number of draws since the last Update, including the current one.
            drawsBeforeUpdate = 0;
        }

        int drawsBeforeUpdate = 0;
        public override void Draw(GameTime gameTime, BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkGray);
            drawsBeforeUpdate++;
            
            game.DrawStyledString(drawsBeforeUpdate + " draws", new Vector2(10,10), TextStyleEnum.EDITOR_BODY_CONTRAST, TextAlignment.Default);
            uIControlDropdown.Draw(game);
            DrawActiveControl(game);
        }

        bool showControlArea = true;
        private void DrawActiveControl(BaseGame game)
        {
            var activecontrol = GetActiveControl();
            // The game button, at index 4, is the only control drawn with the outlined special
            // style and the headings font.
            if (uIControlDropdown.CurrentIndex == 4)
            {
                activecontrol.Draw(game, TextStyleEnum.OUTLINED_SPECIAL, GlobalFonts.HeadingsFont);

            }
            else
            {
                activecontrol.Draw(game);
            }
            switch (uIControlDropdown.CurrentIndex)
            {
                case 0:
                    // Draws a marker and a label every 50 pixels from 10 to 960, each shifted by
                    // the scroll bar's pixel offset, so scrolling visibly moves the content.
                    for (int i = 10; i < 1000; i += 50)
                    {
                        game.DrawColoredRectangle(new Rectangle(380, scrollbar.OffsetPixels + i, 10, 10), Color.Purple);
                        game.DrawStyledString(i+"", new Vector2(365, scrollbar.OffsetPixels + i), TextStyleEnum.EDITOR_BODY);
                    }

                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 9:
                    break;
                case 10:
                    break;
                case 11:
                    break;
            }
            if (showControlArea)
            {
                // Outlines the chosen control's Location in gold at 60% opacity, showing its
                // bounds while it is moved or resized.
                game.DrawRectOutline(Color.Gold*0.6f, activecontrol.Location, 1);
            }
        }

        private GUIControlBase GetActiveControl()
        {
            switch (uIControlDropdown.CurrentIndex)
            {
                case 0:
                    return scrollbar; 
                case 1:
                    return dropdown;
                case 2:
                    return multiChoice;
                case 3:
                    return editorButton;
                case 4:
                    return gameButton;
                case 5:
                    return collection;
                case 6:
                    return testSlider;
                case 7:
                    return volumeSlider;
                case 8:
                    return editorCB;
                case 9:
                    return gameCB;
                case 10:
                    return textBox;
                case 11:
                    return checklist;
                case 12:
                    return toggle;
                case 13:
                    return positionedit;
            }
            // Any index outside 0 to 13 makes the dropdown itself the active control.
            return uIControlDropdown;
        }
        private static void SetFrameRate(int obj)
        {
        }
    }
}
