/*
 * Undo entry for removing a component from a combo sprite, so it keeps the removed component and
 * its position.
 */
namespace MonoProtoFramework
{
    public class UndoOperationRemoveComponent : UndoOperationBase
    {
        public UndoOperationRemoveComponent(int inComboSpriteID, int idx, ComboSpriteComponent inRemoved)
        {
            comboSpriteID = inComboSpriteID;
            // RemovePoint is the component's index, taken from idx.
            RemovePoint = idx;
            removed = inRemoved;
        }

        public int comboSpriteID = -1;
        public int RemovePoint = -1;
        public ComboSpriteComponent removed = null;
    }
}
