/*
 * Tracks how many frames are spent in each named activity. Update counts frames, and
 * SetCurrentActivity closes the running activity and adds its frames to a per-name total. Draw
 * shows the totals and the running activity on screen, and SaveInfo flushes the running activity
 * and then writes the totals to a text file.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;

namespace MonoProtoFramework
{
    public class ActivityLog
    {
        ulong FrameCounter = 0;
        /// <summary>
        /// Totals are kept in frames, and the running activity's frames join its total only when it
        /// is switched away from.
        /// </summary>
        Dictionary<string, ulong> activities = new Dictionary<string, ulong>();
        string CurrentActivity = "Uninitialised";
        ulong ActivityStartFrame = 0;

        internal void Update()
        {
            FrameCounter++;
        }

        public void Draw(BaseGame game, int xpos)
        {
            int i = 0;
            TimeSpan temp;
            foreach (KeyValuePair<string, ulong> kvp in activities)
            {
                // Frames become whole seconds at 60 per second, rounded down, so 150 frames shows
                // as 00:00:02.
                temp = new TimeSpan(0, 0, (int)(kvp.Value / 60));
                game.DrawStyledString(kvp.Key + ": " + temp.ToString(), new Vector2(xpos, 50 + i * 30), TextStyleEnum.OUTLINED);
                i++;
            }
            temp = new TimeSpan(0, 0, (int)(FrameCounter - ActivityStartFrame) / 60);

            game.DrawStyledString("CURRENT:" + CurrentActivity + ": " + temp.ToString(), new Vector2(xpos, 20), TextStyleEnum.OUTLINED_SPECIAL);
        }

        public void SetCurrentActivity(string newActivity)
        {
            if (CurrentActivity != newActivity)
            {
                if (!activities.ContainsKey(CurrentActivity))
                {
                    activities.Add(CurrentActivity, 0);
                }
                // The starting name is credited too, so "Uninitialised" collects the frames
                // counted before the first real activity.
                activities[CurrentActivity] += (FrameCounter - ActivityStartFrame);
                ActivityStartFrame = FrameCounter;
                CurrentActivity = newActivity;
            }
        }

        internal void SaveInfo()
        {
            // Switching away credits the running activity's frames before anything is written, and
            // nothing changes if it is already "Uninitialised". Each written line has the form
            // "name,frames".
            SetCurrentActivity("Uninitialised");
            string filename = @"..\ActivityLog.txt";
            string path = Path.Combine(filename);
            using (StreamWriter outputFile = new StreamWriter(path))
            {
                foreach (KeyValuePair<string, ulong> kvp in activities)
                {
                    outputFile.WriteLine(kvp.Key+","+kvp.Value);
                }
            }
        }
    }
}
