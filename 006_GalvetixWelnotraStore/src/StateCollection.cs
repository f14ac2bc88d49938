/*
 * Holds one state per runtime type and reduces them all together, producing a new collection for
 * each action instead of changing this one. The stores keep these collections as snapshots and
 * compare them with Equals. Equals matches key-value pairs in enumeration order, using each
 * state's own Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.FunctionalExtensions;

namespace Galvetix.Welnotra.Store
{
    public class StateCollection : IEquatable<StateCollection>
    {
        public class StateNotFoundException<T> : Exception where T : IState
        {
            public StateNotFoundException() : base($"State collection does not contain {typeof(T).Name}") {}
        }
        
        public class StateTypeModifiedException : Exception
        {
            public StateTypeModifiedException() : base("State collection must contain the same types after update") {}
        }
        
        private IReadOnlyDictionary<Type, IState> States { get; }

        public StateCollection(IEnumerable<IState> states)
        {
            // Two states of the same runtime type make ToDictionary throw an ArgumentException.
            States = states.ToDictionary(key => key.GetType(), F.Id);
        }

        public StateCollection(IState state)
        {
            States = new Dictionary<Type, IState>
            {
                {state.GetType(), state}
            };
        }

        public bool Equals(StateCollection other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other is null) return false;
            return States.SequenceEqual(other.States);
        }

        /// <summary>
        /// Every state reduced by the action, in the same order, so a collection whose states all
        /// come back equal is Equals to this one.
        /// </summary>
        public StateCollection Reduce(IAction action)
        {
            var reduced = States.Values.Select(state => state.Reduce(action)).ToList();

            // Each reduced state must keep the runtime type of the state it came from, position by
            // position; returning a subclass or another type throws.
            if (!reduced.Select(state => state.GetType()).SequenceEqual(States.Keys))
            {
                throw new StateTypeModifiedException();
            }

            return new StateCollection(reduced);
        }

        public T Get<T>() where T : IState
        {
            // Lookup is by exact type, so a state stored as a subclass is not found through its
            // base type or interface, and Get<IState>() always throws.
            if (!States.ContainsKey(typeof(T)))
            {
                throw new StateNotFoundException<T>();
            }

            return (T) States[typeof(T)];
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj?.GetType() != GetType()) return false;
            return Equals((StateCollection) obj);
        }

        public override int GetHashCode()
        {
            return States.GetHashCode();
        }
    }
}
