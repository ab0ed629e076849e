/*
 * Holds the list of timeline events that TimelineEditor fills and reads; Update and Draw take the
 * frame's game time but have empty bodies.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    class Timeline
    {
        public List<TimelineEvent> Events;

        public Timeline()
        {
            this.Events = new List<TimelineEvent>();
        }
        public void Update(GameTime gameTime)
        {

        }
        public void Draw(GameTime gameTime, BaseGame game)
        {

        }
    }
}
