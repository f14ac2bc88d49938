// Stands in for the RSG promise library (namespace RSG): promises that settle once, resolved or
// rejected, from any thread, and run their Then/Catch/Finally handlers when they settle (at once
// when already settled). A handler that throws rejects the promise it returns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<T> Then<T>(Func<IPromise<T>> onResolved);
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        IPromise Finally(Action onComplete);
    }

    public interface IPendingPromise<T>
    {
        void Resolve(T value);
        void Reject(Exception ex);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise<TC> Then<TC>(Func<T, IPromise<TC>> onResolved);
        IPromise Then(Action<T> onResolved, Action<Exception> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        IPromise<T> Finally(Action onComplete);
    }

    internal interface IRejectable
    {
        bool TryReject(Exception ex);
    }

    // The settled state and the handlers waiting for it.
    internal sealed class Settlement
    {
        private List<Action> _waiting = new List<Action>();
        public PromiseState State { get; private set; }
        public Exception Error { get; private set; }

        public bool TrySettle(PromiseState state, Exception error, Action store = null)
        {
            List<Action> waiting;
            lock (this)
            {
                if (State != PromiseState.Pending) return false;
                store?.Invoke();
                Error = error;
                State = state;
                waiting = _waiting;
                _waiting = null;
            }
            foreach (var handler in waiting) handler();
            return true;
        }

        public void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            void Dispatch()
            {
                if (State == PromiseState.Resolved) onResolved();
                else onRejected(Error);
            }
            lock (this)
            {
                if (State == PromiseState.Pending)
                {
                    _waiting.Add(Dispatch);
                    return;
                }
            }
            Dispatch();
        }

        /// <summary>A promise that settles from this one through the handlers; a throw rejects it.</summary>
        public TR Chain<TR>(TR result, Action<TR> onResolved, Action<TR, Exception> onRejected) where TR : IRejectable
        {
            Subscribe(() => Guard(result, () => onResolved(result)), ex => Guard(result, () => onRejected(result, ex)));
            return result;
        }

        private static void Guard(IRejectable result, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                result.TryReject(ex);
            }
        }

        /// <summary>
        /// The library throws its own PromiseStateException here, so code that catches that type
        /// won't catch this InvalidOperationException.
        /// </summary>
        public static void ThrowSettled(PromiseState state) =>
            throw new InvalidOperationException("A promise settles once; it is already " + state);
    }

    public class Promise : IPromise, IRejectable
    {
        private readonly Settlement _s = new Settlement();

        public void Resolve()
        {
            if (!_s.TrySettle(PromiseState.Resolved, null)) Settlement.ThrowSettled(_s.State);
        }

        public void Reject(Exception ex)
        {
            if (!_s.TrySettle(PromiseState.Rejected, ex)) Settlement.ThrowSettled(_s.State);
        }

        bool IRejectable.TryReject(Exception ex) => TryReject(ex);

        private bool TryReject(Exception ex) => _s.TrySettle(PromiseState.Rejected, ex);

        public static IPromise Resolved()
        {
            var p = new Promise();
            p.Resolve();
            return p;
        }

        public static IPromise Rejected(Exception ex)
        {
            var p = new Promise();
            p.Reject(ex);
            return p;
        }

        /// <summary>Resolves when every promise has resolved; rejects with the first rejection.</summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var list = promises.ToList();
            var result = new Promise();
            var remaining = list.Count;
            if (remaining == 0) result.Resolve();
            foreach (var p in list)
                p.Then(() =>
                {
                    if (System.Threading.Interlocked.Decrement(ref remaining) == 0) result._s.TrySettle(PromiseState.Resolved, null);
                }).Catch(ex => result.TryReject(ex));
            return result;
        }

        internal static void Forward(IPromise from, Promise to) =>
            from.Then(() => { to._s.TrySettle(PromiseState.Resolved, null); }).Catch(ex => to.TryReject(ex));

        public IPromise Then(Action onResolved) =>
            _s.Chain(new Promise(), r => { onResolved(); r.Resolve(); }, (r, ex) => r.Reject(ex));

        public IPromise Then(Func<IPromise> onResolved) =>
            _s.Chain(new Promise(), r => Forward(onResolved(), r), (r, ex) => r.Reject(ex));

        public IPromise<T> Then<T>(Func<IPromise<T>> onResolved) =>
            _s.Chain(new Promise<T>(), r => Promise<T>.Forward(onResolved(), r), (r, ex) => r.Reject(ex));

        /// <summary>
        /// A handler passed as null throws inside Guard, so the returned promise rejects with a
        /// NullReferenceException; the library skips a null handler.
        /// </summary>
        public IPromise Then(Action onResolved, Action<Exception> onRejected) =>
            _s.Chain(new Promise(), r => { onResolved(); r.Resolve(); }, (r, ex) => { onRejected(ex); r.Resolve(); });

        public IPromise Catch(Action<Exception> onRejected) =>
            _s.Chain(new Promise(), r => r.Resolve(), (r, ex) => { onRejected(ex); r.Resolve(); });

        public IPromise Finally(Action onComplete) =>
            _s.Chain(new Promise(), r => { onComplete(); r.Resolve(); }, (r, ex) => { onComplete(); r.Reject(ex); });
    }

    public class Promise<T> : IPromise<T>, IPendingPromise<T>, IRejectable
    {
        private readonly Settlement _s = new Settlement();
        private T _value;

        public void Resolve(T value)
        {
            if (!TryResolve(value)) Settlement.ThrowSettled(_s.State);
        }

        public void Reject(Exception ex)
        {
            if (!TryReject(ex)) Settlement.ThrowSettled(_s.State);
        }

        private bool TryResolve(T value) => _s.TrySettle(PromiseState.Resolved, null, () => _value = value);

        bool IRejectable.TryReject(Exception ex) => TryReject(ex);

        private bool TryReject(Exception ex) => _s.TrySettle(PromiseState.Rejected, ex);

        public static IPromise<T> Resolved(T value)
        {
            var p = new Promise<T>();
            p.Resolve(value);
            return p;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            var p = new Promise<T>();
            p.Reject(ex);
            return p;
        }

        internal static void Forward(IPromise<T> from, Promise<T> to) =>
            from.Then(v => { to.TryResolve(v); }).Catch(ex => to.TryReject(ex));

        public IPromise Then(Action<T> onResolved) =>
            _s.Chain(new Promise(), r => { onResolved(_value); r.Resolve(); }, (r, ex) => r.Reject(ex));

        public IPromise Then(Func<T, IPromise> onResolved) =>
            _s.Chain(new Promise(), r => Promise.Forward(onResolved(_value), r), (r, ex) => r.Reject(ex));

        public IPromise<TC> Then<TC>(Func<T, IPromise<TC>> onResolved) =>
            _s.Chain(new Promise<TC>(), r => Promise<TC>.Forward(onResolved(_value), r), (r, ex) => r.Reject(ex));

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected) =>
            _s.Chain(new Promise(), r => { onResolved(_value); r.Resolve(); }, (r, ex) => { onRejected(ex); r.Resolve(); });

        public IPromise Catch(Action<Exception> onRejected) =>
            _s.Chain(new Promise(), r => r.Resolve(), (r, ex) => { onRejected(ex); r.Resolve(); });

        public IPromise<T> Finally(Action onComplete) =>
            _s.Chain(new Promise<T>(), r => { onComplete(); r.Resolve(_value); }, (r, ex) => { onComplete(); r.Reject(ex); });
    }

    // RSG's Then(Func<T, TConverted>) that turns the value into another. An extension, so that a
    // handler returning a Promise still takes Then(Func<T, IPromise>), as the program's callers expect.
    public static class PromiseTransform
    {
        public static IPromise<TConverted> Then<T, TConverted>(this IPromise<T> promise, Func<T, TConverted> transform) =>
            promise.Then(value => Promise<TConverted>.Resolved(transform(value)));
    }
}
