/*
 * Collects per-frame timings of render and update stages and draws them as bar overlays and a
 * browsable frame history. SavedProfile times consecutive slices with one stopwatch: BEGIN_TIMING
 * restarts it, each REPORT_TIMING closes a slice, and END_TIMING closes the last one and stops it.
 * ProfilingAssistance keeps one SavedProfile per main section for the current frame, and
 * StoreLastFrame snapshots these into PastFrames and then clears them. Its Draw averages the
 * GameDraw profile over the newest 60 stored frames, and ProfilingHistoryView draws stored frames
 * as bars along with the breakdown of the selected frame.
 */
namespace MonoProtoFramework
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Vector2 = Microsoft.Xna.Framework.Vector2;

    /// <summary>
    /// One timed slice: the section it names, and the time from the profile stopwatch's previous
    /// restart to this report.
    /// </summary>
    public class SectionTiming
    {
        public TimeSpan timeSpan;

        public ReportSection reportSection;

        public override string ToString()
        {
            // Formats the duration to three decimals, for example "DrawWater took 1.250 ms"; the
            // hover text in SavedProfile.Draw builds on this.
            return string.Format("{0} took {1} ms", reportSection, timeSpan.TotalMilliseconds.ToString("N3"));
        }
    }

    /// <summary>
    /// An ordered list of back-to-back slices for one main section, plus a count of the threads
    /// started in that frame.
    /// </summary>
    public class SavedProfile
    {
        /// <summary>
        /// Shared by all three timing methods; each entry is measured from the most recent Restart.
        /// </summary>
        private Stopwatch sw = new Stopwatch();
        public int ThreadsStartedThisFrame = 0;

        public List<SectionTiming> AllTimings = new List<SectionTiming>();

        public SavedProfile()
        {
        }

        /// <summary>
        /// Makes a deep copy: each SectionTiming is a new object, so later edits to the copy leave
        /// the source unchanged. The copy gets its own stopwatch, which is not running.
        /// </summary>
        public SavedProfile(SavedProfile existing)
        {
            for (int i = 0; i < existing.AllTimings.Count; i++)
            {
                AllTimings.Add(new SectionTiming
                {
                    reportSection = existing.AllTimings[i].reportSection,
                    timeSpan = existing.AllTimings[i].timeSpan
                });
            }

            ThreadsStartedThisFrame = existing.ThreadsStartedThisFrame;
        }

        public void BEGIN_TIMING()
        {
            if (sw == null)
            {
                sw = new Stopwatch();
            }

            // Clearing here means a profile holds only the slices recorded since its latest
            // BEGIN_TIMING.
            AllTimings.Clear();
            sw.Restart();
        }

        /// <summary>
        /// Records the time since the last restart under section and then restarts, so the slices
        /// tile the run without gaps. For example, begin, then report A after 2 ms, then report B
        /// after 3 more ms gives A = 2 ms and B = 3 ms. On a fresh profile with no begin, the
        /// stopwatch is not running, so the first slice is zero long and the restart starts timing.
        /// </summary>
        public void REPORT_TIMING(ReportSection section)
        {
            if (sw != null)
            {
                AllTimings.Add(new SectionTiming
                {
                    timeSpan = sw.Elapsed,
                    reportSection = section
                });
                sw.Restart();
            }
        }

        public void END_TIMING(ReportSection section)
        {
            // The IsRunning check means a second END_TIMING with no new begin adds nothing.
            if (sw != null && sw.IsRunning)
            {
                AllTimings.Add(new SectionTiming
                {
                    timeSpan = sw.Elapsed,
                    reportSection = section
                });
                sw.Stop();
            }
        }

        /// <summary>
        /// Draws one row of bars at ypos, a label line at ypos - 20, and details for the bar under
        /// the mouse.
        /// </summary>
        internal void Draw(BaseGame game, int ypos)
        {
            double totalTime = GetTotalTime();
            double elapsedBefore = 0.0;
            SectionTiming sectionTiming = null;
            // Bars are placed side by side, with each offset and width proportional to its share
            // of the total. With a total of 10 ms and barAreaWidth = 1230, a 2 ms section that starts
            // after 3 ms is drawn at x = 10 + 0.3 * 1230 = 379, 246 px wide.
            int barAreaWidth = BaseGame.GameWindowWidth - 50;
            // Not reset for each bar: sections whose case sets no colour keep the previous bar's
            // colour, or White if none has been set yet.
            Color barColor = Color.White;
            for (int i = 0; i < AllTimings.Count; i++)
            {
                double share = AllTimings[i].timeSpan.TotalSeconds / totalTime;
                Rectangle rectangle = new Rectangle(10 + (int)(elapsedBefore / totalTime * barAreaWidth), ypos, (int)(share * barAreaWidth), 30);
                switch (AllTimings[i].reportSection)
                {
                    case ReportSection.DrawScene_PreWater:
                    case ReportSection.DrawScene_PostWater:
                        barColor = Color.YellowGreen;
                        break;
                    case ReportSection.DrawWater:
                        barColor = Color.CornflowerBlue;
                        break;
                    case ReportSection.DrawEmission:
                        barColor = new Color(180, 220, 255);
                        break;
                    case ReportSection.DrawBloom:
                        barColor = Color.White;
                        break;
                    case ReportSection.DrawLighting:
                        barColor = new Color(255, 255, 128);
                        break;
                    case ReportSection.DrawFinal:
                        barColor = Color.IndianRed;
                        break;
                    case ReportSection.GameDraw:
                        barColor = Color.MediumPurple;
                        break;
                    case ReportSection.DrawMainLayerUI:
                        break;
                    case ReportSection.DrawBlurLayerUI:
                        barColor = Color.Gold;
                        break;
                    case ReportSection.DrawLightsMask:
                        break;
                    case ReportSection.DrawShadowLayer:
                        break;
                    case ReportSection.DrawHazeAndBrightness:
                        break;
                    case ReportSection.DrawRemainingQueuedText:
                        break;
                    case ReportSection.DrawColorGrading:
                        break;
                    case ReportSection.RenderWater:
                        break;
                }

                game.DrawColoredRectangleWithOutline(rectangle, Color.Black, barColor);
                // Bars above 15% of the total show their percent and section name, bars from 5 to
                // 15% show only the percent, and smaller bars stay unlabeled.
                if (share > 0.15)
                {
                    game.DrawStyledString((share * 100.0).ToString("N1") + "% " + AllTimings[i].reportSection, rectangle.Center.ToVector2(), TextStyleEnum.SMALL, GUI.TextAlignment.Centre);
                }
                else if (share > 0.05)
                {
                    game.DrawStyledString((share * 100.0).ToString("N1") + "%", rectangle.Center.ToVector2(), TextStyleEnum.SMALL, GUI.TextAlignment.Centre);
                }

                // When several bars contain the mouse, the later one wins.
                if (rectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    sectionTiming = AllTimings[i];
                }

                // Summed in seconds to match totalTime, so the next bar starts right where this
                // one ends.
                elapsedBefore += AllTimings[i].timeSpan.TotalSeconds;
            }

            // Converted to milliseconds only after the loop, because the shares above divide
            // seconds by seconds.
            totalTime *= 1000.0;
            // A hovered bar replaces the total line with its own duration, the frame total and its
            // share; 2 ms of 10 ms shows 20.00%.
            if (sectionTiming != null)
            {
                game.DrawStyledString(sectionTiming.ToString() + " / " + totalTime.ToString("N1") + " ms | " + (sectionTiming.timeSpan.TotalMilliseconds / totalTime * 100.0).ToString("N2") + "%", new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2 + 20, ypos - 20), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
                return;
            }

            game.DrawStyledString("Total time " + totalTime.ToString("N1") + " ms in " + AllTimings.Count + " sections", new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2 + 20, ypos - 20), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
        }

        /// <summary>
        /// Sums every slice in seconds; an empty profile gives 0.
        /// </summary>
        public double GetTotalTime()
        {
            double total = 0.0;
            for (int i = 0; i < AllTimings.Count; i++)
            {
                total += AllTimings[i].timeSpan.TotalSeconds;
            }

            return total;
        }
    }

    /// <summary>
    /// Keeps this frame's SavedProfiles keyed by main section, plus the stored frame history and
    /// its viewer.
    /// </summary>
    public class ProfilingAssistance
    {
        private SavedProfile drawAverageProfile;

        /// <summary>
        /// Creates the profile for mainname on first use in a frame, since StoreLastFrame empties
        /// StoredProfiles.
        /// </summary>
        public void BEGIN_TIMING(ReportSection mainname)
        {
            if (!StoredProfiles.ContainsKey(mainname))
            {
                StoredProfiles.Add(mainname, new SavedProfile());
            }

            StoredProfiles[mainname].BEGIN_TIMING();
        }

        public void REPORT_TIMING(ReportSection mainname, ReportSection section)
        {
            if (!StoredProfiles.ContainsKey(mainname))
            {
                StoredProfiles.Add(mainname, new SavedProfile());
            }

            StoredProfiles[mainname].REPORT_TIMING(section);
        }

        /// <summary>
        /// Unlike begin and report, this does nothing for a main section not yet timed this frame.
        /// </summary>
        public void END_TIMING(ReportSection mainname, ReportSection section)
        {
            if (StoredProfiles.ContainsKey(mainname))
            {
                StoredProfiles[mainname].END_TIMING(section);
            }
        }

        /// <summary>
        /// The key must already exist: indexing throws KeyNotFoundException unless BEGIN_TIMING or
        /// REPORT_TIMING ran for mainname since the last StoreLastFrame.
        /// </summary>
        public void ThreadStarted(ReportSection mainname)
        {
            StoredProfiles[mainname].ThreadsStartedThisFrame++;
        }

        internal void Draw(BaseGame game)
        {
            int y = 50;
            game.DrawColoredRectangle(new Rectangle(0, 45, BaseGame.GameWindowWidth, 60), Color.Black * 0.8f);
            if (!StorePastFrames)
            {
                game.DrawStyledString("Not storing", new Microsoft.Xna.Framework.Vector2(10f, 10f), TextStyleEnum.OUTLINED_ERROR, GUI.TextAlignment.Default);
            }

            // No rows are drawn until more than 60 frames are stored.
            int framesToAverage = 60;
            if (PastFrames.Count > framesToAverage)
            {
                if (drawAverageProfile == null)
                {
                    drawAverageProfile = new SavedProfile();
                }

                // Reused across calls and cleared, so each draw starts a fresh sum.
                drawAverageProfile.AllTimings.Clear();
                // Walks the newest 60 frames backward and sums GameDraw slices by section. A
                // section seen for the first time gets a new SectionTiming, so summing never
                // changes the stored frames.
                for (int i = 0; i < framesToAverage; i++)
                {
                    if (PastFrames[PastFrames.Count - 1 - i].ContainsKey(ReportSection.GameDraw))
                    {
                        SavedProfile savedProfile = PastFrames[PastFrames.Count - 1 - i][ReportSection.GameDraw];
                        foreach (SectionTiming sectionTiming in savedProfile.AllTimings)
                        {
                            bool found = false;
                            foreach (SectionTiming averaged in drawAverageProfile.AllTimings)
                            {
                                if (sectionTiming.reportSection == averaged.reportSection)
                                {
                                    averaged.timeSpan += sectionTiming.timeSpan;
                                    found = true;
                                }
                            }

                            if (!found)
                            {
                                drawAverageProfile.AllTimings.Add(
                                    new SectionTiming
                                    {
                                        reportSection = sectionTiming.reportSection,
                                        timeSpan = sectionTiming.timeSpan
                                    });
                            }
                        }
                    }
                }

                foreach (SectionTiming averaged in drawAverageProfile.AllTimings)
                {
                    // Divides by 60 no matter how many frames contain the section: 2 ms in 30 of
                    // the 60 frames gives 60 ms / 60 = 1 ms.
                    averaged.timeSpan = new TimeSpan(averaged.timeSpan.Ticks / framesToAverage);
                }

                game.DrawStyledString("Draw", new Microsoft.Xna.Framework.Vector2(10f, y), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
                drawAverageProfile.Draw(game, y + 20);
                y += 50;
                // The other main sections show the current StoredProfiles without averaging, one
                // row every 50 px further down.
                foreach (KeyValuePair<ReportSection, SavedProfile> keyValuePair in StoredProfiles)
                {
                    if (keyValuePair.Key != ReportSection.GameDraw)
                    {
                        game.DrawStyledString(keyValuePair.Key.ToString(), new Microsoft.Xna.Framework.Vector2(10f, y),
                            TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
                        keyValuePair.Value.Draw(game, y + 20);
                        y += 50;
                    }
                }
            }
        }

        /// <summary>
        /// Appends deep copies of this frame's profiles and then clears them, so the next frame
        /// starts with fresh profiles and cannot alter the stored copies.
        /// </summary>
        internal void StoreLastFrame()
        {
            PastFrames.Add(new Dictionary<ReportSection, SavedProfile>());
            foreach (KeyValuePair<ReportSection, SavedProfile> keyValuePair in StoredProfiles)
            {
                PastFrames[PastFrames.Count - 1].Add(keyValuePair.Key, new SavedProfile(keyValuePair.Value));
            }

            StoredProfiles.Clear();
        }

        internal void DrawHistory(BaseGame game)
        {
            profilingHistoryView.Draw(game, PastFrames);
        }

        internal void UpdateHistory()
        {
            profilingHistoryView.Update();
        }

        public bool StorePastFrames = false;

        public bool StoreThisFrame = false;

        public Dictionary<ReportSection, SavedProfile> StoredProfiles = new Dictionary<ReportSection, SavedProfile>();

        /// <summary>
        /// Starts empty, as Draw, the history view and ProfilingClear read it before the first
        /// StoreLastFrame.
        /// </summary>
        public List<Dictionary<ReportSection, SavedProfile>> PastFrames = new List<Dictionary<ReportSection, SavedProfile>>();

        private ProfilingHistoryView profilingHistoryView = new ProfilingHistoryView();
    }

    /// <summary>
    /// A mouse and keyboard browser over stored frames: Draw shows frames as bars starting at
    /// offsetFromStart, and Update scrolls the strip and moves the selection.
    /// </summary>
    internal class ProfilingHistoryView
    {
        /// <summary>
        /// Reads pastframelocal, which only Draw sets, so Draw must run before the first Update.
        /// </summary>
        internal void Update()
        {
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && offsetFromStart < pastframelocal.Count - 1)
            {
                // Scrolls 5 frames per wheel step, clamped to the last index; the downward branch
                // clamps at 0.
                offsetFromStart += 5;
                if (offsetFromStart > pastframelocal.Count - 1)
                {
                    offsetFromStart = pastframelocal.Count - 1;
                }
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && offsetFromStart > 0)
            {
                offsetFromStart -= 5;
                if (offsetFromStart < 0)
                {
                    offsetFromStart = 0;
                }
            }

            // mouseOverFrame comes from the previous Draw, where -1 means no frame was under the
            // mouse.
            if (mouseOverFrame != -1 && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                selectedFrame = mouseOverFrame;
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Left, false))
            {
                if (selectedFrame > 0)
                {
                    selectedFrame--;
                }

                AdjustOnscreenFrames();
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Right, false))
            {
                if (selectedFrame < pastframelocal.Count - 1)
                {
                    selectedFrame++;
                }

                AdjustOnscreenFrames();
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Home, false))
            {
                selectedFrame = 0;
                AdjustOnscreenFrames();
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.End, false))
            {
                selectedFrame = pastframelocal.Count - 1;
                AdjustOnscreenFrames();
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape, false))
            {
                BaseGame.DrawProfilingHistory = false;
            }
        }

        /// <summary>
        /// Scrolls only when the selection leaves the range offsetFromStart to offsetFromStart +
        /// 100, then places it 100 frames in. Selecting frame 250 with offset 0 sets the offset to
        /// 150.
        /// </summary>
        private void AdjustOnscreenFrames()
        {
            if (selectedFrame < offsetFromStart || selectedFrame > offsetFromStart + 100)
            {
                offsetFromStart = Math.Max(0, selectedFrame - 100);
            }
        }

        internal void Draw(BaseGame game, List<Dictionary<ReportSection, SavedProfile>> pastFrames)
        {
            pastframelocal = pastFrames;
            mouseOverFrame = -1;
            Microsoft.Xna.Framework.Point point = new Microsoft.Xna.Framework.Point(10);
            // Each frame takes 7 px, a 5 px bar plus a 2 px gap, starting at x = 10.
            int widthPerFrame = 5;
            for (int i = offsetFromStart; i < pastFrames.Count; i++)
            {
                // Height grows by 5 px per millisecond over a 10 px base, so a 16.7 ms frame is 10
                // + 83 = 93 px tall.
                double barExtraHeight = GetFrameDuration(pastFrames[i]) * 5000.0;
                // Hover is tested on x only, so the mouse counts at any height within a bar's
                // column.
                if (BaseGame.mouseInput.MousePosition.X >= point.X && BaseGame.mouseInput.MousePosition.X < point.X + widthPerFrame)
                {
                    mouseOverFrame = i;
                }

                game.DrawColoredRectangle(new Rectangle(point, new Microsoft.Xna.Framework.Point(widthPerFrame, 10 + (int)barExtraHeight)), selectedFrame == i ? Color.Gold : mouseOverFrame == i ? Color.White : Color.Black * 0.8f);
                // Adds a red outline for frames over 17 ms; the purple thread outline below is
                // drawn afterward and covers it.
                if (GetFrameDuration(pastFrames[i]) > 0.017)
                {
                    game.DrawRectOutline(Color.Red, new Rectangle(point, new Microsoft.Xna.Framework.Point(widthPerFrame, 10 + (int)barExtraHeight)));
                }

                if (pastFrames[i].ContainsKey(ReportSection.GameUpdate) && pastFrames[i][ReportSection.GameUpdate].ThreadsStartedThisFrame > 0)
                {
                    game.DrawRectOutline(Color.Purple, new Rectangle(point, new Microsoft.Xna.Framework.Point(widthPerFrame, 10 + (int)barExtraHeight)));
                }

                point.X += widthPerFrame + 2;
                // Frames past the window's right edge are neither drawn nor hoverable until the
                // strip is scrolled.
                if (point.X > BaseGame.GameWindowWidth)
                {
                    break;
                }
            }

            if (selectedFrame >= 0 && selectedFrame < pastFrames.Count)
            {
                game.DrawStyledString(selectedFrame - 1 + " / " + pastFrames.Count, new Microsoft.Xna.Framework.Vector2(10f, 170f), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
                DrawFrame(game, pastFrames[selectedFrame]);
            }
        }

        /// <summary>
        /// Adds up the totals of every main section's profile in the frame, in seconds.
        /// </summary>
        private double GetFrameDuration(Dictionary<ReportSection, SavedProfile> frame)
        {
            double total = 0.0;
            foreach (KeyValuePair<ReportSection, SavedProfile> keyValuePair in frame)
            {
                total += keyValuePair.Value.GetTotalTime();
            }

            return total;
        }

        /// <summary>
        /// Shows the frame's total in ms, then the GameUpdate thread count if present, then one
        /// labeled bar row per main section, 60 px apart from y = 300.
        /// </summary>
        private void DrawFrame(BaseGame game, Dictionary<ReportSection, SavedProfile> frame)
        {
            int y = 300;
            game.DrawStyledString(GetFrameDuration(frame) * 1000.0 + "ms", new Microsoft.Xna.Framework.Vector2(10f, y - 30), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
            if (frame.ContainsKey(ReportSection.GameUpdate))
            {
                y += 30;
                game.DrawStyledString(string.Concat(frame[ReportSection.GameUpdate].ThreadsStartedThisFrame, " threads started"), new Microsoft.Xna.Framework.Vector2(10f, y - 30), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
            }

            foreach (KeyValuePair<ReportSection, SavedProfile> keyValuePair in frame)
            {
                game.DrawStyledString(keyValuePair.Key.ToString(), new Microsoft.Xna.Framework.Vector2(10f, y), TextStyleEnum.OUTLINED_SPECIAL, GUI.TextAlignment.Default);
                keyValuePair.Value.Draw(game, y + 30);
                y += 60;
            }
        }

        /// <summary>
        /// Index of the first frame drawn in the history strip.
        /// </summary>
        private int offsetFromStart = 0;

        /// <summary>
        /// -1 means no frame is selected, and Draw then skips the frame details.
        /// </summary>
        private int selectedFrame = -1;

        private int mouseOverFrame = -1;

        private List<Dictionary<ReportSection, SavedProfile>> pastframelocal;
    }
}
