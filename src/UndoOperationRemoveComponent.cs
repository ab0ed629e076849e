namespace MonoProtoFramework
{
    public class UndoOperationRemoveComponent : UndoOperationBase
    {
        public UndoOperationRemoveComponent(int inObjects, int idx, ComboSpriteComponent inRemoved)
        {
            comboSpriteID = inObjects;
            RemovePoint = idx;
            // The removed component object is kept so undo can put it back at RemovePoint.
            removed = inRemoved;
        }

        public int comboSpriteID = -1;
        public int RemovePoint = -1;
        public ComboSpriteComponent removed = null;
    }
}
