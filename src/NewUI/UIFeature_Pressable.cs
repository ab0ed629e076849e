/*
 * Turns input from action mappings, one gamepad button, one key, the mouse or a call to
 * OverridePress into a Normal, Hover or Press state for its element, recomputed once per frame.
 * Each update first drops State to Normal, and then each input source in turn can raise it to
 * Hover or Press. Clicked fires when a held input is released, or on a timer while held when
 * repeating is on. StateChanged, with its sound, fires only when the new state differs from both
 * the previous frame and the last state announced. DisabledUpdate clears every held flag, so an
 * input held while disabled never turns into a click.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework.NewUI {
    public class UIFeature_Pressable : UIFeatureBase {

        public enum States { Normal, Hover, Press }
        public enum MouseClicks { None, Left, Right }
        /// <summary>
        /// Decides when the element takes mapped input; overlay roots force Always in
        /// EnabledUpdate.
        /// </summary>
        public enum ActiveModes { IfSelfSelected, IfSelfOrParentSelected, Always }
        public enum SoundSets { None, DefaultButton }
        private ActiveModes activeMode;
        public States State { get; set; } = UIFeature_Pressable.States.Normal;
        private States lastState = UIFeature_Pressable.States.Normal;
        /// <summary>
        /// Last state that StateChanged was raised for, so returning to an already announced state
        /// does not raise the event again.
        /// </summary>
        private States lastStateChangedInvoked = UIFeature_Pressable.States.Normal;

        public SoundSets SoundSet;

        /// <summary>
        /// State as it was before the current frame's update reset it.
        /// </summary>
        public States PreviousState => lastState;

        public event Action Clicked;
        public event Action DownClicked;
        public event Action StateChanged;
        public event Action BeginDrag;

        /// <summary>
        /// Set by the SetClicked handler and cleared at the start of each update; every Clicked
        /// call inside EnabledUpdate checks it, so that method raises Clicked at most once per
        /// frame.
        /// </summary>
        public bool ClickedThisFrame { get; private set; }

        /// <summary>
        /// True only in the first frame of a press.
        /// </summary>
        public bool DownThisFrame {
            get {
                return State == States.Press && lastState != States.Press;
            }
        }

        private bool triggeredBeginDrag;
        private Vector2 mouseDownPos;
        private bool cancelOnDrag;

        /// <summary>
        /// A is the request from OverridePress and is cleared at the end of each update; B
        /// remembers that a forced press happened, so the click fires on the first frame after the
        /// requests stop, like a release.
        /// </summary>
        private bool overridePressA;
        private bool overridePressB;

        private MouseClicks allowMouseClick = UIFeature_Pressable.MouseClicks.Left;

        private List<UIManagerBase.Actions> mappings = new List<UIManagerBase.Actions>();
        private Nullable<Buttons> specificButton;
        /// <summary>
        /// One flag per entry in mappings, set on a just-down and held until that action is
        /// released.
        /// </summary>
        private bool[] mappingPressed;
        private bool mousePressed;
        private bool specificButtonPressed;
        private bool specificKeyPressed;
        private bool canRepeat;
        /// <summary>
        /// Frames held while repeating; it starts negative so the first repeat is delayed.
        /// </summary>
        private int heldFrames;

        public bool Pressed => State == States.Press;
        private bool CanAcceptInput {
            get {
                switch (activeMode) {
                case ActiveModes.IfSelfSelected: return Element.IsSelfSelected;
                    
                case ActiveModes.IfSelfOrParentSelected: return Element.IsSelfOrParentSelected;
                    
                default: return true;
                    
                }
            }
        }
        public Keys? specificKey { get; private set; }
        /// <summary>
        /// Passing Actions.None leaves mappings empty and mappingPressed null, so only the button,
        /// key, mouse and override sources are active. SetClicked is subscribed before
        /// clickedAction, so ClickedThisFrame is already set when the caller's action runs.
        /// </summary>
        public UIFeature_Pressable(UIElementBase element, UIManagerBase.Actions mapping, Nullable<Buttons> specificButton = null, MouseClicks allowMouseClick = UIFeature_Pressable.MouseClicks.Left, ActiveModes activeMode = UIFeature_Pressable.ActiveModes.IfSelfSelected, bool canRepeat = false,
            Action clickedAction = null, bool cancelOnDrag = false, Nullable<Keys> specificKey = null) : base(element) {
            if (mapping != UIManagerBase.Actions.None) {
                mappings.Add(mapping);
                mappingPressed = new bool[1];
            }
            this.specificButton = specificButton;
            this.specificKey = specificKey;
            this.allowMouseClick = allowMouseClick;
            this.activeMode = activeMode;
            this.canRepeat = canRepeat;
            this.cancelOnDrag = cancelOnDrag;
            Clicked += SetClicked;
            if (clickedAction != null) Clicked += clickedAction;
        }
        /// <summary>
        /// The list is stored as given, and mappingPressed is sized from its count at this point. A
        /// null list turns off mapped input.
        /// </summary>
        public UIFeature_Pressable(UIElementBase element, List<UIManagerBase.Actions> mappings, Nullable<Buttons> specificButton = null, MouseClicks allowMouseClick = UIFeature_Pressable.MouseClicks.Left, ActiveModes activeMode = UIFeature_Pressable.ActiveModes.IfSelfSelected, bool canRepeat = false,
            Action clickedAction = null, bool cancelOnDrag = false, Nullable<Keys> specificKey = null) : base(element) {
            this.mappings = mappings;
            if (mappings != null) mappingPressed = new bool[mappings.Count];
            this.specificButton = specificButton;
            this.specificKey = specificKey;
            this.allowMouseClick = allowMouseClick;
            this.activeMode = activeMode;
            this.canRepeat = canRepeat;
            this.cancelOnDrag = cancelOnDrag;
            Clicked += SetClicked;
            if (clickedAction != null) Clicked += clickedAction;
        }

        void SetClicked() {
            ClickedThisFrame = true;
        }
        public void OverridePress() {
            // Takes effect only during an enabled update of an active root, where it acts like a
            // press held for that frame.
            overridePressA = true;
        }
        /// <summary>
        /// Called only when StateChanged fires. It plays the down sound on entering Press and the
        /// up sound on leaving it.
        /// </summary>
        void PlaySound() {
            if (this.SoundSet == UIFeature_Pressable.SoundSets.DefaultButton) {
                if (this.State == UIFeature_Pressable.States.Press)
                    SoundManager.Play("UI-ButtonDown");
                if (this.State != UIFeature_Pressable.States.Press && this.lastState == UIFeature_Pressable.States.Press)
                    SoundManager.Play("UI-ButtonUp");
            }
        }

        /// <summary>
        /// Also sets ClickedThisFrame through SetClicked, which blocks any other click in the rest
        /// of the current update.
        /// </summary>
        public void InvokeClicked() {
            Clicked?.Invoke();
        }

        protected override void DisabledUpdate(bool awaitClose) {
            lastState = State;
            State = States.Normal;
            ClickedThisFrame = false;
            mousePressed = false;
            specificButtonPressed = false;
            specificKeyPressed = false;
            if (mappingPressed != null) {
                for (int i = 0; i < mappingPressed.Length; i++) mappingPressed[i] = false;
            }
            if (lastState != State) {
                if (lastStateChangedInvoked != State) {
                    StateChanged?.Invoke();
                    PlaySound();
                    lastStateChangedInvoked = State;
                }
            }
        }

        protected override void EnabledUpdate(bool AwaitClose) {
            // This assigns the field, so once the element sits under an overlay root it stays in
            // Always mode.
            if (Element.Root.Type == UIRoot.Types.Overlay) activeMode = ActiveModes.Always;
            lastState = State;
            State = States.Normal;
            ClickedThisFrame = false;
            // While awaiting close, or when this root is neither current nor an overlay, the state
            // stays Normal and no events fire.
            if (!AwaitClose)
                if (Element.Root.IsCurrentRootOrOverlay) {
                    // This returns before the StateChanged check and before overridePressA is
                    // cleared, so a forced press waits for a frame with no active command.
                    if (Command.Active) return;
                    if (!cancelOnDrag || !triggeredBeginDrag) {
                        bool anyMappingJustPressed = false;
                        if (mappings != null)
                        for (int i = 0; i < mappings.Count; i++) {
                            if (mappings[i] == UIManagerBase.Actions.None) mappingPressed[i] = false;
                            else if (CanAcceptInput) {
                                    // A fresh press arms the flag. Holding keeps Press, and
                                    // releasing an armed mapping clicks unless repeating handles
                                    // the clicks.
                                    if (this.ActionJustDown(mappings[i], false, true)) {
                                        mappingPressed[i] = true;
                                        anyMappingJustPressed = true;
                                        this.State = States.Press;
                                    }
                                    else if (mappingPressed[i] && this.ActionHeld(mappings[i])) {
                                        this.State = States.Press;
                                    }
                                    else if (mappingPressed[i] && !this.ActionHeld(mappings[i])) {
                                        mappingPressed[i] = false;
                                        if (!canRepeat && !ClickedThisFrame) Clicked?.Invoke();
                                    }

                                }
                                else { mappingPressed[i] = false; State = States.Normal; }
                        }
                        if (specificButton != null) {
                            // A just-down arms the button. It shows Press while held and clicks on
                            // the first frame it is up; the flag is cleared further down, after
                            // this check.
                            if (BaseGame.IsButtonJustDown((Buttons)specificButton)) specificButtonPressed = true;
                            if (specificButtonPressed && BaseGame.IsButtonDown((Buttons)specificButton)) State = States.Press;
                            if (!canRepeat && !ClickedThisFrame && specificButtonPressed) {
                                if (!BaseGame.IsButtonDown((Buttons)specificButton)) { 
                                    Clicked?.Invoke();
                                }
                            }
                        }
                        if (specificKey != null) {
                            if (BaseGame.IsKeyJustDown((Keys)specificKey)) specificKeyPressed = true;
                            if (specificKeyPressed && BaseGame.IsKeyDown((Keys)specificKey)) State = States.Press;
                            // Unlike the button, the key clears its own flag here as soon as it is
                            // up.
                            if (!BaseGame.IsKeyDown((Keys)specificKey)) {
                                if (!canRepeat && !ClickedThisFrame && specificKeyPressed) {
                                    Clicked?.Invoke();
                                }
                                specificKeyPressed = false;
                            }
                        }

                        // Any mode other than Left reads the right button. The values are read
                        // even for None, because mousePressedRaw is used later.
                        bool mouseJustPressed = allowMouseClick == MouseClicks.Left ? BaseGame.mouseInput.MouseLeftButtonJustPressed : BaseGame.mouseInput.MouseRightButtonJustPressed;
                        bool mousePressedRaw = allowMouseClick == MouseClicks.Left ? BaseGame.mouseInput.mouseLeftPressed : BaseGame.mouseInput.mouseRightPressed;
                        if (allowMouseClick != UIFeature_Pressable.MouseClicks.None) {
                            // Presses register only over the element. If the button is released
                            // away from it, no click fires and mousePressed is cleared below,
                            // which cancels the press.
                            if (Element.MouseOver()) {
                                if (mouseJustPressed) {
                                    mousePressed = true;
                                    mouseDownPos = Element.MousePosition.ToVector2();
                                }
                                // A Press from another source is kept. Otherwise the cursor alone
                                // gives Hover.
                                if (State != States.Press) {
                                    if (mousePressed) State = States.Press;
                                    else State = States.Hover;
                                }
                                if (!canRepeat && !ClickedThisFrame && mousePressed) {
                                    if (!mousePressedRaw) {
                                        Clicked?.Invoke();
                                        // The cursor is still over the element after release, so
                                        // it shows Hover.
                                        State = States.Hover;
                                    }
                                }
                            }
                        }

                        if (overridePressA == true) {
                            State = States.Press;
                            overridePressB = true;
                        }
                        // This fires in the first frame where OverridePress was not called, after
                        // one or more frames where it was.
                        if (!canRepeat && !ClickedThisFrame && overridePressA == false && overridePressB == true) {
                            Clicked?.Invoke();
                            overridePressB = false;
                        }

                        // Without the mouse, the element selected by keyboard or gamepad shows
                        // Hover.
                        if (Element.Manager.UsingMouse == false && State == States.Normal && Element.Root.SelectedElement == Element) {
                            State = States.Hover;
                        }

                        if (canRepeat) {
                            // With HeldFrequency 5 the product is -40, clamped to -32. The first
                            // Press frame finds heldFrames at -32 and clicks, and after the
                            // increment heldFrames reaches 5 on the 37th held frame, which gives
                            // the next click, then one every 5 frames.
                            int negativeSubtract = Math.Max(-32, HeldFrequency * -8);
                            if (State == States.Press) {
                                if (heldFrames == negativeSubtract && ClickedThisFrame == false) Clicked?.Invoke();
                                heldFrames++;
                            }
                            else heldFrames = negativeSubtract;
                            if (!ClickedThisFrame && heldFrames > 0) {
                                if (heldFrames % (HeldFrequency) == 0) {
                                    Clicked?.Invoke();
                                }
                            }
                        }

                        // Once the mouse button is up, the press ends unless a mapping was just
                        // pressed this frame.
                        if (!anyMappingJustPressed && !mousePressedRaw) if (mousePressed) mousePressed = false;
                        if (specificButton != null && specificButtonPressed && !BaseGame.IsButtonDown((Buttons)specificButton)) specificButtonPressed = false;

                        if (mousePressed && cancelOnDrag) {
                            // Moving more than 6 units from the down position starts a drag and
                            // cancels the press, so the later release cannot click.
                            if (Vector2.Distance(mouseDownPos, Element.MousePosition.ToVector2()) > 6) {
                                BeginDrag?.Invoke();
                                State = States.Normal;
                                mousePressed = false;
                            }
                        }

                        if (lastState != State) {
                            if (lastStateChangedInvoked != State) {
                                StateChanged?.Invoke();
                                PlaySound();
                                lastStateChangedInvoked = State;
                            }
                        }
                    }
                    // Fires in the first frame of a press from any source, after the state-change
                    // handling.
                    if (State == States.Press && lastState != States.Press) DownClicked?.Invoke();
                    overridePressA = false;
                }

        }

        /// <summary>
        /// Frames between repeated clicks while held. It also sets the initial delay through the
        /// clamped multiplier above.
        /// </summary>
        public int HeldFrequency = 5;
    }
}
