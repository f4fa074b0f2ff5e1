/*
 * Plays one enemy zombie on the turn grid. ProcessTurn wraps TurnRoutine in an observable, while
 * SkipTurnAnimation runs the same routine to its end in one call with the tweens cut short. On its
 * turn the zombie counts down stun, then eating, and otherwise runs its brain loop's turn and walk
 * actions, trying to kill after each step. Between its own turns it also tries to kill whenever
 * another entity fires the move signal. Its position, rotation, death and counters are stored and
 * rewound per turn.
 */
using System;
using System.Collections;
using Entities.Human;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// A zombie. Each turn it runs its brain loop (walk some tiles ahead, turn); whenever a living human or the player
/// is beside or ahead of it (its detector), on its turn or as they move, it kills them and eats for some turns,
/// then turns back square to the grid. The player kills it by stepping onto its tile.
/// </summary>
[RequireComponent(typeof(Detector))]
public class Zombie : Entity, IEntity, IEnemy
{
    /// <summary>
    /// This is the length of one walk or turn tween; skipAnimation cuts it to an instant jump.
    /// </summary>
    const float stepSeconds = .3f;
    const int eatingTurns = 2;
    const int stunTurns = 3;

    [Inject] EntityMoveSignal entityMoveSignal;

    Detector detector;
    Animator animator;
    int eatingTurnsLeft;
    int stunTurnsLeft;
    /// <summary>
    /// Holds the routine of the turn in progress and is null between turns. TurnRoutine clears it
    /// at its end, and a rewind clears it too.
    /// </summary>
    IEnumerator turn;
    bool skipAnimation;
    bool killedPlayer;

    public ZombieLoop brainLoop { get; set; }

    /// <summary>
    /// The loop it runs on its next turn; null when it will not act.
    /// </summary>
    public ZombieLoop currentBrainLoop => isDead || isEating || isStunned ? null : brainLoop;

    public bool isDead { get; private set; }
    public bool isEating => eatingTurnsLeft > 0;
    public bool isStunned => stunTurnsLeft > 0;
    public Vector3 rot => transform.eulerAngles;

    void Awake()
    {
        detector = GetComponent<Detector>();
        animator = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();
        // It reacts only between its own turns and only to other entities' moves, so its own step
        // signals don't trigger this.
        entityMoveSignal.AsObservable
            .Where(entity => turn == null && !ReferenceEquals(entity, this))
            .Subscribe(_ => TryKill())
            .AddTo(this);
    }

    public IObservable<Unit> ProcessTurn()
    {
        // The factory runs only when the observable is subscribed, so the routine starts and turn
        // is set at that moment.
        return Observable.FromCoroutine(() => turn = TurnRoutine());
    }

    public bool SkipTurnAnimation()
    {
        skipAnimation = true;
        // A running turn is finished from where it stands, or else a new one is made. Draining it
        // also sets turn back to null. The result is false when this turn killed the player.
        var routine = turn ?? (turn = TurnRoutine());
        while (routine.MoveNext())
        {
        }
        skipAnimation = false;
        return !killedPlayer;
    }

    IEnumerator TurnRoutine()
    {
        killedPlayer = false;
        if (isStunned)
        {
            stunTurnsLeft--;
        }
        else if (isEating)
        {
            // Eating counts down from 2: the first turn after a kill leaves 1, and the second
            // reaches 0 and squares the zombie to the nearest 90 degrees, so 137 becomes 180.
            if (--eatingTurnsLeft == 0)
            {
                animator.SetBool("eating", false);
                var tween = Tween(position, Quaternion.Euler(0, Mathf.Round(rot.y / 90) * 90, 0));
                while (tween.MoveNext()) yield return null;
            }
        }
        else if (!isDead && brainLoop != null && !TryKill())
        {
            // It acts only if nothing could be killed at the start of the turn; a kill there
            // spends the turn on eating.
            foreach (var action in brainLoop.actions)
            {
                if (action.actionType == ZombieAction.ActionType.Turn)
                {
                    var tween = Tween(position, Quaternion.Euler(0, rot.y + action.angleToTurn, 0));
                    while (tween.MoveNext()) yield return null;
                }
                else
                {
                    // The walk ends early on death, on eating, or when the tile ahead is missing,
                    // occupied, walled off or fully broken.
                    for (var i = 0; i < action.steps && !isDead && !isEating && CanWalk(); i++)
                    {
                        var tween = Tween(Tile.GetTileAtPoint(position + transform.forward).position, rotation);
                        while (tween.MoveNext()) yield return null;
                        entityMoveSignal.Fire(this);
                        TryKill();
                    }
                }

                // A death, or a kill made during or right after this action, ends the rest of the
                // loop.
                if (isDead || isEating || TryKill())
                {
                    break;
                }
            }
        }
        turn = null;
    }

    IEnumerator Tween(Vector3 toPosition, Quaternion toRotation)
    {
        var fromPosition = position;
        var fromRotation = rotation;
        animator.SetBool("walk", true);
        // The fraction t / stepSeconds stays below 1, and the exact target is set after the loop.
        // With skipAnimation set the loop never runs, so the zombie jumps straight there.
        for (var t = 0f; t < stepSeconds && !skipAnimation; t += Time.deltaTime)
        {
            position = Vector3.Lerp(fromPosition, toPosition, t / stepSeconds);
            rotation = Quaternion.Slerp(fromRotation, toRotation, t / stepSeconds);
            yield return null;
        }
        position = toPosition;
        rotation = toRotation;
        animator.SetBool("walk", false);
    }

    bool CanWalk()
    {
        var next = Tile.GetTileAtPoint(position + transform.forward);
        return next != null && next.isEmpty && !HasWall(position, next.position) && !(next is BreakableTile b && b.isFullyBreaked);
    }

    /// <summary>
    /// Kills the first living human or player its detector finds, and starts eating it.
    /// </summary>
    bool TryKill()
    {
        if (isDead || isEating || isStunned)
        {
            return false;
        }

        // Directions are tried in the detector's order, and only the first living player or
        // Human_V2 found is killed.
        foreach (var d in detector.directionsToDetect)
        {
            var target = detector.GetEntityFromDirection<IEntity>(d.direction, d.distance);
            if (target == null || target.isDead)
            {
                continue;
            }

            if (target is Player player)
            {
                player.DieByZombie();
                killedPlayer = true;
            }
            else if (target is Human_V2 human)
            {
                human.DieByZombie(this);
            }
            else
            {
                continue;
            }

            var direction = target.position - position;
            direction.y = 0;
            rotation = Quaternion.LookRotation(direction);
            eatingTurnsLeft = eatingTurns;
            animator.SetBool("eating", true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hit by a brick: it spends its next turns doing nothing.
    /// </summary>
    public void Stun()
    {
        if (!isDead)
        {
            // Stun is reset to 3 turns, not added to. Each of those turns is skipped, and TryKill
            // refuses while stunned.
            stunTurnsLeft = stunTurns;
        }
    }

    public void DieByKnife() => Die();

    public void DieByFallOnHole() => Die();

    void Die()
    {
        if (isDead)
        {
            return;
        }

        isDead = true;
        // Clearing the eating count keeps a dead zombie from being treated as eating.
        eatingTurnsLeft = 0;
        GetComponent<Collider>().enabled = false;
        animator.SetTrigger("die");
    }

    protected override void OnStoreTurnData(Hashtable hashtable)
    {
        base.OnStoreTurnData(hashtable);
        hashtable["position"] = position;
        hashtable["rotation"] = rotation;
        hashtable["isDead"] = isDead;
        hashtable["eatingTurnsLeft"] = eatingTurnsLeft;
        hashtable["stunTurnsLeft"] = stunTurnsLeft;
    }

    protected override void OnRewindTurn(Hashtable hashtable)
    {
        base.OnRewindTurn(hashtable);
        turn = null;
        position = (Vector3) hashtable["position"];
        rotation = (Quaternion) hashtable["rotation"];
        isDead = (bool) hashtable["isDead"];
        eatingTurnsLeft = (int) hashtable["eatingTurnsLeft"];
        stunTurnsLeft = (int) hashtable["stunTurnsLeft"];
        GetComponent<Collider>().enabled = !isDead;
        // Rebind resets the animator to its defaults, after which only the eating flag is set back
        // from the restored count.
        animator.Rebind();
        animator.SetBool("eating", isEating);
    }
}
