/*
 * Two playback directions: forward and reverse.
 */
namespace MonoProtoFramework
{
    public enum PlaybackDirection
    {
        FORWARD,
        REVERSE
    }
}
