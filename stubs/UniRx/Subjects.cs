// Stand-in for UniRx's Unit, Subject<T>, ReactiveCollection<T> and ObservableYieldInstruction<T> (see README).
extern alias rx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString() => "()";
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly rx::System.Reactive.Subjects.Subject<T> inner = new rx::System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);

        public void OnError(Exception error) => inner.OnError(error);

        public void OnCompleted() => inner.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);

        public void Dispose() => inner.Dispose();
    }

    /// <summary>A collection that reports its count after every add, remove or non-empty clear.</summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<int> countChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }

        /// <summary>
        /// Takes no notifyCurrentCount argument, unlike UniRx's, so a new subscriber gets nothing
        /// until the count next changes.
        /// </summary>
        public IObservable<int> ObserveCountChanged() => countChanged ??= new Subject<int>();
    }

    /// <summary>Subscribes at once; as a nested coroutine it waits a frame at a time until the stream ends.</summary>
    public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
    {
        readonly IDisposable subscription;
        readonly bool reThrowOnError;

        public ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError)
        {
            this.reThrowOnError = reThrowOnError;
            // Values are dropped and no Result is kept, whereas UniRx's ObservableYieldInstruction
            // keeps the last value as Result.
            subscription = source.Subscribe(_ => { }, e =>
            {
                Error = e;
                IsDone = true;
            }, () => IsDone = true);
        }

        public bool IsDone { get; private set; }
        public bool IsCanceled { get; private set; }
        public bool HasError => Error != null;
        public Exception Error { get; private set; }

        public object Current => null;

        public bool MoveNext()
        {
            if (!IsDone && !IsCanceled) return true;
            if (reThrowOnError && HasError) throw Error;
            return false;
        }

        public void Reset() => throw new NotSupportedException();

        public void Dispose()
        {
            if (!IsDone) IsCanceled = true;
            subscription.Dispose();
        }
    }
}
