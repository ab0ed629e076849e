/*
 * Undo entry that records the ID of a combo sprite that was added.
 */
namespace MonoProtoFramework
{
    public class UndoOperationAddComboSprite : UndoOperationBase
    {
        public UndoOperationAddComboSprite(int inComboSpriteID)
        {
            comboSpriteID = inComboSpriteID;
        }

        public int comboSpriteID = -1;
    }
}
