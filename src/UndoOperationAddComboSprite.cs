namespace MonoProtoFramework
{
    public class UndoOperationAddComboSprite : UndoOperationBase
    {
        public UndoOperationAddComboSprite(int inObjects)
        {
            // The constructor parameter holds the ID of the composed sprite that was added.
            comboSpriteID = inObjects;
        }

        public int comboSpriteID = -1;
    }
}
