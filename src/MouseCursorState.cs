/*
 * Cursor appearances, including busy and the operating system default.
 */
namespace MonoProtoFramework
{
    public enum MouseCursorState
    {
        Point,
        Move,
        Resize,
        StretchX,
        Busy,
        DefaultOS
    }
}
