/*
 * Base store that holds the current and previous state collections, reduces them with dispatched
 * actions and notifies StateChangedEvent subscribers. Dispatch and DispatchTransaction share the
 * Dispatching flag, so an event handler that dispatches again gets an InvalidOperationException.
 * Subclasses must pass themselves as T, as in class AppStore : Store<AppStore>, because the event
 * casts this to T.
 */
using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Store
{
    public class Store<T> : IStore<T> where T : Store<T>
    {
        protected bool Dispatching { get; private set; }
        
        protected StateCollection States { get; set; }
        
        protected StateCollection PreviousStates { get; set; }
        
        protected Store(params IState[] initialStates)
        {
            States = new StateCollection(initialStates);
            // Previous starts equal to current, so GetPrevious works before the first dispatch.
            PreviousStates = States;
        }
        
        protected Store(IState initialState)
        {
            States = new StateCollection(initialState);
            PreviousStates = States;
        }

        public event Action<T> StateChangedEvent;
        
        public TState Get<TState>() where TState : IState
        {
            return States.Get<TState>();
        }
        
        public TState GetPrevious<TState>() where TState : IState
        {
            return PreviousStates.Get<TState>();
        }

        /// <summary>
        /// Lets a subclass that replaces States by other means tell the listeners.
        /// </summary>
        protected void RaiseStateChanged() => StateChangedEvent?.Invoke((T)this);

        public virtual void Dispatch(IAction action)
        {
            if (Dispatching)
            {
                throw new InvalidOperationException("Cannot dispatch while a dispatch is in progress");
            }

            Dispatching = true;
            
            try
            {
                // Set even when the action changes nothing, so after such a dispatch GetPrevious
                // returns the current states.
                PreviousStates = States;
            
                var newState = States.Reduce(action);

                // The event fires only when the new collection does not equal the old one; a state
                // that returns itself from Reduce counts as unchanged.
                if (!newState.Equals(States))
                {
                    States = newState;
                    StateChangedEvent?.Invoke((T)this);
                }
            }
            finally
            {
                // Cleared even if Reduce or a handler throws, so later dispatches are not blocked.
                Dispatching = false;
            }
        }

        public virtual void DispatchTransaction(IEnumerable<IAction> actions)
        {
            if (Dispatching)
            {
                throw new InvalidOperationException("Cannot dispatch while a dispatch is in progress");
            }

            Dispatching = true;
            
            PreviousStates = States;

            try
            {
                var newStates = States;
                // Each action reduces the result of the one before. If any of them throws, States
                // stays as it was. The event fires once, even when nothing changed or actions is
                // empty.
                foreach (var action in actions)
                {
                    newStates = newStates.Reduce(action);
                }
                States = newStates;
            
                StateChangedEvent?.Invoke((T)this);
            }
            finally
            {
                Dispatching = false;
            }
        }
    }
}
