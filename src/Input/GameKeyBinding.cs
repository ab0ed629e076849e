/*
 * Two plain data holders each pair a key with a description string: the first holds a keyboard key
 * from the framework's Keys enum, the second a controller key named by a string, and neither
 * constructor checks its arguments.
 */
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.Input
{
    public class GameKeyBinding
    {
        public Keys key;
        public string Description;

        public GameKeyBinding(Keys k, string desc)
        {
            key = k;
            Description = desc;
        }
    }

    public class GameControllerKeyBinding
    {
        public string Key;
        public string Description;

        public GameControllerKeyBinding(string k, string d)
        {
            Key = k;
            Description = d;
        }
    }
}
