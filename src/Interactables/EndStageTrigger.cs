/*
 * Completes the stage when the player ends a turn standing on this object's tile, firing the
 * optional stop signal before completion.
 */
using UniRx;
using UnityEngine;
using Zenject;

namespace Interactables
{
    /// <summary>
    /// The level's exit: when the player ends its turn on this tile the stage is completed.
    /// </summary>
    public class EndStageTrigger : MonoBehaviour
    {
        [Inject] Player player;
        [Inject] IGameManager gameManager;
        [Inject] PlayerEndTurnSignal playerEndTurnSignal;
        [InjectOptional] PlayerStopsAtEndTriggerSignal playerStopsSignal;

        public bool hasPlayerInside
        {
            get
            {
                var d = player.position - transform.position;
                // Only x and z are compared, each strictly within half a tile, so height is
                // ignored; a player offset by exactly 0.5 is outside.
                return Mathf.Abs(d.x) < .5f && Mathf.Abs(d.z) < .5f;
            }
        }

        void Start()
        {
            // Filtering out a dead player or an already completed stage keeps completion from
            // running twice.
            playerEndTurnSignal.AsObservable
                .Where(_ => hasPlayerInside && !player.isDead && !gameManager.isStageCompleted)
                .Subscribe(_ =>
                {
                    playerStopsSignal?.Fire();
                    gameManager.StageCompleted();
                })
                .AddTo(this);
        }
    }
}
