/*
 * Draws an animated selection cursor as four corner sprites around a target rectangle. SetCursor
 * sets the ideal position and size. Each enabled frame, EnabledUpdate moves the position toward
 * the ideal with UIManagerBase.Move and closes 40% of the size gap, keeping the previous values.
 * Draw then walks from the previous position to the current one in unit steps, drawing faint
 * blurred corners as a trail and the final corners at the end, each with a sine bounce and a
 * scissor check. Hide, SnapNext and the first nonzero target make the next placement jump instead
 * of glide.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;

namespace MonoProtoFramework.NewUI
{
    public class UIFeature_Cursor : UIFeatureBase
    {
        public enum BounceDirections
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        /// <summary>
        /// Built from the current animated position and size, not the target, so it lags behind
        /// SetCursor while the cursor is moving.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle(position.ToPoint(), size.ToPoint()); } }
        int spriteId = 3426;
        public bool CanBeVisible { get; set; } = true;
        /// <summary>
        /// Bypasses the CanBeVisible flag and the mouse-mode hiding check in Draw, but not the
        /// other early returns there.
        /// </summary>
        public bool AlwaysVisible { get; set; } = false;


        public UIFeature_Cursor(UIRoot root) : base(root) { }

        public Color Color { get; set; }
        private Vector2 position, idealPosition, size, idealSize;
        private Vector2 prevPosition, prevSize;
        /// <summary>
        /// hidden and snapNext make the next SetCursor jump instead of ease. Draw shows nothing
        /// until reachedPositionForFirstTime is set by a nonzero ideal position. frames drives the
        /// bounce phase.
        /// </summary>
        bool hidden, snapNext, reachedPositionForFirstTime;
        int frames;
        protected override void EnabledUpdate(bool AwaitClose)
        {
            prevPosition = position;
            position = UIManagerBase.Move(position, idealPosition, 1);
            // On the first nonzero target the cursor is placed directly on it, so it doesn't glide
            // in from the origin.
            if (!reachedPositionForFirstTime && idealPosition != Vector2.Zero)
            {
                position = idealPosition;
                reachedPositionForFirstTime = true;
            }
            prevSize = size;
            // Each frame closes 40% of the remaining size gap, e.g. 10 toward 20 gives 14, then
            // 17.6, then 19.16.
            size +=(idealSize - size) * 0.4f;
            Color = Color.White;
            frames++;
        }
        public void Hide()
        {
            hidden = true;
        }

        /// <summary>
        /// Only the drawn position shifts; the ideal position stays, so EnabledUpdate eases the
        /// cursor back unless SetCursor is called again.
        /// </summary>
        public void OffsetForScrolling(Vector2 offset)
        {
            position += offset;
        }
        public void SnapNext()
        {
            snapNext = true;
        }
        public void SetCursor(Vector2 position, Vector2 size)
        {
            this.idealPosition = position;
            this.idealSize = size;
            if (snapNext)
            {
                this.position = this.idealPosition - new Vector2(16);
                size += new Vector2(16);
                snapNext = false;
            }
            if (hidden)
            {
                this.position = this.idealPosition;
                hidden = false;
            }
        }

        public void SetCursor(Rectangle rect)
        {
            var prevIdealPosition = this.idealPosition;
            idealPosition = rect.Location.ToVector2();
            idealSize = rect.Size.ToVector2();
            // A previous ideal X or Y at or below zero counts as no earlier target. The cursor
            // then starts 16 units up-left and 32 units larger, e.g. rect (100,50,40,20) gives
            // position (84,34) and size (72,52). prevPosition and prevSize are reset so Draw shows
            // no trail for this jump.
            if (snapNext || prevIdealPosition.X <= 0 || prevIdealPosition.Y <= 0)
            {
                position = idealPosition + new Vector2(-16);
                size = idealSize + new Vector2(16 * 2);
                snapNext = false;
                hidden = false;
                prevPosition = position;
                prevSize = size;
            }
            else if (hidden)
            {
                // After Hide, the cursor reappears exactly on the target with no shrink animation.
                position = idealPosition;
                size = idealSize;
                hidden = false;
            }
        }
        public override void Draw(BaseGame game, Color color)
        {
            if (!AlwaysVisible)
            {
                if (!CanBeVisible)
                    return;
                // Outside gamepad UI mode, the cursor is hidden while the mouse is in use and the
                // selected element sets ShowCursorForMouse to false.
                if (UserSettings.UIMode != (int)UserSettings.UIModes.Gamepad && Element.Root?.SelectedElement?.ShowCursorForMouse == false && Element.Manager.UsingMouse)
                    return;
            }
            if (Element.Root?.SelectedElement == null)
                return;
            // Only the cursor of the manager's current root draws, so other roots don't show
            // theirs.
            if(Element != Element.Manager.CurrentRoot)
                return;
            if(hidden || !reachedPositionForFirstTime)
                return;
            if (Element != null && Element.Manager != null && Element.Manager.CurrentRoot != null)
            {
                var cursorNormal = SpriteSheets.GetSpriteFrame("UI/Misc", "cursor");
                var cursorBlur = SpriteSheets.GetSpriteFrame("UI/Misc", "cursor_blur");
                Vector2 scale = new Vector2(2);
                // The sprite origin is its centre, so each flip mirrors a corner in place;
                // positions are doubled into screen space by scale.
                var cursorOffset = cursorNormal.SourceSize.ToVector2() / 2;
                var dist = Vector2.Distance(prevPosition, position);
                // Steps one unit at a time from prevPosition toward position, drawing all four
                // corners at each step. The loop ends only when lerpedPosition equals position,
                // which the snap below forces once the walk is within 0.6 units.
                for (var lerpedPosition = prevPosition; ; lerpedPosition += VectorMath.Move(VectorMath.AngleBetween(lerpedPosition, position), 1))
                {
                    float lerpValue = Vector2.Distance(lerpedPosition, position);
                    // Runs from 0 at the start of the trail to 1 at the end, e.g. dist 10 with 4
                    // units left gives 0.6.
                    var lerpRatio = 1 - lerpValue / dist;
                    // With dist 0 the ratio above is NaN, but lerpValue is then 0, so this branch
                    // resets it to 1 and ends the walk. A zero previous position also skips the
                    // trail.
                    if (lerpValue < 0.6f || prevPosition == Vector2.Zero)
                    {
                        lerpedPosition = position;
                        lerpRatio = 1;
                    }
                    var lerpedSize = Vector2.Lerp(prevSize, size, lerpRatio);
                    var lerpedColor = Color;
                    // Trail copies, and the final copy after a move of 4 or more units, fade from
                    // 10% to 3% opacity along the path. Only a settled cursor (final step, dist
                    // under 4) uses the sharp sprite at full colour.
                    if (lerpRatio < 1 || dist >= 4)
                        lerpedColor *= MathHelper.Lerp(0.1f, 0.03f, lerpRatio);
                    SpriteFrame spriteFrame = lerpRatio == 1 && dist < 4 ? cursorNormal : cursorBlur;
                    // Each corner is inset 3 units from its edge, doubled, then offset by the
                    // bounce in screen pixels.
                    var drawPosition = ((lerpedPosition + new Vector2(3, 3)) * scale + Bounce(BounceDirections.TopLeft , frames).ToVector2());
                    if (!IsPositionScissored(drawPosition))
                        spriteFrame.Draw(drawPosition, Renderer.StaticSpriteBatch, lerpedColor, 0, cursorOffset, scale,SpriteEffects.None);
                    drawPosition = ((lerpedPosition + new Vector2(lerpedSize.X - 3, 3)) * scale  + Bounce(BounceDirections.TopRight, frames).ToVector2());
                    if (!IsPositionScissored(drawPosition))
                        spriteFrame.Draw(drawPosition, Renderer.StaticSpriteBatch, lerpedColor, 0, cursorOffset, scale, SpriteEffects.FlipHorizontally);
                    drawPosition = ((lerpedPosition + new Vector2(3, lerpedSize.Y - 3))  * scale  + Bounce(BounceDirections.BottomLeft, frames).ToVector2());
                    if (!IsPositionScissored(drawPosition))
                        spriteFrame.Draw(drawPosition, Renderer.StaticSpriteBatch, lerpedColor, 0, cursorOffset, scale, SpriteEffects.FlipVertically);
                    drawPosition = ((lerpedPosition + new Vector2(lerpedSize.X - 3, lerpedSize.Y - 3)) * scale + Bounce(BounceDirections.BottomRight, frames).ToVector2());
                    if (!IsPositionScissored(drawPosition))
                        spriteFrame.Draw(drawPosition, Renderer.StaticSpriteBatch, lerpedColor, 0, cursorOffset, scale, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);
                    if (lerpedPosition == position)
                        break;
                }
            }
        }
        /// <summary>
        /// Finds the nearest scissoring ancestor of the selected element (the element itself
        /// included) that doesn't exempt the cursor. A point outside that ancestor's scaled bounds,
        /// inflated by 16 on each side, is clipped. With no such ancestor nothing is clipped.
        /// </summary>
        bool IsPositionScissored(Vector2 position)
        {
            for (var cur = Element.Root?.SelectedElement; cur != null; cur = cur.Parent)
            {
                if(cur.ScissorChildren && !cur.DoNotScissorCursor)
                {
                    var rect = cur.ScaledPosition;
                    rect.Inflate(16, 16);
                    return !rect.Contains(position);
                }
            }
            return false;
        }
        public static Point Bounce(BounceDirections direction, int frames)
        {
            // sin(frames*0.15) repeats about every 42 frames (2π/0.15), moving each corner up to 2
            // pixels per axis along its diagonal; ToPoint truncates toward zero.
            float bounce = (float)Math.Sin(frames * 0.15f);
            var scale = UIElementBase.Scale.ToVector2();
            switch (direction)
            {
                case BounceDirections.TopLeft:
                return ((new Vector2(-2f) * bounce) ).ToPoint();
                case BounceDirections.TopRight:
                return ((new Vector2(2f,-2f) * bounce) ).ToPoint();
                case BounceDirections.BottomLeft:
                return ((new Vector2(-2f, 2f) * bounce) ).ToPoint();
                default:
                return ((new Vector2(2, 2) * bounce) ).ToPoint();
            }
        }
    }
}
