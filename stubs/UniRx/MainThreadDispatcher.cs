// Stand-in for UniRx's MainThreadDispatcher, its main-thread scheduler and DisposableExtensions (see README): time is the engine's virtual Time.time.
extern alias rx;
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using IScheduler = rx::System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
    /// <summary>Hidden DontDestroyOnLoad object, made on demand (again after a scene reset), that runs the scheduler and the coroutines of the streams.</summary>
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        internal readonly Subject<Unit> updates = new Subject<Unit>();

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (!instance)
                {
                    instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        void Update()
        {
            FrameScheduler.Instance.Run();
            updates.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            if (instance == this) FrameScheduler.Instance.Clear();
        }
    }

    /// <summary>Runs due actions from the dispatcher's Update, in due-time order; Now is Time.time rounded to the millisecond.</summary>
    internal sealed class FrameScheduler : IScheduler
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();

        static readonly DateTimeOffset origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        readonly List<Item> queue = new List<Item>();
        long order;

        sealed class Item : IDisposable
        {
            public long due;
            public long order;
            public Func<IDisposable> run;
            public bool cancelled;
            public IDisposable inner;

            public void Dispose()
            {
                cancelled = true;
                inner?.Dispose();
            }
        }

        /// <summary>
        /// Time.time does not change within a frame, so every read in one frame gives the same Now;
        /// for example, 1.5 s gives 15,000,000 ticks after the origin. UniRx's main-thread
        /// scheduler takes Now from the system clock instead.
        /// </summary>
        static long NowTicks => (long)Math.Round(Time.time * 1000.0) * TimeSpan.TicksPerMillisecond;

        public DateTimeOffset Now => origin.AddTicks(NowTicks);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var item = new Item { due = NowTicks + Math.Max(0, dueTime.Ticks), order = order++ };
            item.run = () => action(this, state);
            queue.Add(item);
            _ = MainThreadDispatcher.Instance;
            return item;
        }

        internal void Run()
        {
            while (true)
            {
                Item next = null;
                foreach (var item in queue)
                {
                    if (item.due > NowTicks) continue;
                    if (next == null || item.due < next.due || (item.due == next.due && item.order < next.order)) next = item;
                }
                if (next == null) return;
                queue.Remove(next);
                if (!next.cancelled) next.inner = next.run();
            }
        }

        internal void Clear() => queue.Clear();
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (!gameObjectComponent)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObjectComponent.gameObject.GetComponent<ObservableDestroyTrigger>();
            if (!trigger) trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.disposables.Add(disposable);
            return disposable;
        }
    }
}
