/*
 * Undo entry for moving a component inside a combo sprite, from one index to another.
 */
namespace MonoProtoFramework
{
    public class UndoOperationComponentOrder : UndoOperationBase
    {
        public UndoOperationComponentOrder(int inComboSpriteID, int oldidx, int newidx)
        {
            comboSpriteID = inComboSpriteID;
            // The oldidx index is stored as previousIDX and newidx as currentIDX.
            previousIDX = oldidx;
            currentIDX = newidx;
        }

        public int comboSpriteID = -1;
        public int previousIDX = -1;
        public int currentIDX = -1;
    }
}
