/*
 * Plain data record that holds an index, an option string and an Active flag, with no behaviour of
 * its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class ChecklistOption
    {
        public int index;
        public string Option;
        public bool Active;
    }
}
