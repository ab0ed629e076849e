/*
 * Runs an interactive editor for combo sprites, which are sprites built from positioned, flippable
 * components, over a shared ComboSpriteData list. Setup binds keyboard shortcuts and builds the
 * GUI controls and the sprite picker, and Cleanup removes the same key bindings. Each frame,
 * Update reads input and changes the selected combo sprite. Draw then renders it and records which
 * list-row box the mouse is over, for the next Update to act on. Every edit pushes a record onto
 * undoManager, and Ctrl+Z passes the top record to a matching UndoChange overload that reverses
 * it. currentComboSpriteIdx is the shared cursor that the counter control, the keys, the pickers
 * and undo all read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    /// <summary>
    /// Holds the editor state as instance fields, except the canvas origin and the three display
    /// toggles, which are static and so are shared by every instance.
    /// </summary>
    public class ComboSpriteEditor
    {
        //static so that ticking back and forth retains the offset
        public static Point comboSpriteStartPoint = new Point(200, 200);

        /// <summary>
        /// Passed to EditorDraw each frame; F2 flips it.
        /// </summary>
        public static bool ShowComponentOutline = true;
        /// <summary>
        /// Passed to EditorDraw alongside the component outline flag; no key in this class changes
        /// it.
        /// </summary>
        public static bool ShowOverallOutline = true;
        /// <summary>
        /// When set, Update calls BaseGame.SimulateWind each frame and Draw shows the wind
        /// direction line; F5 toggles it.
        /// </summary>
        public static bool WindSimOn = true;

        /// <summary>
        /// Counter control that mirrors currentComboSpriteIdx. Any code that changes the index
        /// calls SetValue on it so the display stays in sync, and its ChangedIndex event writes
        /// user changes back.
        /// </summary>
        GUIControlCounter currentComboSpriteCounter = null;

        GUIControlButton cloneButton = null;

        /// <summary>
        /// Field initializers run before this body, so FilterTreeOnly already exists here.
        /// Assigning with = rather than += replaces any handler it held.
        /// </summary>
        public ComboSpriteEditor()
        {
            FilterTreeOnly.EnabledChanged = FilterTreeToggle;
        }
        /// <summary>
        /// Reverses Setup: removes each key action Setup added, with the same key and handler, and
        /// resets the cursor. Nulling the picker's right-click event drops every subscriber, so the
        /// next Setup's += starts from a single handler.
        /// </summary>
        internal void Cleanup()
        {
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Home, StartOfList);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.End, EndOfList);

            BaseGame.inputManager.RemoveKeyAction(0, Keys.OemPlus, AddComboSprite);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Back, RemoveComboSprite);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.C, CopyComboSprite);


            BaseGame.inputManager.RemoveKeyAction(0, Keys.N, AddComboSpriteComponent);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Up, TryMoveSelectedUp);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Down, TryMoveSelectedDown);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Left, TryMoveSelectedLeft);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Right, TryMoveSelectedRight);

            BaseGame.inputManager.RemoveKeyAction(0, Keys.OemOpenBrackets, TryMoveUpComboSpriteList);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.OemCloseBrackets, TryMoveDownComboSpriteList);


            BaseGame.inputManager.RemoveKeyAction(0, Keys.F1, ToggleHelp);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.F2, ToggleOutline);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.F3, ToggleTileBackground);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.F4, CycleSeason);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.F5, ToggleWindSim);

            BaseGame.inputManager.RemoveKeyAction(0, Keys.Z, UndoAction);

            BaseGame.mouseInput.ResetMouseCursorState();
            picker.RightClickedSprite = null;

        }
        /// <summary>
        /// Prepares the editor for a data set and must run before Update or Draw, since
        /// SelectedComboSprite dereferences dataToUse. background, when given, is kept by
        /// reference, so later changes the caller makes to that dictionary show up here.
        /// </summary>
        public void Setup(ComboSpriteData data, int selectedComboSprite, Dictionary<Point, int> background)
        {
            dataToUse = data;

            BaseGame.ShowMouseCursor_MaybeRedundant = true;
            BaseGame.inputManager.ClearAllKeys();

            // Every binding here has a matching RemoveKeyAction in Cleanup, so a key added or
            // changed here must be changed in both places.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Home, KeyBindingType.PRESSED, 0.2), StartOfList);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.End, KeyBindingType.PRESSED, 0.2), EndOfList);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.OemPlus, KeyBindingType.PRESSED, 0.2), AddComboSprite);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Back, KeyBindingType.PRESSED, 0.2), RemoveComboSprite);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.C, KeyBindingType.PRESSED, 0.2), CopyComboSprite);


            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.N, KeyBindingType.PRESSED, 0.2), AddComboSpriteComponent);
            // The arrow and bracket handlers use KeyBindingType.DOWN where the others use PRESSED.
            // With Alt they reorder components; with Shift they take bigger steps or switch combo
            // sprites.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Up, KeyBindingType.DOWN, 0.2), TryMoveSelectedUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Down, KeyBindingType.DOWN, 0.2), TryMoveSelectedDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Left, KeyBindingType.DOWN, 0.2), TryMoveSelectedLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Right, KeyBindingType.DOWN, 0.2), TryMoveSelectedRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.OemOpenBrackets, KeyBindingType.DOWN, 0.2), TryMoveUpComboSpriteList);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.OemCloseBrackets, KeyBindingType.DOWN, 0.2), TryMoveDownComboSpriteList);


            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.F1, KeyBindingType.PRESSED, 0.2), ToggleHelp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.F2, KeyBindingType.PRESSED, 0.2), ToggleOutline);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.F3, KeyBindingType.PRESSED, 0.2), ToggleTileBackground);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.F4, KeyBindingType.PRESSED, 0.2), CycleSeason);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.F5, KeyBindingType.PRESSED, 0.2), ToggleWindSim);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Z, KeyBindingType.PRESSED, 0.2), UndoAction);

            // The picker gets the rightmost 250 pixels of the window at full height; the default
            // background grid below is sized to the remaining width.
            picker.Setup(new Point(BaseGame.GameWindowWidth - 250, 0), true);

            // Right-clicking a sprite in the picker replaces the selected component's sprite.
            // Cleanup nulls this event, so += here does not pile up across Setup calls that are
            // paired with Cleanup.
            picker.RightClickedSprite += SelectedSpriteForComponent;

            picker.ChangedResolution(BaseGame.GameWindowWidth - 250, 0, 250, BaseGame.GameWindowHeight);

            // Applies the checkbox's current state to the freshly set up picker.
            FilterTreeToggle();

            // Out-of-range input, including -1, leaves currentComboSpriteIdx unchanged (0 on first
            // use).
            if (selectedComboSprite >= 0 && selectedComboSprite < dataToUse.comboSprites.Count)
            {
                currentComboSpriteIdx = selectedComboSprite;
            }

            // The counter is rebuilt on each Setup with range 0 to Count - 1. Clicking its text
            // opens the full-screen combo sprite picker instead of stepping.
            currentComboSpriteCounter = new GUIControlCounter(new Rectangle(100, 110, 180, 30), "Current #", currentComboSpriteIdx, 0, dataToUse.comboSprites.Count - 1);
            currentComboSpriteCounter.ChangedIndex += NewSpriteChosen;
            currentComboSpriteCounter.ClickedTextArea += PickComboSprite;


            cloneButton = new GUIControlButton(new Rectangle(300, 110, 80, 30), "Clone", TextAlignment.Centre);
            cloneButton.Clicked += CloneButton_Clicked;

            // The track runs from y 200 down to 20 pixels above the window bottom, the same band
            // the component list uses. It is only updated and drawn when the list is taller than
            // that band.
            scrollbar = new GUIControlScrollBar(new Rectangle(170, 200, 20, BaseGame.GameWindowHeight - 200 - 20), 1000, 20);

            BaseGame.mouseInput.ResetMouseCursorState();


            // The default grid covers (GameWindowWidth - 250) / 64 columns by 20 rows, every cell
            // set to the same sprite index. For a 1280-pixel window that is 1030 / 64 = 16
            // columns, 320 tiles.
            if (background != null)
                backgroundTiles = background;
            else
            {
                backgroundTiles.Clear();
                for (int x = 0; x < (BaseGame.GameWindowWidth - 250) / 64; x++)
                {
                    for (int y = 0; y < 20; y++)
                    {
                        backgroundTiles.Add(new Point(x, y), 40034);
                    }
                }
            }
            // Only these four controls get Update and Draw through the list; the scrollbar is
            // handled separately because it appears only when the list overflows.
            controls.Clear();
            controls.Add(currentComboSpriteCounter);
            controls.Add(cloneButton);

            controls.Add(SnappingComponents);
            controls.Add(FilterTreeOnly);
        }

        /// <summary>
        /// When Tree Only is checked, the picker is filtered to the Tree category and switched to
        /// Tree_PartsAll. When unchecked, an empty category is passed and no category is set.
        /// </summary>
        private void FilterTreeToggle()
        {
            picker.FilterCategory(FilterTreeOnly.Checked ? "Tree": "");
            if (FilterTreeOnly.Checked)
            {
                picker.SetCategory("Tree_PartsAll");
            }
        }

        /// <summary>
        /// Snap makes canvas drags jump to GetNearestSnapPoint instead of following the raw mouse
        /// delta.
        /// </summary>
        GUIControlCheckbox SnappingComponents = new GUIControlCheckbox(new Rectangle(870, 60, 100, 30), "Snap", false, false, Color.DarkGray, null);

        /// <summary>
        /// Tree Only starts checked, so the picker opens filtered.
        /// </summary>
        GUIControlCheckbox FilterTreeOnly = new GUIControlCheckbox(new Rectangle(750, 60, 100, 30), "Tree Only", true, false, Color.DarkGray, null);

        /// <summary>
        /// True from a left press on the selected component until release. While it is set, Update
        /// keeps dragging the component even if the cursor leaves its bounds.
        /// </summary>
        bool MovingComponent = false;

        bool ShowTilesInBackground = true;

        /// <summary>
        /// Each edit pushes one record here. UnsavedChanges drives the save bar in Draw and is
        /// cleared by Save.
        /// </summary>
        public UndoManager undoManager = new UndoManager();

        /// <summary>
        /// Indexes without a bounds check, so currentComboSpriteIdx must be valid whenever this is
        /// read; the List indexer throws ArgumentOutOfRangeException otherwise. The sprite-removing
        /// undo path clamps the index for this reason.
        /// </summary>
        ComboSprite SelectedComboSprite {
            get {
                return dataToUse.comboSprites[currentComboSpriteIdx];
            }
        }

        int currentComboSpriteIdx = 0;

        bool showHelp = false;

        SpritePicker picker = new SpritePicker();
        /// <summary>
        /// Null until Setup assigns it; the editor edits this object's comboSprites list in place.
        /// </summary>
        ComboSpriteData dataToUse = null;

        /// <summary>
        /// Keys are tile grid coordinates and values are sprite indices; DrawBackgroundTiles
        /// multiplies the keys by 64 to get pixel positions.
        /// </summary>
        Dictionary<Point, int> backgroundTiles = new Dictionary<Point, int>();

        ComboSpritePicker comboPicker = new ComboSpritePicker();

        /// <summary>
        /// Switches Update and Draw over to the combo picker. The handler is attached only while
        /// the event is still null, so repeated clicks on the counter text do not subscribe
        /// PickedNewSprite more than once.
        /// </summary>
        private void PickComboSprite()
        {
            PickingComboSprite = true;
            comboPicker.Setup(new Point(10, 10), new Point(BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 10), true, dataToUse);
            if (comboPicker.LeftClickedSprite == null)
            {
                comboPicker.LeftClickedSprite += PickedNewSprite;
            }
        }

        /// <summary>
        /// Leaves picking mode and makes the chosen entry current, syncing the counter.
        /// </summary>
        private void PickedNewSprite(int combopicked)
        {
            PickingComboSprite = false;
            currentComboSpriteIdx = combopicked;
            currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
        }

        //used to pick new combo sprite;
        bool PickingComboSprite = false;
        /// <summary>
        /// Per-axis pull radius in pixels. GetNearestSnapPoint snaps X and Y separately, each only
        /// when its best candidate is within 30 of the mouse.
        /// </summary>
        private int SNAP_DISTANCE = 30;
        /// <summary>
        /// Set while a list row is being dragged to a new position. draggingComponent keeps the row
        /// it started from, so the drop can be recorded for undo.
        /// </summary>
        bool IsDraggingComponent = false;

        List<GUIControlBase> controls = new List<GUIControlBase>();
        /// <summary>
        /// These four flags and mouseHighlightedComponent are reset and set by Draw's hit tests and
        /// read by the next Update. Click handling therefore acts on the layout drawn in the
        /// previous frame.
        /// </summary>
        bool inSaveBar = false;
        bool inFlipBox = false;
        bool inComponentBox = false;
        bool inRemoveBox = false;
        /// <summary>
        /// Row index under the mouse in the component list, or -1. Draw sets it, and the flip,
        /// select and remove actions in Update use it.
        /// </summary>
        int mouseHighlightedComponent = -1;
        int draggingComponent = -1;
        /// <summary>
        /// Home and End jump to the first and last combo sprite; like every index change, they also
        /// push the value into the counter.
        /// </summary>
        private void EndOfList()
        {
            currentComboSpriteIdx = dataToUse.comboSprites.Count - 1;
            currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
        }


        private void StartOfList()
        {
            currentComboSpriteIdx = 0;
            currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
        }


        private void ToggleWindSim()
        {
            WindSimOn = !WindSimOn;
        }

        /// <summary>
        /// F4 advances the season and wraps after 5 back to 1; for example, 5 becomes 6 and is then
        /// reset to 1.
        /// </summary>
        private void CycleSeason()
        {
            SeasonSpriteManager.CURRENT_SEASON++;
            if (SeasonSpriteManager.CURRENT_SEASON > 5)
                SeasonSpriteManager.CURRENT_SEASON = 1;
        }

        private void ToggleTileBackground()
        {
            ShowTilesInBackground = !ShowTilesInBackground;
        }

        /// <summary>
        /// Bound to Z but acts only with Ctrl held. The top record's runtime type picks the
        /// UndoChange overload. Each overload first sets currentComboSpriteIdx to the recorded
        /// sprite, so SelectedComboSprite resolves to it.
        /// </summary>
        private void UndoAction()
        {
            if (BaseGame.IsCtrlDown())
            {
                if (!undoManager.CanUndo())
                    BaseGame.AddBanner("Nothing to Undo!", Color.Orange);
                else
                {
                    if (undoManager.LastActionToUndo is UndoOperationMoveComponent)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationMoveComponent);
                    }
                    else if (undoManager.LastActionToUndo is UndoOperationAddComponent)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationAddComponent);

                    }
                    else if (undoManager.LastActionToUndo is UndoOperationRemoveComponent)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationRemoveComponent);

                    }
                    else if (undoManager.LastActionToUndo is UndoOperationComponentOrder)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationComponentOrder);

                    }
                    else if (undoManager.LastActionToUndo is UndoOperationAddComboSprite)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationAddComboSprite);
                    }
                    else if (undoManager.LastActionToUndo is UndoOperationComponentSpriteChange)
                    {
                        UndoChange(undoManager.LastActionToUndo as UndoOperationComponentSpriteChange);
                    }
                    // The record is popped whether or not a branch matched. The counter is
                    // resynced because the overloads move currentComboSpriteIdx directly.
                    undoManager.PopLastAction();
                    currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
                }
            }
        }

        /// <summary>
        /// Selects the recorded component before ChangeSprite, so the old sprite goes back onto
        /// that component and not onto whatever is selected now.
        /// </summary>
        private void UndoChange(UndoOperationComponentSpriteChange undoOperationComponentSpriteChange)
        {
            currentComboSpriteIdx = undoOperationComponentSpriteChange.comboSpriteID;
            SelectedComboSprite.SelectComponent(undoOperationComponentSpriteChange.componentIDX);
            SelectedComboSprite.ChangeSprite(undoOperationComponentSpriteChange.previousspriteIDX);
        }

        /// <summary>
        /// Calls SwitchComponentPosition with the recorded indices in current-then-previous order,
        /// reversing a reorder made by the Alt+arrow keys or a list drag.
        /// </summary>
        private void UndoChange(UndoOperationComponentOrder undoOperationComponentOrder)
        {
            currentComboSpriteIdx = undoOperationComponentOrder.comboSpriteID;
            SelectedComboSprite.SwitchComponentPosition(undoOperationComponentOrder.currentIDX, undoOperationComponentOrder.previousIDX);
        }

        /// <summary>
        /// Reinserts the removed component object at its old index, then restarts all animated
        /// components of the sprite so they run in step.
        /// </summary>
        private void UndoChange(UndoOperationRemoveComponent undoOperationRemoveComponent)
        {
            currentComboSpriteIdx = undoOperationRemoveComponent.comboSpriteID;
            SelectedComboSprite.AddComponent(undoOperationRemoveComponent.removed, undoOperationRemoveComponent.RemovePoint);
            ResetAnimProgress();

        }

        /// <summary>
        /// InsertPoint is the value of currentComponent read right after the component was added.
        /// </summary>
        private void UndoChange(UndoOperationAddComponent undoOperationAddComponent)
        {
            currentComboSpriteIdx = undoOperationAddComponent.comboSpriteID;
            SelectedComboSprite.RemoveComponent(undoOperationAddComponent.InsertPoint);
        }

        /// <summary>
        /// The stored delta was negated at record time, so applying it moves the component back;
        /// selecting first makes MoveComponent act on the recorded component. Example: a nudge of
        /// (2, 0) is stored as (-2, 0).
        /// </summary>
        private void UndoChange(UndoOperationMoveComponent undoOperationMoveComponent)
        {
            currentComboSpriteIdx = undoOperationMoveComponent.comboSpriteID;
            SelectedComboSprite.SelectComponent(undoOperationMoveComponent.ComponentIdx);
            SelectedComboSprite.MoveComponent(undoOperationMoveComponent.deltaMoveChange);
        }

        /// <summary>
        /// Removes the sprite that was appended, then clamps the cursor and shrinks the counter's
        /// max. Example: with five sprites and the fifth current, undo leaves four and the index
        /// drops from 4 to 3; a lower index stays as it is.
        /// </summary>
        private void UndoChange(UndoOperationAddComboSprite undoOperationAddComboSprite)
        {
            dataToUse.comboSprites.RemoveAt(undoOperationAddComboSprite.comboSpriteID);
            if (currentComboSpriteIdx > dataToUse.comboSprites.Count - 1)
                currentComboSpriteIdx = dataToUse.comboSprites.Count - 1;
            currentComboSpriteCounter.SetMax(dataToUse.comboSprites.Count - 1);
        }

        /// <summary>
        /// The Clone button does the same as the C key.
        /// </summary>
        private void CloneButton_Clicked(object sender)
        {
            CopyComboSprite();
        }

        /// <summary>
        /// Writes counter changes back to the shared index; the other direction goes through
        /// SetValue.
        /// </summary>
        private void NewSpriteChosen()
        {
            currentComboSpriteIdx = currentComboSpriteCounter.CounterValue;
        }

        private void ToggleOutline()
        {
            ShowComponentOutline = !ShowComponentOutline;
        }

        private void ToggleHelp()
        {
            showHelp = !showHelp;
        }

        /// <summary>
        /// N key. The undo record is built after AddComponent, so it captures currentComponent as
        /// it stands after the add.
        /// </summary>
        private void AddComboSpriteComponent()
        {
            SelectedComboSprite.AddComponent(new ComboSpriteComponent());
            undoManager.PushToStack(new UndoOperationAddComponent(currentComboSpriteIdx, SelectedComboSprite.currentComponent));
        }

        /// <summary>
        /// Left and Right nudge the selected component by 2 pixels, or by 4 with Shift, and each
        /// step is recorded for undo.
        /// </summary>
        private void TryMoveSelectedRight()
        {
            MoveCurrentComponent(BaseGame.IsShiftDown() ? 4 : 2, 0);
        }
        private void TryMoveSelectedLeft()
        {
            MoveCurrentComponent(BaseGame.IsShiftDown() ? -4 : -2, 0);
        }

        /// <summary>
        /// With Alt, moves the selected component one place later in the list and records the old
        /// and new positions; it does nothing at the last index. Otherwise it nudges the component
        /// down by 2 or 4 pixels.
        /// </summary>
        private void TryMoveSelectedDown()
        {
            if (BaseGame.IsAltDown())
            {
                if (SelectedComboSprite.currentComponent != SelectedComboSprite.components.Count - 1)
                {
                    undoManager.PushToStack(new UndoOperationComponentOrder(currentComboSpriteIdx, SelectedComboSprite.currentComponent, SelectedComboSprite.currentComponent + 1));
                    SelectedComboSprite.MoveComponentDown();
                }
            }
            else
                MoveCurrentComponent(0, BaseGame.IsShiftDown() ? 4 : 2);
        }
        /// <summary>
        /// With Alt, moves the selected component one place earlier, stopping at index 0. Otherwise
        /// it nudges the component up by 2 or 4 pixels.
        /// </summary>
        private void TryMoveSelectedUp()
        {
            if (BaseGame.IsAltDown())
            {
                if (SelectedComboSprite.currentComponent > 0)
                {
                    undoManager.PushToStack(new UndoOperationComponentOrder(currentComboSpriteIdx, SelectedComboSprite.currentComponent, SelectedComboSprite.currentComponent - 1));
                    SelectedComboSprite.MoveComponentUp();
                }
            }
            else
                MoveCurrentComponent(0, BaseGame.IsShiftDown() ? -4 : -2);
        }

        /// <summary>
        /// Records the inverse delta before moving, so every keyboard nudge is one undo step;
        /// holding a key adds one record per firing.
        /// </summary>
        private void MoveCurrentComponent(int x, int y)
        {
            undoManager.PushToStack(new UndoOperationMoveComponent(currentComboSpriteIdx, SelectedComboSprite.currentComponent, new Point(-x, -y)));

            SelectedComboSprite.MoveComponent(x, y);
        }



        /// <summary>
        /// Backspace. Without Shift, it removes the selected component of the current sprite,
        /// recording its index and the component object first so undo can reinsert the same object.
        /// The outer count check keeps SelectedComboSprite from indexing an empty list.
        /// </summary>
        private void RemoveComboSprite()
        {
            if (dataToUse.comboSprites.Count > 0)
            {
                if (BaseGame.IsShiftDown())
                {
                }
                else
                {
                    if (SelectedComboSprite.components.Count > 0)
                    {
                        undoManager.PushToStack(new UndoOperationRemoveComponent(currentComboSpriteIdx, SelectedComboSprite.currentComponent, SelectedComboSprite.components[SelectedComboSprite.currentComponent]));
                        SelectedComboSprite.RemoveCurrentComponent();
                    }
                }
            }
        }

        /// <summary>
        /// The + key appends an empty combo sprite and selects it. SetMax must come before SetValue
        /// so the new last index is inside the counter's range.
        /// </summary>
        private void AddComboSprite()
        {
            dataToUse.comboSprites.Add(new ComboSprite());
            currentComboSpriteIdx = dataToUse.comboSprites.Count - 1;
            currentComboSpriteCounter.SetMax(currentComboSpriteIdx);
            currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
            undoManager.PushToStack(new UndoOperationAddComboSprite(currentComboSpriteIdx));
        }

        /// <summary>
        /// C key and Clone: appends a copy built from the selected sprite through the ComboSprite
        /// constructor overload and selects it. Undo removes it like any added sprite.
        /// </summary>
        private void CopyComboSprite()
        {
            dataToUse.comboSprites.Add(new ComboSprite(SelectedComboSprite));
            currentComboSpriteIdx = dataToUse.comboSprites.Count - 1;
            currentComboSpriteCounter.SetMax(currentComboSpriteIdx);
            currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
            undoManager.PushToStack(new UndoOperationAddComboSprite(currentComboSpriteIdx));
        }

        /// <summary>
        /// [ key. With Shift it steps to the previous combo sprite, wrapping from 0 to the last.
        /// Without Shift it moves the selection within the current sprite's components by -1.
        /// </summary>
        private void TryMoveUpComboSpriteList()
        {
            if (BaseGame.IsShiftDown())
            {
                if (currentComboSpriteIdx > 0)
                {
                    currentComboSpriteIdx--;
                }
                else
                {
                    currentComboSpriteIdx = dataToUse.comboSprites.Count - 1;
                }

                currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
            }
            else
            {
                SelectedComboSprite.ChangeComponent(-1);
            }
        }
        /// <summary>
        /// ] key mirrors [. Shift steps forward through combo sprites, wrapping from the last to 0;
        /// otherwise it moves the component selection by +1.
        /// </summary>
        private void TryMoveDownComboSpriteList()
        {
            if (BaseGame.IsShiftDown())
            {
                if (currentComboSpriteIdx < dataToUse.comboSprites.Count - 1)
                {
                    currentComboSpriteIdx++;
                }
                else
                {
                    currentComboSpriteIdx = 0;
                }

                currentComboSpriteCounter.SetValue(currentComboSpriteIdx);
            }
            else
            {
                SelectedComboSprite.ChangeComponent(+1);
            }
        }


        /// <summary>
        /// Built in Setup. Its OffsetPixels is added to the list top both in Draw and in Update's
        /// drop calculation.
        /// </summary>
        GUIControlScrollBar scrollbar;

        /// <summary>
        /// Reads the old sprite before replacing it, so the undo record holds both values.
        /// </summary>
        private void SelectedSpriteForComponent(int spriteidx)
        {
            int previous = SelectedComboSprite.GetCurrentSprite();
            SelectedComboSprite.SetCurrentComponentSprite(spriteidx);
            undoManager.PushToStack(new UndoOperationComponentSpriteChange(currentComboSpriteIdx, SelectedComboSprite.currentComponent, previous, spriteidx));
        }

        /// <summary>
        /// Mouse position when a canvas drag began; compared at release to tell a click from a
        /// drag.
        /// </summary>
        Point movingComponentStart;
        /// <summary>
        /// The component's position at drag start. At release, its difference from the final
        /// position becomes the undo delta.
        /// </summary>
        Point movingComponentFrom;


        /// <summary>
        /// Per-frame input handling. It relies on Setup having run and on flags Draw set in the
        /// previous frame. While the combo picker is open, it updates only that picker and returns,
        /// so no editor input is processed.
        /// </summary>
        public void Update()
        {
            if (PickingComboSprite)
            {
                comboPicker.Update();
                return;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.ToggleComboSpriteEditorMode();
            }

            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Update();
            }

            if (WindSimOn)
            {
                BaseGame.SimulateWind();
            }


            // The list band is GameWindowHeight - 220 pixels tall and each row takes 25. A
            // 720-pixel window fits 20 rows, so the scrollbar updates from the 21st component on.
            if (BaseGame.GameWindowHeight - 200 - 20 < SelectedComboSprite.components.Count * 25)
            {
                scrollbar.Update(BaseGame.GameWindowHeight - 200 - 20, SelectedComboSprite.components.Count * 25);
            }

            // Ctrl+S saves; the unsaved-data bar in Draw offers the same by click.
            if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                Save();
            }

            // A sprite held from the picker hides the cursor until a left click or gamepad A
            // places it at the mouse as a new component. Sprites with an Animated_ tag become
            // animated components, and all animations of the sprite restart so they stay in step.
            if (picker.PickedSprite != -1)
            {
                BaseGame.ShowMouseCursor_MaybeRedundant = false;
                if (BaseGame.WasButtonPressed_Old(Buttons.A)
                    || BaseGame.mouseInput.mouseLeftClicked)
                {
                    if (IsAnimatedSprite(picker.PickedSprite))
                    {
                        SelectedComboSprite.AddComponentAtMousePosition(new AnimComboSpriteComponent(picker.PickedSprite));
                        ResetAnimProgress();
                    }
                    else
                    {
                        SelectedComboSprite.AddComponentAtMousePosition(new ComboSpriteComponent(picker.PickedSprite));
                    }
                    // Recorded after the add, so currentComponent is read as it stands once the
                    // component is in place.
                    undoManager.PushToStack(new UndoOperationAddComponent(currentComboSpriteIdx, SelectedComboSprite.currentComponent));
                    BaseGame.ShowMouseCursor_MaybeRedundant = true;
                }
            }

            // Right mouse or gamepad A pans the canvas origin by the mouse's position change.
            if (BaseGame.mouseInput.mouseRightPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                Vector2 delta = BaseGame.mouseInput.GetPositionChange();
                comboSpriteStartPoint += delta.ToPoint();
            }

            // Canvas drag of the selected component. It is active when the cursor is over the
            // component or a drag is already running, so fast moves that leave its bounds do not
            // drop it.
            if (SelectedComboSprite != null && SelectedComboSprite.components.Count > 0
                && (MovingComponent || BaseGame.mouseInput.MousePosition.Intersects(SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation)))
            {

                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);

                // Ignored while the picker has the mouse or a picker click is pending, so picking
                // a sprite does not also drag the component underneath.
                if (!picker.MouseInUse && picker.InitialClickSprite == -1 && (BaseGame.currentGamePadState.IsButtonDown(Buttons.A) || BaseGame.mouseInput.mouseLeftPressed))
                {
                    // The first frame of the press only records start positions; movement happens
                    // on later frames.
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    {
                        MovingComponent = true;
                        movingComponentStart = BaseGame.MouseRelativePosition.Location;
                        movingComponentFrom = SelectedComboSprite.GetCurrentComponentPosition();
                    }
                    else
                    {
                        if (MovingComponent)
                        {

                            // Snap mode moves by the difference between the snap target and the
                            // current position, so the component lands on the target instead of
                            // adding up mouse deltas.
                            if (SnappingComponents.Checked)
                            {
                                Point gotoPoint = GetNearestSnapPoint(BaseGame.mouseInput.MousePosition.Location);
                                Point curPoint = SelectedComboSprite.GetCurrentComponentPosition();
                                if (gotoPoint != curPoint)
                                {
                                    SelectedComboSprite.MoveComponent(gotoPoint - curPoint);
                                }
                            }
                            else
                            {
                                // Free mode follows the mouse by its per-frame position change.
                                Point delta = BaseGame.mouseInput.GetPositionChange().ToPoint();
                                if (delta != Point.Zero)
                                {
                                    SelectedComboSprite.MoveComponent(delta);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Release ends the drag. A press and release at the same relative mouse
                    // position counts as a click, and any other release records the whole drag as
                    // a single undo step.
                    if (MovingComponent)
                    {
                        MovingComponent = false;
                        if (movingComponentStart - BaseGame.MouseRelativePosition.Location == Point.Zero)
                        {
                            SelectComponentAtMousePosition();//actually clicked, cycle
                        }else
                            // The component's own offset, which differs from the mouse's when it
                            // snapped.
                            undoManager.PushToStack(new UndoOperationMoveComponent(currentComboSpriteIdx, SelectedComboSprite.currentComponent, movingComponentFrom - SelectedComboSprite.GetCurrentComponentPosition()));
                    }
                }

            }
            else
            {
                //Check if another component is overlapping
                if (picker.PickedSprite == -1)
                {
                    // When no sprite is held, leaving the selected component restores the normal
                    // cursor, and a click elsewhere selects from the components under the mouse.
                    BaseGame.mouseInput.ResetMouseCursorState();
                    if(!MovingComponent && BaseGame.mouseInput.mouseLeftClicked)
                    {
                        SelectComponentAtMousePosition();
                    }
                }
            }

            // inSaveBar comes from Draw's hover test on the unsaved-data bar, which is only drawn
            // while there are unsaved changes.
            if (inSaveBar)
            {
                if (BaseGame.mouseInput.mouseLeftClicked)
                {
                    Save();
                }

            }

            // Clicking a row's flip box cycles that component's Flip value through 0, 1, 2, 3 and
            // back to 0; the row's letter in Draw shows the result.
            if (inFlipBox &&
                (BaseGame.mouseInput.mouseLeftClickedOnScreen
                || BaseGame.WasButtonPressed_Old(Buttons.A)))
            {
                SelectedComboSprite.components[mouseHighlightedComponent].Flip++;
                if (SelectedComboSprite.components[mouseHighlightedComponent].Flip > 3)
                {
                    SelectedComboSprite.components[mouseHighlightedComponent].Flip = 0;
                }
            }

            // Pressing on a row's name box selects that component and starts a list drag;
            // draggingComponent keeps the starting index.
            if (inComponentBox && (BaseGame.mouseInput.MouseLeftButtonJustPressed
                || BaseGame.IsButtonJustDown_Old(Buttons.A)))
            {
                SelectedComboSprite.SelectComponent(mouseHighlightedComponent);
                draggingComponent = SelectedComboSprite.currentComponent;
                IsDraggingComponent = true;
            }

            // The remove box deletes that row's component, recording its index and object first.
            if (inRemoveBox
                && (BaseGame.mouseInput.mouseLeftClickedOnScreen
                || BaseGame.WasButtonPressed_Old(Buttons.A)))
            {
                undoManager.PushToStack(new UndoOperationRemoveComponent(currentComboSpriteIdx, mouseHighlightedComponent, SelectedComboSprite.components[mouseHighlightedComponent]));
                SelectedComboSprite.RemoveComponent(mouseHighlightedComponent);
            }

            // Draw does the live reordering while the drag lasts. On release, this block only
            // works out the drop row again and records the move.
            if (IsDraggingComponent)
            {
                if (!BaseGame.mouseInput.mouseLeftPressed)
                {
                    int dropItem = SelectedComboSprite.currentComponent;
                    // Same top as Draw uses: 200, plus the scroll offset when the list overflows.
                    int listTop = 200;
                    if (BaseGame.GameWindowHeight - 200 - 20 < SelectedComboSprite.components.Count * 25)
                    {
                        listTop += scrollbar.OffsetPixels;
                    }

                    // This repeats the drop row formula from Draw. When the mouse is above the
                    // list top, dropItem stays at the component's current position.
                    if (BaseGame.mouseInput.MousePosition.Y > listTop)
                    {
                        //where do we drop it?
                        dropItem = Math.Min(SelectedComboSprite.components.Count-1, (BaseGame.mouseInput.MousePosition.Y - listTop) / 25); 
                    }
                    // A press and release on the same row only selects, so there is nothing to undo.
                    if (dropItem != draggingComponent)
                        undoManager.PushToStack(new UndoOperationComponentOrder(currentComboSpriteIdx, draggingComponent, dropItem));
                    // Cleared whether or not an undo record was pushed.
                    IsDraggingComponent = false;

                }
            }

            // The picker updates last, after the editor has read its PickedSprite and MouseInUse
            // for this frame.
            picker.Update();
        }

        /// <summary>
        /// Returns a position relative to comboSpriteStartPoint for the selected component. Each
        /// other component offers eight candidates: its right, lower-right and lower neighbour
        /// spots, and the spots that put the selected component's box just above-left, left,
        /// below-left, above and above-right of it. X and Y are chosen independently, so the result
        /// may take X from one candidate and Y from another.
        /// </summary>
        private Point GetNearestSnapPoint(Point location)
        {
            if (SelectedComboSprite.components.Count < 1)
            {
                return location;
            }

            // Seeded with component 0's location. The mouse location is then converted to
            // sprite-relative coordinates to match RelativeLocation.
            Point nearestPoint = SelectedComboSprite.components[0].RelativeLocation;
            location -= comboSpriteStartPoint;
            for (int i = 0; i < SelectedComboSprite.components.Count; i++)
            {
                if (i == SelectedComboSprite.currentComponent)
                    continue;

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation + new Point(SelectedComboSprite.components[i].ActualLocation.Width, 0));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation + new Point(SelectedComboSprite.components[i].ActualLocation.Width, SelectedComboSprite.components[i].ActualLocation.Height));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation + new Point(0, SelectedComboSprite.components[i].ActualLocation.Height));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation - new Point(SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Width, SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Height));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation - new Point(SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Width, 0));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation - new Point(SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Width, -SelectedComboSprite.components[i].ActualLocation.Height));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation - new Point(0, SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Height));

                nearestPoint = CompareComponentPointToCurrentNearestPointToMouseLocation(location, nearestPoint, SelectedComboSprite.components[i].RelativeLocation - new Point(-SelectedComboSprite.components[i].ActualLocation.Width, SelectedComboSprite.components[SelectedComboSprite.currentComponent].ActualLocation.Height));

            }

            // Each axis falls back to the mouse when its best candidate is more than SNAP_DISTANCE
            // away. Example: mouse (100, 150) with best candidates X 120 and Y 200: X differs by
            // 20 and snaps to 120, Y differs by 50 and stays 150, giving (120, 150).
            if (Math.Abs(nearestPoint.X - location.X) > SNAP_DISTANCE)
                nearestPoint.X = location.X;
            if (Math.Abs(nearestPoint.Y - location.Y) > SNAP_DISTANCE)
                nearestPoint.Y = location.Y;

            return nearestPoint;
        }

        /// <summary>
        /// Takes the candidate's X or Y only when it is strictly closer on that axis, so on a tie
        /// the earlier point wins.
        /// </summary>
        private Point CompareComponentPointToCurrentNearestPointToMouseLocation(Point location, Point nearestPoint, Point componentPoint)
        {
            if (Math.Abs(componentPoint.X - location.X) < Math.Abs(nearestPoint.X - location.X))
            {
                nearestPoint.X = componentPoint.X;
            }
            if (Math.Abs(componentPoint.Y - location.Y) < Math.Abs(nearestPoint.Y - location.Y))
            {
                nearestPoint.Y = componentPoint.Y;
            }
            return nearestPoint;
        }

        /// <summary>
        /// Resets every animated component of the selected sprite, not only the new one, so all
        /// animations restart together.
        /// </summary>
        private void ResetAnimProgress()
        {
            foreach (ComboSpriteComponent csc in SelectedComboSprite.components)
            {
                AnimComboSpriteComponent animcsc = csc as AnimComboSpriteComponent;
                if (animcsc != null)
                {
                    animcsc.Reset();
                }
            }
        }

        /// <summary>
        /// A sprite counts as animated when any of its tags starts with Animated_; a sprite with no
        /// tags gives false.
        /// </summary>
        private bool IsAnimatedSprite(int pickedSprite)
        {
            List<string> tags = BaseGame.allSprites.GetTagsForSprite(pickedSprite);


            foreach (string tag in tags)
            {
                if (tag.StartsWith("Animated_"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the whole data set and clears the flag that shows the save bar; the undo stack is
        /// left as it is.
        /// </summary>
        private void Save()
        {
            BaseGame.AddBanner("Saving Data");
            dataToUse.Save();

            undoManager.UnsavedChanges = false;
        }

        /// <summary>
        /// Cycles through overlapping components. It collects the indices under the mouse in list
        /// order and selects the one after the current selection, wrapping at the end, or the first
        /// one if the selection is not under the mouse. Example: under-mouse indices 1, 3, 4 with 3
        /// selected picks 4; with 4 selected it picks 1; with 0 selected it picks 1. Nothing
        /// changes when no component is under the mouse.
        /// </summary>
        private void SelectComponentAtMousePosition()
        {
            //Get current WorldMouseLocation
            //Filter components for ones that intersect with the mouselocation
            //pick the next one from the index of the currently selected component in the components that intersect
            List<int> componentsOnMouse = new List<int>();
            for (int i = 0; i < SelectedComboSprite.components.Count; i++)
            {
                if (SelectedComboSprite.components[i].ActualLocation.Intersects(BaseGame.MouseRelativePosition))
                {
                    componentsOnMouse.Add(i);
                }
            }


            if (componentsOnMouse.Count > 0)
            {
                if (componentsOnMouse.Contains(SelectedComboSprite.currentComponent))
                {
                    int index = componentsOnMouse.IndexOf(SelectedComboSprite.currentComponent);
                    if (index != componentsOnMouse.Count - 1)
                        SelectedComboSprite.SelectComponent(componentsOnMouse[index + 1]);
                    else
                        SelectedComboSprite.SelectComponent(componentsOnMouse[0]);
                }
                else
                    SelectedComboSprite.SelectComponent(componentsOnMouse[0]);
            }
        }

        /// <summary>
        /// Draws each tile as a 64 by 64 square at its grid key times 64.
        /// </summary>
        private void DrawBackgroundTiles(BaseGame game)
        {
            foreach (KeyValuePair<Point, int> kp in backgroundTiles)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(kp.Value), new Rectangle(kp.Key.X * 64, kp.Key.Y * 64, 64, 64), Color.White);
            }
        }

        /// <summary>
        /// Renders the editor and, as a side effect, sets the hover flags and
        /// mouseHighlightedComponent that the next Update consumes; while a list drag is active it
        /// also reorders components. When the combo picker is open, only the background colour and
        /// the picker are drawn.
        /// </summary>
        public void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, new Color(156, 197, 80));
            if (PickingComboSprite)
            {
                comboPicker.Draw(game);
                return;
            }

            if (ShowTilesInBackground)
                DrawBackgroundTiles(game);

            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Draw(game, TextStyleEnum.BODY);
            }
            if (BaseGame.GameWindowHeight - 200 - 20 < SelectedComboSprite.components.Count * 25)
            {
                scrollbar.Draw(game);
            }

            int topY = 10;
            game.DrawString("COMBO SPRITE EDITOR", new Vector2(50, topY), Color.White);

            // Reset each frame, so the bar only counts as hovered while it is visible and under
            // the mouse.
            inSaveBar = false;
            if (undoManager.UnsavedChanges)
            {
                Rectangle saveRect = new Rectangle(350, topY, 400, 35);
                game.DrawColoredRectangle(saveRect, Color.White);
                game.DrawString("Unsaved Data...  Click here to save now! ", new Vector2(360, 15f), Color.Red);

                if (BaseGame.mouseInput.MousePosition.Intersects(saveRect))
                {
                    inSaveBar = true;
                    game.DrawRectOutline(Color.Gold, saveRect, 4f);
                }
            }

            game.DrawString("Undo count: " + undoManager.UndoCount, new Vector2(450, topY + 50), Color.White);

            game.DrawString("Season : " + SeasonSpriteManager.SeasonAsEnum.ToString(), new Vector2(800, topY), Color.White);

            game.DrawString(dataToUse.comboSprites.Count + " Combo Sprites", new Vector2(50, topY + 20), Color.White);

            // Guards SelectedComboSprite against an index past the end of the list.
            if (dataToUse.comboSprites.Count > currentComboSpriteIdx)
                game.DrawString(SelectedComboSprite.ToString(), new Vector2(50, topY + 50), Color.White);

            // Hover state starts cleared every frame and is set only by the row loop below.
            mouseHighlightedComponent = -1;
            inFlipBox = false;
            inComponentBox = false;
            inRemoveBox = false;
            if (dataToUse.comboSprites.Count > currentComboSpriteIdx)
            {
                int leftx = 10;
                int listTop = 200;
                if (BaseGame.GameWindowHeight - 200 - 20 < SelectedComboSprite.components.Count * 25)
                {
                    listTop += scrollbar.OffsetPixels;
                }

                // Rows are 25 pixels apart starting at listTop. A row is skipped when its top
                // would sit above 199 or below the window. Example: a scroll offset of -50 gives
                // listTop 150, so row 1 (top 174) is hidden and row 2 (top 199) is the first
                // drawn.
                for (int i = 0; i < SelectedComboSprite.components.Count; i++)
                {
                    if (listTop - 1 + i * 25 < 199 || listTop - 1 + i * 25 > BaseGame.GameWindowHeight)
                        continue;

                    // Row layout with leftx 10: black backing from 9 to 159, name box from 10 to
                    // 110, flip box from 115 to 130, remove box from 138 to 154.
                    Rectangle componentInfo = new Rectangle(leftx -1 , listTop -1 + i * 25, 150, 22);
                    Rectangle componentName = new Rectangle(leftx , listTop + i * 25, 100, 20);

                    Rectangle componentFlipHighlightOn = new Rectangle(componentName.Right+5, listTop + i * 25, 15, 20);

                    Rectangle componentRemove = new Rectangle(componentFlipHighlightOn.Right + 8, componentName.Y + 2, 16, 16);

                    game.DrawColoredRectangle(componentInfo, Color.Black);
                    game.DrawColoredRectangle(componentName, Color.White);
                    game.DrawColoredRectangle(componentFlipHighlightOn, Color.White);

                    game.DrawStyledString(SelectedComboSprite.components[i].GetFlipLetter(), componentFlipHighlightOn.Center.ToVector2(), TextStyleEnum.EDITOR_BODY, TextAlignment.Centre);

                    game.DrawStyledString("#" + (i + 1), new Vector2(componentName.X + 10, componentName.Y + 4), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.GUIFontSmall);

                    // Hovering the flip box outlines the same row's name box and arms the flip
                    // action.
                    if (componentFlipHighlightOn.Intersects(BaseGame.MouseRelativePosition))
                    {
                        game.DrawRectOutline(Color.Gold, componentName, 2f);
                        mouseHighlightedComponent = i;
                        inFlipBox = true;
                    }

                    game.DrawColoredRectangle(componentRemove, componentRemove.Intersects(BaseGame.MouseRelativePosition) ? Color.Red : Color.Firebrick);

                    // Purple marks the selected component's row.
                    if (i == SelectedComboSprite.currentComponent)
                    {
                        game.DrawRectOutline(Color.Purple, componentName, 3f);
                    }


                    if (componentName.Intersects(BaseGame.MouseRelativePosition))
                    {
                        game.DrawRectOutline(Color.Gold, componentName, 2f);
                        mouseHighlightedComponent = i;
                        inComponentBox = true;
                    }

                    // The three boxes do not overlap, so at most one of the three flags is set for
                    // a row.
                    if (componentRemove.Intersects(BaseGame.MouseRelativePosition))
                    {
                        mouseHighlightedComponent = i;
                        inRemoveBox = true;
                    }
                }
                // During a list drag, the selected component is moved to the row under the mouse
                // every frame, and a black marker is drawn at x 165 on that row; the drop row uses
                // the same formula as Update. Example: listTop 200 and mouse y 262 give (262 -
                // 200) / 25 = 2, clamped to the last index.
                if (IsDraggingComponent)
                {
                    int dropItem = -1;
                    if (BaseGame.mouseInput.MousePosition.Y > listTop)
                    {
                        //where do we drop it?
                        dropItem = Math.Min(SelectedComboSprite.components.Count - 1, (BaseGame.mouseInput.MousePosition.Y - listTop) / 25);

                        game.DrawColoredRectangle(new Rectangle(leftx + 155, listTop + dropItem * 25, 20, 3), Color.Black);

                        SelectedComboSprite.SwitchComponentPosition(SelectedComboSprite.currentComponent, dropItem);
                    }
                }

                // EditorDraw gets the canvas origin and the highlighted row, so the matching
                // component can be marked on the canvas.
                SelectedComboSprite.EditorDraw(game, comboSpriteStartPoint, mouseHighlightedComponent, ShowComponentOutline, ShowOverallOutline);
            }

            // F1 lists every registered key action.
            if (showHelp)
            {
                BaseGame.inputManager.DrawAllActions(game);
            }

            // The wind line starts at WindPosition_Old and extends along WindPath scaled by 30.
            if (WindSimOn)
            {
                game.DrawLine(Color.White, BaseGame.WindPosition_Old, BaseGame.WindPosition_Old + BaseGame.WindPath * 30, 2);
            }

            // The picker draws last, so it sits over the canvas and the list.
            picker.Draw(game);
        }
    }
}
