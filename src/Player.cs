/*
 * Drives the player from mouse input each frame, but only while it is alive, not walking, the
 * stage is not completed and no enemy is acting. Dragging over tiles builds waypointList through
 * AddWaypoint, and releasing runs RunWaypointActions as a coroutine. A press on a distant enemy
 * uses the pistol or a brick instead. The walk and both item uses call gameManager.SaveTurn before
 * they change anything, and then fire PlayerEndTurnSignal, which starts the enemies' turn.
 * OnStoreTurnData and OnRewindTurn save and restore position, rotation, death and bricks so that
 * undo can rewind the player.
 */
using System;
using System.Collections;
using Entities.Human;
using Interactables;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player. A press on the tiles draws a path (waypointList) from its tile; releasing walks it tile by tile:
/// an enemy on the next tile is killed and its tile taken, bricks are picked up, interactables are used, and one
/// that cannot be joined is used from the tile before, where the walk stops. Deaths raise OnDie with their cause.
/// </summary>
public class Player : Entity, IEntity
{
    /// <summary>
    /// Seconds taken to cross one tile. The lerp below spreads each step over this time, give or
    /// take a frame.
    /// </summary>
    const float stepSeconds = .25f;

    [Inject] IGameManager gameManager;
    [Inject] EntityMoveSignal entityMoveSignal;
    [Inject] PlayerEndTurnSignal playerEndTurnSignal;
    [Inject] PlayerDieSignal playerDieSignal;
    [InjectOptional] PlayerKillsSignal playerKillsSignal;
    [InjectOptional] DoubleKillSignal doubleKillSignal;
    [InjectOptional] IInventory inventory;

    Animator animator;
    bool isRunning;

    public event DeathDelegate OnDie;
    public event Action OnBeginMove;
    public event Action OnItemUsed;

    public ReactiveCollection<Tile> waypointList { get; } = new ReactiveCollection<Tile>();
    public int brickCount { get; internal set; }
    public bool isDead { get; private set; }

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // While CanSkipTurn is true an enemy is acting, so all input is ignored until the enemies'
        // turn ends.
        if (isDead || isRunning || gameManager.isStageCompleted || gameManager.CanSkipTurn())
        {
            return;
        }

        var camera = Camera.main;
        // A press on an enemy out of reach uses an item on it: the pistol on a guard if loaded, else a brick.
        if (Input.GetMouseButtonDown(0) && camera
            && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var target, Mathf.Infinity, LayerMask.GetMask("Human"))
            && target.transform.GetComponent<IEnemy>() is IEnemy enemy && Vector3.Distance(target.transform.position, position) > 1.5f)
        {
            // Shoot returns false when the guard cannot be shot (no inventory, no pistol, no
            // bullets), so the brick is tried next. An enemy that is not a guard only ever gets a
            // brick.
            if (!(enemy is Human_V2 guard && Shoot(guard)))
            {
                ThrowBrick(enemy);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Runs every frame while the button is held. Passing the pointer over the path's last
            // tile again changes nothing.
            if (camera && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity, LayerMask.GetMask("Tile")))
            {
                AddWaypoint(hit.transform.GetComponent<Tile>());
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // AddTo ties the walk's subscription to this component, so it is disposed when the
            // player's GameObject is destroyed.
            RunWaypointActionsObservable().Subscribe().AddTo(this);
        }
    }

    /// <summary>
    /// Extends the path with a tile next to its end (the first is the player's own tile); a tile already on the
    /// path cuts it back to there.
    /// </summary>
    void AddWaypoint(Tile tile)
    {
        var index = waypointList.IndexOf(tile);
        // A null tile or one already on the path trims the path back to it. For example, path
        // A,B,C,D with the pointer back on B (index 1) removes D, then C, leaving A,B.
        if (tile == null || index >= 0)
        {
            while (index >= 0 && waypointList.Count > index + 1)
            {
                waypointList.RemoveAt(waypointList.Count - 1);
            }
            return;
        }

        // An empty path grows from the player's own tile.
        var last = waypointList.Count > 0 ? waypointList[waypointList.Count - 1] : GetTile();
        if (last == null || tile != last && !IsStep(last, tile))
        {
            return;
        }

        // A first press on a neighbour stores the own tile first, giving [own, neighbour]. A first
        // press on the own tile adds it only once.
        if (waypointList.Count == 0 && tile != last)
        {
            waypointList.Add(last);
        }
        waypointList.Add(tile);
    }

    static bool IsStep(Tile from, Tile to)
    {
        // Height is ignored. A step is a horizontal distance between 0.9 and 1.1, so only
        // orthogonal neighbours of a unit grid pass; diagonals (about 1.41) fail.
        var d = to.position - from.position;
        d.y = 0;
        return Mathf.Abs(d.magnitude - 1) < .1f && !HasWall(from, to) && !(to is BreakableTile b && b.isFullyBreaked);
    }

    IObservable<Unit> RunWaypointActionsObservable()
    {
        return Observable.FromCoroutine(RunWaypointActions);
    }

    IEnumerator RunWaypointActions()
    {
        // With fewer than two waypoints there is no step to take. The list is still cleared so a
        // lone start tile is not left behind.
        if (isRunning || isDead || waypointList.Count < 2)
        {
            waypointList.Clear();
            yield break;
        }

        isRunning = true;
        gameManager.SaveTurn();
        OnBeginMove?.Invoke();

        var kills = 0;
        // Index 0 is the tile the player stands on. The loop also stops as soon as the player dies
        // partway through the walk.
        for (var i = 1; i < waypointList.Count && !isDead; i++)
        {
            var tile = waypointList[i];
            LookAt(tile.position);

            // An interactable that cannot be joined is used from the current tile, and the walk
            // ends without stepping onto it.
            if (tile.TryGetObject(out IInteractable blocking) && !blocking.canJoinTile)
            {
                blocking.Interact(this);
                break;
            }

            if (tile.TryGetObject(out IEnemy enemy) && !enemy.isDead)
            {
                enemy.DieByKnife();
                playerKillsSignal?.Fire(enemy as IEntity);
                // Fires only on the second kill of a walk; a third kill does not fire it again.
                if (++kills == 2)
                {
                    doubleKillSignal?.Fire();
                }
            }

            animator.SetBool("walk", true);
            var from = position;
            // At 60 fps one step takes about 15 frames. Because t / stepSeconds stays below 1, the
            // position is snapped onto the tile afterwards.
            for (var t = 0f; t < stepSeconds; t += Time.deltaTime)
            {
                position = Vector3.Lerp(from, tile.position, t / stepSeconds);
                yield return null;
            }
            position = tile.position;
            animator.SetBool("walk", false);

            // Listeners learn the new tile before its object is used. If they kill the player, the
            // isDead check skips the interaction.
            entityMoveSignal.Fire(this);
            if (!isDead && tile.TryGetObject(out IInteractable interactable))
            {
                interactable.Interact(this);
            }
        }

        waypointList.Clear();
        isRunning = false;
        // A dead player does not end the turn, so the enemies do not act.
        if (!isDead)
        {
            playerEndTurnSignal.Fire();
        }
    }

    void LookAt(Vector3 point)
    {
        var direction = point - position;
        direction.y = 0;
        if (direction != Vector3.zero)
        {
            rotation = Quaternion.LookRotation(direction);
        }
    }

    /// <summary>
    /// Shoots a guard with a pistol bullet; it counts as the player's turn.
    /// </summary>
    bool Shoot(Human_V2 target)
    {
        if (isDead || isRunning || target.isDead || inventory == null || !inventory.gotPistol || inventory.bullets <= 0)
        {
            return false;
        }

        // The turn is saved before the bullet is spent and the guard is shot.
        gameManager.SaveTurn();
        inventory.SpendBullet(1);
        LookAt(target.position);
        target.GetShot();
        return UseItem();
    }

    /// <summary>
    /// Throws a brick at an enemy, stunning it; it counts as the player's turn.
    /// </summary>
    bool ThrowBrick(IEnemy target)
    {
        if (isDead || isRunning || target.isDead || brickCount <= 0)
        {
            return false;
        }

        gameManager.SaveTurn();
        brickCount--;
        LookAt(((IEntity) target).position);
        target.Stun();
        return UseItem();
    }

    bool UseItem()
    {
        OnItemUsed?.Invoke();
        // Using an item ends the player's turn without moving.
        playerEndTurnSignal.Fire();
        return true;
    }

    public IObservable<Unit> OnBeginMoveAsObservable()
    {
        return Observable.FromEvent(h => OnBeginMove += h, h => OnBeginMove -= h);
    }

    public IObservable<Unit> OnItemUsedAsObservable()
    {
        return Observable.FromEvent(h => OnItemUsed += h, h => OnItemUsed -= h);
    }

    public void DieByShot() => Die(DeathType.Shot);

    public void DieByHumanHit() => Die(DeathType.Knife);

    public void DieByHumanSuffocated() => Die(DeathType.Suffocated);

    public void DieByOutOfMoves() => Die(DeathType.OutOfMoves);

    public void DieByZombie() => Die(DeathType.Zombie);

    public void DieByFallOnHole() => Die(DeathType.FallInHole);

    void Die(DeathType deathType)
    {
        // Later calls are ignored, so OnDie and PlayerDieSignal fire at most once until a rewind
        // clears isDead.
        if (isDead || gameManager.isStageCompleted)
        {
            return;
        }

        isDead = true;
        animator.SetInteger("deathType", (int) deathType);
        animator.SetTrigger("die");
        OnDie?.Invoke(deathType);
        playerDieSignal.Fire();
    }

    protected override void OnStoreTurnData(Hashtable hashtable)
    {
        base.OnStoreTurnData(hashtable);
        hashtable["position"] = position;
        hashtable["rotation"] = rotation;
        hashtable["isDead"] = isDead;
        hashtable["brickCount"] = brickCount;
    }

    protected override void OnRewindTurn(Hashtable hashtable)
    {
        base.OnRewindTurn(hashtable);
        position = (Vector3) hashtable["position"];
        rotation = (Quaternion) hashtable["rotation"];
        isDead = (bool) hashtable["isDead"];
        brickCount = (int) hashtable["brickCount"];
        // The path is dropped and the animator reset to its defaults, so a death or walk pose from
        // the undone turn does not remain.
        waypointList.Clear();
        animator.Rebind();
    }
}
