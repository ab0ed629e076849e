/*
 * Mouse lock modes: none, resize or move; the trailing comma adds nothing.
 */
namespace MonoProtoFramework
{
    public enum LockMouseMode
    {
        NONE, RESIZE, MOVE,
    }
}
