/*
 * Undo entry for changing which sprite one component of a combo sprite uses, so both sprite
 * indices are kept.
 */
namespace MonoProtoFramework
{
    public class UndoOperationComponentSpriteChange : UndoOperationBase
    {
        public UndoOperationComponentSpriteChange(int inComboSpriteID, int compidx, int oldidx, int newidx)
        {
            comboSpriteID = inComboSpriteID;
            // compidx picks the component, while oldidx and newidx are sprite indices for that
            // component.
            componentIDX = compidx;
            previousspriteIDX = oldidx;
            newspriteIDX = newidx;
        }

        public int comboSpriteID = -1;
        public int componentIDX = -1;
        public int previousspriteIDX = -1;
        public int newspriteIDX = -1;
    }
}
