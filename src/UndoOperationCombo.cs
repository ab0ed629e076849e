/*
 * Groups several undo entries into one entry, kept in a list.
 */
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class UndoOperationCombo : UndoOperationBase
    {
        public UndoOperationCombo(List<UndoOperationBase> inOperations)
        {
            operations = inOperations;
        }

        /// <summary>
        /// Holds the caller's list itself, so later changes to that list show here.
        /// </summary>
        public List<UndoOperationBase> operations = null;
    }
}
