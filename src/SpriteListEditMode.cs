/*
 * Sprite list editing modes, from selecting to setting images.
 */
namespace MonoProtoFramework
{
    public enum SpriteListEditMode
    {
        SELECT, EDIT, GENERATE, GOTOSPRITE,GOTOIMAGE, SETIMAGE
    }
}
