/*
 * Moves its element with the mouse. Hovering and then pressing the left button grabs it, and while
 * the button stays held each enabled update places the element at the mouse position plus the
 * offset captured at grab. The location is clamped to a box relative to the element's offset at
 * construction, optionally kept on screen, and optionally restored so that only movement amounts
 * are reported. Each update then refreshes movement amounts, raises edge and state events, and
 * stores this frame's position and inner mouse position for the next frame's differences.
 */
using Microsoft.Xna.Framework;
using System;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// Makes an element draggable when attached to it
    /// </summary>
    public class UIFeature_Draggable : UIFeatureBase {
        public enum States {
            Normal,
            Hover,
            Dragging
        }

        private readonly Point MaxBounds = new Point(int.MinValue, int.MaxValue);

        private Point lastPosition;
        private Point originalOffset;
        /// <summary>
        /// Limits are relative to the element's location at construction, not absolute; Top,
        /// Bottom, Left and Right add that location back.
        /// </summary>
        public int MinX, MinY, MaxX, MaxY;
        public States State { get; private set; }
        public Point AmountMovedThisFrame { get; private set; }
        public Point AmountMovedSinceGrab { get; private set; }

        public event Action StateChanged, HitTop, HitBottom, HitLeft, HitRight, Grabbed, Released;
        public Point GrabOffset { get; private set; }
        public Point MousePositionInsideOnGrab { get; private set; }
        public Point MousePositionInsideLastFrame { get; private set; }
        public Point ElementOffsetWhenGrabbed { get; private set; }
        public Point DraggedOffset { get; private set; }
        public bool BlockDraggingDown;
        /// <summary>
        /// The edge properties require an exact match between the element's offset and the limit.
        /// </summary>
        public bool AtBottom {
            get { return Element.Offset.Y == Bottom; }
        }
        public bool AtTop {
            get { return Element.Offset.Y == Top; }
        }
        public bool AtLeft {
            get { return Element.Offset.X == Left; }
        }
        public bool AtRight {
            get { return Element.Offset.X == Right; }
        }
        public int Bottom {
            get { return originalOffset.Y + MaxY; }
        }
        public int Top {
            get { return originalOffset.Y + MinY; }
        }
        public int Left {
            get { return originalOffset.X + MinX; }
        }
        public int Right {
            get { return originalOffset.X + MaxX; }
        }
        /// <summary>
        /// Counts enabled updates spent dragging and is reset to 0 on each grab.
        /// </summary>
        public int DraggedFrames { get; private set; }

        private bool lockWithinScreen;
        private bool doNotMoveElement;

        public UIFeature_Draggable(UIElementBase element, int minX = -100000, int maxX = 100000, int minY = -100000, int maxY = 100000, bool lockWithinScreen = true, bool doNotMoveElement = false) : base(element) {
            originalOffset = element.Offset.Location;
            MaxX = maxX;
            MinX = minX;
            MaxY = maxY;
            MinY = minY;
            this.lockWithinScreen = lockWithinScreen;
            this.doNotMoveElement = doNotMoveElement;
        }

        /// <summary>
        /// Shifts where the element sits relative to the cursor for the rest of the current drag;
        /// the next grab overwrites it.
        /// </summary>
        public void AdjustGrabOffset(Point adjustBy) {
            GrabOffset += adjustBy;
        }

        /// <summary>
        /// Moves by the given amount and clamps to the limits only, without the screen lock. It
        /// leaves the state at Dragging, so the next EnabledUpdate with the left button up raises
        /// Released and returns to Normal.
        /// </summary>
        public void ManualMove(Point move) {
            if (!Enabled) return;
            State = States.Dragging;
            Element.Offset.Location += move;
            Element.Offset.Location = ClampPointToLimits(Element.Offset.Location);
        }

        protected override void EnabledUpdate(bool AwaitClose) {
            States oldState = State;
            // When AwaitClose is set, the feature does nothing this frame and raises no events.
            if (AwaitClose) {
                return;
            }
            // Location at the start of the frame, used by BlockDraggingDown and restored when
            // doNotMoveElement is set.
            Point last = Element.Offset.Location;
            // A drag in progress always takes the else branch, so it ends only when the left
            // button is released, wherever the mouse is.
            if (Element.MouseOver(true) && State != States.Dragging) {
                if (State != States.Dragging)
                    State = States.Hover;
                if (BaseGame.mouseInput.MouseLeftButtonJustPressedAndCancel) {
                    Grabbed?.Invoke();
                    State = States.Dragging;
                    ElementOffsetWhenGrabbed = Element.Offset.Location;
                    MousePositionInsideOnGrab = Element.MousePositionInside;
                    // Element offset minus mouse position keeps the grabbed point under the
                    // cursor: offset (50, 40) and mouse (70, 45) give (-20, -5), so a later mouse
                    // at (100, 45) places the element at (80, 40).
                    GrabOffset = (Element.Offset.Location - Element.MousePosition);
                    DraggedFrames = 0;
                }
            } else {
                if (State != States.Dragging)
                    State = States.Normal;
                else if (State == States.Dragging && !BaseGame.mouseInput.mouseLeftPressed) {
                    Released?.Invoke();
                    State = States.Normal;
                }
            }
            if (State == States.Dragging) {
                Element.Offset.Location = Element.MousePosition + GrabOffset;
                DraggedFrames++;
            }

            // Limit clamping runs before BlockDraggingDown and the screen lock, so the screen lock
            // can still push the element past the limits.
            Element.Offset.Location = ClampPointToLimits(Element.Offset.Location);
            if (State == States.Dragging) {
                if (BlockDraggingDown && Element.Offset.Y > last.Y)
                    Element.Offset.Y = last.Y;
            }

            if (lockWithinScreen) {
                // Keeps parent position plus offset between minus half the element's size and the
                // render size divided by the UI scale minus half the element's size, first for X
                // and then for Y.
                Element.Offset.X = Math.Max(Element.Offset.X, -Element.Parent.Position.X - Element.Offset.Width / 2);
                Element.Offset.X = Math.Min(Element.Offset.X, -Element.Parent.Position.X - (Element.Offset.Width / 2) + Renderer.RenderSize.X / UIElementBase.Scale.X);
                Element.Offset.Y = Math.Max(Element.Offset.Y, -Element.Parent.Position.Y - Element.Offset.Height / 2);
                Element.Offset.Y = Math.Min(Element.Offset.Y, -Element.Parent.Position.Y - (Element.Offset.Height / 2) + Renderer.RenderSize.Y / UIElementBase.Scale.Y);
            }

            DraggedOffset = Element.Offset.Location;
            // With doNotMoveElement, the amounts come from the mouse's movement inside the
            // element, and the element is put back at its start-of-frame location, while
            // DraggedOffset keeps where it would have gone.
            if (doNotMoveElement) {
                AmountMovedSinceGrab = Element.MousePositionInside - MousePositionInsideOnGrab;
                AmountMovedThisFrame = Element.MousePositionInside - MousePositionInsideLastFrame;
            } else {
                // Frame movement compares the absolute Position with the value stored at the end
                // of the last update; movement since grab compares offsets.
                AmountMovedThisFrame = Element.Position.Location - lastPosition;
                AmountMovedSinceGrab = Element.Offset.Location - ElementOffsetWhenGrabbed;
            }
            if (doNotMoveElement) Element.Offset.Location = last;
            // Refreshes Position so the edge checks and lastPosition see this frame's placement.
            Element.UpdatePosition(true);

            // Edge events fire only on frames where the element is on a limit and its position
            // changed since the last frame, so resting on an edge does not repeat them.
            if (AtTop && lastPosition.Y != Element.Position.Y)
                HitTop?.Invoke();
            if (AtBottom && lastPosition.Y != Element.Position.Y)
                HitBottom?.Invoke();

            if (AtLeft && lastPosition.X != Element.Position.X)
                HitLeft?.Invoke();
            if (AtRight && lastPosition.X != Element.Position.X)
                HitRight?.Invoke();
            if (oldState != State)
                StateChanged?.Invoke();
            lastPosition = Element.Position.Location;
            MousePositionInsideLastFrame = Element.MousePositionInside;
        }

        public Point ClampPointToLimits(Point point) {
            return new Point(
                MathHelper.Clamp(point.X, originalOffset.X + MinX, originalOffset.X + MaxX),
                MathHelper.Clamp(point.Y, originalOffset.Y + MinY, originalOffset.Y + MaxY));
        }
        public Vector2 ClampVectorToLimits(Vector2 vec) {
            return new Vector2(
                MathHelper.Clamp(vec.X, originalOffset.X + MinX, originalOffset.X + MaxX),
                MathHelper.Clamp(vec.Y, originalOffset.Y + MinY, originalOffset.Y + MaxY));
        }
    }
}
