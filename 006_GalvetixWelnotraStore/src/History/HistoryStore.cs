/*
 * Adds undo and redo to a store. It pushes the current snapshot into a History before each
 * dispatch or transaction, and swaps snapshots back in on Undo and Redo. Because History.Push
 * clears the redo stack, any new dispatch drops the entries that Redo could restore.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Store.History
{
    public class HistoryStore<T> : Store<T> where T : HistoryStore<T>
    {
        private History History { get; }

        public HistoryStore(params IState[] states) : base(states)
        {
            History = new History();
        }

        public HistoryStore(History history, params IState[] states) : base(states)
        {
            History = history;
        }

        public override void Dispatch(IAction action)
        {
            // Pushed before the base dispatch runs, so the snapshot is the state that this action
            // replaces.
            History.Push(States);
            base.Dispatch(action);
        }

        public override void DispatchTransaction(IEnumerable<IAction> actions)
        {
            History.Push(States);
            base.DispatchTransaction(actions);
        }

        public IEnumerable<TState> GetUndoHistory<TState>() where TState : IState
        {
            // Select is deferred, so this lookup makes an unknown state type fail when the method
            // is called rather than during enumeration; entries come most recent first.
            ValidateStateType<TState>();
            return History.UndoStack.Select(state => state.Get<TState>());
        }
        
        public IEnumerable<TState> GetRedoHistory<TState>() where TState : IState
        {
            ValidateStateType<TState>();
            return History.RedoStack.Select(state => state.Get<TState>());
        }

        private void ValidateStateType<TState>() where TState : IState
        {
            States.Get<TState>();
        }
        
        public bool Undo()
        {
            // Checked here so that an empty stack returns false instead of letting History throw.
            if (!History.UndoAvailable) return false;
            // Undo and Redo record the replaced States as previous and tell the listeners, as a
            // dispatch does.
            PreviousStates = States;
            States = History.Undo(States);
            RaiseStateChanged();
            return true;
        }
        
        public bool Redo()
        {
            if (!History.RedoAvailable) return false;
            PreviousStates = States;
            States = History.Redo(States);
            RaiseStateChanged();
            return true;
        }
    }
}
