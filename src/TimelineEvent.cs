/*
 * A point on the timeline. timing wraps the time in an IntVariable with 0, maxtime, 1 and a label
 * format. Subclasses can override TriggerEvent and ShowEditableProperties to act and to list more
 * fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework
{
    public class TimelineEvent
    {
        public IntVariable timing;

        public TimelineEvent()
        {
        }
        public TimelineEvent(int time, int maxtime)
        {
            timing = new IntVariable(time, 0, maxtime, 1, "Timing {0}");
        }

        public virtual void TriggerEvent(object mission)
        {
        }

        public virtual void ShowEditableProperties(PropertyWindow propertywindow)
        {
            propertywindow.AddVariable(this.timing);
        }
    }
}
