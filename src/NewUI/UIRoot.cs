/*
 * A top-level UI container kept on the manager's stack, either Modal (it owns selection and
 * arrow-key navigation) or Overlay. Each Update call raises the first-frame event, handles closing
 * after a set frame count, reads input, fixes the size to 640 by 360, rebuilds the flat
 * AllElements list, and makes sure something is selected. For the root that owns input, it then
 * handles cancel-to-close and directional Scroll. After that it places the cursor, reacts to
 * clicks outside the root and lays out the central bottom control hints. Selection changes go
 * through the SelectedElement setter into ForceSelectElement, which runs the deselect and select
 * actions and raises SelectedNewElement. Open should be called when the root is first activated,
 * so the list exists before the first element is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewUI {
    public class UIRoot : UIElementBase {
        #region Enums

        /// <summary>
        /// Overlay roots ignore SelectedElement assignments and SelectFirstElement, and they own
        /// input only while the manager has no current root. Only Modal roots get directional
        /// scrolling and automatic first-element selection in Update.
        /// </summary>
        public enum Types {
            Modal,
            Overlay
        }
        public enum MainLayers {
            Normal,
            Blurred
        }
        public enum OverlayLayers {
            Blurred,
            AboveBlurred,
            AboveRoots
        }
        /// <summary>
        /// Read through CloseOnCancel in Update: releasing Cancel requests closing this root
        /// (Close) or every root (CloseAll). DoNoClose leaves Cancel to other handlers.
        /// </summary>
        public enum CloseStyles {
            DoNoClose,
            Close,
            CloseAll
        }
        public enum SoundSets {
            Normal,
            Stone
        }
        /// <summary>
        /// Checked in Update after TestForClicksOutside. ClickedOutside fires for every value
        /// except None; Shake shakes horizontally, CloseAll closes every root, and Close reaches
        /// the final else and closes one root.
        /// </summary>
        public enum ClickOutsideActions {
            None,
            Shake,
            Close,
            CloseAll
        }
        /// <summary>
        /// Works as a two-step handshake: RedetectMouseOvers sets Requested, the next PostUpdate
        /// turns it into Active so RedetectMouseOver reads true, and the PostUpdate after that
        /// resets it to None.
        /// </summary>
        enum RedetectMouseOversValues {
            None,
            Requested,
            Active
        }
        /// <summary>
        /// The four true corners stack their hints vertically. CentralBottom hints are instead laid
        /// out as a centred horizontal row by UpdateCentralBottomControlHints.
        /// </summary>
        public enum Corners {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            CentralBottom
        }

        #endregion

        #region Values

        bool doNotUpdateDuringTransitions;
        RedetectMouseOversValues redetectMouseOver;
        SoundSets soundSet;
        /// <summary>
        /// 0 means full brightness and 1 means fully grayed. UpdateRoot moves the value and
        /// DrawColor reads it.
        /// </summary>
        float fadeOutLerp;
        bool isPausingTime = true;
        /// <summary>
        /// Created lazily by the first AddCornerControlHint, so until then it is null and readers
        /// use null-conditional access.
        /// </summary>
        Dictionary<Corners, List<UIControlHintBase>> cornerControlHints;
        bool dimLowerRoots = true;
        /// <summary>
        /// Backing field for SelectedElement. Only ForceSelectElement writes it, and that path
        /// skips the overlay and pending-close checks of the setter.
        /// </summary>
        UIElementBase selected;
        bool runHDDraw = false;
        UIManagerBase.UIManager_Input input;
        public bool DoNotUpdateDuringTransitions { get { return doNotUpdateDuringTransitions; } set { doNotUpdateDuringTransitions = value; } }
        public bool RunHDDraw { get { return runHDDraw; } set { runHDDraw = value; } }
        public OverlayLayers OverlayLayer { get; set; }
        public MainLayers MainLayer { get; set; }
        public bool UpdateOverlayEvenDuringModal { get; set; }
        public bool AllowInWorldDialogue { get; set; }
        public bool ScrollCameraToPlayer { get; set; }
        public bool RedetectMouseOver { get { return redetectMouseOver == RedetectMouseOversValues.Active; } }
        public bool HideMainOverlay { get; set; }
        public bool TutorialOverlay { get; set; }
        public bool AutoClose { get; set; }
        public Types Type { get; private set; }
        /// <summary>
        /// A string to identify the role of the root on the stack.
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// The root will automatically close after this many frames. Any number less than 1 is ignored.
        /// </summary>
        public int CloseAfterFrames { get; set; }
        /// <summary>
        /// Closes the root after the given number of frames from now.
        /// </summary>
        public void SetCloseAfterFrames(int frameFromNow) {
            // Turns a relative count into an absolute one. With Frames at 120 and frameFromNow 30,
            // CloseAfterFrames becomes 150, and Update starts closing once Frames reaches 150.
            CloseAfterFrames = Frames + frameFromNow;
        }
        /// <summary>
        /// Always do a full smart search scroll to the next element. This makes re-positioning of cursor less jarring during scrolling.
        /// </summary>
        public bool AlwaysLenientScrollToElement { get; set; }
        /// <summary>
        /// Raised at the top of Update while Frames is still 0.
        /// </summary>
        public event Action OnFirstUpdate;
        /// <summary>
        /// Called after the animation finishes.
        /// </summary>
        public event Action AfterClose;
        /// <summary>
        /// Lets code outside the class raise AfterClose, since a C# event can only be invoked from
        /// inside its declaring class.
        /// </summary>
        public void InvokeAfterClose() {
            AfterClose?.Invoke();
        }
        /// <summary>
        /// Incremented only at the very end of Update. An early return there (auto-destroy or a
        /// blocked scroll direction) leaves it unchanged for that call.
        /// </summary>
        public int Frames { get; private set; }
        /// <summary>
        /// Written into each central bottom hint's Offset.Y on every layout pass, replacing the -8
        /// set in AddCornerControlHint.
        /// </summary>
        public int CentralBottomControlHintOffset { get; set; }
        /// <summary>
        /// Pixel gap between neighbouring central bottom hints. It is added after every hint width
        /// and then removed once, so no gap trails the last hint.
        /// </summary>
        public int CentralBottomControlHintSpread { get; set; } = 2;
        public UIElementBase CentralBottomControlHintParent { get; set;}

        #endregion
        #region Quick Element Access

        /// <summary>
        /// UpdateRoot reads this from the manager's current root, not from the root being faded.
        /// While that value is true, inactive roots below darken; while it is false, they brighten
        /// back.
        /// </summary>
        public bool DimLowerRoots { get { return dimLowerRoots; } set { dimLowerRoots = value; } }
        public Blurer.Modes BlurGameWorld = Blurer.Modes.Normal;
        public bool IsPausingTime { get { return isPausingTime; } set { isPausingTime = value; } }
        /// <summary>
        /// Per-call step of fadeOutLerp. At 0.075, going from 0 to 1 takes 14 UpdateRoot calls: 13
        /// steps reach 0.975 and the 14th clamps to 1.
        /// </summary>
        public float FadeBackgroundSpeed { get; set; } = 0.075f;
        /// <summary>
        /// The setter does nothing for overlays, for the already selected element, and while the
        /// manager has roots waiting to close. Otherwise it selects without snapping, so the cursor
        /// animates to the new element.
        /// </summary>
        public UIElementBase SelectedElement {
            get { return selected; }
            set {
                if (Type == Types.Overlay) return;
                if (selected != value && Manager.AwaitCloseRoots == 0) {
                    ForceSelectElement(value, false);
                }
            }
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when this root is the manager's
        /// current root, or when it is an overlay and no current root exists.
        /// </summary>
        public bool IsCurrentRootOrOverlay {
            get { return Manager.CurrentRoot == null && Type == Types.Overlay || Manager.CurrentRoot == this; }
        }
        public ClickOutsideActions ClickOutsideAction { get; set; } = ClickOutsideActions.None;
        /// <summary>
        /// Call only once, adds listeners that close the root on accept or cancel.
        /// </summary>
        public void CloseOnAnyInput() {
            // Accept closes on DownClicked while Cancel closes on Clicked. Both ignore input while
            // Root is still animating, so a press during the drop-in does not close it.
            var feature1 = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Accept), true) as UIFeature_Pressable;
            feature1.DownClicked += () => { if (Root.Animation == Animations.None) Manager.RequestCloseRoot(); };

            var feature2 = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Cancel), true) as UIFeature_Pressable;
            feature2.Clicked += () => { if (Root.Animation == Animations.None) Manager.RequestCloseRoot(); };
        }
        public event Action ClickedOutside;
        public event Action OnCloseRequested;

        #endregion
        #region Values

        public UIFeature_Cursor Cursor { get; private set; }
        public List<UIElementBase> AllElements { get; private set; }
        public bool CreatedInitialElementsList { get; private set; }
        public CloseStyles CloseOnCancel { get; set; } = CloseStyles.DoNoClose;
        public event Action SelectedNewElement;

        #endregion

        /// <summary>
        /// The base gets a null parent and an empty rectangle, and SetSize then fixes the offset to
        /// 640 by 360. The Stone sound set picks the _Stone variants of the open and close sounds.
        /// </summary>
        public UIRoot(BaseGame game, Types type = Types.Modal, bool animateDrop = true, bool delayAnimateDropIfSecondRoot = true, SoundSets soundSet = SoundSets.Normal) : base(null, Rectangle.Empty) {
            this.game = game;
            Type = type;
            this.soundSet = soundSet;
            Cursor = AddFeature(new UIFeature_Cursor(this), true) as UIFeature_Cursor;
            AllElements = new List<UIElementBase>(16);
            CloseAnimation = AnimationTypes.Drop;
            CloseSound = soundSet == SoundSets.Stone ? "UI_Root_Close_Stone" : "UI_Root_Close";
            input = new UIManagerBase.UIManager_Input(this);

            SetSize();
            if (animateDrop) {
                AnimateRootDrop(delayAnimateDropIfSecondRoot);
            }
        }
        /// <summary>
        /// Drops in, usually called by the constructor when the menu pops up. Can be also called again if another root was on top and then closed.
        /// </summary>
        /// <param name="delayAnimateDropIfSecondRoot">Delays the animation and the sound if the root is not the first one.</param>
        public void AnimateRootDrop(bool delayAnimateDropIfSecondRoot = true) {
            int delay = 0;
            // When another root is already current, delay is 8. The sound gets delayStart 8 while
            // AnimateIn receives 16.
            if (Manager.CurrentRoot != null && delayAnimateDropIfSecondRoot) delay = 4 * 2;
            AnimateIn(AnimationTypes.BounceDrop, 2f, 1f, delay * 2, false);
            SoundManager.Play(soundSet == SoundSets.Stone ? "UI_Root_Open_Stone" : "UI_Root_Open", delayStart: delay);
        }
        /// <summary>
        /// As the root is first activated, maps all elements and selects the first element.
        /// </summary>
        public void Open() {
            // The list must be built first because SelectFirstElement walks AllElements. A
            // selection made before Open is kept.
            CreateElementsList(this);
            if (selected == null) SelectFirstElement();
            foreach (var element in children) element.OnOpen();
        }
        /// <summary>
        /// Updates the amount of darkening based on if the root is active.
        /// </summary>
        public void UpdateRoot(bool active) {
            // Active roots fade toward 0. Inactive ones move toward 1 or back toward 0 depending
            // on the current root's DimLowerRoots, so the inactive branch relies on
            // Manager.CurrentRoot being set. Example: inactive and dimming, four calls from 0 give
            // 0.3.
            if (active) fadeOutLerp = MathHelper.Clamp(fadeOutLerp - FadeBackgroundSpeed, 0, 1);
            else fadeOutLerp = MathHelper.Clamp(fadeOutLerp + (Manager.CurrentRoot.DimLowerRoots ? FadeBackgroundSpeed : -FadeBackgroundSpeed), 0, 1);
        }
        /// <summary>
        /// Returns the current root and its children's color on draw
        /// </summary>
        public Color DrawColor() {
            // SmoothStep eases both ends. At fadeOutLerp 0 the tint is pure White; at 0.5
            // SmoothStep returns 0.5, giving a colour halfway between White and Gray.
            return Color.Lerp(Color.White, Color.Gray, MathHelper.SmoothStep(0, 1, fadeOutLerp));
        }
        public void DrawRoot(DrawModes mode) {
            // game comes from the constructor. Without it nothing is drawn.
            if (game == null) return;
            Draw(game, null, DrawColor(), mode);
        }
        public void DrawHDRoot() {
            // Opt-in through RunHDDraw. It opens and closes its own Begin/End pair on the static
            // sprite batch with LinearClamp sampling, so it must not run while that batch is
            // already begun.
            if (runHDDraw) {
                Renderer.StaticSpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, null, Microsoft.Xna.Framework.Graphics.SamplerState.LinearClamp, null, null, null);
                HDDraw();
                Renderer.StaticSpriteBatch.End();
            }
        }
        /// <summary>
        /// Recursively loop through all elements and generates a flat list, if the element after creation has not been initialized (InitAfterCreated), runs InitAfterHierachyCreated once.
        /// </summary>
        /// <param name="parent">Always start with the root, will call itself on all children.</param>
        public void CreateElementsList(UIElementBase parent) {
            // Each element's InitAfterHierachyCreated runs once, guarded by its flag. It runs
            // before the children loop, so children it adds are listed in the same pass.
            if (!parent.InitAfterCreated) {
                parent.InitAfterCreated = true;
                parent.InitAfterHierachyCreated();
            }

            // Clearing happens only at the top call; the recursive calls append. The result is
            // depth-first pre-order and does not contain the root itself.
            if (parent == this) {
                AllElements.Clear();
            }

            foreach (var element in parent.children) {
                AllElements.Add(element);
                CreateElementsList(element);
            }

            // Set at every level of the recursion, not only when the top call finishes.
            CreatedInitialElementsList = true;
        }

        public void ClearCornerControlHints() {
            cornerControlHints?.Clear();
        }
        public void AddCornerControlHint(Corners corner, UIControlHintBase controlHint) {
            if (cornerControlHints == null) cornerControlHints = new Dictionary<Corners, List<UIControlHintBase>>();
            if (!cornerControlHints.ContainsKey(corner)) cornerControlHints.Add(corner, new List<UIControlHintBase>(4));
            // index is the hint's position within its own corner and drives the stacking, 26
            // pixels per hint. For example, the third TopRight hint (index 2) gets (-8, 60), and
            // the second BottomLeft hint gets (8, -34) because bottom corners stack upward.
            var index = cornerControlHints[corner].Count;
            cornerControlHints[corner].Add(controlHint);
            switch (corner) {
                case Corners.TopLeft:
                    controlHint.Align(Aligns.TL);
                    controlHint.Offset.Location = new Point(8, 8 + index * 26);
                    break;
                case Corners.TopRight:
                    controlHint.Align(Aligns.TR);
                    controlHint.Offset.Location = new Point(-8, 8 + index * 26);
                    break;
                case Corners.BottomLeft:
                    controlHint.Align(Aligns.BL);
                    controlHint.Offset.Location = new Point(8, -8 + index * -26);
                    break;
                case Corners.BottomRight:
                    controlHint.Align(Aligns.BR);
                    controlHint.Offset.Location = new Point(-8, -8 + index * -26);
                    break;
                // CentralBottom ignores index here. The whole row is relaid out right away, and
                // Update repeats that layout every frame.
                case Corners.CentralBottom:
                    controlHint.Align(Aligns.BL);
                    controlHint.Offset.Location = new Point(0, -8);
                    controlHint.IgnoreParentPosition = false;
                    UpdateCentralBottomControlHints();
                    break;
            }
        }
        /// <summary>
        /// First gives every central hint the largest text width, refreshing sprites only where the
        /// width changed, so all hints are equally wide. It then centres the row. Example: three
        /// 50-wide hints with spread 2 give a total of 3 × 52 − 2 = 154; with a width of 640 they
        /// start at X 243, 295 and 347.
        /// </summary>
        void UpdateCentralBottomControlHints() {
            if (cornerControlHints?.ContainsKey(Corners.CentralBottom) != true) return;

            var maxTextWidth = 0;
            foreach (var hint in cornerControlHints[Corners.CentralBottom]) maxTextWidth = Math.Max(maxTextWidth, hint.TextWidth);
            foreach (var hint in cornerControlHints[Corners.CentralBottom]) if (hint.SetMinimumTextWidth(maxTextWidth)) hint.UpdateSprites();

            // get width of all hints and update:
            var totalWidth = 0;
            foreach (var hint in cornerControlHints[Corners.CentralBottom]) {
                totalWidth += hint.Width + CentralBottomControlHintSpread;
            }
            totalWidth -= CentralBottomControlHintSpread;

            var index = 0;
            for (int i = 0; i < cornerControlHints[Corners.CentralBottom].Count; i++) {
                // Holds the offset before the two assignments, so UpdatePosition(true) runs only
                // for hints that actually moved.
                var oldOffset = cornerControlHints[Corners.CentralBottom][i].Offset;
                cornerControlHints[Corners.CentralBottom][i].Offset.X = Root.Offset.Width / 2 - totalWidth / 2 + index;
                cornerControlHints[Corners.CentralBottom][i].Offset.Y = CentralBottomControlHintOffset;
                index += cornerControlHints[Corners.CentralBottom][i].Width + CentralBottomControlHintSpread;
                if (oldOffset != cornerControlHints[Corners.CentralBottom][i].Offset) cornerControlHints[Corners.CentralBottom][i].UpdatePosition(true);
            }

        }

        /// <summary>
        /// Updates all the width auto sized rectangles.
        /// </summary>
        public void UpdateAutoSizes() {
            // The list is rebuilt first, so nine-slices added since the last update are included.
            CreateElementsList(this);
            foreach (var element in AllElements) {
                if (element is UINineSliceBase) (element as UINineSliceBase).UpdateAutoSize();
            }
        }
        public void Unselect() {
            SelectedElement = null;
        }
        /// <summary>
        /// Selects the element defined as the first in the root's children list. Use if the root doesn't do any custom element selection itself.
        /// </summary>
        public void SelectFirstElement() {
            // Picks the first selectable element in depth-first order and snaps the cursor there.
            // Selection is cleared beforehand, so it stays null if nothing is selectable; both
            // writes go through the setter and do nothing while closes are pending.
            if (Type == Types.Overlay) return;
            SelectedElement = null;
            foreach (var element in AllElements) if (element.Selectable) {
                SelectedElement = element;
                Cursor.SnapNext();
                break;
            }
        }
        public void Select(UIElementBase element) {
            SelectedElement = element;
        }
        public void CloseRequested() {
            OnCloseRequested?.Invoke();
        }
        public void RedetectMouseOvers() {
            redetectMouseOver = RedetectMouseOversValues.Requested;
        }
        public void SelectElement(UIElementBase element) {
            SelectedElement = element;
        }
        /// <summary>
        /// Select element and possibly immediately move the cursor there without an extended movement animation.
        /// </summary>
        public void ForceSelectElement(UIElementBase element, bool snap = false) {
            // Unlike the setter, this also runs for overlays, for pending closes and for
            // reselecting the same element, and it raises SelectedNewElement even when element is
            // null.
            selected?.DeselectAction();
            selected = element;
            selected?.SelectAction();

            SelectedNewElement?.Invoke();

            if (snap) Cursor.SnapNext();
        }
        /// <summary>
        /// The generic parameter named Type hides the Type property inside this method. The match
        /// is on the exact runtime type, so subclasses are not found.
        /// </summary>
        public UIElementBase FindElementOfType<Type>() {
            foreach (var element in AllElements) if (element.GetType() == typeof(Type)) return element;
            return null;
        }
        protected override void Update() {
            // first frame checking:
            if (Frames == 0) OnFirstUpdate?.Invoke();

            // Automatic closing:
            if (CloseAfterFrames > 0 && Frames >= CloseAfterFrames) {
                // Once the frame limit is reached, an invisible root is destroyed and the rest of
                // Update is skipped. Otherwise the close animation is started, only if it is not
                // already playing out.
                if (!Visible) {
                    Destroy();
                    return;
                }
                if (Animation != Animations.Out) RunCloseAnimation();
            }

            // Input must be refreshed before any of the action queries below.
            input.Update();

            // Size and element list are refreshed every frame, so elements added or removed since
            // the last frame are seen by selection and scrolling, and outside changes to the
            // root's offset do not last.
            SetSize();
            CreateElementsList(this);

            // if root is modal: select element
            if (Type == Types.Modal && SelectedElement == null) SelectFirstElement();

            // A selection that became hidden, or disabled without selection, is replaced by the
            // selectable element nearest the cursor.
            if (SelectedElement?.Visible == false || SelectedElement?.Disabled == DisabledValues.DisabledNoSelection) SelectItemClosestToCursor();

            // Controls if root is input owner
            if (IsCurrentRootOrOverlay) {
                // Actions:
                if (CloseOnCancel == CloseStyles.Close && input.ActionReleased(UIManagerBase.Actions.Cancel)) Manager.RequestCloseRoot();
                if (CloseOnCancel == CloseStyles.CloseAll && input.ActionReleased(UIManagerBase.Actions.Cancel)) Manager.RequestCloseAllRoots();
                if (Type == Types.Modal) {
                    // If the selected element blocks a direction, its block function runs and
                    // Update returns at once. Cursor positioning, click-outside handling, hint
                    // layout and the Frames increment are then skipped for this call. Directions
                    // that are not blocked can each scroll in the same frame.
                    if (input.Action(UIManagerBase.Actions.Left)) {
                        if (selected?.ScrollBlocks[Directions.Left] == true) {
                            selected.CallBlockScrollFunction(Directions.Left);
                            return;
                        }
                        Scroll(new Point(-1, 0));
                    }
                    if (input.Action(UIManagerBase.Actions.Right)) {
                        if (selected?.ScrollBlocks[Directions.Right] == true) {
                            selected.CallBlockScrollFunction(Directions.Right);
                            return;
                        }
                        Scroll(new Point(1, 0));
                    }
                    if (input.Action(UIManagerBase.Actions.Up)) {
                        if (selected?.ScrollBlocks[Directions.Up] == true) {
                            selected.CallBlockScrollFunction(Directions.Up);
                            return;
                        }
                        Scroll(new Point(0, -1));
                    }
                    if (input.Action(UIManagerBase.Actions.Down)) {
                        if (selected?.ScrollBlocks[Directions.Down] == true) {
                            selected.CallBlockScrollFunction(Directions.Down);
                            return;
                        }
                        Scroll(new Point(0, 1));
                    }
                }
            }

            // others:
            if (SelectedElement != null) SelectedElement.PositionCursor(Cursor);
            else Cursor.Hide();

            // ClickedOutside is raised before the action, so listeners run even when the action
            // closes the root.
            if (ClickOutsideAction != ClickOutsideActions.None && TestForClicksOutside()) {
                ClickedOutside?.Invoke();
                if (ClickOutsideAction == ClickOutsideActions.Shake) Shake(1, ShakeModes.HorizontalShake);
                else if (ClickOutsideAction == ClickOutsideActions.CloseAll) Manager.RequestCloseAllRoots();
                else Manager.RequestCloseRoot();
            }

            UpdateCentralBottomControlHints();

            Frames++;
        }
        bool TestForClicksOutside() {
            // Clicks outside never count in gamepad mode or while the root is animating.
            // MouseLeftButtonJustPressed is also false whenever this root does not own input.
            if (UserSettings.UIMode == (int)UserSettings.UIModes.Gamepad) return false;
            if (Root.Animation != Animations.None) return false;
            if (MouseLeftButtonJustPressed) return !MouseOverThisOrChildren(true);
            return false;
        }
        public void PostUpdate() {
            // Needs exactly one call per frame after updates, or the redetect handshake will not
            // advance.
            if (redetectMouseOver == RedetectMouseOversValues.Requested) redetectMouseOver = RedetectMouseOversValues.Active;
            else if (redetectMouseOver == RedetectMouseOversValues.Active) redetectMouseOver = RedetectMouseOversValues.None;
        }

        public void OffsetCursorForScrolling(Vector2 amount) {
            Cursor.OffsetForScrolling(amount);
        }
        /// <summary>
        /// The classic scrolling function, goes to the closest element in the given direction while favouring more centered elements.
        /// </summary>
        public void Scroll(Point direction) {
            float closestDistance = float.MaxValue;
            UIElementBase target = null;
            Manager.UsingMouse = false;

            // Pass 0 is strict and pass 1 is lenient; AlwaysLenientScrollToElement starts at the
            // lenient pass. Because of the break below, the lenient pass runs only when the strict
            // one found nothing.
            for (int j = AlwaysLenientScrollToElement ? 1 : 0; j < 2; j++) { // if the first round of calculation fails, will run a less pedantic search
                bool lenientSearch = j == 1;

                foreach (var element in AllElements) {
                    if (!element.Selectable) continue;
                    if (element == SelectedElement) continue; // don't match itself

                    // Lies in the direction
                    if (direction.X < 0 && element.Position.Left >= SelectedElement.Position.Left) continue;
                    if (direction.X > 0 && element.Position.Right <= SelectedElement.Position.Right) continue;
                    if (direction.Y < 0 && element.Position.Top >= SelectedElement.Position.Top) continue;
                    if (direction.Y > 0 && element.Position.Bottom <= SelectedElement.Position.Bottom) continue;
                    if (!lenientSearch) {
                        // The strict pass keeps a 45-degree cone. From a centre at (100,100)
                        // moving right, (160,150) passes (50 ≤ 60) but (160,170) is rejected.
                        if (direction.X != 0 && Math.Abs(SelectedElement.Position.Center.Y - element.Position.Center.Y) > Math.Abs(SelectedElement.Position.Center.X - element.Position.Center.X)) continue;
                        if (direction.Y != 0 && Math.Abs(SelectedElement.Position.Center.X - element.Position.Center.X) > Math.Abs(SelectedElement.Position.Center.Y - element.Position.Center.Y)) continue;
                    }

                    // Is on screen
                    if (element.Position.Right < 0) continue;
                    if (element.Position.Left > Renderer.RenderSize.X / 2) continue;
                    if (element.Position.Bottom < 0) continue;
                    if (element.Position.Top > Renderer.RenderSize.Y / 2) continue;

                    // Closest element to direction
                    // Distance check that can also take into account angle
                    float distance = 0;
                    // The penalty scales the cross-axis gap between the element and the cursor
                    // rectangle by their centre distance. Example: a gap of 20 at distance 100
                    // adds 40, scoring 140, so an aligned element at distance 120 scoring 120
                    // wins. The lenient pass zeroes the penalty and ranks by plain distance.
                    if (direction.X != 0) distance = Math.Abs(element.Position.Y - Cursor.Rect.Y) * Vector2.Distance(element.Position.Center.ToVector2(), Cursor.Rect.Center.ToVector2()) * 0.02f;
                    if (direction.Y != 0) distance = Math.Abs(element.Position.X - Cursor.Rect.X) * Vector2.Distance(element.Position.Center.ToVector2(), Cursor.Rect.Center.ToVector2()) * 0.02f;
                    if (lenientSearch) distance *= 0;

                    float distance2 = Vector2.Distance(Cursor.Rect.Center.ToVector2(), element.Position.Center.ToVector2());
                    if (distance2 + distance < closestDistance) {
                        target = element;
                        closestDistance = distance2 + distance;
                    }
                }
                if (target != null) {
                    break;
                }
            }
            if (target != null) {
                // The move sound plays only when the selection actually changes.
                if (SelectedElement != target) Manager.MoveSound();
                SelectedElement = target;
            }
            else {
                // With no target, each element in list order is told which direction failed,
                // stopping at the first whose FailedScroll returns true.
                foreach (var element in AllElements) {
                    if (element.FailedScroll(direction)) {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Select the element with the lowest linear distance to the cursor.
        /// </summary>
        public void SelectItemClosestToCursor(bool mustBeEnabled = false) {
            SelectItemClosestTo(Cursor.Rect.Center, mustBeEnabled);
        }
        /// <summary>
        /// Select the element with the lowest linear distance to the given position.
        /// </summary>
        public void SelectItemClosestTo(Point location, bool mustBeEnabled = false) {
            // The list is rebuilt first, and elements marked ReadyToDestroy are skipped. With
            // mustBeEnabled, only fully enabled elements count. Ties keep the earlier element, and
            // if nothing qualifies the selection becomes null through the setter.
            CreateElementsList(this);
            UIElementBase target = null;
            float closestDistance = float.MaxValue;

            foreach (var element in AllElements) {
                if (!element.Selectable) continue;
                if (element.ReadyToDestroy) continue;
                if (mustBeEnabled && element.Disabled != DisabledValues.NotDisabled) continue;
                var distance = Vector2.Distance(element.Position.Center.ToVector2(), location.ToVector2());
                if (target == null || distance < closestDistance) {
                    target = element;
                    closestDistance = distance;
                }
            }
            SelectedElement = target;
        }
        void SetSize() {
            // The root always spans a fixed 640 by 360 area, and Update reapplies it every frame.
            Offset = new Rectangle(0, 0, 640, 360);
        }
        public bool RootAction(UIManagerBase.Actions mapping) {
            // These queries answer false for roots that do not own input and for every root while
            // closes are pending, so a root underneath or one being closed cannot act on input.
            return IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0 ? input.Action(mapping) : false;
        }
        public bool RootActionJustDown(UIManagerBase.Actions mapping, bool orClick = false, bool andRemove = false) {
            return IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0 ? input.ActionJustDown(mapping, orClick, andRemove) : false;
        }
        public bool RootActionHeld(UIManagerBase.Actions mapping) {
            return IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0 ? input.ActionHeld(mapping) : false;
        }
        public bool MouseLeftButtonJustPressed {
            // Uses the same ownership and pending-close gate as the action queries.
            // TestForClicksOutside depends on this gate.
            get { return IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0 ? BaseGame.mouseInput.MouseLeftButtonJustPressed : false; }
        }
        public bool MouseLeftButtonPressed {
            get { return IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0 ? BaseGame.mouseInput.mouseLeftPressed : false; }
        }
    }
}
