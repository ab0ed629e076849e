/*
 * Mouse buttons, plus NONE meaning that no button applies.
 */
namespace MonoProtoFramework
{
    public enum MouseButton
    {
        LEFT, MIDDLE, RIGHT, NONE
    }
}
