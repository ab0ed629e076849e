using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class UndoOperationMoveComponent : UndoOperationBase
    {
        public UndoOperationMoveComponent(int inComboSpriteID, int compidx, Point deltaMove)
        {
            comboSpriteID = inComboSpriteID;
            ComponentIdx = compidx;
            // The offset that takes the component back, so undo adds it to the component's
            // position as it is.
            deltaMoveChange = deltaMove;
        }

        public int comboSpriteID = -1;
        public int ComponentIdx = -1;
        public Point deltaMoveChange = Point.Zero;
    }
}
