using UniRx;
using UnityEngine;
using Zenject;

namespace Tutorial
{
    /// <summary>
    /// Walks the player through the tutorial: shows one hint per turn, the next after each turn
    /// change, and hides them all once the stage is completed.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        public GameObject[] hints = new GameObject[0];

        [Inject] TurnChangedSignal turnChangedSignal;
        [Inject] PlayerStopsAtEndTriggerSignal playerStopsAtEndTriggerSignal;

        int currentHint;

        void Start()
        {
            ShowHint(0);
            turnChangedSignal.AsObservable.Subscribe(_ => ShowHint(currentHint + 1)).AddTo(this);
            playerStopsAtEndTriggerSignal.AsObservable.Subscribe(_ => ShowHint(hints.Length)).AddTo(this);
        }

        void ShowHint(int index)
        {
            currentHint = index;
            for (var i = 0; i < hints.Length; i++)
                hints[i].SetActive(i == index);
        }
    }
}
