using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Extensions
{
    public static class AnimatorExtensions
    {
        /// <summary>
        /// State exits reported by every ObservableStateMachineTrigger behaviour of the animator, merged.
        /// </summary>
        public static IObservable<ObservableStateMachineTrigger.OnStateInfo> OnStateExitAsObservable(this Animator animator)
        {
            return animator.GetBehaviours<ObservableStateMachineTrigger>()
                .Select(trigger => trigger.OnStateExitAsObservable())
                .Merge();
        }
    }
}
