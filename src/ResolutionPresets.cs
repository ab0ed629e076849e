/*
 * Named screen resolutions; declaration order does not follow size, so ordinal values do not rank
 * them.
 */
namespace MonoProtoFramework
{
    public enum ResolutionPresets
    {
        RES_640x480,
        RES_800x600,
        RES_960x540,
        RES_1024x768,
        RES_1280x720,
        RES_1920x1080,
        RES_1280x920,
        RES_2560x1440,
        RES_3840x1600
    }
}
