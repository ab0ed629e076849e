/*
 * Stick directions, plus NONE meaning no direction.
 */
namespace MonoProtoFramework
{
    public enum StickDirection
    {
        LEFT, RIGHT, UP, DOWN, NONE
    }
}
