/*
 * Gathers per-frame timing and memory figures and draws them as an on-screen debug overlay. Update
 * accumulates game time and the per-frame change in managed heap size, and rolls the per-second
 * counters over once more than a second has passed. DrawFPS counts draw calls and renders the
 * text. In the Advanced and Performance states it also renders GC figures and two rolling bar
 * graphs. SendUpdateElapsed and SendDrawElapsed feed measured milliseconds into the averages and
 * into the ring buffers those graphs read.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using System;
using System.Diagnostics;

namespace MonoProtoFramework.Debug
{
    class FrameRateCounter
    {
        /// <summary>
        /// Created on the first draw in the Performance state and reused after that.
        /// </summary>
        PerformanceCounter vbytes;
        PerformanceCounter workingset;

        /// <summary>
        /// Both ring buffers hold this many samples; at WIDTH_PER_FRAME pixels each, the graphs
        /// span 400 pixels, matching the 700 to 1100 guide lines.
        /// </summary>
        static int MAX_GRAPH_POINTS = 200;
        static int WIDTH_PER_FRAME = 2;
        /// <summary>
        /// Baselines of the draw graph and the update graph; samples are stored as y positions
        /// above these.
        /// </summary>
        static int DRAW_START_Y_POS = 150;
        static int START_Y_POS = 250;

        int frameRate = 0;
        int frameCounter = 0;

        int updateframeRate = 0;
        int updateCounter = 0;

        TimeSpan elapsedTime = TimeSpan.Zero;

        double DrawTotalTime = 0;
        double CumulativeTotalDraw = 0;
        int framecount = 0;

        double UpdateTotalTime = 0;
        double CumulativeTotalUpdate = 0;
        int updateframecount = 0;

        double[] drawframegraphpositions = new double[MAX_GRAPH_POINTS];
        /// <summary>
        /// Starts at -1 so the first Send call writes slot 0; after that it points at the newest
        /// sample and wraps to 0 after slot 199.
        /// </summary>
        int latestdrawframegraphposition = -1;

        double[] updateframegraphpositions = new double[MAX_GRAPH_POINTS];
        int latestupdateframegraphposition = -1;

        long perFrameGain = 0;
        long currentSecondMemoryGain = 0;
        long lastSecondMemoryGain = 0;
        /// <summary>
        /// Heap size seen on the previous Update; it starts at 0, so the first perFrameGain equals
        /// the whole heap size.
        /// </summary>
        long lastframe = 0;

        long highestChangeInCurrentSecond = 0;
        long highestChangeInLastSecond = 0;

        public FrameRateCounter()
        {
        }

        public void Update(GameTime gametime)
        {
            elapsedTime += gametime.ElapsedGameTime;

            updateCounter++;

            // GetTotalMemory(false) reads the managed heap size without forcing a collection, so a
            // collection between frames makes the gain negative.
            long currentGCValue = GC.GetTotalMemory(false);
            perFrameGain = (currentGCValue - lastframe);
            currentSecondMemoryGain += perFrameGain;
            lastframe = currentGCValue;

            if (highestChangeInCurrentSecond < perFrameGain)
                highestChangeInCurrentSecond = perFrameGain;

            // Subtracting one second instead of zeroing keeps the remainder, so a total of 1.016 s
            // carries 0.016 s into the next window.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);

                // frameCounter is incremented by DrawFPS and updateCounter by Update, so the two
                // rates count calls of those methods in the last completed second.
                frameRate = frameCounter;
                updateframeRate = updateCounter;

                frameCounter = 0;
                updateCounter = 0;

                highestChangeInLastSecond = highestChangeInCurrentSecond;
                highestChangeInCurrentSecond = 0;

                lastSecondMemoryGain = currentSecondMemoryGain;
                currentSecondMemoryGain = 0;
            }
        }

        public void DrawFPS(BaseGame game, DebugManager.FPSState state)
        {
            frameCounter++;

            String fps = string.Format("Draw fps: {0}", frameRate);

            String fps2 = string.Format("Update fps: {0}", updateframeRate);

            Vector2 pos = new Vector2(33, 33);
            Vector2 pos2 = new Vector2(33, 63);
            Vector2 pos3 = new Vector2(33, 93);
            Vector2 pos4 = new Vector2(33, 123);
            Vector2 pos5 = new Vector2(33, 153);
            Vector2 pos6 = new Vector2(33, 183);

            game.DrawStyledString(fps, pos, TextStyleEnum.OUTLINED);

            game.DrawStyledString(fps2, pos2, TextStyleEnum.OUTLINED);

            game.DrawStyledString(BaseGame.GameWindowRect.Width + "x" + BaseGame.GameWindowRect.Height, pos3,
                TextStyleEnum.OUTLINED);

            game.DrawStyledString("Scaling: " + game.renderer.scalingMode, pos4, TextStyleEnum.OUTLINED);

            game.DrawStyledString(String.Format("Screen: {0} x {1}", Renderer.ScreenSize.X, Renderer.ScreenSize.Y), pos5, TextStyleEnum.OUTLINED);

            game.DrawStyledString(String.Format("Water sources: {0}", Renderer.WaterSourcesDrawn), pos6, TextStyleEnum.OUTLINED);

            int start = 20;
            int gap = 30;

            game.DrawStyledString("Camera corner " + BaseGame.CameraWindowRect.Location, new Vector2(700, start), TextStyleEnum.OUTLINED);

            start += gap;

            game.DrawStyledString("Camera mid " + BaseGame.camera.MidPoint, new Vector2(700, start), TextStyleEnum.OUTLINED);

            start += gap;

            game.DrawStyledString("Zoom " + BaseGame.camera.Zoom, new Vector2(700, start), TextStyleEnum.OUTLINED);
            
            // Drawn at the same y as the Zoom line but at x 300, so start is advanced only after
            // both.
            game.DrawStyledString("Draw Total Time: " + DrawTotalTime.ToString("N2"), new Vector2(300, start), TextStyleEnum.OUTLINED_SPECIAL);

            start += 20;

            // The average covers the samples since framecount last returned to 0 in
            // SendDrawElapsed.
            game.DrawStyledString("Avg Draw Time: " + (CumulativeTotalDraw / framecount).ToString("N2") , new Vector2(300, start), TextStyleEnum.OUTLINED_SPECIAL);
            
            start += 20;
            
            game.DrawStyledString("Update Total Time: " + UpdateTotalTime.ToString("N2"), new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;

            game.DrawStyledString("Avg Update Time: " + (CumulativeTotalUpdate / updateframecount).ToString("N2"), new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;

            // Uses only the latest single samples, not the averages, so it changes every frame.
            game.DrawStyledString("Slack Time: " + (16 - UpdateTotalTime - DrawTotalTime).ToString("N2"), new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;

            game.DrawStyledString( "Used memory: " + AutoReloadedAssetManager.UsedMemoryInMB, new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;

            game.DrawStyledString("Texture count: " + BaseGame.BackgroundTextureCount, new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;

            game.DrawStyledString("Time loading: " + AutoReloadedAssetManager.Timespent.Elapsed.TotalSeconds, new Vector2(300, start), TextStyleEnum.OUTLINED);

            start += 20;
            // The rows below appear only in the Advanced and Performance states; start keeps
            // growing, so they stack under the basic rows.
            if (state == DebugManager.FPSState.Advanced || state == DebugManager.FPSState.Performance)
            {
                game.DrawStyledString(GC.GetTotalMemory(false) / 1024 + " KB", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;

                // Integer division: changes smaller than 1024 bytes show as 0 KB.
                game.DrawStyledString(perFrameGain / 1024 + " KB Change", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;

                game.DrawStyledString(lastSecondMemoryGain / 1024 + " KB change over second", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;
                
                game.DrawStyledString(GC.CollectionCount(0) + " GC 0", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;

                game.DrawStyledString(GC.CollectionCount(1) + " GC 1", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;

                game.DrawStyledString(GC.CollectionCount(2) + " GC 2", new Vector2(300, start), TextStyleEnum.OUTLINED);

                start += 20;

                if (state == DebugManager.FPSState.Performance)
                {
                    if (vbytes == null)
                    {
                        vbytes = new PerformanceCounter("Process", "Virtual Bytes", "Kynseed");
                    }
                    // Divided with a float divisor, so fractions of a megabyte are kept; the
                    // working set below is converted to int first and shows whole megabytes.
                    game.DrawStyledString("" + vbytes.NextValue() / 1024 / 1024.0f + " Virtual MB Used", new Vector2(300, start), TextStyleEnum.EDITOR_BODY_CONTRAST);
                    start += 20;

                    if (workingset == null)
                    {
                        workingset = new PerformanceCounter("Process", "Working Set", "Kynseed");
                    }

                    game.DrawStyledString("" + Convert.ToInt32((workingset.NextValue())) / 1024 / 1024 + " Working Set MB Used", new Vector2(300, start), TextStyleEnum.EDITOR_BODY_CONTRAST);
                    start += 20;

                    // Drawn before the guide lines and bars, so those appear on top of it; only
                    // the Performance state gets this backdrop.
                    game.DrawColoredRectangle(new Rectangle(680, 50, 440, 230), Color.Black * 0.7f);
                }

                game.DrawLine(Color.Black, new Vector2(700, START_Y_POS), new Vector2(1100, START_Y_POS));
                game.DrawLine(Color.Black, new Vector2(700, DRAW_START_Y_POS), new Vector2(1100, DRAW_START_Y_POS));

                // The red lines sit 56 pixels above each baseline, which at 7 pixels per
                // millisecond marks 8 ms.
                game.DrawLine(Color.Red, new Vector2(700, START_Y_POS - 56), new Vector2(1100, START_Y_POS - 56));
                game.DrawLine(Color.Red, new Vector2(700, DRAW_START_Y_POS - 56), new Vector2(1100, DRAW_START_Y_POS - 56));

                for (int i = 0; i < MAX_GRAPH_POINTS; i++)
                {
                    // Starting from the newest index puts the newest sample at the left edge and
                    // the oldest one next to it. The index is wrapped back into range at both ends,
                    // since latest is below MAX_GRAPH_POINTS and at least -1.
                    int index = latestdrawframegraphposition + i;

                    if (index < 0)
                    {
                        index += MAX_GRAPH_POINTS;
                    }

                    if (index >= MAX_GRAPH_POINTS)
                    {
                        index -= MAX_GRAPH_POINTS;
                    }

                    // y is the stored sample and height is the baseline minus y, so each bar rises
                    // from the baseline by 7 pixels per millisecond; 10 ms gives y 80 and height
                    // 70 on the draw graph.
                    game.DrawColoredRectangle(new Rectangle(700 + i * WIDTH_PER_FRAME, (int)drawframegraphpositions[index], WIDTH_PER_FRAME, DRAW_START_Y_POS - (int)drawframegraphpositions[index]), Color.Gold);

                    int index2 = latestupdateframegraphposition + i;

                    if (index2 < 0)
                    {
                        index2 += MAX_GRAPH_POINTS;
                    }

                    if (index2 >= MAX_GRAPH_POINTS)
                    {
                        index2 -= MAX_GRAPH_POINTS;
                    }

                    game.DrawColoredRectangle(new Rectangle(700 + i * WIDTH_PER_FRAME, (int)updateframegraphpositions[index2], WIDTH_PER_FRAME, START_Y_POS - (int)updateframegraphpositions[index2]), Color.White);
                }
            }
        }

        /// <summary>
        /// Clears only the update average; the draw average is left as it is.
        /// </summary>
        internal void ResetCumulative()
        {
            this.CumulativeTotalUpdate = 0;
            updateframecount = 0;
        }

        internal void SendUpdateElapsed(double totalMilliseconds)
        {
            // The previous sample is added before UpdateTotalTime is replaced, so the cumulative
            // total lags the latest sample by one call.
            this.CumulativeTotalUpdate += this.UpdateTotalTime;
            updateframecount++;

            this.UpdateTotalTime = totalMilliseconds;

            // A sample above 13 ms counts twice toward the count, which shortens the window before
            // the reset below.
            if (UpdateTotalTime > 13)
            {
                updateframecount++;
            }

            if (updateframecount == 60)
            {
                updateframecount = 0;
                this.CumulativeTotalUpdate = 0;
            }

            latestupdateframegraphposition++;

            if (latestupdateframegraphposition >= MAX_GRAPH_POINTS)
                latestupdateframegraphposition = 0;

            // Stored as a y position: 5 ms becomes 250 - 35 = 215.
            updateframegraphpositions[latestupdateframegraphposition] = START_Y_POS - totalMilliseconds * 7;
        }

        /// <summary>
        /// Mirrors SendUpdateElapsed for draw timings, writing into the draw ring buffer against
        /// DRAW_START_Y_POS.
        /// </summary>
        internal void SendDrawElapsed(double totalMilliseconds)
        {
            this.CumulativeTotalDraw += this.DrawTotalTime;
            framecount++;

            this.DrawTotalTime = totalMilliseconds;

            if (DrawTotalTime > 13)
            {
                framecount++;
            }

            if (framecount == 60)
            {
                framecount = 0;
                this.CumulativeTotalDraw = 0;
            }

            latestdrawframegraphposition++;

            if (latestdrawframegraphposition >= MAX_GRAPH_POINTS)
                latestdrawframegraphposition = 0;

            drawframegraphpositions[latestdrawframegraphposition] = DRAW_START_Y_POS - totalMilliseconds * 7;
        }
    }
}
