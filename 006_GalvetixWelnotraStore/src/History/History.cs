/*
 * Keeps two stacks of state snapshots for undo and redo. Push records a snapshot and drops any
 * redo entries. Undo and Redo push the caller's current snapshot onto the opposite stack and
 * return the one they pop. For example, after pushes of S0 and S1 with S2 current, Undo(S2)
 * returns S1 and leaves S2 on the redo stack.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Store.History
{
    public class History
    {
        public class UndoNotAvailableException : System.Exception {}
        public class RedoNotAvailableException : System.Exception {}
        public Stack<StateCollection> UndoStack { get; }
        public Stack<StateCollection> RedoStack { get; }

        public bool UndoAvailable => UndoStack.Count != 0;
        
        public bool RedoAvailable => RedoStack.Count != 0;

        public History()
        {
            UndoStack = new Stack<StateCollection>();
            RedoStack = new Stack<StateCollection>();
        }

        public History(Stack<StateCollection> undoStack, Stack<StateCollection> redoStack)
        {
            // The given stacks are stored as they are, so whoever passed them in sees every later
            // push and pop.
            UndoStack = undoStack;
            RedoStack = redoStack;
        }

        public StateCollection Undo(StateCollection currentState)
        {
            if (!UndoAvailable)
            {
                throw new UndoNotAvailableException();
            }
            
            RedoStack.Push(currentState);
            return UndoStack.Pop();
        }
        
        public StateCollection Redo(StateCollection currentState)
        {
            if (!RedoAvailable)
            {
                throw new RedoNotAvailableException();
            }
            
            UndoStack.Push(currentState);
            return RedoStack.Pop();
        }

        public void Push(StateCollection state)
        {
            UndoStack.Push(state);
            RedoStack.Clear();
        }
    }
}
