/*
 * Public contract of a store, typed by its own concrete class so that StateChangedEvent hands
 * listeners that type directly.
 */
using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Store
{
    public interface IStore<out T> where T : IStore<T>
    {
        event Action<T> StateChangedEvent;

        TState Get<TState>() where TState : IState;

        TState GetPrevious<TState>() where TState : IState;

        void Dispatch(IAction action);

        void DispatchTransaction(IEnumerable<IAction> actions);
    }
}
