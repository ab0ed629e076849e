/*
 * Pairs an option's text with an integer index, with no logic of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    public class DropdownOption
    {
        public int index;
        public string Option;
    }
}
