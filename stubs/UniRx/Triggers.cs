// Stand-in for UniRx.Triggers (see README): ObservableStateMachineTrigger, ObservableTriggerExtensions and the hidden trigger components behind them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Only state exit is reported here, while UniRx's trigger also has streams for state enter,
    /// update, move and IK.
    /// </summary>
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        /// <summary>
        /// Carries only the state info, while UniRx's OnStateInfo also carries the animator and the
        /// layer index.
        /// </summary>
        public class OnStateInfo
        {
            public OnStateInfo(AnimatorStateInfo stateInfo)
            {
                StateInfo = stateInfo;
            }

            public AnimatorStateInfo StateInfo { get; private set; }
        }

        [NonSerialized] Subject<OnStateInfo> onStateExit;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            onStateExit?.OnNext(new OnStateInfo(stateInfo));
        }

        public IObservable<OnStateInfo> OnStateExitAsObservable() => onStateExit ??= new Subject<OnStateInfo>();
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (!component) return Observable.Empty<Unit>();
            var trigger = GetOrAdd<ObservableUpdateTrigger>(component.gameObject);
            return trigger.update ??= new Subject<Unit>();
        }

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this UIBehaviour component)
        {
            if (!component) return Observable.Empty<PointerEventData>();
            var trigger = GetOrAdd<ObservableBeginDragTrigger>(component.gameObject);
            return trigger.beginDrag ??= new Subject<PointerEventData>();
        }

        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            return trigger ? trigger : gameObject.AddComponent<T>();
        }
    }

    internal sealed class ObservableUpdateTrigger : MonoBehaviour
    {
        internal Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        void OnDestroy() => update?.OnCompleted();
    }

    /// <summary>Emits when a test or the host's part calls OnBeginDrag on it (found with GetComponent&lt;IBeginDragHandler&gt;()).</summary>
    internal sealed class ObservableBeginDragTrigger : MonoBehaviour, IBeginDragHandler
    {
        internal Subject<PointerEventData> beginDrag;

        public void OnBeginDrag(PointerEventData eventData) => beginDrag?.OnNext(eventData);

        void OnDestroy() => beginDrag?.OnCompleted();
    }

    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (var disposable in disposables.ToArray()) disposable.Dispose();
            disposables.Clear();
        }
    }
}
