/*
 * Sprite list render modes; MAX comes last, after the four drawing modes.
 */
namespace MonoProtoFramework
{
    public enum SpriteListRenderMode
    {
        WHOLE_TEXTURE, WHOLE_TEXTURE_AND_ANY, ANY_ON_TEXTURE, JUST_CURRENT, MAX
    }
}
