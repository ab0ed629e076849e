/*
 * Tracks a vertical scroll fraction between 0 and 1 for a panel of content and draws a track with
 * a thumb. The owner calls the two-argument Update each frame with the content height and the
 * track height; it applies wheel, right-stick, click and drag input, clamps the fraction and moves
 * the thumb through AdjustScrollPosition, which raises ChangedScrollPosition. OffsetPixels turns
 * the fraction into a negative pixel offset for drawing the content. When panelHeight is smaller
 * than the track, every conversion uses the panel height as the track length; otherwise it uses
 * the track height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace MonoProtoFramework.GUI
{
    public class GUIControlScrollBar : GUIControlBase
    {
        /// <summary>
        /// Height of the scrolled content in pixels.
        /// </summary>
        public int panelHeight;
        /// <summary>
        /// Number of wheel steps the track height is divided into for tall content; read by
        /// AdjustPercentPerScroll.
        /// </summary>
        public int scrollParts = 10;

        /// <summary>
        /// right now, the scroll bar's Y position relative to the full panel height
        /// </summary>
        private float percentScrolled = 0f;
        /// <summary>
        /// Fraction added or removed per wheel or stick step; AdjustPercentPerScroll recomputes it
        /// whenever the sizes or the cap change, which overwrites any value set directly.
        /// </summary>
        public float percentPerScroll = 0.1f;

        public bool DisableWheelScroll = false;
        private float MaxScrollPerWheel = 1f;

        public float PercentScrolled { get { return percentScrolled; } }

        private Rectangle scrollPositionRect;
        private Rectangle scrollAreaRect;

        public Action ChangedScrollPosition;

        public int Left { get { return scrollAreaRect.Left; } }
        public int Width { get { return scrollAreaRect.Width; } }
        public int Right { get { return scrollAreaRect.Right; } }

        /// <summary>
        /// Example: 0.25 scrolled of an 800-pixel panel gives -200.
        /// </summary>
        public int OffsetPixels { get { return -(int)(percentScrolled * panelHeight); } }

        /// <summary>
        /// Mouse Y at the previous drag frame, or -1 when no press has started inside the track.
        /// </summary>
        int mouseStartYPos = -1;

        /// <summary>
        /// The thumb is as wide as the track, and AdjustScrollPosition sets its Y.
        /// </summary>
        public GUIControlScrollBar(Rectangle scrollArea, int panelHeight, int scrollHeight = 20)
        {
            this.panelHeight = panelHeight;
            this.scrollAreaRect = scrollArea;
            scrollPositionRect = new Rectangle(scrollAreaRect.X, 0, scrollArea.Width, scrollHeight);
            AdjustScrollPosition();
            AdjustPercentPerScroll();
        }

        public override void SetNewDefault()
        {
        }

        public override void ResetToDefault()
        {
        }

        /// <summary>
        /// Does nothing; the overload that takes heights does all the per-frame work.
        /// </summary>
        public override void Update()
        {
        }

        /// <summary>
        /// Sets position
        /// </summary>
        /// <param name="maxScrollHeight">The range scrolled through. When scrolled fully, there is still content below it.</param>
        public void Update(int actualContentsHeight, int maxScrollHeight)
        {
            // Records whether the thumb must be repositioned at the end.
            bool changed = false;

            // A negative content height is treated as its magnitude.
            if (actualContentsHeight < 0) actualContentsHeight = Math.Abs(actualContentsHeight);

            if (panelHeight != actualContentsHeight)//panel is not the correct size
            {
                //resize the panel
                panelHeight = actualContentsHeight;
                AdjustPercentPerScroll();
                changed = true;
            }
            if (scrollAreaRect.Height != maxScrollHeight) {
                scrollAreaRect.Height = maxScrollHeight;
                AdjustPercentPerScroll();
                changed = true;
            }

            if (!DisableWheelScroll)
            {
                // Moves one step per call, however far the wheel turned; wheel down or stick down
                // scrolls further. The < 1 and > 0 checks allow one step past either end, which
                // the clamp below undoes.
                if ((BaseGame.mouseInput.GetScrollWheelDifference() < 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y < 0f) && percentScrolled < 1f)
                {
                    percentScrolled += percentPerScroll;
                    changed = true;
                }
                else if ((BaseGame.mouseInput.GetScrollWheelDifference() > 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y > 0f) && percentScrolled > 0f)
                {
                    percentScrolled -= percentPerScroll;
                    changed = true;
                }
                // The wheel difference is reset once it has been used here.
                if (BaseGame.mouseInput.GetScrollWheelDifference() != 0)
                {
                    BaseGame.mouseInput.ResetScrollWheel();
                }
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {

                // A press inside the track starts a drag; if it misses the thumb, the thumb first
                // jumps so that its top is at the click. Example: a track at Y 100 that is 400
                // high with a 2000-pixel panel turns a click at 300 into (300 - 100) / 400 = 0.5.
                if (scrollAreaRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseStartYPos = BaseGame.mouseInput.MousePosition.Y;

                    if (!scrollPositionRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        if (panelHeight < scrollAreaRect.Height)
                            SetPercentScrolled((float)(BaseGame.mouseInput.MousePosition.Y - scrollAreaRect.Y) / (panelHeight));
                        else
                            SetPercentScrolled((float)(BaseGame.mouseInput.MousePosition.Y - scrollAreaRect.Y) / (scrollAreaRect.Height));
                    }
                }
                else
                {
                    // A press outside the track cancels any drag.
                    mouseStartYPos = -1;
                }
            }

            // While the button is held, each frame adds the mouse's vertical movement divided by
            // the track length and then records the new Y; changed is set even when the mouse did
            // not move, so the thumb and the callback are refreshed on every held frame.
            if (BaseGame.mouseInput.mouseLeftPressed && mouseStartYPos != -1)
            {
                if (BaseGame.mouseInput.MousePosition.Y != mouseStartYPos)
                {
                    if (panelHeight < scrollAreaRect.Height)
                        percentScrolled += (float)(BaseGame.mouseInput.MousePosition.Y - mouseStartYPos) / (panelHeight);
                    else
                        percentScrolled += (float)(BaseGame.mouseInput.MousePosition.Y - mouseStartYPos) / (scrollAreaRect.Height);
                }
                mouseStartYPos = BaseGame.mouseInput.MousePosition.Y;
                changed = true;
            }

            // Final clamp to 0..1 after wheel, click and drag have all been applied.
            if (percentScrolled > 1f)
            {
                percentScrolled = 1f;
                changed = true;
            }
            if (percentScrolled < 0f)
            {
                percentScrolled = 0f;
                changed = true;
            }

            if (changed)
            {
                AdjustScrollPosition();
            }
        }

        public void SetMaxScrollPerWheel(float newMax) {
            MaxScrollPerWheel = newMax;
            AdjustPercentPerScroll();
        }

        /// <summary>
        /// Example: a 2000-pixel panel on a 400-pixel track with 10 parts gives 400 / 10 / 2000 =
        /// 0.02 per step, and a 300-pixel panel on that track gives 300 / 500 = 0.6; both are
        /// capped by MaxScrollPerWheel.
        /// </summary>
        private void AdjustPercentPerScroll()
        {
            if (panelHeight < scrollAreaRect.Height)
            {
                percentPerScroll = Math.Min(MaxScrollPerWheel, (float)panelHeight / (scrollAreaRect.Height+100));
            }
            else
            {
                percentPerScroll = Math.Min(MaxScrollPerWheel, (float)scrollAreaRect.Height / (scrollParts) / panelHeight);
            }
        }

        /// <summary>
        /// Sets the scrolled percentage.
        /// </summary>
        /// <param name="percent">Between 0 and 1</param>
        public void SetPercentScrolled(float percent)
        {
            // Clamps to 0..1, then always moves the thumb and raises the callback, even when the
            // value is unchanged.
            percentScrolled = percent;
            if (percentScrolled > 1f)
            {
                percentScrolled = 1f;
            }
            if (percentScrolled < 0f)
            {
                percentScrolled = 0f;
            }

            AdjustScrollPosition();
        }

        /// <summary>
        /// Places the thumb top at the track Y plus the fraction times the track length, capped so
        /// that the thumb's bottom stays inside. Example: with a 400 track and a 20 thumb, a
        /// fraction of 1 would give 400 but is capped at 380 below the track top. The callback
        /// fires on every call.
        /// </summary>
        private void AdjustScrollPosition()
        {
            if (panelHeight < scrollAreaRect.Height)
            {
                scrollPositionRect.Y = scrollAreaRect.Y + (int)(percentScrolled * panelHeight);

                if (scrollPositionRect.Y > (scrollAreaRect.Y + panelHeight - scrollPositionRect.Height))
                {
                    scrollPositionRect.Y = (scrollAreaRect.Y + panelHeight - scrollPositionRect.Height);
                }
            }
            else {
                scrollPositionRect.Y = scrollAreaRect.Y + (int)(percentScrolled * scrollAreaRect.Height);

                if (scrollPositionRect.Y > (scrollAreaRect.Y + scrollAreaRect.Height - scrollPositionRect.Height))
                {
                    scrollPositionRect.Y = (scrollAreaRect.Y + scrollAreaRect.Height - scrollPositionRect.Height);
                }
            }

            if (ChangedScrollPosition != null) {
                ChangedScrollPosition();
            }
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            // The track is drawn darker while hovered (0.5 against 0.2 alpha), and the thumb is
            // fully white while hovered and 70 percent otherwise.
            game.DrawColoredRectangle(scrollAreaRect, scrollAreaRect.Intersects(BaseGame.mouseInput.MousePosition) ? (Color.Gray * 0.5f) : (Color.Gray * 0.2f));
            game.DrawColoredRectangle(scrollPositionRect, scrollPositionRect.Intersects(BaseGame.mouseInput.MousePosition) ? (Color.White) : (Color.White * 0.7f));
            game.DrawRectOutline(Color.Black, scrollPositionRect);
        }

        /// <summary>
        /// Keeps the thumb in the track's column; the thumb's Y is recomputed from the fraction,
        /// which also raises ChangedScrollPosition.
        /// </summary>
        public override void UpdateLocation(int x, int y)
        {
            scrollAreaRect.X = x;
            scrollAreaRect.Y = y;

            scrollPositionRect.X = x;

            AdjustScrollPosition();
        }

        internal void DrawDebug(BaseGame game)
        {
            // Prints the track height and the thumb's Y to the right of the track.
            game.DrawString(scrollAreaRect.Height + " height", new Vector2(scrollAreaRect.Right + 5, scrollAreaRect.Y), Color.White);
            game.DrawString(scrollPositionRect.Y + " scrollpos", new Vector2(scrollAreaRect.Right + 5, scrollAreaRect.Y + 30), Color.White);
        }
    }
}
