/*
 * Drives a scroll bar linked to an IUIScrollable along one axis. Each Update reads mouse and
 * secondary-thumbstick input, pushes scroll changes into the scrollable element, then recomputes
 * the bar's size, position and drag ratio from the element's content size, viewport size and
 * scroll position. Dragging the bar, clicking the track and thumbstick input are the three ways
 * the bar changes scroll. The drag ratio computed at the end of one Update converts pixels to
 * scroll units in the next. Subclasses supply the thumbstick reading and may fix the bar length.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// Base class for a Scroll Bar in the UI system.
    /// Provides base functionality for scroll bars and leaves control logic for graphical scroll bars.
    /// </summary>
    public abstract class ScrollBarBase : UIElementBase {

        public enum Directions {
            Vertical,
            Horizontal
        }

        /// <summary>
        /// The size of the Bar element
        /// </summary>
        protected int BarSize { get; private set; }
        /// <summary>
        /// The current position of the bar.
        /// </summary>
        protected int BarPosition { get; private set; }
        /// <summary>
        /// Whether to invert vertical due to weird scroll direction logic
        /// </summary>
        public bool InvertVertical { get; set; }
        /// <summary>
        /// Disable visibility control by the scroll bar itself
        /// </summary>
        public bool ManuallySetVisibility { get; set; }
        public bool AlwaysScrollWithSecondaryThumbstick { get; set; }
        public IUIScrollable ScrollableElement { get; private set; }
        public bool Grabbed { get; private set; }
        /// <summary>
        /// True when Scroll ran during the current or the previous update frame, so a reader that
        /// runs one frame late still sees it.
        /// </summary>
        public bool ScrolledThisFrame { get {
                return lastScrolledFrame >= BaseGame.UpdateFrames - 1;
            } }
        protected bool HoverBar { get; private set; }
        protected int ScrollArea { get; private set; }
        protected Directions direction;
        private bool lockBarSize;
        private int lockedBarSize;
        private int lastScrolledFrame;
        protected int buttonSize;
        public int ScrollAmount { get; set; }
        /// <summary>
        /// Mouse position at grab time, shifted back by the current scroll converted to bar pixels,
        /// so (mouse - grabPosition) / dragRatio later gives an absolute scroll position rather
        /// than a delta.
        /// </summary>
        private Vector2 grabPosition;
        protected int height, width;
        private bool hideWhenFull;

        public ScrollBarBase(UIElementBase parent, Point offset, int width, int height, IUIScrollable scrollableElement, int scrollPerClick = 1, bool hideWhenFull = false) : base(parent, new Rectangle(offset, new Point(width, height)), false) {

            ScrollableElement = scrollableElement;

            this.width = width;
            this.height = height;
            this.hideWhenFull = hideWhenFull;

            // A bar taller than it is wide is vertical; a square or wider bar is horizontal.
            direction = height > width ? Directions.Vertical : Directions.Horizontal;
            ScrollAmount = scrollPerClick;
        }

        /// <summary>
        /// Fixes the bar length for every later UpdateScroll and also stops ScrollToMouse from
        /// centring the bar on the click.
        /// </summary>
        protected void LockBarSize(int size) {
            lockBarSize = true;
            lockedBarSize = size;
        }

        /// <summary>
        /// True only when the content is longer than the viewport on the bar's own axis; equal
        /// sizes cannot scroll.
        /// </summary>
        private bool CanScroll() {
            if (direction == Directions.Vertical &&
                ScrollableElement.ViewPortSize.Y < ScrollableElement.ContentSize.Y) {
                return true;
            } else {
                if (direction == Directions.Horizontal &&
                    ScrollableElement.ViewPortSize.X < ScrollableElement.ContentSize.X) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        protected override void Update() {
            if (ScrollableElement == null) return;
            // HoverBar is cleared every frame and set again only while the bar is not grabbed, so
            // it reads false during a drag.
            HoverBar = false;
            if (!Grabbed) {
                if (CanScroll()) {
                    if (direction == Directions.Vertical) {
                        // Bar hit test in local coordinates: the bar spans BarPosition to
                        // BarPosition + BarSize along the axis and the full thickness across it.
                        if (new Rectangle(0, BarPosition, width, BarSize).Contains(MousePositionInside)) {
                            HoverBar = true;
                            if (MouseLeftButtonJustPressed) {
                                Grabbed = true;
                                grabPosition = MousePosition.ToVector2();
                                if (ScrollableElement.ContentSize.Y > ScrollableElement.ViewPortSize.Y)
                                    grabPosition.Y -= (InvertVertical ? -1 : 1) * ScrollableElement.ScrollPosition.Y * dragRatio;
                            }
                        }
                    } else if (direction == Directions.Horizontal) {
                        if (new Rectangle(BarPosition, 0, BarSize, height).Contains(MousePositionInside)) {
                            HoverBar = true;
                            if (ScrollableElement.ContentSize.X > ScrollableElement.ViewPortSize.X)
                                if (MouseLeftButtonJustPressed) {
                                    Grabbed = true;
                                    grabPosition = MousePosition.ToVector2();
                                    grabPosition.X -= ScrollableElement.ScrollPosition.X * dragRatio;
                                }
                        }
                    }
                    // A press on the track outside the bar jumps the scroll there; the track
                    // excludes the buttonSize region at each end.
                    if (!Grabbed) {
                        if (direction == Directions.Vertical &&
                            new Rectangle(0, buttonSize, width, ScrollArea).Contains(MousePositionInside)) {
                            if (MouseLeftButtonJustPressed) {
                                ScrollToMouse();
                            }
                        } else if (direction == Directions.Horizontal &&
                            new Rectangle(buttonSize, 0, ScrollArea, height).Contains(MousePositionInside)) {
                            if (MouseLeftButtonJustPressed) {
                                ScrollToMouse();
                            }
                        }
                    }
                }
                if (AlwaysScrollWithSecondaryThumbstick) {
                    if (Math.Abs(SecondaryThumbstick().Y) > BaseGame.MINIMUM_THUMBSTICK_SENSITIVITY) {
                        // Runs even when content fits and on horizontal bars, always using stick
                        // Y. The amount is negated here and again in Scroll: Y 0.5 gives amount -2
                        // and a scroll of (0, 2) on a vertical bar; the int cast turns any |Y|
                        // below 0.25 into 0.
                        Scroll((int)(4 * -SecondaryThumbstick().Y));
                    }
                }
                // Unless visibility is managed externally, the bar shows only while content
                // overflows the viewport on its axis; this is not refreshed while grabbed.
                if (!ManuallySetVisibility)
                    Visible = direction == Directions.Vertical ? ScrollableElement.ContentSize.Y > ScrollableElement.ViewPortSize.Y : ScrollableElement.ContentSize.X > ScrollableElement.ViewPortSize.X;
            }
            if (Grabbed) {
                // Releasing the left button anywhere ends the drag, even off the bar.
                if (!BaseGame.mouseInput.mouseLeftPressed) {
                    Grabbed = false;
                } else {
                    // Converts the mouse offset from grabPosition into scroll units: with
                    // dragRatio 0.3, grabPosition.Y 70 and mouse Y 100 this gives 30 / 0.3 = 100
                    // along Y.
                    Vector2 diffBy = new Vector2((MousePosition.ToVector2().X - grabPosition.X) / dragRatio, (MousePosition.ToVector2().Y - grabPosition.Y) / dragRatio);
                    if (direction == Directions.Vertical)
                        diffBy.X = 0;
                    if (direction == Directions.Horizontal)
                        diffBy.Y = 0;
                    if (InvertVertical)
                        diffBy.Y *= -1;
                    ScrollableElement.SetScroll(diffBy, true);
                }
            }

            // Runs every frame, grabbed or not, so bar geometry and dragRatio follow scroll
            // changes from any source.
            if (direction == Directions.Vertical)
                UpdateScroll(ScrollableElement.ContentSize.Y, ScrollableElement.ViewPortSize.Y, ScrollableElement.ScrollPosition.Y);
            else
                UpdateScroll(ScrollableElement.ContentSize.X, ScrollableElement.ViewPortSize.X, ScrollableElement.ScrollPosition.X);
        }

        private void ScrollToMouse() {
            // Mouse position along the track, less the leading button, divided by dragRatio gives
            // scroll units; the half-bar subtraction puts the bar's centre under the mouse.
            // Example: mouse Y 100, buttonSize 10, BarSize 60, dragRatio 0.3 give 90 / 0.3 - 30 /
            // 0.3 = 200.
            Vector2 amount = new Vector2((MousePositionInside.ToVector2().X - buttonSize) / dragRatio, (MousePositionInside.ToVector2().Y - buttonSize) / dragRatio);
            if (!lockBarSize)
                amount -= new Vector2(BarSize / 2) / dragRatio;
            if (direction == Directions.Vertical)
                amount.X = 0;
            if (direction == Directions.Horizontal)
                amount.Y = 0;
            ScrollableElement.SetScroll(amount);
        }

        protected abstract Vector2 SecondaryThumbstick();

        /// <summary>
        /// Positive amounts scroll toward the start, since the value is negated before
        /// ScrollableElement.Scroll; the frame is recorded for ScrolledThisFrame.
        /// </summary>
        protected void Scroll(int amount) {
            if (direction == Directions.Vertical)
                ScrollableElement.Scroll(new Vector2(0, -amount));
            else
                ScrollableElement.Scroll(new Vector2(-amount, 0));
            lastScrolledFrame = BaseGame.UpdateFrames;
        }

        /// <summary>
        /// Bar pixels per scroll unit, set at the end of UpdateScroll.
        /// </summary>
        float dragRatio;

        public void UpdateScroll(float contentSize, float viewPortSize, float scrollPosition) {
            // ScrollArea is the track length between the two end buttons.
            if (direction == Directions.Vertical)
                ScrollArea = Offset.Height - buttonSize * 2;
            else
                ScrollArea = Offset.Width - buttonSize * 2;
            // Example: Offset.Height 200 and buttonSize 10 give ScrollArea 180; content 600 and
            // viewport 200 give BarSize 60 when width is at most 60; maxScroll is 400, scroll 100
            // gives scrolled 0.25 and barRange 120, so BarPosition is 0.25 * 120 + 10 = 40 and
            // dragRatio is 0.3.
            float ratio = viewPortSize / contentSize;
            if (lockBarSize) {
                BarSize = lockedBarSize;
            } else {
                if (direction == Directions.Vertical)
                    BarSize = (int)MathHelper.Clamp(ScrollArea * ratio, width, ScrollArea);
                else
                    BarSize = (int)MathHelper.Clamp(ScrollArea * ratio, height, ScrollArea);
            }
            // At least 1, so content that fits does not cause a division by zero.
            float maxScroll = Math.Max(1, contentSize - viewPortSize);
            float scrolled = scrollPosition / maxScroll;
            // Negative scroll positions are clamped to 0; values above maxScroll are not clamped.
            scrolled = Math.Max(0, scrolled);
            float barRange = ScrollArea - BarSize;
            if (direction == Directions.Vertical)
                BarPosition = (int)Math.Round(barRange * scrolled + buttonSize);
            else
                BarPosition = (int)Math.Round(barRange * scrolled + buttonSize);

            dragRatio = barRange / maxScroll;
        }
    }
}
