/*
 * Camera playback modes: play, pause, reverse, and looping variants.
 */
namespace MonoProtoFramework
{
    public enum CameraPlaybackMode
    {
        PLAY, PAUSE, REVERSE, PLAY_LOOP, REVERSE_LOOP
    }
}
