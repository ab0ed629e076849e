/*
 * Keeps one line of a scrolling graph. Values added during a frame are summed, and each Update
 * turns the sum into a point and a one-pixel-wide segment. It then drops the oldest segments and
 * shifts the rest left to fit the width. The vertical scale grows to fit the largest value seen.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MonoProtoFramework.Debug
{
    public class GraphSeries
    {
        List<long> points;
        List<GraphLines> lines;
        Color color;
        Rectangle bounds;
        /// <summary>
        /// Vertical scale; it starts at 50 and only grows, to value + 10 when a value exceeds it.
        /// </summary>
        long range = 50;
        long valuesforframe = 0;

        public GraphSeries(Color color, Rectangle bounds)
        {
            this.bounds = bounds;
            this.color = color;
            lines = new List<GraphLines>();
            points = new List<long>();
        }

        internal void AddValue(long value)
        {
            this.valuesforframe += value;
        }

        internal void AddValueForFrame(long value)
        {
            points.Add(value);

            if (value > range)
            {
                range = value + 10;
            }

            if (points.Count > 1)
            {
                // Bottom edge minus the scaled value: with Y 100, Height 50 and range 50, a value
                // of 25 gives y 125. Segments already stored keep the y computed under the older
                // range.
                float ynew = this.bounds.Y + this.bounds.Height - (((float)this.bounds.Height / range) * value);

                // Each segment starts at the previous end and ends one pixel to the right at the
                // new height; the first one starts at bounds.X.
                lines.Add(new GraphLines(lines.Count > 0 ? lines[lines.Count - 1].end : new Vector2(this.bounds.X, ynew), new Vector2(lines.Count > 0 ? lines[lines.Count - 1].end.X + 1 : this.bounds.X + 1, ynew)));
            }
        }

        internal void Draw(BaseGame game)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                game.DrawLine(this.color, lines[i].begin, lines[i].end, 1);
            }

            if (points.Count > 0)
            {
                game.DrawNumberString(points[points.Count - 1].ToString(), new Vector2(this.bounds.X + this.bounds.Width, this.bounds.Y + (this.bounds.Height / 2)), Color.Orange);
            }
        }

        internal void Update(int availablewidth)
        {
            AddValueForFrame(valuesforframe);
            valuesforframe = 0;
            while (lines.Count > availablewidth)
            {
                lines.RemoveAt(0);

                // begin and end are fields of the class GraphLines, so decrementing their X
                // changes the stored segment in place.
                for (int i = 0; i < lines.Count; i++)
                {
                    lines[i].begin.X--;
                    lines[i].end.X--;
                }
            }
        }
    }

    public class GraphLines
    {
        public Vector2 begin;
        public Vector2 end;

        public GraphLines(Vector2 b, Vector2 e)
        {
            begin = b;
            end = e;
        }
    }
}
