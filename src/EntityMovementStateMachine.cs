using System;
using Entities.Human;
using UniRx;
using UnityEngine;

/// <summary>
/// Moves its animator's entity to targetPosition while its state runs, one tile at a time, firing
/// entityMoveSignal on each tile reached; completes when there or when the state is left.
/// </summary>
public class EntityMovementStateMachine : StateMachineBehaviour
{
    /// <summary>
    /// Tiles per second.
    /// </summary>
    public float speed = 4f;

    [NonSerialized] private Subject<Unit> completed;
    private Vector3 nextStop;
    private bool moving;

    public EntityMoveSignal entityMoveSignal { get; set; }
    public Vector3 targetPosition { get; set; }

    public IObservable<Unit> OnCompletedAsObservable()
    {
        return (completed ??= new Subject<Unit>()).Take(1);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        moving = true;
        nextStop = animator.transform.position;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!moving) return;

        var t = animator.transform;
        if (t.position == nextStop)
        {
            if (nextStop == targetPosition)
            {
                t.position = targetPosition;
                Complete();
                return;
            }
            nextStop = Vector3.MoveTowards(nextStop, targetPosition, 1f);
        }

        t.position = Vector3.MoveTowards(t.position, nextStop, speed * Time.deltaTime);
        if (t.position != nextStop) return;

        var entity = animator.GetComponent<IEntity>();
        entityMoveSignal?.Fire(entity);
        if (entity != null && entity.isDead) Complete();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Complete();
    }

    private void Complete()
    {
        if (!moving) return;
        moving = false;
        completed?.OnNext(Unit.Default);
    }
}
