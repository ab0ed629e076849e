/*
 * Stacks child controls vertically under an expand button that collapses the whole group, and can
 * clip them to a fixed viewport that scrolls. ArrangeControls places each child below the previous
 * one with 5-pixel gaps and derives the collection's size from them. Scrolling re-arranges the
 * children and then shifts each one up by onscreenOffset. Update passes input to the children and
 * handles wheel, edge-drag and key scrolling. Draw clips to the viewport with a scissor rectangle
 * and adds a scrollbar when the content is taller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework.GUI
{
    public class GUIControlCollection: GUIControlBase
    {
        /// <summary>
        /// Children in top-to-bottom order; the constructor and SetControls both put the expand
        /// button at index 0.
        /// </summary>
        List<GUIControlBase> controls = new List<GUIControlBase>();
        public System.Action ControlHeightAdjusted;

        public bool Expanded => expanded;
        bool expanded = true;
        public GUIControlButton expandButton;
        /// <summary>
        /// X and Y offset the outline and the viewport. Width widens the outline and also sets its
        /// line thickness, and Height extends it.
        /// </summary>
        public Rectangle margin = new Rectangle();

        public bool Selected = false;

        /// <summary>
        /// Viewport in screen space; a zero size means no clipping, no scrolling and no mouse
        /// gating in Update.
        /// </summary>
        Rectangle onscreenArea = new Rectangle();

        public int onscreenOffset = 0;

        /// <summary>
        /// True while the left button stays held after a press near the right edge; mouse Y then
        /// sets the scroll position.
        /// </summary>
        bool mouseScroll = false;

        public GUIControlCollection(string name, Point location)
        {
            this.name = name;
            controlRect.Location = location;
            expandButton = new GUIControlButton(new Rectangle(location, new Point(200, 25)), name, ExpandClicked);
            AddControl(expandButton);
        }

        //Call after setting
        public void SetOnscreenArea(Point size)
        {
            // Uses the current margin, so margin must be set first. UpdateLocation calls this
            // again with the same size so the viewport follows moves.
            onscreenArea.Location = controlRect.Location + margin.Location;
            onscreenArea.Size = size;
        }

        private void ExpandClicked()
        {
            expanded = !expanded;
            expandButton.SetColor(expanded ? Color.White : Color.Gray);
            // Lets the owner re-lay out neighbours, since GetHeight and GetLowestHeight depend on
            // this flag.
            ControlHeightAdjusted?.Invoke();
        }

        public void AddControl(GUIControlBase control)
        {
            controls.Add(control);
            ArrangeControls();
        }

        public void SetName(string newname)
        {
            name = newname;
            expandButton.Name = newname;
        }

        public void SetControls(List<GUIControlBase> controls)
        {
            // Keeps the caller's list instead of a copy, so inserting the expand button also adds
            // it to the caller's list.
            this.controls = controls;
            controls.Insert(0, expandButton);
            ArrangeControls();
        }

        public override void PrintPosition()
        {
            Command.Print("Collection "+name);
            base.PrintPosition();
            for (int a = 0; a < controls.Count; a++)
            {
                controls[a].PrintPosition();
            }
        }

        private void ArrangeControls()
        {
            // Children keep their own X. Heights 25 and 40 place them at Y and Y + 30 and give a
            // height of 75; widths 200 and 150 give a width of 250. Positions are unscrolled.
            int currenty = controlRect.Y;
            int maxwidth = 0;
            for (int a=0;a<controls.Count;a++)
            {
                controls[a].UpdateLocation(controls[a].Location.X, currenty);
                currenty += controls[a].GetHeight()+5;
                if (maxwidth < controls[a].GetWidth())
                {
                    maxwidth = controls[a].GetWidth();
                }
            }

            controlRect.Width = maxwidth + 50;
            controlRect.Height = currenty - controlRect.Y;
        }

        public override void ResetToDefault()
        {
            foreach(var control in controls)
            {
                control.ResetToDefault();
            }
        }

        public override void SetNewDefault()
        {
            foreach(var control in controls)
            {
                control.SetNewDefault();
            }
        }

        public override void UpdateLocation(int x, int y)
        {

            //If controls aren't null update the offset of everything.
            if (controls != null)
            {

                //Get how much to offset everything.
                Point offset = Point.Zero;
                if (controls.Count > 0)
                {
                    offset.X = x - controlRect.X;
                    offset.Y = y - controlRect.Y;
                }

                if (offset != Point.Zero)
                {
                    // Width and height are cleared here and rebuilt by ArrangeControls below.
                    // Since Y is recomputed anyway, the shift mostly carries the children's X
                    // along.
                    controlRect = Rectangle.Empty;
                    for (int a = 0; a < controls.Count; a++)
                    {
                        controls[a].UpdateLocation(controls[a].Location.X + offset.X, controls[a].Location.Y + offset.Y);
                    }
                }


                controlRect.Location = new Point(x, y);
                ArrangeControls();
                SetOnscreenArea(onscreenArea.Size);
            }
        }

        //Gets the lowest height of this collection. If this collection is not expanded will only show the height of the button.
        public int GetLowestHeight()
        {
            // Returns a screen Y, not a height: the content's bottom when expanded, otherwise the
            // expand button's bottom.
            if (expanded)
            {
                return controlRect.Bottom;
            }
            else
            {
                return controlRect.Y + expandButton.Location.Height;
            }
        }


        public override int GetHeight()
        {
            if (expanded)
            {
                // With a viewport set, the height is capped: content 800 in a 300 viewport reports
                // 300, and content 200 reports 200.
                int totalHeight = GetActualHeight();
                if (onscreenArea.Height != 0)
                    return Math.Min(onscreenArea.Height, totalHeight);
                else
                {
                    return totalHeight;
                }
            }
            else
            {
                return expandButton.Location.Height;
            }
        }

        //gets the actual height and ignores the size locked size needed.
        private int GetActualHeight()
        {
            // Sums the children's current heights, so it differs from controlRect.Height when a
            // child such as a nested collection has resized since the last arrange.
            int totalHeight = 0;
            for (int a = 0; a < controls.Count; a++)
            {
                //Up height by the controls height and also a 5 pixel margin gap.
                totalHeight += controls[a].GetHeight() + 5;
            }

            return totalHeight;
        }

        public override void Update()
        {
            //Don't do anything if the mouse isn't in the window to prevent unnecessary scrolls and such.
            if (!(onscreenArea.Size == Point.Zero || BaseGame.mouseInput.MousePosition.Intersects(onscreenArea)))
            {
                //Mouse not over.
            }
            else if (expanded)
            {
                if (controls != null)
                {
                    //Fix actual height if needed. By calling AdjustForOffset which calls arrange controls.
                    if (GetActualHeight() != controlRect.Height)
                    {
                        AdjustForOffset();
                    }

                    for (int a = 0; a < controls.Count; a++)
                    {
                        controls[a].Update();
                    }

                    //Reset offset when height is less than the total collection onscreen height.
                    if (controlRect.Height < onscreenArea.Height)
                    {
                        // Content that fits the viewport is pinned back to offset 0 every frame.
                        SetOffset(0);
                        AdjustForOffset();
                    }
                }

                //Should scroll
                if (onscreenArea.Height != 0 && onscreenArea.Height < controlRect.Height)
                {
                    // Each wheel step moves 60 pixels, clamped to 0 through content minus
                    // viewport. With viewport 300, content 800 and offset 100, one step up gives
                    // 40 and two steps down give 220.
                    if (BaseGame.mouseInput.GetScrollWheelDifference() != 0)
                    {
                        SetOffset(MathHelper.Clamp(onscreenOffset - BaseGame.mouseInput.GetScrollWheelDifference() * 60, 0, controlRect.Height - onscreenArea.Height));
                        BaseGame.mouseInput.ResetScrollWheel();
                    }
                }

                //Scroll with mouse
                if (mouseScroll && BaseGame.mouseInput.mouseLeftPressed)
                {
                    // Maps mouse Y within the viewport to a share of the content height. With
                    // viewport Y 100 and height 300, content 900 and mouse Y 250, this gives 0.5 *
                    // 900 = 450, within 0..600.
                    SetOffset(MathHelper.Clamp((int)(((float)(BaseGame.mouseInput.MousePosition.Y - onscreenArea.Y) / (float)onscreenArea.Height) * controlRect.Height), 0, controlRect.Height - onscreenArea.Height));
                }
                else if (BaseGame.mouseInput.MouseLeftButtonJustPressed && BaseGame.mouseInput.MousePosition.X >= controlRect.Right - 5 && BaseGame.mouseInput.MousePosition.X < controlRect.Right + 5)
                {
                    // The drag zone is 5 pixels either side of the right edge, where the scrollbar
                    // sits. Dragging starts from the next frame, and any frame without the button
                    // held ends it.
                    mouseScroll = true;
                }
                else {
                    mouseScroll = false;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.Home))
                {
                    SetOffset(0);
                }

                if (BaseGame.WasKeyPressed_Old(Keys.End))
                {
                    // End, unlike the other keys, is not clamped, so with short content this
                    // offset goes negative. With no onscreen area set it goes to 0.
                    SetOffset(onscreenArea.Height == 0 ? 0 : controlRect.Height - onscreenArea.Height);
                }

                
                if (BaseGame.WasKeyPressed_Old(Keys.PageUp))
                {
                    // PageUp and PageDown move 500 pixels, clamped like the wheel.
                    SetOffset(MathHelper.Clamp(onscreenOffset - 500, 0, controlRect.Height - onscreenArea.Height));
                }

                if (BaseGame.WasKeyPressed_Old(Keys.PageDown))
                {
                    SetOffset(MathHelper.Clamp(onscreenOffset + 500, 0, controlRect.Height - onscreenArea.Height));
                }

            }
            else
            {
                // Collapsed, only the expand button gets input; when expanded, it is updated as
                // child 0.
                expandButton.Update();
            }
        }


        public void SetOffset(int newval)
        {
            onscreenOffset = newval;
            AdjustForOffset();
        }

        private void AdjustForOffset()
        {
            ArrangeControls();
            // Children return to unscrolled positions first, so the shift does not accumulate
            // across calls.
            for (int a = controls.Count - 1; a >= 0; a--)
            {
                //Offset of 0 is not really a change.
                if (onscreenOffset != 0)
                {
                    controls[a].UpdateLocation(controls[a].Location.X, controls[a].Location.Y - onscreenOffset);
                }
            }
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            if (expanded)
            {
                //Margin set one is for actually being the border. At 0 pixels the backcolor is just the border.

                //Setup scissor to stop drawing things when they go off screen.
                if (onscreenArea.Size != Point.Zero)
                {
                    game.SetupScissorRect(onscreenArea);
                }

                //Draw backcolor first.
                game.DrawColoredRectangle(controlRect, Color.Orange);
                // The outline is capped at the viewport height, while the orange fill covers the
                // full content and is clipped by the scissor.
                game.DrawRectOutline(Selected? Color.Gold : Color.White, new Rectangle(controlRect.X + margin.X, controlRect.Y + margin.Y, controlRect.Width + margin.Width, (onscreenArea.Size != Point.Zero ? Math.Min(controlRect.Height, onscreenArea.Size.Y): controlRect.Height) + margin.Height), margin.Width);
                GUIControlBase tooltipControl = null;

                if (controls != null)
                {
                    //Draw controls onscreen but in reverse order due to tooltips being above each thing
                    for (int a = controls.Count - 1; a >= 0; a--)
                    {
                        // Culling tests the game window, not the viewport. Because the loop runs
                        // backward, the tooltip shown comes from the lowest-index child that wants
                        // one.
                        if (controls[a].Location.Bottom >= 0 && controls[a].Location.Y < BaseGame.GameWindowHeight)
                        {
                            controls[a].Draw(game, textStyle, font);
                            if (controls[a].ShouldShowTooltip())
                            {
                                tooltipControl = controls[a];
                            }
                        }
                    }
                }

                if (onscreenArea.Size != Point.Zero)
                {
                    //Draw scroll bar if not all of it is onscreen
                    if (controlRect.Height > onscreenArea.Height)
                    {
                        game.DrawColoredRectangle(GetScrollbarRect(controlRect.Right - 5, 10, onscreenArea.Height, controlRect.Height, onscreenOffset), Color.Black);
                    }
                    // The scissor ends before the tooltip is drawn, so tooltips are not clipped to
                    // the viewport.
                    game.EndScissorRectAndReturnToNormal();
                }

                //Show any tooltips
                if (tooltipControl != null)
                    tooltipControl.DrawTooltip(game);

            }
            else
            {
                expandButton.Draw(game);
            }
        }

        Rectangle GetScrollbarRect(int startx, int starty, int onscreenheight, int totalheight, int offsety)
        {
            float progressHeight = ((float)onscreenheight / (float)totalheight);
            // Thumb size and position scale by viewport over content. Viewport 300, content 900
            // and offset 300 give a ratio of 1/3: a 100-pixel thumb starting 100 below the
            // collection's top.
            return new Rectangle(startx, controlRect.Y + (int)(offsety * progressHeight), 5, (int)(progressHeight * onscreenheight));
        }
    }
}
