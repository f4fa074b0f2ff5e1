// Stand-in for Zenject 5's signals (see README): SignalManager, Signal<TDerived>, Signal<TParam1, TDerived>, Signal<TParam1, TParam2, TDerived>.
using System;
using UniRx;

namespace Zenject
{
    /// <summary>
    /// Has no members here, while Zenject's SignalManager keeps track of the registered signal
    /// handlers.
    /// </summary>
    public class SignalManager
    {
    }

    /// <summary>A signal made by DiContainer.DeclareSignal; firing one that was not declared throws.</summary>
    public abstract class SignalBase
    {
        internal bool declared;

        protected void CheckDeclared()
        {
            if (!declared) throw new ZenjectException($"Fired undeclared signal '{GetType()}'.");
        }
    }

    /// <summary>A signal with no payload: Listen callbacks run first, then the AsObservable subscribers.</summary>
    public abstract class Signal<TDerived> : SignalBase where TDerived : Signal<TDerived>
    {
        event Action listeners;
        event Action stream;

        public IObservable<Unit> AsObservable => Observable.FromEvent(h => stream += h, h => stream -= h);

        public void Listen(Action listener) => listeners += listener;

        public void Fire()
        {
            CheckDeclared();
            listeners?.Invoke();
            stream?.Invoke();
        }
    }

    public abstract class Signal<TParam1, TDerived> : SignalBase where TDerived : Signal<TParam1, TDerived>
    {
        event Action<TParam1> listeners;
        event Action<TParam1> stream;

        public IObservable<TParam1> AsObservable => Observable.FromEvent<TParam1>(h => stream += h, h => stream -= h);

        public void Listen(Action<TParam1> listener) => listeners += listener;

        public void Fire(TParam1 p1)
        {
            CheckDeclared();
            listeners?.Invoke(p1);
            stream?.Invoke(p1);
        }
    }

    public abstract class Signal<TParam1, TParam2, TDerived> : SignalBase where TDerived : Signal<TParam1, TParam2, TDerived>
    {
        event Action<Tuple<TParam1, TParam2>> stream;

        public IObservable<Tuple<TParam1, TParam2>> AsObservable => Observable.FromEvent<Tuple<TParam1, TParam2>>(h => stream += h, h => stream -= h);

        public void Fire(TParam1 p1, TParam2 p2)
        {
            CheckDeclared();
            stream?.Invoke(Tuple.Create(p1, p2));
        }
    }
}
