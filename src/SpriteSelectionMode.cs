/*
 * Whether a sprite selection was generated or created by hand.
 */
namespace MonoProtoFramework
{
    public enum SpriteSelectionMode
    {
        GENERATED,
        HAND_CREATED
    }
}
