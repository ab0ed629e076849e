/*
 * Edits a 250-unit timeline with the mouse. The zoom level sets how many units fit the 800 px view
 * (timetoshow), and dragging the scrollbar sets the first visible unit (minvisibletime). Hovering
 * the timeline area turns the mouse position into a time and a track; a left click lists matching
 * events in the property window and a right click adds an event. Update writes these fields each
 * frame, and Draw reads them to place ticks, the hover highlight, the time cursor and the event
 * markers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class TimelineEditor
    {
        PropertyWindow propertywindow;
        Timeline timeline;
        /// <summary>
        /// Number of time units visible across the view; set from zoomlevel.
        /// </summary>
        int timetoshow;
        int extramargin = 20;
        int maxtimeline = 250;

        /// <summary>
        /// Zoom runs from 1 (250 units, the whole timeline) to 5 (20 units); the switches map each
        /// level to timetoshow.
        /// </summary>
        int zoomlevel = 5;
        int currenttime = 0;
        /// <summary>
        /// Hovered track row, 0 to 3 with four tracks, or -1 when the mouse is off the timeline
        /// area.
        /// </summary>
        int currenttrack = -1;
        /// <summary>
        /// Four tracks split the 160 px timeline area into rows of 40 px.
        /// </summary>
        int concurrentevents = 4;

        /// <summary>
        /// Time at the left edge of the view; the clamp at the end of Update keeps it at or below
        /// maxtimeline minus timetoshow.
        /// </summary>
        int minvisibletime = 0;
        bool scrolling = false;

        Rectangle scrollbararea = new Rectangle(100, 520, 800, 30);
        Rectangle timelinearea = new Rectangle(100, 120, 800, 160);

        public TimelineEditor()
        {
            timeline = new Timeline();
            propertywindow = new PropertyWindow(new Rectangle(100, 600, 600, 300));

            switch (zoomlevel)
            {
                case 1:
                    timetoshow = 250;
                    break;
                case 2:
                    timetoshow = 170;
                    break;
                case 3:
                    timetoshow = 100;
                    break;
                case 4:
                    timetoshow = 50;
                    break;
                case 5:
                    timetoshow = 20;
                    break;
                default:
                    timetoshow = 50;
                    break;
            }

            RandomTimeline();
        }

        /// <summary>
        /// Replaces all events with seven at random times from 0 to 249, since Next(maxtimeline)
        /// excludes its bound; pressing R calls this again.
        /// </summary>
        public void RandomTimeline()
        {
            timeline.Events.Clear();
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
        }

        public void Update(GameTime gameTime)
        {
            propertywindow.Update(gameTime);

            if (BaseGame.WasKeyPressed_Old(Keys.R))
            {
                this.RandomTimeline();
            }

            //Mouse Scroll Wheel zoom in and out
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                // Moves one level per frame that has upward wheel movement, however far the wheel
                // turned.
                zoomlevel += 1;
                if (zoomlevel > 5) { zoomlevel = 5; }//MAX ZOOM IN

                switch (zoomlevel)
                {
                    case 1:
                        timetoshow = 250;
                        break;

                    case 2:
                        timetoshow = 170;
                        break;
                    case 3:
                        timetoshow = 100;
                        break;
                    case 4:
                        timetoshow = 50;
                        break;
                    case 5:
                        timetoshow = 20;
                        break;
                    default:
                        timetoshow = 50;
                        break;
                }
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                // Zooming out widens the view down to level 1, where all 250 units show; the clamp
                // at the end of Update then pulls minvisibletime back, to 0 at level 1.
                zoomlevel -= 1;
                if (zoomlevel < 1) { zoomlevel = 1; }//MAX ZOOM OUT

                switch (zoomlevel)
                {
                    case 1:
                        timetoshow = 250;
                        break;

                    case 2:
                        timetoshow = 170;
                        break;
                    case 3:
                        timetoshow = 100;
                        break;
                    case 4:
                        timetoshow = 50;
                        break;
                    case 5:
                        timetoshow = 20;
                        break;
                    default:
                        timetoshow = 50;
                        break;
                }
            }

            //if player selects a certain point on the scrollbar
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && BaseGame.mouseInput.MousePosition.Intersects(scrollbararea))
            {
                // A drag starts only with a fresh press inside the scrollbar, then continues while
                // the button is held, even if the mouse leaves the bar.
                scrolling = true;
            }

            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                scrolling = false;
            }

            if (scrolling)
            {
                //the minimum visible time is the time the user scrolled to
                if (BaseGame.mouseInput.MousePosition.X < scrollbararea.X)
                {
                    minvisibletime = 0;
                }
                else
                {
                    // Converts the mouse offset to time at 800/250 = 3.2 px per unit: mouse X 500
                    // gives (500-100)/3.2 = 125. Positions past the bar's right end give larger
                    // values, which the clamp below cuts down.
                    minvisibletime = (int)((BaseGame.mouseInput.MousePosition.X - scrollbararea.X) / (scrollbararea.Width / (float)maxtimeline));
                }
            }
            else
            {

                //TIMELINE INPUTS>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
                if (BaseGame.mouseInput.MousePosition.Intersects(timelinearea))//if you move mouse over timeline
                {
                    // Hover time uses the zoomed ratio: at level 5, 800/20 = 40 px per unit, so
                    // mouse X 300 with minvisibletime 125 gives 125 + 200/40 = 130. The track is
                    // the 40 px row under the mouse, so Y 200 gives (200-120)/40 = 2.
                    currenttime = minvisibletime + (int)((BaseGame.mouseInput.MousePosition.X - timelinearea.X) / (scrollbararea.Width / (float)timetoshow));
                    currenttrack = (BaseGame.mouseInput.MousePosition.Y - timelinearea.Y) / (timelinearea.Height / concurrentevents);

                    //Select tool for editing
                    if (BaseGame.mouseInput.mouseLeftClicked)
                    {
                        //basically goes through the list and checks to see if it matches the current time
                        for (int x = 0; x < timeline.Events.Count; x++)
                        {
                            // Needs an exact integer match. The window is cleared for each match,
                            // so when several events share that time only the last one's
                            // properties stay listed.
                            if (timeline.Events[x].timing.Value == this.currenttime)
                            {
                                propertywindow.ClearList();
                                timeline.Events[x].ShowEditableProperties(propertywindow);
                            }
                        }
                    }

                    //adding an event
                    if (BaseGame.mouseInput.mouseRightClicked)
                    {
                        // The new event takes the hovered time; the hovered track is not stored
                        // with it.
                        timeline.Events.Add(new TimelineEvent(currenttime, maxtimeline));
                    }
                }
                else
                {
                    currenttrack = -1;//reset
                }
            }

            // Example: at level 5 the view may start no later than 230, and at level 1 no later
            // than 0.
            if (minvisibletime > maxtimeline - timetoshow)//You can't go over 250 (max time)
            {
                minvisibletime = maxtimeline - timetoshow;
            }
        }
        public void Draw(GameTime gameTime, BaseGame game)
        {
            propertywindow.Draw(game);

            game.DrawString("TIMELINE EDITOR", new Vector2(10, 10), Color.Gold);

            //each numbers interval
            int incre = 10;

            // Draws eleven ticks 80 px apart. Each label adds timetoshow/10 in integer steps (2
            // per tick at level 5, 17 at level 2), so labels are rounded down.
            for (int x = 0; x <= incre; x++)
            {
                game.DrawString((minvisibletime + (timetoshow / incre) * x) + "s", new Vector2((scrollbararea.Width / incre) * x + 90, timelinearea.Y + timelinearea.Height + extramargin), Color.White);
                game.DrawLine(Color.White, new Vector2((scrollbararea.Width / incre) * x + timelinearea.X, timelinearea.Y + timelinearea.Height + extramargin), new Vector2((scrollbararea.Width / incre) * x + timelinearea.X, timelinearea.Y), 1);
            }

            //draw the highlight
            if (currenttrack != -1)
            {
                // Highlights the hovered row; for example, track 2 fills Y 200 to 240.
                game.DrawColoredRectangle(new Rectangle(timelinearea.X, (timelinearea.Y) + (timelinearea.Height / concurrentevents) * currenttrack,
                    timelinearea.Width, timelinearea.Height / concurrentevents), Color.Green * 0.4f);
            }

            // Five lines bound the four rows; the top and bottom lines are 2 px thick.
            for (int x = 0; x <= concurrentevents; x++)
            {
                //concurrent tracks
                game.DrawLine(Color.White, new Vector2(timelinearea.X, timelinearea.Y + ((timelinearea.Height / concurrentevents) * x)),
                    new Vector2(scrollbararea.X + scrollbararea.Width, timelinearea.Y + ((timelinearea.Height / concurrentevents) * x)), x == 0 || x == concurrentevents ? 2 : 1);

            }
            // Pixels per visible time unit, shared by the cursor and the markers below; 40 at
            // level 5.
            float timetoshowratio = scrollbararea.Width / (float)timetoshow;
            //current time
            game.DrawLine(Color.Yellow, new Vector2(timelinearea.X + (int)((currenttime - minvisibletime) * timetoshowratio), timelinearea.Y + timelinearea.Height + extramargin), new Vector2(timelinearea.X + (int)((currenttime - minvisibletime) * timetoshowratio), timelinearea.Y), 1);

            //SCROLLING>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
            //scroll bar
            game.DrawColoredRectangle(scrollbararea, Color.White * 0.2f);

            //scroll button
            game.DrawColoredRectangle(new Rectangle(scrollbararea.X + (int)(minvisibletime * (timelinearea.Width / (float)maxtimeline)), scrollbararea.Y,
                (int)(timetoshow * (timelinearea.Width / (float)maxtimeline)), 30), Color.White * 0.6f);

            //timeline events
            for (int x = 0; x < timeline.Events.Count; x++)
            {
                //timeline marker in the main timeline body
                if (timeline.Events[x].timing.Value >= minvisibletime &&
                    timeline.Events[x].timing.Value < minvisibletime + timetoshow)
                {
                    // Only events from minvisibletime up to, but not including, minvisibletime +
                    // timetoshow get a 5 px marker in the top row, purple at the hovered time.
                    // Every event also gets a 3 px yellow mark on the scrollbar at 3.2 px per
                    // unit.
                    if (currenttime == timeline.Events[x].timing.Value)
                    {
                        game.DrawColoredRectangle(new Rectangle(timelinearea.X + (int)((timeline.Events[x].timing.Value - minvisibletime) * timetoshowratio), timelinearea.Y, 5,
                        timelinearea.Height / concurrentevents), Color.Purple);
                    }
                    else
                    {
                        game.DrawColoredRectangle(new Rectangle(timelinearea.X + (int)((timeline.Events[x].timing.Value - minvisibletime) * timetoshowratio), timelinearea.Y, 5,
                        timelinearea.Height / concurrentevents), Color.White);
                    }
                }

                //timeline marker in the scroll
                game.DrawColoredRectangle(new Rectangle(scrollbararea.X + (int)(timeline.Events[x].timing.Value * (timelinearea.Width / (float)maxtimeline)), scrollbararea.Y, (int)(timelinearea.Width / (float)maxtimeline), 30), Color.Yellow);
            }
        }
    }
}
