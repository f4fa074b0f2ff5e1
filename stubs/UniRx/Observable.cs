// Stand-in for UniRx's Observable, ObservableExtensions and ObserveExtensions (see README): operators hand on to System.Reactive; time runs on the engine's virtual clock.
extern alias rx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RxObs = rx::System.Reactive.Linq.Observable;
using RxDisposable = rx::System.Reactive.Disposables.Disposable;
using RxSubscribe = rx::System.ObservableExtensions;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler) =>
            FromEvent<Action>(h => h, addHandler, removeHandler);

        /// <summary>An event of any delegate type, converted from an Action that emits Unit.</summary>
        public static IObservable<Unit> FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return Create<Unit>(o =>
            {
                var handler = conversion(() => o.OnNext(Unit.Default));
                addHandler(handler);
                return RxDisposable.Create(() => removeHandler(handler));
            });
        }

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
        {
            return Create<T>(o =>
            {
                Action<T> handler = o.OnNext;
                addHandler(handler);
                return RxDisposable.Create(() => removeHandler(handler));
            });
        }

        public static IObservable<T> Empty<T>() => RxObs.Empty<T>();

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => RxObs.Create(subscribe);

        public static IObservable<T> Return<T>(T value) => RxObs.Return(value);

        public static IObservable<Unit> ReturnUnit() => Return(Unit.Default);

        public static IObservable<long> Timer(TimeSpan dueTime) => RxObs.Timer(dueTime, FrameScheduler.Instance);

        public static IObservable<long> Interval(TimeSpan period) => RxObs.Interval(period, FrameScheduler.Instance);

        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return RxObs.Defer(() =>
            {
                var target = Time.frameCount + dueTimeFrameCount;
                return EveryUpdate().Where(_ => Time.frameCount >= target).Take(1).Select(_ => 0L);
            });
        }

        /// <summary>
        /// Internal and emitting Time.frameCount, unlike UniRx's public EveryUpdate, which emits a
        /// count starting at zero.
        /// </summary>
        internal static IObservable<long> EveryUpdate()
        {
            return Create<long>(o => MainThreadDispatcher.Instance.updates.Subscribe(_ => o.OnNext(Time.frameCount)));
        }

        /// <summary>Runs the coroutine on the dispatcher when subscribed; emits one Unit and completes when it ends.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Create<Unit>(o =>
            {
                var run = new CoroutineRun();
                var dispatcher = MainThreadDispatcher.Instance;
                run.coroutine = dispatcher.StartCoroutine(RunCoroutine(coroutine(), o, run));
                return RxDisposable.Create(() =>
                {
                    run.stopped = true;
                    if (!run.done && run.coroutine != null && dispatcher) dispatcher.StopCoroutine(run.coroutine);
                });
            });
        }

        sealed class CoroutineRun
        {
            public Coroutine coroutine;
            public bool stopped, done;
        }

        static IEnumerator RunCoroutine(IEnumerator routine, IObserver<Unit> observer, CoroutineRun run)
        {
            while (true)
            {
                if (run.stopped) yield break;
                try
                {
                    if (!routine.MoveNext()) break;
                }
                catch (Exception e)
                {
                    run.done = true;
                    observer.OnError(e);
                    yield break;
                }
                yield return routine.Current;
            }
            run.done = true;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => RxObs.Merge(sources);

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => RxObs.Merge(sources);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => RxObs.Where(source, predicate);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => RxObs.Select(source, selector);

        public static IObservable<T> First<T>(this IObservable<T> source) => RxObs.FirstAsync(source);

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => RxObs.FirstAsync(source, predicate);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => RxObs.Take(source, count);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => RxObs.Delay(source, dueTime, FrameScheduler.Instance);

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => RxObs.Timeout(source, dueTime, FrameScheduler.Instance);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => source.Select(_ => Unit.Default);

        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other) => source.ContinueWith(_ => other);

        /// <summary>When the source completes after a value, continues with the stream made from its last value.</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Create<TR>(o =>
            {
                var next = new rx::System.Reactive.Disposables.SerialDisposable();
                var seen = false;
                var last = default(T);
                var first = source.Subscribe(v => { seen = true; last = v; }, o.OnError, () =>
                {
                    if (seen) next.Disposable = selector(last).Subscribe(o);
                    else o.OnCompleted();
                });
                return new rx::System.Reactive.Disposables.CompositeDisposable(first, next);
            });
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => RxObs.Do(source, onNext);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => RxObs.Do(source, _ => { }, onCompleted);

        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate)
        {
            return RxObs.Do(source, _ => { }, _ => onTerminate(), onTerminate);
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) => new ObservableYieldInstruction<T>(source, true);

        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source)
        {
            return MainThreadDispatcher.Instance.StartCoroutine(source.ToAwaitableEnumerator());
        }

        public static IEnumerator ToAwaitableEnumerator<T>(this IObservable<T> source)
        {
            var instruction = new ObservableYieldInstruction<T>(source, true);
            while (instruction.MoveNext())
            {
                yield return null;
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) => RxSubscribe.Subscribe(source);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => RxSubscribe.Subscribe(source, onNext);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
            => RxSubscribe.Subscribe(source, onNext, onCompleted);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
            => RxSubscribe.Subscribe(source, onNext, onError, onCompleted);
    }

    public static class ObserveExtensions
    {
        /// <summary>Emits the current value at once, then each frame the value differs; completes when a Unity source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            // Takes no frame-count-type or fast-destroy-check argument, unlike UniRx's
            // ObserveEveryValueChanged, so it always checks on Update.
            return Observable.Create<TProperty>(o =>
            {
                var last = propertySelector(source);
                o.OnNext(last);
                return Observable.EveryUpdate().Subscribe(_ =>
                {
                    if (source is UnityEngine.Object unityObject && !unityObject)
                    {
                        o.OnCompleted();
                        return;
                    }
                    var value = propertySelector(source);
                    if (EqualityComparer<TProperty>.Default.Equals(value, last)) return;
                    last = value;
                    o.OnNext(value);
                });
            });
        }
    }
}
