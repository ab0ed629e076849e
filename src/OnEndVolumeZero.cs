/*
 * Actions on reaching zero volume; NAudioContainer defaults to DISPOSE.
 */
namespace MonoProtoFramework
{
    public enum OnEndVolumeZero
    {
        PAUSE, STOP, LEAVE, DISPOSE, RESET
    }
}
