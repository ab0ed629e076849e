/*
 * Runs a stack of modal UI roots plus a separate list of overlay roots, and turns game-specific
 * input codes into shared UI actions. A subclass registers its codes with
 * RegisterGameSpecificMapping and must call EndRegistration before the first Update. Each Update
 * moves and updates every root, removes roots that report ReadyToDestroy, and advances a close
 * handshake in which the top root is asked each frame whether it may close. Roots added while a
 * close is pending are queued and opened once it ends. Draw, DrawOverlays and HDDraw then render
 * the roots from bottom to top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Subclasses provide the key and button bindings, the raw input checks on game-specific codes,
    /// and the shadow nine-slice; everything else in the root stack is handled here.
    /// </summary>
    public abstract class UIManagerBase
    {
        #region properties

        #region managers

        /// <summary>
        /// Set by the constructor, so the most recently constructed manager wins; the static
        /// display-mode properties and RecreateElementListsIfRequired read it and need a manager to
        /// exist.
        /// </summary>
        public static UIManagerBase Instance
        {
            get;
            private set;
        }
        public BaseGame Game;

        #endregion

        #region mappings

        /// <summary>
        /// One action may be registered several times with different game-specific codes;
        /// MappingDown is true if any of them is down, while GetGameSpecificMapping returns only
        /// the first.
        /// </summary>
        public List<KeyValuePair<Actions, int>> Mappings
        {
            get;
            private set;
        }
        /// <summary>
        /// Update throws until EndRegistration sets this.
        /// </summary>
        private bool fullyRegistered;
        public bool UsingMouse
        {
            get;
            set;
        }
        /// <summary>
        /// True only while the mouse is in use and the UI mode setting is not forced to gamepad.
        /// </summary>
        public static bool UsingMouseDisplayMode { get { return Instance.UsingMouse && UserSettings.UIMode != (int)UserSettings.UIModes.Gamepad; } }
        /// <summary>
        /// True when the setting forces gamepad, or when a controller was used last and the setting
        /// does not force keyboard and mouse.
        /// </summary>
        public static bool GamepadDisplayMode { get { return ((BaseGame.LastUsedController && UserSettings.UIMode != (int)UserSettings.UIModes.KBM) || UserSettings.UIMode == (int)UserSettings.UIModes.Gamepad); } }
        /// <summary>
        /// Incremented once per Update and reset by MoveSound, which uses it to throttle the move
        /// sound.
        /// </summary>
        private int framesSinceMoveSound;
        /// <summary>
        /// How many open roots are waiting to be confirmed closing (by UIElementBase.ReadyToClose()
        /// </summary>
        public int AwaitCloseRoots
        {
            get;
            private set;
        }
        /// <summary>
        /// Update counter that drives the sine-based flashers.
        /// </summary>
        private int frames;
        public bool TutorialActive
        {
            get
            {
                return CurrentRoot != null && CurrentRoot.TutorialOverlay;
            }
        }
        /// <summary>
        /// Ramps by 0.05 per Update toward 1 while a tutorial is active and toward 0 otherwise, so
        /// a full fade takes 20 frames.
        /// </summary>
        private float tutorialLerp = 0f;
        /// <summary>
        /// |sin(frames/10)| repeats about every 31 frames (10π) and is scaled by tutorialLerp, so
        /// it fades in and out with the tutorial instead of switching on and off.
        /// </summary>
        public float TutorialFlasher
        {
            get
            {
                return (float)Math.Abs(Math.Sin(frames / 10f)) * tutorialLerp;
            }
        }
        public float GeneralFlasher
        {
            get
            {
                return (float)Math.Abs(Math.Sin(frames / 10f));                
            }
        }
        /// <summary>
        /// The bool result paired with the BaseGame.UpdateFrames value it was computed on, so the
        /// check runs at most once per update frame.
        /// </summary>
        KeyValuePair<bool, int> mouseOverUI_cached;
        public bool MouseOverUI
        {
            get
            {
                if (mouseOverUI_cached.Value != BaseGame.UpdateFrames)
                {
                    mouseOverUI_cached = new KeyValuePair<bool, int>(false, BaseGame.UpdateFrames);
                    // Any open modal root counts as the mouse being over UI, wherever the cursor
                    // is; overlay roots are only hit-tested when no modal root exists.
                    if (roots.Count > 0)
                        mouseOverUI_cached = new KeyValuePair<bool, int>(true, BaseGame.UpdateFrames);
                    else
                    {
                        foreach (UIRoot root in overlayRoots)
                            if (root.MouseOverThisOrChildren())
                            {
                                mouseOverUI_cached = new KeyValuePair<bool, int>(true, BaseGame.UpdateFrames);
                                break;
                            }
                    }
                }

                return mouseOverUI_cached.Key;
            }
        }
        /// <summary>
        /// Returns Blurred, Dimmed, or Off
        /// </summary>
        public Blurer.Modes ShouldBlurGameWorld
        {
            get
            {
                // Takes the highest enum value among roots that are not animating out, so the
                // order of Blurer.Modes decides which root's request wins; with no qualifying
                // roots the result is Off.
                Blurer.Modes high = Blurer.Modes.Off;
                foreach (UIRoot root in roots)
                    if (root.Animation != UIElementBase.Animations.Out)
                        high = (Blurer.Modes)Math.Max((int)high, (int)root.BlurGameWorld);
                return high;
            }
        }

        #endregion

        #region roots

        /// <summary>
        /// Modal stack: index 0 is the bottom and the last element is the current (top) root that
        /// receives close requests.
        /// </summary>
        private List<UIRoot> roots;
        /// <summary>
        /// Overlay roots kept apart from the stack; their list order is also their update and draw
        /// order.
        /// </summary>
        private List<UIRoot> overlayRoots;
        /// <summary>
        /// Roots passed to AddRoot while a close is pending; Update opens them once AwaitCloseRoots
        /// reaches 0.
        /// </summary>
        private List<UIRoot> rootsToAdd;
        /// <summary>
        /// FIFO queue; Update opens one entry per frame, and only when the stack and rootsToAdd are
        /// both empty.
        /// </summary>
        private List<UIRoot> rootsToAddWhenNoRootsActive;
        public List<UIRoot> Roots
        {
            get
            {
                return roots;
            }
        }
        public List<UIRoot> RootsToAddWhenNoRootsActive { get { return rootsToAddWhenNoRootsActive; } }
        public bool RootAlive(UIRoot root)
        {
            return roots.Contains(root);
        }
        public bool OverlayRootAlive(UIRoot root) { return overlayRoots.Contains(root); }
        /// <summary>
        /// Moving the root to the end makes it update and draw after the other overlays.
        /// </summary>
        public void BringOverlayRootToTop(UIRoot root)
        {
            overlayRoots.Remove(root);
            overlayRoots.Add(root);
        }
        /// <summary>
        /// Also counts roots deferred by a pending close, which CurrentRoot alone would miss.
        /// </summary>
        public bool HasCurrentRootOrRootToAdd
        {
            get
            {
                return CurrentRoot != null || rootsToAdd.Count > 0;
            }
        }
        public UIRoot CurrentRoot
        {
            get
            {
                if (roots.Count == 0)
                    return null;
                return roots[roots.Count - 1];
            }
        }
        public UIRoot RootBelow
        {
            get
            {
                if (roots.Count <= 1)
                    return null;
                return roots[roots.Count - 2];
            }
        }
        public UIRoot BottomRoot
        {
            get
            {
                if (roots.Count == 0)
                    return null;
                return roots[0];
            }
        }
        public bool IsUIActive
        {
            get
            {
                return roots.Count > 0;
            }
        }
        /// <summary>
        /// True if any root on the stack pauses time, not only the top one.
        /// </summary>
        public bool IsUIPausingTime
        {
            get
            {
                for (int i = 0; i < roots.Count; i++)
                    if (roots[i].IsPausingTime)
                        return true;
                return false;
            }
        }
        /// <summary>
        /// Hook called by Update when the close handshake removes the last modal root.
        /// </summary>
        protected virtual void AllRootsClosed()
        {
        }

        #endregion

        #endregion

        #region construction

        public UIManagerBase()
        {
            Instance = this;
            Mappings = new List<KeyValuePair<Actions, int>>();
            roots = new List<UIRoot>(4);
            overlayRoots = new List<UIRoot>(4);
            rootsToAdd = new List<UIRoot>();
            rootsToAddWhenNoRootsActive = new List<UIRoot>();

            Game = BaseGame.gameInstance;
        }
        /// <summary>
        /// Unlike AddOverlayRoot, this neither checks for duplicates nor calls Open on the new
        /// root.
        /// </summary>
        public UIRoot AddNewOverlayRoot(UIRoot.OverlayLayers layer = UIRoot.OverlayLayers.Blurred)
        {
            UIRoot root = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Overlay, false, true, UIRoot.SoundSets.Normal);
            root.OverlayLayer = layer;
            overlayRoots.Add(root);
            return root;
        }
        /// <summary>
        /// A root already in the overlay list is ignored, so it is not opened a second time.
        /// </summary>
        public void AddOverlayRoot(UIRoot root)
        {
            
            if (overlayRoots.Contains(root))
                return;

            overlayRoots.Add(root);
            root.Open();
        }
        public void RemoveOverlayRoot(UIRoot root)
        {
            overlayRoots.Remove(root);
        }
        public void AddRoot(UIRoot root, bool andClearPreviousRoots = false)
        {
            // The clear runs before the deferral check, so existing roots are dropped even when
            // the new root is only queued.
            if (andClearPreviousRoots)
                roots.Clear();
            
            // While a close is pending, opening now would put the new root on top of the root
            // being closed and make it the one asked to close, so it is queued instead.
            if (AwaitCloseRoots > 0)
            {
                rootsToAdd.Add(root);
                return;
            }
            
            roots.Add(root);
            CurrentRoot.Open();
        }
        /// <summary>
        /// Needs at least one root: with an empty stack the insert index is -1 and List.Insert
        /// throws. Neither insert method calls Open.
        /// </summary>
        public void InsertRootBelowCurrent(UIRoot root)
        {
            roots.Insert(roots.Count - 1, root);
        }
        public void InsertRootAtBottom(UIRoot root)
        {
            roots.Insert(0, root);
        }
        /// <summary>
        /// The tag is stored on the root before AddRoot, so it is set before Open runs or the root
        /// is queued.
        /// </summary>
        public UIRoot AddNewRoot(bool andClearPreviousRoots = false, bool animateDrop = true, bool delayAnimateDropIfSecondRoot = true, UIRoot.SoundSets soundSet = UIRoot.SoundSets.Normal, string tag = null)
        {
            UIRoot newRoot = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Modal, animateDrop, delayAnimateDropIfSecondRoot, soundSet);
            newRoot.Tag = tag;
            AddRoot(newRoot, andClearPreviousRoots);
            return newRoot;
        }
        /// <summary>
        /// The root is only queued; Update adds it later through AddRoot.
        /// </summary>
        public UIRoot AddNewRootAfterCurrentRootsCleared(bool andClearPreviousRoots = false, bool animateDrop = true, bool delayAnimateDropIfSecondRoot = true, UIRoot.SoundSets soundSet = UIRoot.SoundSets.Normal)
        {
            UIRoot newRoot = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Modal, animateDrop, delayAnimateDropIfSecondRoot, soundSet);
            rootsToAddWhenNoRootsActive.Add(newRoot);
            return newRoot;
        }
        public UIRoot InsertNewRootBelowCurrent(bool animateDrop = true)
        {
            UIRoot newRoot = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Modal, animateDrop, true, UIRoot.SoundSets.Normal);
            InsertRootBelowCurrent(newRoot);
            return newRoot;
        }
        public UIRoot InsertNewRootAtBottom(bool animateDrop = true)
        {
            UIRoot newRoot = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Modal, animateDrop, true, UIRoot.SoundSets.Normal);
            InsertRootAtBottom(newRoot);
            return newRoot;
        }
        /// <summary>
        /// IndexOf gives -1 for a root that is not on the stack, so the new root goes to index 0
        /// (the bottom). Example: stack [A, B], root A gives index 1, so the result is [A, new, B].
        /// </summary>
        public UIRoot InsertRootAbove(UIRoot root, bool animateDrop = true )
        {
            UIRoot newRoot = new UIRoot(BaseGame.gameInstance, UIRoot.Types.Modal, animateDrop, true, UIRoot.SoundSets.Normal);
            int indexOfRoot = roots.IndexOf(root) + 1;
            if (indexOfRoot >= roots.Count)
                roots.Add(newRoot);
            else
                roots.Insert(indexOfRoot, newRoot);
            return newRoot;
        }

        #endregion

        #region closing

        /// <summary>
        /// Hook run by RequestCloseRoot after the pending count is raised and before the top root
        /// is told.
        /// </summary>
        protected virtual void RequestCloseRootB()
        {
        }
        /// <summary>
        /// Empties both lists without calling Close or InvokeAfterClose on any root; queued roots
        /// stay queued and open on the next Update, since the pending count is now 0.
        /// </summary>
        public void ForceClose()
        {
            roots.Clear();
            overlayRoots.Clear();
            AwaitCloseRoots = 0;
        }
        public void RequestCloseRoot()
        {
            RequestCloseRoot(1);
        }
        /// <summary>
        /// Starts the close handshake that Update completes. The top root gets CloseRequested and
        /// the root under it is told it may become current again.
        /// </summary>
        public void RequestCloseRoot(int howManyRoots = 1)
        {
            if (roots.Count == 0)
                return;
            // Math.Max means a smaller request never shortens a larger one already pending;
            // requesting 1 while 3 are pending leaves 3.
            AwaitCloseRoots = Math.Max(AwaitCloseRoots, howManyRoots);
            RequestCloseRootB();
            if (roots.Count > 0)
                roots[roots.Count - 1].CloseRequested();
            if (roots.Count > 1)
                roots[roots.Count - 2].PrepareToReturnFromDeeperRoot();
        }
        /// <summary>
        /// Calling this while the top root plays its close animation only stops further roots from
        /// closing after it.
        /// </summary>
        public void CancelClosingRoots()
        {
            AwaitCloseRoots = 0;
        }
        /// <summary>
        /// int.MaxValue makes Update keep closing roots one per frame until the stack is empty,
        /// where the count is reset to 0.
        /// </summary>
        public void RequestCloseAllRoots()
        {
            RequestCloseRoot(int.MaxValue);
        }

        #endregion

        #region sound

        /// <summary>
        /// Plays only when more than 2 Updates have passed since the last sound, so rapid movement
        /// sounds at most once every 3 frames.
        /// </summary>
        public void MoveSound()
        {
            if (framesSinceMoveSound > 2)
            {
                SoundManager.Play("UI-Move");
                framesSinceMoveSound = 0;
            }
        }

        #endregion

        #region input

        /// <summary>
        /// A storage device that makes it easier to check keyboard input from a branch in the element hierarchy, rather than the entire UI
        /// </summary>
        public class UIManager_Input
        {
            /// <summary>
            /// The root whose AnimationBlockClosingRoot flag suppresses this object's input, and
            /// whose manager provides the mappings.
            /// </summary>
            UIRoot root;
            /// <summary>
            /// Per-action result for the current frame: None, First on the press frame, Loop on
            /// each auto-repeat.
            /// </summary>
            protected Dictionary<Actions, InputType> actions;
            /// <summary>
            /// Countdown to the next repeat for each action; 0 means it was not held this frame.
            /// </summary>
            protected Dictionary<Actions, int> held;
            /// <summary>
            /// Copy of held from the start of the frame, used by ActionReleased to spot a change to
            /// 0.
            /// </summary>
            protected Dictionary<Actions, int> lastHeld;
            protected List<KeyValuePair<Actions, int>> mappingsHeldThisFrame;

            /// <summary>
            /// The mappings must be registered before this runs: Action, ActionReleased and
            /// ActionJustDown index the dictionaries filled here, and an action added later has no
            /// entry.
            /// </summary>
            public UIManager_Input(UIRoot root)
            {
                this.root = root;
                held = new Dictionary<Actions, int>(6);
                lastHeld = new Dictionary<Actions, int>(6);
                actions = new Dictionary<Actions, InputType>(6);
                mappingsHeldThisFrame = new List<KeyValuePair<Actions, int>>();
                foreach (KeyValuePair<Actions, int> pairs in root.Manager.Mappings)
                {
                    // Several mappings can share an action, so each action gets one entry.
                    if (!held.ContainsKey(pairs.Key))
                    {
                        held.Add(pairs.Key, 0);
                        actions.Add(pairs.Key, InputType.None);
                    }
                }
            }
            /// <summary>
            /// Repeat timing in frames: the first repeat comes 20 frames after the press, then one
            /// every 5 frames.
            /// </summary>
            private const int InitialHoldFrames = 20;
            private const int LoopHoldFrames = 5;
            /// <summary>
            /// Should be called once per frame, before the Action queries for that frame.
            /// </summary>
            public void Update()
            {

                foreach (KeyValuePair<Actions, int> pairs in held)
                    lastHeld[pairs.Key] = pairs.Value;

                // While the root's animation blocks closing, every action reads None and every
                // countdown resets; lastHeld keeps last frame's values, so an action held before
                // the block reports ActionReleased on the first blocked frame.
                if (root.AnimationBlockClosingRoot)
                {
                    foreach (KeyValuePair<Actions, int> mapping in root.Manager.Mappings)
                    {
                        actions[mapping.Key] = InputType.None;
                        held[mapping.Key] = 0;
                        actions[mapping.Key] = InputType.None;
                    }
                }
                else
                {
                    mappingsHeldThisFrame.Clear();

                    foreach (KeyValuePair<Actions, int> mapping in root.Manager.Mappings)
                        actions[mapping.Key] = InputType.None;

                    // Trace: press on frame 0 sets 20 and First; holding counts 19…0, and frame 20
                    // reports Loop and resets to 5, so Loop comes again on frame 25, 30, and so
                    // on.
                    foreach (KeyValuePair<Actions, int> mapping in root.Manager.Mappings)
                    {
                        if (root.Manager.JustDown(mapping.Value))
                        {
                            held[mapping.Key] = InitialHoldFrames;
                            actions[mapping.Key] = InputType.First;
                            mappingsHeldThisFrame.Add(mapping);
                        }
                        else if (root.Manager.Down(mapping.Value))
                        {
                            held[mapping.Key]--;
                            if (held[mapping.Key] == 0)
                            {
                                held[mapping.Key] = LoopHoldFrames;
                                actions[mapping.Key] = InputType.Loop;
                            }
                            mappingsHeldThisFrame.Add(mapping);
                        }
                    }

                    // Any action with no mapping down this frame has its countdown zeroed, which
                    // is the state ActionReleased looks for.
                    foreach (KeyValuePair<Actions, InputType> pairs in actions)
                    {
                        bool wasHeldThisFrame = false;
                        foreach (KeyValuePair<Actions, int> mapping in mappingsHeldThisFrame)
                            if (mapping.Key == pairs.Key)
                                wasHeldThisFrame = true;
                        if (!wasHeldThisFrame)
                            held[pairs.Key] = 0;
                    }
                }
            }
            public bool Action(Actions mapping)
            {
                return actions[mapping] != InputType.None;
            }
            /// <summary>
            /// True only on the first frame after a hold ends, when the countdown has just fallen
            /// to 0.
            /// </summary>
            public bool ActionReleased(Actions mapping)
            {
                return held[mapping] == 0 && lastHeld[mapping] > 0;
            }
            /// <summary>
            /// With orClick, a left-click this frame returns true even if the action was not
            /// pressed.
            /// </summary>
            public bool ActionJustDown(Actions mapping, bool orClick = false, bool andRemove = false)
            {
                if (orClick && BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    return true;

                if (actions[mapping] == InputType.First)
                {
                    // Changing First to Loop makes later ActionJustDown calls this frame return
                    // false while Action still returns true.
                    if (andRemove)
                        actions[mapping] = InputType.Loop;
                    return true;
                }

                return false;
            }
            /// <summary>
            /// Reads the device directly through the manager, so unlike the other queries it
            /// ignores the root's animation block and the repeat timing.
            /// </summary>
            public bool ActionHeld(Actions mapping)
            {
                return root.Manager.MappingDown(mapping);
            }
        }
        public abstract Buttons ButtonMapping(Actions action);
        public abstract Keys KeyMapping(Actions action);
        /// <summary>
        /// This input is game specific but each gameIndex will be mapped back to a single handler that makes sense cross game
        /// </summary>
        protected abstract bool JustDown(int gameSpecificMapping);
        /// <summary>
        /// These checks take the integer codes registered in Mappings, not Actions values.
        /// </summary>
        protected abstract bool Down(int gameSpecificMapping);
        protected abstract bool Up(int gameSpecificMapping);
        
        /// <summary>
        /// True if any code registered for the action is down.
        /// </summary>
        private bool MappingDown(Actions action)
        {
            foreach (KeyValuePair<Actions, int> mapping in Mappings)
                if (mapping.Key == action && Down(mapping.Value))
                    return true;
            return false;
        }

        #endregion

        #region misc/other

        public abstract UINineSliceBase GetShadowNineSlice(bool small);
        /// <summary>
        /// Returns the first code registered for the action, or 0 when it has none.
        /// </summary>
        public int GetGameSpecificMapping(Actions mapping)
        {
            foreach (KeyValuePair<Actions, int> pair in Mappings)
                if (pair.Key == mapping)
                    return pair.Value;
            return 0;
        }
        public void RegisterGameSpecificMapping(Actions mapping, int gameSpecificMapping)
        {
            Mappings.Add(new KeyValuePair<Actions, int>(mapping, gameSpecificMapping));
        }
        /// <summary>
        /// Subclasses call this after their last RegisterGameSpecificMapping; until then Update
        /// throws.
        /// </summary>
        protected void EndRegistration()
        {
            fullyRegistered = true;
        }
        /// <summary>
        /// Rebuilds element lists only for modal roots that already built one; overlay roots are
        /// not visited.
        /// </summary>
        public static void RecreateElementListsIfRequired()
        {
            foreach (UIRoot root in Instance.roots)
                if (root.CreatedInitialElementsList)
                    root.CreateElementsList(root);
        }

        #endregion

        #region main loops

        /// <summary>
        /// Static scratch list of removed roots, emptied after each use.
        /// </summary>
        private static List<UIRoot> tempRemoveRoots = new List<UIRoot>();
        public void Update(BaseGame game)
        {
            // Nothing updates while loading runs on another thread.
            if (BaseGame.LoadingOnOtherThread)
                return;
            
            if (!fullyRegistered)
                throw new Exception("Game specific mappings not registered!");

            frames++;

            framesSinceMoveSound++;

            // Directional input (unless text is being typed) or a recent controller switches to
            // non-mouse mode; only real mouse movement switches back, so a still mouse keeps the
            // current mode.
            if (!BaseGame.IsInputtingText && (MappingDown(Actions.Up) || MappingDown(Actions.Down) || MappingDown(Actions.Left) || MappingDown(Actions.Right)))
                UsingMouse = false;
            else
            {
                if (BaseGame.LastUsedController)
                    UsingMouse = false;
                else
                    if (BaseGame.mouseInput.MouseVelocity != Point.Zero)
                    UsingMouse = true;
            }

            tutorialLerp = MathHelper.Clamp(tutorialLerp += (TutorialActive ? .05f : -.05f), 0f, 1f);
            int rootsCount = roots.Count;
            // rootsCount is taken before this loop, so a root appended to the stack during it is
            // not updated or checked until the next frame.
            for (int i = 0; i < rootsCount; i++)
            {
                roots[i].UpdatePosition(true);
                // An auto-closing root that is current skips its Update this frame and starts a
                // one-root close instead.
                if (roots[i].AutoClose && roots[i].IsCurrentRootOrOverlay)
                    RequestCloseRoot();
                else
                    roots[i].Update(game);
                roots[i].PostUpdate();
            }
            bool removeAnyRoots = false;
            for (int i = 0; i < rootsCount; i++)
            {
                if (roots[i].ReadyToDestroy)
                {
                    removeAnyRoots = true;
                    tempRemoveRoots.Add(roots[i]);
                }
            }
            // Roots are removed before InvokeAfterClose runs, so callbacks see the stack without
            // them.
            if (removeAnyRoots)
            {
                roots.RemoveAll(r => r.ReadyToDestroy);
                foreach (UIRoot root in tempRemoveRoots)
                    root.InvokeAfterClose();
                tempRemoveRoots.Clear();
            }
            removeAnyRoots = false;
            foreach (UIRoot overlayRoot in overlayRoots)
            {
                // While any modal root existed at the start of this frame, only overlays flagged
                // to update during modals are updated.
                if (rootsCount == 0 || overlayRoot.UpdateOverlayEvenDuringModal)
                {
                    // A skipped overlay is still checked for ReadyToDestroy below.
                    if (!overlayRoot.DoNotUpdateDuringTransitions || !Renderer.Instance.Transitioning)
                    {
                        overlayRoot.UpdatePosition(true);
                        overlayRoot.Update(game);
                        overlayRoot.PostUpdate();
                    }
                    if (overlayRoot.ReadyToDestroy)
                    {
                        removeAnyRoots = true;
                        tempRemoveRoots.Add(overlayRoot);
                    }
                }
            }
            if (removeAnyRoots)
            {
                overlayRoots.RemoveAll(r => r.ReadyToDestroy);
                foreach (UIRoot root in tempRemoveRoots)
                    root.InvokeAfterClose();
                tempRemoveRoots.Clear();
            }
            // With the stack empty there is nothing left to close, so the count resets and queued
            // roots can be added.
            if (roots.Count == 0)
                AwaitCloseRoots = 0;
            if (AwaitCloseRoots > 0)
            {
                if (CurrentRoot != null)
                {
                    // Only the top root is asked, so at most one root closes per frame; closing
                    // three roots takes at least three frames.
                    switch (CurrentRoot.ReadyToClose())
                    {
                        case UIElementBase.CloseStates.Ready:
                            {
                                // A visible root with a close animation runs it instead of being
                                // removed here; removal then comes later through the
                                // ReadyToDestroy check above.
                                if (CurrentRoot.Visible && CurrentRoot.CloseAnimation != UIRoot.AnimationTypes.None)
                                {
                                    CurrentRoot.RunCloseAnimation();
                                }
                                else
                                {
                                    // The root is removed before Close so the root below is
                                    // already current when it gets ReturnFromDeeperRoot.
                                    UIRoot currentRootAtStart = CurrentRoot;
                                    roots.Remove(CurrentRoot);
                                    currentRootAtStart.Close();
                                    if (roots.Count == 0)
                                        AllRootsClosed();
                                    else
                                        CurrentRoot.ReturnFromDeeperRoot();
                                    if (roots.Count > 0)
                                    {
                                        AwaitCloseRoots = Math.Max(0, AwaitCloseRoots - 1);
                                    }
                                    else
                                        AwaitCloseRoots = 0;
                                    currentRootAtStart.InvokeAfterClose();
                                }
                            }
                            break;
                        // A root that refuses to close cancels the whole request, including any
                        // roots below it that were due to close.
                        case UIElementBase.CloseStates.BlockClosing:
                            {
                                AwaitCloseRoots = 0;
                            }
                            break;
                        case UIElementBase.CloseStates.WaitForAnimation:
                            {
                                //wait
                            }
                            break;
                    }
                }
            }

            // Queued roots open in queue order, each becoming current before Open is called.
            if (AwaitCloseRoots == 0)
            {
                if (rootsToAdd.Count > 0)
                {
                    foreach (UIRoot root in rootsToAdd)
                    {
                        roots.Add(root);
                        CurrentRoot.Open();
                    }
                    rootsToAdd.Clear();
                }
            }
            // Only one deferred root per frame, so a queue of two opens the second after the first
            // has closed.
            if (rootsToAdd.Count == 0 && roots.Count == 0 && rootsToAddWhenNoRootsActive.Count > 0)
            {
                AddRoot(rootsToAddWhenNoRootsActive[0]);
                rootsToAddWhenNoRootsActive.RemoveAt(0);
            }

            // Only the top root gets true; every overlay gets true.
            foreach (UIRoot root in roots)
                root?.UpdateRoot(root == roots.Last());
            foreach (UIRoot root in overlayRoots)
                root.UpdateRoot(true);
        }
        /// <summary>
        /// Moves 40% of the remaining distance per call (scaled by multiplier), e.g. 0 toward 100
        /// gives 40, 64, 78.4, approaching the target without reaching it.
        /// </summary>
        public static Vector2 Move(Vector2 from, Vector2 to, float multiplier = 1f)
        {
            return from + ((to - from) * (.4f * multiplier));
        }

        /// <summary>
        /// Returns whether any root was drawn, so a caller can tell if the layer was empty.
        /// </summary>
        public bool DrawOverlays(BaseGame game, UIRoot.OverlayLayers layer)
        {
            bool drawnAnything = false;
            if (BaseGame.LoadingOnOtherThread)
                return false;
            
            // Each root draws Normal then Late, then queued label text is flushed so that root's
            // text sits above it and below the next root.
            foreach (UIRoot root in overlayRoots)
            {
                if (root.OverlayLayer == layer)
                {
                    root?.DrawRoot(UIElementBase.DrawModes.Normal);
                    root?.DrawRoot(UIElementBase.DrawModes.Late);
                    UILabel.RenderQueuedText(game, UILabel.TextLayer.AfterUI, true, Color.White);
                    drawnAnything = true;
                }
            }
            // Modal roots on the Blurred main layer are drawn with the Blurred overlay pass, after
            // the overlays of that layer.
            if (layer == UIRoot.OverlayLayers.Blurred)
                foreach (UIRoot root in roots)
                    if (root.MainLayer == UIRoot.MainLayers.Blurred)
                    {
                        root?.DrawRoot(UIElementBase.DrawModes.Normal);
                        root?.DrawRoot(UIElementBase.DrawModes.Late);
                        UILabel.RenderQueuedText(game, UILabel.TextLayer.AfterUI, true, Color.White);
                        drawnAnything = true;
                    }

            return drawnAnything;
        }

        /// <summary>
        /// Draws modal roots on the Normal main layer from bottom to top, so the current root ends
        /// up on top.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (BaseGame.LoadingOnOtherThread)
                return;

            foreach (UIRoot root in roots)
            {
                if (root.MainLayer == UIRoot.MainLayers.Normal)
                {
                    root?.DrawRoot(UIElementBase.DrawModes.Normal);
                    root?.DrawRoot(UIElementBase.DrawModes.Late);
                    UILabel.RenderQueuedText(game, UILabel.TextLayer.AfterUI, true, Color.White);
                }
            }
        }
        /// <summary>
        /// Unlike Draw, this covers every modal root regardless of its main layer, and no overlay
        /// roots.
        /// </summary>
        public void HDDraw()
        {
            if (BaseGame.LoadingOnOtherThread)
                return;

            foreach (UIRoot root in roots)
            {
                root.DrawHDRoot();
            }
        }

        #endregion

        #region types

        /// <summary>
        /// Shared actions that the game-specific codes map onto.
        /// </summary>
        public enum Actions
        {
            None,
            Up,
            Down,
            Left,
            Right,
            Accept,
            Alt1,
            Cancel,
            Alt2,
            Help,
            TabPrev,
            TabNext,
            SecondaryTabPrev,
            SecondaryTabNext
        }
        /// <summary>
        /// Per-frame input state set by UIManager_Input.Update.
        /// </summary>
        public enum InputType
        {
            None,
            First,
            Loop
        }

        #endregion
    }
}
