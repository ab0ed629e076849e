/*
 * A tree of UI elements, each holding a parent link and an ordered children list, that works out
 * its screen rectangle from the parent's anchor, its own alignment and Offset, plus transient
 * nudge, animation, shake and bounce offsets. Update(BaseGame) walks the tree once per frame: it
 * runs the shake, the features, selection on mouse hover, the virtual Update hook, then the
 * children, the shadow, and the deferred removal of children. Draw walks the tree again and calls
 * virtual hooks before, between and after the children; scissoring elements nest their clip
 * rectangles on a static stack shared by all elements. In and out animations advance inside
 * UpdatePosition at most once per update frame. Closing is settled by ReadyToClose, which combines
 * each element's own state with the states of its descendants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// ISortable is met through SortValue and SortString, which return 0 and an empty string here,
    /// so subclasses that need sorting override them.
    /// </summary>
    public class UIElementBase : ISortable
    {
        public enum VAligns
        {
            Top,
            Middle,
            Bottom
        }

        /// <summary>
        /// Align turns each value into an HAlign and VAlign pair; for example TL gives Left and
        /// Top, and MR gives Right and Middle.
        /// </summary>
        public enum Aligns
        {
            TL,
            TM,
            TR,
            ML,
            MM,
            MR,
            BL,
            BM,
            BR
        }

        public enum HAligns
        {
            Left,
            Middle,
            Right
        }

        public enum Directions
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// ReadyToClose returns these states. When states are combined, BlockClosing outranks
        /// WaitForAnimation, which outranks Ready. ConfirmationDialogue comes only from
        /// ReadyToCloseB and is turned into BlockClosing or Ready before it leaves ReadyToClose.
        /// </summary>
        public enum CloseStates
        {
            Ready,
            WaitForAnimation,
            BlockClosing,
            ConfirmationDialogue
        }

        /// <summary>
        /// UpdateAnimation interprets these. The Out branch has no case for Stamp_Sprite or
        /// StationaryBumpRight, so an out animation of those types only counts time and then hides
        /// the element.
        /// </summary>
        public enum AnimationTypes
        {
            None = 0,
            Drop,
            BounceDrop,
            BounceRight,
            ExtraBounceDrop,
            Book,
            BannerStretch,
            BannerFullStretch,
            BannerDrop,
            Grow,
            StationaryBumpRight,
            Stamp_Sprite
        }

        /// <summary>
        /// Holds the current animation phase. None means idle. Hiding the element through Visible
        /// also resets it to None.
        /// </summary>
        public enum Animations
        {
            None,
            In,
            Out
        }

        public enum ShakeModes
        {
            HorizontalShake,
            Bounce,
            VerticalShake
        }

        public enum DrawModes
        {
            Normal,
            Late
        }

        /// <summary>
        /// Any value other than NotDisabled makes Update run DisabledUpdate and return early, so
        /// the element's children are not updated. DisabledAndDimmed also halves RGB in Draw.
        /// DisabledNoSelection makes the element and all of its descendants unselectable.
        /// </summary>
        public enum DisabledValues
        {
            NotDisabled,
            Disabled,
            DisabledAndDimmed,
            DisabledNoSelection
        }

        /// <summary>
        /// RunCloseAnimation plays this. With None, closing starts no out animation for this
        /// element.
        /// </summary>
        public AnimationTypes CloseAnimation { get; protected set; } = AnimationTypes.None;
        public Animations Animation { get; private set; }

        /// <summary>
        /// AnimateIn replaces this rather than adding to it. AnimateOut leaves it alone, so a
        /// callback still pending from AnimateIn fires when a later out animation finishes.
        /// </summary>
        public event Action actionOnAnimationFinish;
        public event Action<UIElementBase> OnSetParent;

        /// <summary>
        /// Set by AnimateOut. While an out animation runs with this set, ReadyToClose returns
        /// WaitForAnimation. It is reset when the animation finishes.
        /// </summary>
        public bool AnimationBlockClosingRoot { get; private set; }
        /// <summary>
        /// Length of the animation timeline in animateTime units. Each advance adds
        /// animateTimeMultiplier, so a multiplier of 1 takes 40 advances and a multiplier of 4
        /// takes 10.
        /// </summary>
        const float ANIM_LENGTH = 40;

        public string ElementName;

        protected const int DefaultPadding = 16;

        /// <summary>
        /// With the default of 4, a close animation finishes in 10 advances.
        /// </summary>
        private float closeAnimationTimeMultiplier = 4;
        private float closeAnimationScale = 1;

        /// <summary>
        /// The shake counter starts at 1 and drops by 0.05 on each UpdateShake, so a shake lasts
        /// about 20 updates.
        /// </summary>
        public bool Shaking
        {
            get
            {
                return shake > 0;
            }
        }

        /// <summary>
        /// Walks from this element up through every ancestor and returns true at the first one that
        /// is shaking or has an animation phase set.
        /// </summary>
        public bool SelfOrParentShakingOrAnimating()
        {
            UIElementBase parent = this;
            while (parent != null)
            {
                if (parent.Shaking || parent.Animating)
                    return true;
                parent = parent.Parent;
            }
            return false;
        }

        float shake;
        float shakeIntensity;
        ShakeModes shakeMode;
        Point shakeOffset;
        /// <summary>
        /// The BaseGame.UpdateFrames value from the last UpdatePosition. UpdatePosition can run
        /// several times in one frame (from the parent chain, from AnimateIn/AnimateOut, from
        /// Draw), and this keeps the animation to one advance per frame.
        /// </summary>
        int lastFrameAnimated;

        public float ShakeAmount { get { return shake; } }
        public Point ShakeOffset { get { return shakeOffset; } }

        public bool LockColorToWhite { get; set; }

        public Color? LockCustomColor { get; set; }

        public bool IgnoreMouseover { get; protected set; }
        public bool NoSelectionWithMouseover { get; set; }

        public bool ShowCursorForMouse { get; set; }

        public bool RenderQueuedTextBeforeThis { get; set; }

        public string CloseSound { get; set; }
        public bool OnlyDrawIfCurrentRoot;

        protected BaseGame game;

        public UIElementBase Tooltip;
        /// <summary>
        /// Created by AddShadow and parented through SetParent_SpecialUse, so it sits in no
        /// children list. This element updates, positions and draws it itself.
        /// </summary>
        protected UINineSliceBase shadow { get; private set; }
        bool smallShadow;
        /// <summary>
        /// Set after the first UpdatePosition call made from PositionCursor or Draw. It makes sure
        /// a position exists before the cursor or the first draw uses it.
        /// </summary>
        bool firstUpdate;
        bool selectable;

        /// <summary>
        /// Draw calls Update itself while this is false, so an element drawn before its first
        /// update still gets one.
        /// </summary>
        public bool HasUpdatedOnce { get; private set; }

        public UIManagerBase Manager { get; protected set; }

        public UIElementBase Parent { get; protected set; }

        /// <summary>
        /// Sets Parent without touching either children list and without raising OnSetParent or
        /// ChildAdded. The element then lays out against that parent, but the parent never updates
        /// or draws it.
        /// </summary>
        public UIElementBase SetParent_SpecialUse
        {
            set
            {
                Parent = value;
            }
        }

        /// <summary>
        /// Returns the topmost ancestor only when it is a UIRoot. A detached element, or one under
        /// a top element of another type, gets null.
        /// </summary>
        public UIRoot Root
        {
            get
            {
                if (this is UIRoot)
                    return this as UIRoot;
                if (Parent == null)
                    return null;

                UIElementBase parent = Parent;
                while (parent?.Parent != null)
                {
                    parent = parent.Parent;
                }

                if (parent is UIRoot)
                    return (UIRoot)parent;
                return null;
            }
        }

        /// <summary>
        /// Init always fills all four directions with false. BlockScrolling changes the entries.
        /// </summary>
        public Dictionary<Directions, bool> ScrollBlocks { get; protected set; }

        public bool InitAfterCreated { get; set; }

        public bool IgnoreParentChildOffset { get; set; }

        public bool IgnoreParentPosition { get; set; }

        /// <summary>
        /// The raw flag, without the disabled and ancestor checks that Selectable applies.
        /// </summary>
        protected bool OwnSelectableProperty { get { return selectable; } }

        /// <summary>
        /// Bounce state that UpdatePosition integrates; Bounce starts it.
        /// </summary>
        float bounce;
        float bounceVelocity;
        Vector2 bounceDirection;

        /// <summary>
        /// True only when the own flag is set, the element is not DisabledNoSelection, and no
        /// ancestor is DisabledNoSelection or has its own visible flag off. The element's own
        /// visible flag and the other disabled values are not checked.
        /// </summary>
        public bool Selectable
        {
            get
            {
                if (!selectable
                    || Disabled == DisabledValues.DisabledNoSelection)
                    return false;
                UIElementBase parent = Parent;
                while (parent != null)
                {
                    if (parent.Disabled == DisabledValues.DisabledNoSelection || !parent.visible)
                        return false;
                    parent = parent.Parent;
                }
                return true;
            }
            set
            {
                selectable = value;
            }
        }

        /// <summary>
        /// Set by SelectAction and cleared at the end of this element's next Update that passes the
        /// disabled check.
        /// </summary>
        public bool JustSelected { get; private set; }

        /// <summary>
        /// The resolved rectangle in unscaled UI units. MousePosition divides by Scale so that it
        /// can be compared with this rectangle.
        /// </summary>
        Rectangle position;

        public event Action Activated;
        public event Action Selected;
        public event Action Deselected;
        public event Action OnChangeDisabled;
        public event Action OnClose;

        public bool ScissorChildren { get; set; }
        public bool DoNotScissorCursor { get; set; }
        public Point ScissorShrink { get; set; }
        public bool FitParentSize { get; set; }
        public bool ReadyToDestroy { get; set; }

        /// <summary>
        /// Static and shared by all elements; every Init sets it to (2,2) again. Mouse conversion
        /// and scissor rectangles use it to move between UI units and device pixels.
        /// </summary>
        public static Point Scale { get; private set; } = new Point(2);

        /// <summary>
        /// Added to each side of Position before the cursor is placed, so 2 makes the cursor 4
        /// units wider and 4 taller.
        /// </summary>
        public int CursorInflate = 0;

        public event Action BlockedScrollRight;
        public event Action BlockedScrollLeft;
        public event Action BlockedScrollUp;
        public event Action BlockedScrollDown;

        /// <summary>
        /// The reference size for the Book, Grow and BannerFullStretch animations. It is set by the
        /// rectangle constructor, SetLocationAndOriginalLocation and SetSizeAndOriginalSize.
        /// </summary>
        protected Rectangle originalOffset;
        /// <summary>
        /// Layout rectangle relative to the parent's anchor. Its Location is the aligned point that
        /// GetAlignedOffset reads. Book and Grow write its size directly, and FitParentSize
        /// replaces the whole rectangle on each UpdatePosition.
        /// </summary>
        public Rectangle Offset;
        /// <summary>
        /// Compares each element from this one upward with the SelectedElement of this element's
        /// Root, so a selected ancestor makes this true.
        /// </summary>
        public bool IsSelfOrParentSelected
        {
            get
            {
                UIElementBase parent = this;
                while (parent != null)
                {
                    if (Root?.SelectedElement == parent)
                        return true;
                    parent = parent.Parent;
                }
                return false;
            }
        }

        /// <summary>
        /// Depth-first search through all descendants; it stops at the first selected one.
        /// </summary>
        public bool IsSelfOrChildSelected
        {
            get
            {
                if (IsSelfSelected)
                    return true;

                foreach (UIElementBase child in children)
                    if (child.IsSelfOrChildSelected)
                        return true;
                return false;
            }
        }

        public bool IsSelfSelected
        {
            get
            {
                return Root?.SelectedElement == this;
            }
        }

        public bool IgnoreSizeAndPosition { get; set; }
        public Rectangle Position
        {
            get
            {
                return position;
            }
            private set
            {
                position = value;
            }
        }
        /// <summary>
        /// Doubles location and size with a fixed factor of 2. For example, (10,5,30,20) becomes
        /// (20,10,60,40).
        /// </summary>
        public Rectangle ScaledPosition
        {
            get
            {
                return new Rectangle(position.Location * new Point(2), position.Size * new Point(2));
            }
        }
        public HAligns HAlign { get; set; }
        public VAligns VAlign { get; set; }

        /// <summary>
        /// List order is update and draw order, so later children draw over earlier ones.
        /// BringChildToTop and SendChildToBack rely on this.
        /// </summary>
        public List<UIElementBase> children { get; protected set; }
        UIElementBase.AnimationTypes animationType;

        public Rectangle OriginalOffset { get { return originalOffset; } private set { originalOffset = value; } }

        /// <summary>
        /// Added to the position by UpdatePosition after layout. Only UpdateAnimation writes it,
        /// and CancelAnimation and AnimateIn reset it.
        /// </summary>
        Vector2 animateOffset;
        public Vector2 AnimateOffset { get { return animateOffset; } }
        /// <summary>
        /// Grows the drawn rectangle evenly around its centre: Location moves by minus the value
        /// and Size grows by twice it. For example, X = 8 moves the left edge 8 left and adds 16 to
        /// the width. Only UpdateAnimation writes it, and it keeps its last value after an
        /// animation ends.
        /// </summary>
        Vector2 animateSizeOffset;
        public Vector2 AnimateSizeOffset { get { return animateSizeOffset; } }
        float animateTimeMultiplier;
        bool destroyWhenAnimatedOut;
        float animateScale;
        /// <summary>
        /// Played once, when animateTime first reaches 0 after any delay, and then cleared.
        /// </summary>
        string soundEffectOnAnimation;

        public float AnimateScale
        {
            get
            {
                return animateScale;
            }
            set
            {
                animateScale = value;
            }
        }

        /// <summary>
        /// Starts at minus delayStart, so a delay counts up through negative values. It is capped
        /// at ANIM_LENGTH.
        /// </summary>
        float animateTime;

        public Point NudgeOffset;

        /// <summary>
        /// For example, animateTime 10 gives 0.25. The value is negative during a start delay.
        /// </summary>
        public float AnimateLerp { get { return animateTime / ANIM_LENGTH; } }

        public bool Animating { get { return Animation != Animations.None; } }


        protected List<UIFeatureBase> features;
        public List<UIFeatureBase> Features { get { return features; } }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of the given type does not count.
        /// </summary>
        public bool HasFeature(Type type)
        {
            foreach (UIFeatureBase feature in Features)
                if (feature.GetType() == type)
                    return true;
            return false;
        }
        /// <summary>
        /// Deferred flag for RemoveFeatures. Update clears the list only after the feature loop,
        /// because clearing it inside the foreach would break the enumerator if a feature asked for
        /// removal.
        /// </summary>
        bool removeFeatures;

        bool visible;
        /// <summary>
        /// The getter is false when this element or any ancestor has its own flag off. Hiding
        /// through the setter resets the animation phase without running the finish callback or
        /// moving animateTime.
        /// </summary>
        public bool Visible
        {
            get
            {
                UIElementBase element = this;
                while (true)
                {
                    if (!element.visible)
                        return false;
                    if (element.Parent == null)
                        break;
                    element = element.Parent;
                }
                return true;
            }
            set
            {
                this.visible = value;
                if (!this.visible)
                    Animation = Animations.None;
            }
        }
        
        public bool OwnVisibleProperty { get { return visible; } }
        /// <summary>
        /// The draw colour is multiplied by one minus this value, so 0.25 draws at 75%. Because the
        /// colour is passed on, the effect compounds through children.
        /// </summary>
        public float SemiTransparent { get; set; }

        DisabledValues disabled;

        /// <summary>
        /// OnChangeDisabled fires only when the value actually changes.
        /// </summary>
        public DisabledValues Disabled
        {
            get { return disabled; }
            set
            {
                if (disabled != value)
                {
                    disabled = value;
                    OnChangeDisabled?.Invoke();
                }
            }
        }


        /// <summary>
        /// Static stack of active scissor rectangles in UI units, shared by all elements. Draw
        /// pushes one for each scissoring element and pops it after the children, so nested clips
        /// intersect with the enclosing one.
        /// </summary>
        protected static List<Rectangle> overrideScissorList = new List<Rectangle>(4);

        /// <summary>
        /// Init must run before SetParent, because SetParent adds to the parent's children list and
        /// UpdatePosition walks this element's own children list, which Init creates.
        /// </summary>
        public UIElementBase(UIElementBase parent, bool selectable = false)
        {
            Init(null, selectable);
            SetParent(parent);
        }
        /// <summary>
        /// The given rectangle also becomes OriginalOffset, which size animations use as their
        /// reference.
        /// </summary>
        public UIElementBase(UIElementBase parent, Rectangle rectangle, bool selectable = false)
        {
            originalOffset = rectangle;
            Init(rectangle, selectable);
            SetParent(parent);
        }
        /// <summary>
        /// Without a rectangle, the element is marked FitParentSize and takes its parent's size on
        /// each UpdatePosition.
        /// </summary>
        void Init(Rectangle? rectangle, bool selectable = false)
        {
            Manager = UIManagerBase.Instance;
            this.Selectable = selectable;
            if (rectangle.HasValue)
                Offset = rectangle.Value;
            else
                FitParentSize = true;
            Visible = true;
            children = new List<UIElementBase>();
            features = new List<UIFeatureBase>();
            // Resets the shared static Scale on every element construction.
            Scale = new Point(2);
            ListsToRemoveThisElementFrom = new List<List<UIElementBase>>();

            ScrollBlocks = new Dictionary<Directions, bool>(4);
            ScrollBlocks.Add(Directions.Up, false);
            ScrollBlocks.Add(Directions.Down, false);
            ScrollBlocks.Add(Directions.Left, false);
            ScrollBlocks.Add(Directions.Right, false);
        }

        protected virtual void OnOpenB()
        {

        }

        /// <summary>
        /// Pre-order: runs the element's own hook, then each child's OnOpen recursively.
        /// </summary>
        public void OnOpen()
        {
            OnOpenB();
            foreach (UIElementBase element in children)
            {
                element.OnOpen();
            }
        }

        /// <summary>
        /// Only sets a flag. The parent's next Update calls OnDestroy and removes the element from
        /// its children.
        /// </summary>
        public void Destroy()
        {
            ReadyToDestroy = true;
        }

        public void SetCloseAnimation(AnimationTypes animation, float timeMultiplier, float scale, string soundEffect = null)
        {
            CloseAnimation = animation;
            closeAnimationTimeMultiplier = timeMultiplier;
            closeAnimationScale = scale;
            CloseSound = soundEffect;
        }

        /// <summary>
        /// The shadow takes this element's Parent as it is at call time. SetParent later does not
        /// move the shadow. Returns this for chaining.
        /// </summary>
        public UIElementBase AddShadow(bool small = false)
        {
            shadow = Manager.GetShadowNineSlice(small);
            // Sharing the parent gives the shadow the same anchor, and Update rewrites the
            // shadow's Offset from this element's Offset every frame.
            shadow.SetParent_SpecialUse = Parent;
            shadow.FitParentSize = false;
            smallShadow = small;

            return this;
        }

        public UIElementBase Align(Aligns align)
        {
            switch (align)
            {
                case Aligns.TL:
                    HAlign = HAligns.Left;
                    VAlign = VAligns.Top;
                    break;

                case Aligns.TM:
                    HAlign = HAligns.Middle;
                    VAlign = VAligns.Top;
                    break;

                case Aligns.TR:
                    HAlign = HAligns.Right;
                    VAlign = VAligns.Top;
                    break;

                case Aligns.ML:
                    HAlign = HAligns.Left;
                    VAlign = VAligns.Middle;
                    break;

                case Aligns.MM:
                    HAlign = HAligns.Middle;
                    VAlign = VAligns.Middle;
                    break;

                case Aligns.MR:
                    HAlign = HAligns.Right;
                    VAlign = VAligns.Middle;
                    break;

                case Aligns.BL:
                    HAlign = HAligns.Left;
                    VAlign = VAligns.Bottom;
                    break;

                case Aligns.BM:
                    HAlign = HAligns.Middle;
                    VAlign = VAligns.Bottom;
                    break;

                case Aligns.BR:
                    HAlign = HAligns.Right;
                    VAlign = VAligns.Bottom;
                    break;
            }

            return this;
        }

        /// <summary>
        /// Lists are matched by reference, not by contents.
        /// </summary>
        public List<List<UIElementBase>> ListsToRemoveThisElementFrom { get; private set; }

        /// <summary>
        /// Asks for removal from one particular children list. The request is honoured by the
        /// element whose children list it is, during its Update, and that Update then clears the
        /// requests of every child it still holds.
        /// </summary>
        public void RemoveFromSpecificChildrenList(List<UIElementBase> childrenList)
        {
            ListsToRemoveThisElementFrom.Add(childrenList);
        }

        private bool ShouldRemoveFromThisList(List<UIElementBase> childrenList)
        {
            foreach (List<UIElementBase> list in ListsToRemoveThisElementFrom)
                if (list == childrenList)
                    return true;


            return false;
        }

        protected virtual void ChildAdded(UIElementBase element)
        {

        }

        /// <summary>
        /// OnSetParent fires before anything changes, even when the parent stays the same. The
        /// element leaves the old list and goes to the end of the new one, so it draws above its
        /// new siblings.
        /// </summary>
        public void SetParent(UIElementBase newParent, bool preservePosition = false)
        {
            OnSetParent?.Invoke(newParent);
            Point pos = Position.Location;

            bool updatePosition = false;
            if (Parent != newParent)
            {
                if (Parent != null)
                    Parent.children.Remove(this);
                Parent = newParent;
                if (Parent != null)
                    Parent.children.Add(this);
                updatePosition = true;
            }
            

            // The element is positioned under the new parent first, then Offset is shifted by the
            // difference. For example, if it was at (100,50) and now lands at (40,20), Offset
            // moves by (60,30) and the following UpdatePosition puts it back at (100,50).
            if (preservePosition)
            {
                UpdatePosition(true);
                Point diff = pos - Position.Location;
                Offset.Location += diff;
                updatePosition = true;
            }
            if (updatePosition)
                UpdatePosition(true);

            // ChildAdded runs whenever a non-null parent is given, even if it was already the
            // parent.
            if (newParent == null)
                return;

            newParent.ChildAdded(this);
        }

        /// <summary>
        /// Determine if this element is a child of a certain element
        /// </summary>
        public bool IsChildOf(UIElementBase element)
        {
            // Checks ancestors only, never the element itself. With null the walk always ends on a
            // null parent, so IsChildOf(null) returns true for every element.
            UIElementBase parent = this;
            while (parent != null)
            {
                parent = parent.Parent;
                if (parent == element)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks direct children only.
        /// </summary>
        public bool HasChild(UIElementBase element)
        {
            foreach (UIElementBase child in children)
                if (child == element)
                    return true;
            return false;
        }

        /// <summary>
        /// Depth-first, pre-order, exact type match: each child is tested before its descendants,
        /// and the first match in list order is returned.
        /// </summary>
        public UIElementBase FindChildRecursive(Type type)
        {
            foreach (UIElementBase element in children)
            {
                if (element.GetType() == type)
                    return element;

                UIElementBase childResult = element.FindChildRecursive(type);
                if (childResult != null)
                    return childResult;
            }
            return null;
        }

        public void Activate()
        {
            Activated?.Invoke();
        }

        public void SelectAction()
        {
            JustSelected = true;
            Selected?.Invoke();
        }

        public void DeselectAction()
        {
            Deselected?.Invoke();
        }

        /// <summary>
        /// Keeps OriginalOffset and Offset in step, so later size animations start from the same
        /// place.
        /// </summary>
        public void SetLocationAndOriginalLocation(Point location)
        {
            originalOffset.Location = location;
            Offset.Location = location;
        }

        public void SetSizeAndOriginalSize(Point size)
        {
            OriginalOffset = new Rectangle(OriginalOffset.Location, size);
            Offset.Size = size;
        }

        /// <summary>
        /// Raises the event for the direction without checking ScrollBlocks.
        /// </summary>
        public void CallBlockScrollFunction(Directions dir)
        {
            switch (dir)
            {
                case Directions.Down:
                    BlockedScrollDown?.Invoke();
                    break;
                case Directions.Up:
                    BlockedScrollUp?.Invoke();
                    break;
                case Directions.Right:
                    BlockedScrollRight?.Invoke();
                    break;
                case Directions.Left:
                    BlockedScrollLeft?.Invoke();
                    break;
            }
        }

        /// <summary>
        /// Handlers accumulate on each call, including calls with blocked set to false, so passing
        /// the same action twice subscribes it twice.
        /// </summary>
        public void BlockScrolling(Directions dir, Action andCallAction = null, bool blocked = true)
        {
            ScrollBlocks[dir] = blocked;
            if (andCallAction != null)
            {
                switch (dir)
                {
                    case Directions.Down:
                        BlockedScrollDown += andCallAction;
                        break;
                    case Directions.Up:
                        BlockedScrollUp += andCallAction;
                        break;
                    case Directions.Right:
                        BlockedScrollRight += andCallAction;
                        break;
                    case Directions.Left:
                        BlockedScrollLeft += andCallAction;
                        break;
                }
            }
        }


        private void RemoveChild(UIElementBase child)
        {
            children.Remove(child);
        }

        /// <summary>
        /// Moving the child to the end of the list makes it update last and draw above its
        /// siblings.
        /// </summary>
        public UIElementBase BringChildToTop(UIElementBase child)
        {
            children.Remove(child);
            children.Add(child);

            return child;
        }

        public UIElementBase SendChildToBack(UIElementBase child)
        {
            children.Remove(child);
            children.Insert(0, child);

            return child;
        }

        /// <summary>
        /// Needs a non-null Parent. Moving to index 0 makes this element draw beneath its siblings.
        /// </summary>
        public UIElementBase SendSelfToBack()
        {
            Parent.children.Remove(this);
            Parent.children.Insert(0, this);

            return this;
        }

        /// <summary>
        /// Places the element at X 0, below the lowest Offset bottom among earlier siblings and
        /// their descendants. For example, bottoms of 40 and 72 with an adjustment of 8 give Y 80.
        /// With no parent, Y is the adjustment.
        /// </summary>
        public UIElementBase OffsetBelowPreviousChild(int adjustment = 0)
        {
            int lowest = Parent?.LowestChildBottom(0, this) ?? 0;
            Offset.Location = new Point(0, lowest + adjustment);

            return this;
        }

        /// <summary>
        /// Works on the given element, not on this one, and uses resolved Position edges.
        /// Right-aligned children do not count for X and bottom-aligned ones do not count for Y,
        /// but their descendants are still searched. Children marked IgnoreSizeAndPosition are
        /// skipped together with their descendants.
        /// </summary>
        public Point LowestAndRightestChild(UIElementBase element, ref Point extents)
        {
            foreach (UIElementBase child in element.children)
            {
                if (child.IgnoreSizeAndPosition)
                    continue;

                if (child.HAlign != HAligns.Right)
                    extents.X = MathHelper.Max(extents.X, child.Position.Right);
                if (child.VAlign != VAligns.Bottom)
                    extents.Y = MathHelper.Max(extents.Y, child.Position.Bottom);

                LowestAndRightestChild(child, ref extents);
            }

            return extents;
        }

        /// <summary>
        /// Uses Offset bottoms, not screen positions, and recurses into descendants, so nested
        /// offsets are compared as if in one space. With stopAt, only the children before it count.
        /// </summary>
        public int LowestChildBottom(int initial = 0, UIElementBase stopAt = null)
        {
            int lowest = initial;
            foreach (UIElementBase child in children)
            {
                // The loop breaks here rather than skipping, so later siblings are ignored.
                // Recursive calls pass no stopAt.
                if (child == stopAt)
                    break;
                if (child.IgnoreSizeAndPosition)
                    continue;

                // A bottom-aligned child's own bottom is ignored, but its descendants are still
                // checked.
                if (child.VAlign != VAligns.Bottom)
                    lowest = MathHelper.Max(lowest, child.Offset.Bottom);
                lowest = child.LowestChildBottom(lowest);
            }

            return lowest;
        }

        /// <summary>
        /// When duplicates are not allowed and a feature of the same exact type exists, that
        /// existing feature is returned and the new one is never added.
        /// </summary>
        public UIFeatureBase AddFeature(UIFeatureBase feature, bool allowDuplicateFeatures = true)
        {
            if (!allowDuplicateFeatures)
            {
                foreach (UIFeatureBase itFeature in features)
                {
                    if (itFeature.GetType() == feature.GetType())
                        return itFeature;
                }
            }

            features.Add(feature);
            return feature;
        }

        public void RemoveFeatures()
        {
            removeFeatures = true;
        }


        /// <summary>
        /// If no position has been computed yet, one is made first. For example, Position
        /// (10,10,50,20) with CursorInflate 2 sets the cursor to (8,8,54,24).
        /// </summary>
        public virtual void PositionCursor(UIFeature_Cursor cursor)
        {
            if (!firstUpdate)
            {
                UpdatePosition(false);
                firstUpdate = true;
            }
            Rectangle rect = Position;
            rect.Inflate(CursorInflate, CursorInflate);
            cursor.SetCursor(rect);
        }


        protected virtual void Update()
        {

        }

        protected virtual void DisabledUpdate()
        {

        }


        /// <summary>
        /// Checks run in order: while the controller was used last, every element returns false; a
        /// UIRoot always returns true; a detached element, or one whose root is neither current nor
        /// an overlay, returns false. A null Root counts as current.
        /// </summary>
        public bool MouseOver(bool onlyIfCurrentRoot = true)
        {
            if (BaseGame.LastUsedController)
                return false;

            if (this is UIRoot)
                return true;

            if (Parent == null || (onlyIfCurrentRoot && !(Root?.IsCurrentRootOrOverlay ?? true)))
                return false;
            if (IgnoreMouseover)
                return false;

            // Every scissoring ancestor must also be under the mouse, so clipped-away parts of a
            // child never count as hovered.
            UIElementBase parent = Parent;
            while (parent != null)
            {
                if (parent.ScissorChildren)
                    if (!parent.MouseOver(onlyIfCurrentRoot))
                        return false;
                parent = parent.Parent;
            }

            // Width and height are reduced by one, so the last column and row miss. For example, X
            // 10 and width 20 hit for x from 10 to 28.
            return new Rectangle(Position.X, Position.Y, Position.Width - 1, Position.Height - 1).Contains(MousePosition);
        }

        /// <summary>
        /// The exact-type check keeps a UIRoot from matching itself, since its MouseOver is always
        /// true. The element's own MouseOver is tested before its own visible flag, and a hidden
        /// element stops the search into its children.
        /// </summary>
        public bool MouseOverThisOrChildren(bool onlyIfCurrentRoot = true)
        {
            if (GetType() != typeof(UIRoot) && MouseOver(onlyIfCurrentRoot))
                return true;
            if (!visible)
                return false;
            foreach (UIElementBase child in children)
            {
                if (child.MouseOverThisOrChildren(onlyIfCurrentRoot))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Converts device pixels to UI units; with Scale (2,2), the mouse at (300,200) becomes
        /// (150,100).
        /// </summary>
        public Point MousePosition
        {
            get
            {
                return BaseGame.mouseInput.MousePosition.Location / Scale;
            }
        }

        /// <summary>
        /// Mouse position relative to this element's top-left corner, in UI units.
        /// </summary>
        public Point MousePositionInside
        {
            get
            {
                Point mouse = BaseGame.mouseInput.MousePosition.Location / Scale;
                return mouse - position.Location;
            }
        }

        /// <summary>
        /// Input queries go through the Root. A detached element always gets false.
        /// </summary>
        public bool Action(UIManagerBase.Actions mapping)
        {
            return Root != null && Root.RootAction(mapping);
        }

        /// <summary>
        ///     Returns true if the action triggers on button down only and never while being held.
        /// </summary>
        public bool ActionDownOnly(UIManagerBase.Actions mapping, bool orClick = false, bool andRemove = false)
        {
            return Root != null && Root.RootActionJustDown(mapping, orClick, andRemove);
        }

        public bool ActionHeld(UIManagerBase.Actions mapping)
        {
            return Root != null && Root.RootActionHeld(mapping);
        }

        public bool MouseLeftButtonJustPressed
        {
            get
            {
                return Root != null && Root.MouseLeftButtonJustPressed;
            }
        }

        public bool MouseLeftButtonPressed
        {
            get
            {
                return Root != null && Root.MouseLeftButtonPressed;
            }
        }

        /// <summary>
        /// The order matters: shake first so UpdatePosition sees a fresh shake offset, then
        /// features, then the disabled check, then hover selection, the subclass hook, the
        /// children, the shadow and finally removal of children.
        /// </summary>
        public void Update(BaseGame game)
        {
            this.game = game;

            UpdateShake();

            // Features are told whether any roots are waiting to close.
            foreach (UIFeatureBase feature in features)
                feature.Update(Manager.AwaitCloseRoots > 0);

            if (removeFeatures)
            {
                features.Clear();
                removeFeatures = false;
            }

            // The early return also skips the children, the shadow, child removal and the
            // JustSelected reset.
            if (Disabled != DisabledValues.NotDisabled)
            {
                DisabledUpdate();
                return;
            }

            // When the mouse is in use, hovering selects the element unless
            // NoSelectionWithMouseover is set.
            if (Selectable && Manager.UsingMouse && !NoSelectionWithMouseover && MouseOver())
                Root?.SelectElement(this);


            Update();

            bool anyChildrenReadyForDestruction = false;
            // An index loop with bounds checks, rather than foreach, so a child's Update can
            // shrink this list without throwing and without indexing past the end.
            for (int i = 0; i < children.Count; i++)
            {
                if (i < children.Count)
                    children[i].Update(game);
                if (i < children.Count)
                {
                    // Removal is only marked here; it happens after the loop.
                    if (children[i].ReadyToDestroy)
                        anyChildrenReadyForDestruction = true;
                    else if (children[i].ShouldRemoveFromThisList(children))
                        anyChildrenReadyForDestruction = true;
                }
            }


            // The shadow is sized from this element's Offset and follows its alignment. A large
            // shadow is 80 units wider and taller, so with middle alignment it extends 40 on every
            // side. With left and top alignment, Offset (100,50,200,100) becomes (52,2,280,180).
            if (shadow != null)
            {
                var thisOffset = Offset;
                shadow.HAlign = HAlign;
                shadow.VAlign = VAlign;
                // A small shadow adds 20 to each dimension and moves 4 units down.
                if (smallShadow)
                {
                    thisOffset.Width += 20;
                    thisOffset.Height += 20;
                    thisOffset.Y += 4;
                    if (HAlign == HAligns.Left)
                        thisOffset.X -= 10;
                    if (HAlign == HAligns.Right)
                        thisOffset.X += 10;
                    if (VAlign == VAligns.Top)
                        thisOffset.Y -= 10;
                    if (VAlign == VAligns.Bottom)
                        thisOffset.Y += 10;
                }
                else
                {
                    thisOffset.Width += 80;
                    thisOffset.Height += 80;
                    if (HAlign == HAligns.Left)
                        thisOffset.X -= 48;
                    if (HAlign == HAligns.Right)
                        thisOffset.X += 48;
                    if (VAlign == VAligns.Top)
                        thisOffset.Y -= 48;
                    if (VAlign == VAligns.Bottom)
                        thisOffset.Y += 48;
                }
                shadow.Offset = thisOffset;
                // The shadow is in no children list, so it is updated and positioned here by hand.
                shadow.Update(game);
                shadow.UpdatePosition(true);
            }

            if (anyChildrenReadyForDestruction)
            {
                // OnDestroy runs only for children that were flagged by Destroy, not for those
                // removed by a list request.
                foreach (UIElementBase child in children)
                    if (child.ReadyToDestroy)
                        child.OnDestroy();
                // Uses the same test as the marking loop, so exactly the marked children are
                // removed.
                children.RemoveAll(c => c.ReadyToDestroy || c.ShouldRemoveFromThisList(children));
            }

            // Removal requests apply only to the frame they are made in; they are cleared once
            // this element has checked its children against them.
            foreach (UIElementBase child in children)
                child.ListsToRemoveThisElementFrom.Clear();

            // Clears the flag that SelectAction set, after the children have had a chance to see
            // it.
            JustSelected = false;

            HasUpdatedOnce = true;
        }

        /// <summary>
        /// Every call restarts the shake at full strength.
        /// </summary>
        public void Shake(float intensity = 1, ShakeModes shakeMode = ShakeModes.HorizontalShake)
        {
            shake = 1;
            shakeIntensity = intensity;
            this.shakeMode = shakeMode;
        }

        /// <summary>
        /// The horizontal and vertical modes oscillate with amplitude 6 × shake × intensity, which
        /// shrinks linearly. Bounce makes one upward hop of up to 16 × intensity while shake falls
        /// from 1 to 0.4, which is 12 steps, and then a smaller hop of up to 6. Negative Y is up.
        /// </summary>
        void UpdateShake()
        {
            if (shake > 0)
            {
                switch (shakeMode)
                {
                    case ShakeModes.HorizontalShake:
                        shake -= .05f;
                        shakeOffset.Y = 0;
                        shakeOffset.X = (int)(Math.Sin(shake * 20) * 6 * shake * shakeIntensity);
                        break;

                    case ShakeModes.VerticalShake:
                        shake -= .05f;
                        shakeOffset.X = 0;
                        shakeOffset.Y = (int)(Math.Sin(shake * 20) * 6 * shake * shakeIntensity);
                        break;

                    case ShakeModes.Bounce:
                        shake -= .05f;
                        shakeOffset.X = 0;
                        if (shake > .4f)
                            shakeOffset.Y = (int)(Math.Sin((shake - .4f) * 1.6666f * MathHelper.Pi) * -16 * shakeIntensity);
                        else
                            shakeOffset.Y = (int)(Math.Sin(shake * 2.5f * MathHelper.Pi) * -6 * shakeIntensity);
                        break;
                }
            }
            else
            {
                shakeOffset.X = 0;
                shakeOffset.Y = 0;
            }
            // Float steps can leave shake slightly below zero; clamping keeps Shaking false.
            if (shake < 0)
                shake = 0;
        }

        /// <summary>
        /// Does not run the finish callback, and leaves animateSizeOffset and any Offset size that
        /// Book or Grow wrote as they are.
        /// </summary>
        public void CancelAnimation()
        {
            Animation = Animations.None;
            animateOffset = Vector2.Zero;
        }

        public UIElementBase AnimateIn(AnimationTypes type, float timeMultiplier = 1, float scale = 1, float delayStart = 0, bool onlyIfInvisibleOrNotAnimatingIn = false, Action actionOnFinish = null, string soundEffectOnStart = null)
        {
            // Returns early when the element is already visible and not animating out, or is
            // already animating in.
            if (onlyIfInvisibleOrNotAnimatingIn && ((visible && Animation != Animations.Out) || Animation == Animations.In))
                return this;

            // The element is made visible here, but UpdateAnimation hides it again for as long as
            // a start delay keeps animateTime below 0.
            Visible = true;
            animationType = type;
            Animation = Animations.In;
            animateTimeMultiplier = timeMultiplier;
            animateScale = scale;
            animateTime = -delayStart;
            actionOnAnimationFinish = actionOnFinish;
            soundEffectOnAnimation = soundEffectOnStart;

            animateOffset = Vector2.Zero;
            switch (type)
            {
                // Book switches on ScissorChildren, and nothing here switches it back off.
                case AnimationTypes.Book:
                    ScissorChildren = true;
                    break;
            }
            UpdatePosition(true);
            return this;
        }

        /// <summary>
        /// With the only-if flag, this returns early when the element is already hidden or already
        /// animating out. Book and Grow switch on ScissorChildren. The UpdatePosition call at the
        /// end applies the first frame at once.
        /// </summary>
        public UIElementBase AnimateOut(AnimationTypes type, float timeMultiplier = 1, float scale = 1, float delayStart = 0, bool blockClosingRoot = false, bool destroyWhenFinished = false, bool onlyIfVisibleAndNotAnimatingOut = false)
        {
            if (onlyIfVisibleAndNotAnimatingOut && (!visible || Animation == Animations.Out))
                return this;

            animationType = type;
            Animation = Animations.Out;
            animateTimeMultiplier = timeMultiplier;
            animateScale = scale;
            animateTime = -delayStart;
            AnimationBlockClosingRoot = blockClosingRoot;
            destroyWhenAnimatedOut = destroyWhenFinished;
            switch (type)
            {
                case AnimationTypes.Book:
                case AnimationTypes.Grow:
                    ScissorChildren = true;
                    break;
            }
            UpdatePosition(true);
            return this;
        }

        /// <summary>
        /// Called from UpdatePosition. andAdvance is false when the animation already advanced this
        /// frame, so repeated calls recompute the offsets without moving time.
        /// </summary>
        void UpdateAnimation(bool andAdvance)
        {
            if (andAdvance)
                animateTime += animateTimeMultiplier;

            // This check runs before the cap and the switch, so the sound plays on the first
            // advance that reaches time 0.
            if (animateTime >= 0 && soundEffectOnAnimation != null)
            {
                SoundManager.PlaySound(soundEffectOnAnimation);
                soundEffectOnAnimation = null;
            }

            // Capping at ANIM_LENGTH lets the finish check below fire once the time gets there.
            if (animateTime > ANIM_LENGTH)
                animateTime = ANIM_LENGTH;
            switch (Animation)
            {
                case Animations.In:
                    // Writes the field directly, so hiding during the delay does not reset
                    // Animation the way the Visible setter would.
                    visible = animateTime >= 0;
                    switch (animationType)
                    {
                        // Casts to UISprite, so this type only works on sprites. The sprite scale
                        // runs from 1 + 2 × animateScale at time 0 down to 1 at time 40.
                        case AnimationTypes.Stamp_Sprite:
                            ((UISprite)this).SpriteScale = new Vector2(1 + (float)PennerDoubleAnimation.QuadEaseOut(ANIM_LENGTH - animateTime, 0, 2 * animateScale, ANIM_LENGTH));
                            break;
                        // The offset starts at −16 × scale, above the final spot, and eases to 0.
                        case AnimationTypes.Drop:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                animateOffset.Y = -thisAmount + (float)PennerDoubleAnimation.QuadEaseOut(animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;

                        case AnimationTypes.BounceDrop:
                        case AnimationTypes.BounceRight:
                        case AnimationTypes.ExtraBounceDrop:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                // ExtraBounceDrop grows the distance over time: with scale 1 it
                                // goes from 16 at time 0 to 48 at time 40. The back easing
                                // overshoots past 0 before settling at 0.
                                if (animationType == AnimationTypes.ExtraBounceDrop)
                                    thisAmount = (int)(thisAmount * (1 + animateTime * .05f));

                                if (animationType == AnimationTypes.BounceRight)
                                    animateOffset.X = -thisAmount + (float)PennerDoubleAnimation.BackEaseOut(animateTime, 0, thisAmount, ANIM_LENGTH);
                                else
                                    animateOffset.Y = -thisAmount + (float)PennerDoubleAnimation.BackEaseOut(animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;
                        // The size offset runs from −16 × scale to 0, so the width starts 32 ×
                        // scale narrower and stretches out about the centre.
                        case AnimationTypes.BannerStretch:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                animateSizeOffset.X = -thisAmount + (float)PennerDoubleAnimation.BackEaseOut(animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;
                        // Here animateScale acts as the starting width. For example, with width
                        // 200 and scale 20 the size offset starts at −90, giving width 20, and
                        // eases to 0.
                        case AnimationTypes.BannerFullStretch:
                            {
                                animateSizeOffset.X = ((float)PennerDoubleAnimation.BackEaseOut(animateTime, 0, OriginalOffset.Width - animateScale, ANIM_LENGTH) - OriginalOffset.Width + (int)animateScale) / 2;
                            }
                            break;
                        // The ease runs from 0.8 to 1.0. With scale 1 both offsets start at −6, so
                        // the top edge stays put while the height grows by 12 to full.
                        case AnimationTypes.BannerDrop:
                            {
                                var anim = (float)PennerDoubleAnimation.BackEaseOut(animateTime, .8f, .2f, ANIM_LENGTH);
                                int thisAmount = (int)(32 * animateScale);
                                animateOffset.Y = (float)Math.Round(-thisAmount + anim * thisAmount);
                                animateSizeOffset.Y = (float)Math.Round(-thisAmount + anim * thisAmount);
                            }
                            break;
                        // One full sine period over 40 units with a 4 × scale peak: right at time
                        // 10, centre at 20, left at 30, and back to 0 at 40.
                        case AnimationTypes.StationaryBumpRight:
                            {
                                float cycleLength = 20;
                                int thisAmount = (int)(4 * animateScale);
                                animateOffset.X = (float)Math.Sin(animateTime / cycleLength * MathHelper.Pi) * thisAmount;
                            }
                            break;
                        // The width runs from W × (1 − scale) to W. For example, W 200 with scale
                        // 0.25 starts at 150.
                        case AnimationTypes.Book:
                            {
                                float startValue = OriginalOffset.Width * (1 - animateScale);
                                Offset.Width = (int)PennerDoubleAnimation.BackEaseOut(animateTime, startValue,
                                                OriginalOffset.Width - startValue, ANIM_LENGTH);
                            }
                            break;

                        // Width and height both ease from 0 to OriginalOffset's size.
                        case AnimationTypes.Grow:
                            {
                                Offset.Width = (int)PennerDoubleAnimation.BackEaseOut(animateTime, 0, OriginalOffset.Width, ANIM_LENGTH);
                                Offset.Height = (int)PennerDoubleAnimation.BackEaseOut(animateTime, 0, OriginalOffset.Height, ANIM_LENGTH);
                            }
                            break;
                    }
                    break;

                case Animations.Out:
                    switch (animationType)
                    {
                        // The offset eases from 0 down to 16 × scale; positive Y is down.
                        case AnimationTypes.Drop:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                animateOffset.Y = (float)PennerDoubleAnimation.QuadEaseIn(animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;

                        // The back-in ease dips slightly the other way first, then ends at the
                        // full distance.
                        case AnimationTypes.BounceDrop:
                        case AnimationTypes.BounceRight:
                        case AnimationTypes.ExtraBounceDrop:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                if (animationType == AnimationTypes.ExtraBounceDrop)
                                    thisAmount = (int)(thisAmount * (1 + animateTime * .05f));

                                if (animationType == AnimationTypes.BounceRight)
                                    animateOffset.X = (float)PennerDoubleAnimation.BackEaseIn(animateTime, 0, thisAmount, ANIM_LENGTH);
                                else
                                    animateOffset.Y = (float)PennerDoubleAnimation.BackEaseIn(animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;

                        // The width eases from OriginalOffset.Width down to 0.
                        case AnimationTypes.Book:
                            {
                                Offset.Width = OriginalOffset.Width - (int)PennerDoubleAnimation.BackEaseIn(animateTime, 0, OriginalOffset.Width, ANIM_LENGTH);
                            }
                            break;

                        case AnimationTypes.Grow:
                            {
                                Offset.Width = OriginalOffset.Width - (int)PennerDoubleAnimation.BackEaseIn(animateTime, 0, OriginalOffset.Width, ANIM_LENGTH);
                                Offset.Height = OriginalOffset.Height - (int)PennerDoubleAnimation.BackEaseIn(animateTime, 0, OriginalOffset.Height, ANIM_LENGTH);
                            }
                            break;

                        // Runs the in easing backwards in time, so the size offset goes from 0 to
                        // −16 × scale.
                        case AnimationTypes.BannerStretch:
                            {
                                int thisAmount = (int)(16 * animateScale);
                                animateSizeOffset.X = -thisAmount + (float)PennerDoubleAnimation.BackEaseOut(ANIM_LENGTH - animateTime, 0, thisAmount, ANIM_LENGTH);
                            }
                            break;

                        // The size offset goes from 0 to −(W − scale) / 2, so the element ends
                        // scale units wide.
                        case AnimationTypes.BannerFullStretch:
                            {
                                animateSizeOffset.X = -(float)PennerDoubleAnimation.BackEaseIn(animateTime, 0, OriginalOffset.Width - (int)animateScale, ANIM_LENGTH) / 2;
                            }
                            break;

                        // Runs backwards in time with 48 × scale. With scale 1 both offsets end at
                        // −10 after rounding.
                        case AnimationTypes.BannerDrop:
                            {
                                var anim = (float)PennerDoubleAnimation.BackEaseOut(ANIM_LENGTH - animateTime, .8f, .2f, ANIM_LENGTH);
                                int thisAmount = (int)(48 * animateScale);
                                animateOffset.Y = (float)Math.Round(-thisAmount + anim * thisAmount);
                                animateSizeOffset.Y = (float)Math.Round(-thisAmount + anim * thisAmount);
                            }
                            break;
                    }
                    break;
            }

            // An out animation hides the element, and can flag it for removal by its parent's next
            // Update. Then the phase, the block flag and the time are reset.
            if (Animation != Animations.None && animateTime >= ANIM_LENGTH)
            {
                if (Animation == Animations.Out)
                {
                    Visible = false;
                    if (destroyWhenAnimatedOut)
                        Destroy();
                }

                Animation = Animations.None;
                AnimationBlockClosingRoot = false;
                animateTime = 0;
                // The finish callback is cleared before invoking, so it fires once; a callback that
                // starts a new AnimateIn keeps the new callback passed through AnimateIn.
                Action finishedAction = actionOnAnimationFinish;
                actionOnAnimationFinish = null;
                finishedAction?.Invoke();
            }
        }

        /// <summary>
        /// For example, with parent Position (100,50,200,100), child HAlign Middle and VAlign Top,
        /// Offset (10,20,40,30) and no OffsetChildren, the anchor is (200,50), the aligned offset
        /// is (−10,20), and Position becomes (190,70,40,30) before the transient offsets are added.
        /// </summary>
        public void UpdatePosition(bool andUpdateChildren)
        {
            // Forces top-left alignment and copies the parent's Offset size, not its Position
            // size, so the parent's animated size offsets are not inherited.
            if (FitParentSize)
            {
                HAlign = HAligns.Left;
                VAlign = VAligns.Top;
                Offset = new Rectangle(Point.Zero, Parent != null ? Parent.Offset.Size : Point.Zero);
            }

            // Only the first call in an update frame advances the animation.
            UpdateAnimation(lastFrameAnimated != BaseGame.UpdateFrames);
            lastFrameAnimated = BaseGame.UpdateFrames;
            if (Parent == null)
                Position = Offset;
            else
            {
                Point thisPos = Parent.GetAlignedPosition(HAlign, VAlign, IgnoreParentPosition, IgnoreParentChildOffset);
                // The parent's OffsetChildren is added only when neither ignore flag is set.
                if (!IgnoreParentPosition && !IgnoreParentChildOffset)
                    thisPos += Parent.OffsetChildren;
                thisPos += GetAlignedOffset();

                Position = new Rectangle(thisPos, Offset.Size);


            }
            // Transient offsets change only the resolved position, never Offset. Children anchor
            // on this position, so they move along with it.
            position.Location += NudgeOffset + animateOffset.ToPoint() + shakeOffset;
            position.Size = Offset.Size;

            // A simple ballistic hop that advances on every UpdatePosition call. The velocity
            // drops by 0.3 per call and negative heights clamp to 0. For example, amount 3 peaks
            // at about 13.5 units after 10 calls.
            if (bounceVelocity > 0 || bounce > 0)
            {
                bounceVelocity -= .3f;
                bounce += bounceVelocity;
                position.Location += (bounceDirection * (float)Math.Max(0, bounce)).ToPoint();
            }

            // Applies animateSizeOffset about the centre, as described for that field.
            if (animateSizeOffset != Vector2.Zero)
            {
                position.Location -= animateSizeOffset.ToPoint();
                position.Size += animateSizeOffset.ToPoint() * new Point(2);
            }

            if (andUpdateChildren)
            {
                foreach (UIElementBase element in children)
                    element.UpdatePosition(andUpdateChildren);
            }
        }

        /// <summary>
        /// velocity is the direction the hop is pushed along, and amount is the starting speed.
        /// </summary>
        public void Bounce(Vector2 velocity, float amount)
        {
            bounce = 0;
            bounceVelocity = amount;
            bounceDirection = velocity;
        }

        /// <summary>
        /// Offset.Location names the aligned point. For Right or Bottom it is that edge, and for
        /// Middle it is the centre. For example, Right with width 40 and X −5 puts the left edge 45
        /// units left of the anchor.
        /// </summary>
        Point GetAlignedOffset()
        {
            Point location = Offset.Location;

            if (VAlign == VAligns.Bottom)
                location.Y += -Offset.Height;
            else if (VAlign == VAligns.Middle)
                location.Y += -Offset.Height / 2;
            if (HAlign == HAligns.Right)
                location.X += -Offset.Width;
            else if (HAlign == HAligns.Middle)
                location.X += -Offset.Width / 2;

            return location;
        }

        /// <summary>
        /// Called on the parent to find where a child anchors. For Right and Bottom, OffsetChildren
        /// is subtracted twice because UpdatePosition later adds it once, leaving an inset of
        /// OffsetChildren. For Middle it is subtracted once, so the net effect is zero and the
        /// child stays centred.
        /// </summary>
        Point GetAlignedPosition(HAligns hAlign, VAligns vAlign, bool ignorePosition, bool ignoreOffset)
        {
            Point alignPos = ignorePosition ? Point.Zero : Position.Location;

            if (vAlign == VAligns.Bottom)
            {
                alignPos.Y += Position.Height;
                if (!ignoreOffset)
                    alignPos.Y -= OffsetChildren.Y * 2;
            }
            else if (vAlign == VAligns.Middle)
            {
                alignPos.Y += Position.Height / 2;
                if (!ignoreOffset)
                    alignPos.Y -= OffsetChildren.Y;
            }
            if (hAlign == HAligns.Right)
            {
                alignPos.X += Position.Width;
                if (!ignoreOffset)
                    alignPos.X -= OffsetChildren.X * 2;
            }
            else if (hAlign == HAligns.Middle)
            {
                alignPos.X += Position.Width / 2;
                if (!ignoreOffset)
                    alignPos.X -= OffsetChildren.X;
            }

            return alignPos;
        }

        protected virtual void PreScissorDraw(BaseGame game, Color color)
        {

        }

        protected virtual void DrawUnique(BaseGame game, Color color)
        {

        }
        /// <summary>
        /// Padding for child anchors: Left and Top children move in by it, Right and Bottom
        /// children move in by it from the far edge, and Middle children are not moved.
        /// </summary>
        public Point OffsetChildren;

        protected virtual void HDDrawUnique()
        {

        }

        protected virtual void AfterChildrenDraw(BaseGame game, Color color)
        {
        }

        protected virtual void LateDraw(BaseGame game, Color color)
        {
        }

        /// <summary>
        /// A separate pass with the same current-root check. It does not check Visible.
        /// </summary>
        protected void HDDraw()
        {
            if (OnlyDrawIfCurrentRoot && !(Root?.IsCurrentRootOrOverlay ?? true))
                return;
            HDDrawUnique();
            foreach (UIElementBase element in children)
                element.HDDraw();
        }

        /// <summary>
        /// Draw pass: colour adjustments flow down to the children, and scissor state is pushed
        /// around the children and restored afterwards.
        /// </summary>
        public void Draw(BaseGame game, UIElementBase parent, Color color, DrawModes mode, bool evenIfNotVisible = false)
        {
            // An element of a root that is not current is still drawn only when the current root
            // is hidden and this root is among the last two in Manager.Roots.
            if (OnlyDrawIfCurrentRoot && !(Root?.IsCurrentRootOrOverlay ?? true))
                if (Manager.CurrentRoot.Visible || Manager.Roots.IndexOf(Root) < Manager.Roots.Count - 2)
                    return;

            // Flushes queued label text before this element in the Normal pass, so the text goes
            // underneath it.
            if (mode == DrawModes.Normal && RenderQueuedTextBeforeThis)
                UILabel.RenderQueuedText(game, UILabel.TextLayer.AfterUI, true, color);

            // An element drawn before it was ever updated gets one Update first.
            if (!HasUpdatedOnce)
                Update(game);
            // evenIfNotVisible applies to this call only; children are drawn with the default
            // false.
            if (!Visible && !evenIfNotVisible)
                return;

            // LockColorToWhite is applied after the custom colour, so white wins when both are
            // set.
            if (LockCustomColor.HasValue)
                color = LockCustomColor.Value;
            if (LockColorToWhite)
                color = Color.White;

            if (!firstUpdate && Parent != null)
            {
                UpdatePosition(false);
                firstUpdate = true;
            }

            // The shadow draws before the element's own content, and only in the Normal pass.
            if (shadow != null && mode == DrawModes.Normal)
                shadow.Draw(game, Parent, Color.White, DrawModes.Normal, false);

            // Children receive the adjusted colour, so transparency compounds: 0.5 on the parent
            // and 0.5 on the child leaves the child at 25%.
            color *= 1 - SemiTransparent;

            // Only RGB is halved, not alpha, and the dimming carries down to the children.
            if (Disabled == DisabledValues.DisabledAndDimmed)
            {
                color.R /= 2;
                color.G /= 2;
                color.B /= 2;
            }
            if (mode == DrawModes.Normal)
                PreScissorDraw(game, color);

            RasterizerState oldRasterizer = null;
            // The sprite batch must end so the new scissor rectangle and rasterizer state apply to
            // everything drawn after it. For example, Position (10,10,100,50) with ScissorShrink
            // (2,2) clips to (12,12,96,46), which is (24,24,192,92) in device pixels.
            if (ScissorChildren)
            {
                oldRasterizer = game.GraphicsDevice.RasterizerState;
                game.renderer.SpriteBatch.End();
                Rectangle scissor = new Rectangle(Position.Location + ScissorShrink, Position.Size + ScissorShrink * new Point(-2));
                if (overrideScissorList.Count > 0)
                    scissor = Rectangle.Intersect(scissor, overrideScissorList[overrideScissorList.Count - 1]);
                game.GraphicsDevice.ScissorRectangle = new Rectangle(scissor.Location * Scale, scissor.Size * Scale);
                game.GraphicsDevice.RasterizerState = BaseGame.scissorTestState;
                game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, BaseGame.scissorTestState);
                // Pushed so that nested scissoring descendants intersect with this clip.
                overrideScissorList.Add(scissor);
            }

            switch (mode)
            {
                case DrawModes.Late:
                    LateDraw(game, color);
                    break;

                case DrawModes.Normal:
                    DrawUnique(game, color);
                    break;
            }

            // Children draw in list order, with this element as their parent and the same mode.
            foreach (UIElementBase element in children)
                element.Draw(game, this, color, mode);

            // Features draw after the children and before AfterChildrenDraw.
            foreach (UIFeatureBase feature in features)
                feature.Draw(game, color);

            switch (mode)
            {
                case DrawModes.Normal:
                    AfterChildrenDraw(game, color);
                    break;
            }

            // Pops this element's clip and restarts the batch with the enclosing clip, or with the
            // full render size at the outermost level. The old rasterizer state comes back only
            // when the stack is empty.
            if (ScissorChildren)
            {
                overrideScissorList.RemoveAt(overrideScissorList.Count - 1);
                game.renderer.SpriteBatch.End();
                if (overrideScissorList.Count > 0)
                {
                    Rectangle otherScissor = overrideScissorList[overrideScissorList.Count - 1];
                    game.GraphicsDevice.ScissorRectangle = new Rectangle(otherScissor.Location * Scale, otherScissor.Size * Scale);
                }
                else
                    game.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, Renderer.RenderSize.X, Renderer.RenderSize.Y);
                if (overrideScissorList.Count == 0)
                    game.GraphicsDevice.RasterizerState = oldRasterizer;
                game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, overrideScissorList.Count > 0 ? BaseGame.scissorTestState : oldRasterizer);
            }
        }

        /// <summary>
        /// Recursive over all descendants. The close sound is skipped while an out animation is
        /// already running. The close animation blocks root closing until it finishes.
        /// </summary>
        public void RunCloseAnimation()
        {
            if (Animation != Animations.Out && CloseSound != null)
                SoundManager.Play(CloseSound, 1, 0, 0, SoundManager.Types.SoundEffect);
            if (CloseAnimation != AnimationTypes.None)
                AnimateOut(CloseAnimation, closeAnimationTimeMultiplier, closeAnimationScale, 0, true);
            foreach (UIElementBase child in children)
                child.RunCloseAnimation();
        }

        protected virtual void OnDestroy()
        {

        }

        protected virtual void DisplayExitConfirmation()
        {
            BaseGame.AddBanner("No exit confirmation function exists.");
        }

        protected virtual CloseStates ReadyToCloseB()
        {
            return CloseStates.Ready;
        }

        /// <summary>
        /// Checks the element itself, then every descendant recursively, and returns the strongest
        /// state found.
        /// </summary>
        public CloseStates ReadyToClose()
        {
            // An out animation that blocks closing returns at once, before ReadyToCloseB or any
            // child is asked.
            if (Animation == Animations.Out && AnimationBlockClosingRoot)
                return CloseStates.WaitForAnimation;

            bool needToWaitForAnimation = false;
            bool blockClosing = false;
            switch (ReadyToCloseB())
            {
                case CloseStates.WaitForAnimation:
                    needToWaitForAnimation = true;
                    break;

                case CloseStates.BlockClosing:
                    blockClosing = true;
                    break;

                // Needs a non-null Root. With AutoClose set, this case counts as Ready. Otherwise
                // closing is blocked, and the confirmation is shown only while this root is
                // current or an overlay.
                case CloseStates.ConfirmationDialogue:
                    if (!Root.AutoClose)
                    {
                        blockClosing = true;
                        if (Root.IsCurrentRootOrOverlay)
                            DisplayExitConfirmation();
                    }
                    break;
            }

            // A child's ReadyToClose never returns ConfirmationDialogue, so only these two states
            // need handling.
            foreach (UIElementBase child in children)
            {
                switch (child.ReadyToClose())
                {
                    case CloseStates.WaitForAnimation:
                        needToWaitForAnimation = true;
                        break;

                    case CloseStates.BlockClosing:
                        blockClosing = true;
                        break;
                }
            }

            if (blockClosing)
                return CloseStates.BlockClosing;

            if (needToWaitForAnimation)
                return CloseStates.WaitForAnimation;

            return CloseStates.Ready;
        }

        /// <summary>
        /// Pre-order: OnClose fires here before any child's.
        /// </summary>
        public void Close()
        {
            OnClose?.Invoke();
            foreach (UIElementBase child in children)
                child.Close();
        }

        /// <summary>
        /// The base element never handles a failed scroll.
        /// </summary>
        public virtual bool FailedScroll(Point direction)
        {
            return false;
        }

        public virtual float SortValue(string key)
        {
            return 0;
        }

        public virtual string SortString(string key)
        {
            return "";
        }

        public virtual void InitAfterHierachyCreated()
        {

        }

        protected virtual void ReturnFromDeeperRootB()
        {

        }

        protected virtual void PrepareToReturnFromDeeperRootB()
        {

        }

        /// <summary>
        /// Pre-order: the element's own hook runs, then each descendant's in list order;
        /// PrepareToReturnFromDeeperRoot below works the same way.
        /// </summary>
        public void ReturnFromDeeperRoot()
        {
            ReturnFromDeeperRootB();
            foreach (UIElementBase child in children)
                child.ReturnFromDeeperRoot();
        }

        public void PrepareToReturnFromDeeperRoot()
        {
            PrepareToReturnFromDeeperRootB();
            foreach (UIElementBase child in children)
                child.PrepareToReturnFromDeeperRoot();
        }
    }
}
