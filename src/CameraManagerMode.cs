/*
 * Modes of the camera manager, from viewing cameras to recording and editing.
 */
namespace MonoProtoFramework
{
    public enum CameraManagerMode
    {
        SHOW_CAMERAS, PLAYBACK, RECORD, EDIT_PATH, EDIT_NAME
    }
}
