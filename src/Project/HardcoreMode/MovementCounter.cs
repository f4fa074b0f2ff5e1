/*
 * Counts the player's ended turns and publishes each new count. It does nothing until Initialize
 * subscribes to the end-turn signal, and Dispose drops that subscription and the subject.
 */
using System;
using UniRx;
using Zenject;

namespace Project.HardcoreMode
{
    /// <summary>
    /// Counts the turns the player has ended in this level.
    /// </summary>
    public class MovementCounter : IInitializable, IDisposable
    {
        readonly PlayerEndTurnSignal playerEndTurnSignal;
        readonly Subject<int> countChanged = new Subject<int>();
        IDisposable subscription;

        public MovementCounter(PlayerEndTurnSignal playerEndTurnSignal)
        {
            this.playerEndTurnSignal = playerEndTurnSignal;
        }

        public int count { get; private set; }

        public IObservable<int> OnCountChangedAsObservable => countChanged;

        public void Initialize()
        {
            // The count is raised before it is sent, so the first ended turn sends 1. Nothing here
            // resets it.
            subscription = playerEndTurnSignal.AsObservable.Subscribe(_ => countChanged.OnNext(++count));
        }

        public void Dispose()
        {
            subscription?.Dispose();
            countChanged.Dispose();
        }
    }
}
