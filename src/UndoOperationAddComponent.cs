namespace MonoProtoFramework
{
    public class UndoOperationAddComponent : UndoOperationBase
    {
        public UndoOperationAddComponent(int inComboSpriteID, int idx)
        {
            comboSpriteID = inComboSpriteID;
            // The index the new component took in the component list, so undo can remove it from
            // there.
            InsertPoint = idx;
        }

        public int comboSpriteID = -1;
        public int InsertPoint = -1;
    }
}
