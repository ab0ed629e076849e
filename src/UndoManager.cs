/*
 * Keeps a bounded, newest-last list of undo operations and a flag for unsaved edits. Callers read
 * LastActionToUndo and then call PopLastAction; the operations themselves are opaque
 * UndoOperationBase subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class UndoManager
    {
        private List<UndoOperationBase> UndoStack;
        static int MAX_UNDO_COUNT = 200;

        //data we have changed that doesn't keep the baseline we have lastly saved
        public bool UnsavedChanges = false;

        public UndoManager()
        {
            UndoStack = new List<UndoOperationBase>();
        }

        /// <summary>
        /// Clearing leaves UnsavedChanges as it was.
        /// </summary>
        public void Reset()
        {
            UndoStack.Clear();
        }

        public bool CanUndo()
        {
            return UndoStack.Count > 0;
        }

        public int UndoCount
        {
            get
            {
                return UndoStack.Count;
            }
        }

        public void PopLastAction()
        {
            if (UndoStack.Count > 0)
            {
                UndoStack.RemoveAt(UndoStack.Count - 1);
                // Popping also marks the data as changed.
                UnsavedChanges = true;
            }

        }

        /// <summary>
        /// Uses LINQ Last(), which throws InvalidOperationException on an empty stack, so check
        /// CanUndo first.
        /// </summary>
        public UndoOperationBase LastActionToUndo
        {
            get { return UndoStack.Last(); }
        }

        public void PushToStack(UndoOperationBase newUndoOp)
        {
            // At 200 entries the oldest, at index 0, is dropped, so the count never exceeds
            // MAX_UNDO_COUNT.
            if(UndoStack.Count >= MAX_UNDO_COUNT)
            {
                //remove oldest then add again
                UndoStack.RemoveAt(0);
            }
            UndoStack.Add(newUndoOp);
            UnsavedChanges = true;
        }
    }

    public abstract class UndoOperationBase
    {
        protected UndoOperationBase()
        {
        }
    }
}
