/*
 * Three ways a key binding can trigger: JUST_DOWN, DOWN, PRESSED.
 */
namespace MonoProtoFramework
{
    public enum KeyBindingType
    {
        JUST_DOWN, DOWN, PRESSED
    }
}
