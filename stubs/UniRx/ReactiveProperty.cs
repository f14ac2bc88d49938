// Stands in for UniRx's ReactiveProperty (UniRx): a value that tells its subscribers its current value on
// subscribe and every change after; the work is handed on to System.Reactive's BehaviorSubject.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly BehaviorSubject<T> _subject;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue) => _subject = new BehaviorSubject<T>(initialValue);

        public T Value
        {
            // Reading Value, and so ToString, after Dispose throws ObjectDisposedException from
            // the BehaviorSubject, while UniRx's ReactiveProperty still returns the last value.
            get => _subject.Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_subject.Value, value)) return;
                _subject.OnNext(value);
            }
        }


        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);

        public IDisposable Subscribe(Action<T> onNext) => System.ObservableExtensions.Subscribe(_subject, onNext);

        public void Dispose()
        {
            if (_subject.IsDisposed) return;
            _subject.OnCompleted();
            _subject.Dispose();
        }

        public override string ToString() => Value == null ? "(null)" : Value.ToString();
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty()
        {
        }

        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            System.ObservableExtensions.Subscribe(source, onNext);
    }
}
