/*
 * Draws several GraphSeries over one translucent white panel with axis labels. Callers add values
 * with AddNewValue any number of times per frame. They then call Update once to turn each series'
 * sum into a new point and trim it to the panel width, and call Draw to render.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MonoProtoFramework.Debug
{
    public class RealtimeLineGraph
    {
        string xlabel;
        string ylabel;

        Rectangle bounds;

        bool onlyvisible;

        List<GraphSeries> series;

        public RealtimeLineGraph(Rectangle bounds, string xaxis, string yaxis, bool storeonlyvisible, int seriescount)
        {
            this.bounds = bounds;
            this.xlabel = xaxis;
            this.ylabel = yaxis;
            this.onlyvisible = storeonlyvisible;
            series = new List<GraphSeries>();
            
            for (int i = 0; i < seriescount; i++)
            {
                // Every series gets the same black color and a rectangle inset 2 pixels on each
                // side.
                series.Add(new GraphSeries(Color.Black, new Rectangle(this.bounds.X + 2, this.bounds.Y + 2, this.bounds.Width - 4, this.bounds.Height - 4)));
            }
        }

        public void Update()
        {
            for (int i = 0; i < series.Count; i++)
            {
                // Trims to the outer width, which is 4 pixels more than the inset width each
                // series draws in.
                series[i].Update(bounds.Width);
            }
        }

        public void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(bounds, Color.White * 0.5f);

            for (int i = 0; i < series.Count; i++)
            {
                series[i].Draw(game);
            }

            game.DrawString(ylabel, new Vector2(bounds.X, bounds.Y - 20), Color.DarkOrange);

            game.DrawString(xlabel, new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height + 10), Color.DarkOrange);
        }

        public void AddNewValue(long value, int seriesindex)
        {
            series[seriesindex].AddValue(value);
        }
    }
}
