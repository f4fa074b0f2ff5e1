/*
 * A grid-based melee enemy that acts one turn at a time. ProcessTurn counts down a stun, chases
 * toward a precomputed next position while alerted, or plays the next brain loop step (idle, walk,
 * rotate), then fires the move signal so detection runs again. Detection runs at Start and after
 * entity moves. An adjacent player is attacked at once; otherwise the human becomes alerted and
 * remembers the player's tile. nextTurn, computed by HumanMeleeSkipTurn, is shared by the
 * visible-tile calculation, chasing and the skip-turn path that jumps straight to the next state.
 * Turn state is written to and read back from a hashtable so turns can be rewound.
 */
using Entities.Human.Animation;
using Entities.Human.SkipTurn;
using Extensions;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Entities.Human
{
    /// <summary>
    /// The RequireComponent attributes make Unity add these components, so the GetComponent calls
    /// in Awake find them without extra checks.
    /// </summary>
    [RequireComponent(typeof(Detector))]
    [RequireComponent(typeof(HumanMeleeAnimation))]
    [RequireComponent(typeof(HumanMeleeSkipTurn))]
    public class HumanMelee : Human_V2
    {
        #region events

        public event DeathDelegate OnDie;
        public event AttackPlayerDelegate OnAttackPlayer;
        public event Action OnDetectPlayer;
        /// <summary>
        /// The direction passed is the AttackDirection chosen in AttackPlayer, mapped one to one
        /// onto Direction.
        /// </summary>
        public delegate void AttackPlayerDelegate(Player player, Direction direction);

        #endregion

        #region fields

        /// <summary>
        /// Set when the player is seen but not adjacent. While true, visible tiles are taken from
        /// nextTurn, ProcessTurn chases, and idle variations are skipped. It is cleared by the last
        /// branch of ChasePlayerRoutine, by SkipTurnAnimation or by a rewind.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        [TitleGroup("Debug")]
        public bool inAlert { get; private set; }
        [ShowInInspector]
        [ReadOnly]
        [TitleGroup("Debug")]
        public bool isWalking { get; private set; }
        /// <summary>
        /// Set on the first alerted turn and cleared only by a rewind. Once it is true and the
        /// human is no longer alerted, ProcessTurn ends each turn without acting.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        [TitleGroup("Debug")]
        public bool hasPlayerFoundOnce { get; private set; }
        /// <summary>
        /// OnDrawGizmosSelected treats Vector3.zero as "no point recorded", so a point exactly at
        /// the origin is not drawn.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        [TitleGroup("Debug")]
        public Vector3 playerLastDetectedPoint { get; set; }
        
        /// <summary>
        /// Seconds between idle variation animations; each wait is drawn uniformly between x and y.
        /// </summary>
        [MinMaxSlider(0, 60)] [SerializeField] Vector2 idleVariationMinMax = new Vector2(10,30);

        HumanMeleeAnimation anim;
        EntityMovementStateMachine entityMovement;

        [Inject] Player player;
        [Inject] EntityMoveSignal entityMoveSignal;
        /// <summary>
        /// Cached by GetVisibleTiles and read by the waypoint subscription in Start to preview
        /// whether the player's planned path would be seen.
        /// </summary>
        Tile[] lastVisibleTiles;

        public HumanMeleeSkipTurn skipTurn { get; private set; }
        [ShowInInspector, HideInEditorMode] public SkipTurnData nextTurn { get; private set; }
        /// <summary>
        /// True from the start of ProcessTurn until it terminates; while true, the move-signal
        /// filter in Start lets through only the player's own moves.
        /// </summary>
        bool isProcessingTurn;

        #endregion

        #region func

        protected override void Awake()
        {
            base.Awake();
            anim = GetComponent<HumanMeleeAnimation>();
            skipTurn = GetComponent<HumanMeleeSkipTurn>();
        }

        protected override void Start()
        {
            base.Start();

            // Each time the player's planned waypoint count changes, the alert mark is shown if
            // any waypoint lies in the last visible tiles. An empty list, or no tiles computed
            // yet, hides it. Example: the player plans two tiles and the second is in view, so the
            // mark turns on.
            player.waypointList.ObserveCountChanged()
                .Where(_ => !isDead && !isStunned)
                .Select(count => count > 0 && lastVisibleTiles != null && player.waypointList.Any(tile => lastVisibleTiles.Contains(tile)))
                .Subscribe(playerWillBeDetected =>
                {
                    icons.AlertMark(playerWillBeDetected);
                })
                .AddTo(this);

            //get state-machine component to handling movement
            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            //set signal for target movement ended
            entityMovement.entityMoveSignal = entityMoveSignal;

            // The same variable p is reused as the out target in the subscription below.
            if (detector.TryDetect(out Player p))
            {
                PlayerDetected();
            }

            // Detection runs again after every entity move. While this human is mid-turn, only
            // moves by the player get through the filter.
            entityMoveSignal.AsObservable
                .Where(entity => !isProcessingTurn || entity is Player)
                .Subscribe(_ =>
                {
                    if (detector.TryDetect(out p))
                    {
                        PlayerDetected();
                    }
                })
                .AddTo(this);

            StartCoroutine(IdleVariationRoutine());
            nextTurn = new SkipTurnData(transform.position, transform.eulerAngles, this);
        }

        /// <summary>
        /// Runs for as long as the component's coroutines run. While alerted it keeps waiting but
        /// skips the animation.
        /// </summary>
        IEnumerator IdleVariationRoutine()
        {
            while (true)
            {
                var randomWaitSec = UnityEngine.Random.Range(idleVariationMinMax.x, idleVariationMinMax.y);
                yield return new WaitForSeconds(randomWaitSec);
                if (inAlert) continue;
                anim.OnIdleVariation();
            }
        }

        #region detecting

        /// <summary>
        /// A dead or stunned human sees nothing. While alerted it looks from nextTurn's position
        /// and facing, the spot the chase will reach this turn.
        /// </summary>
        public override Tile[] GetVisibleTiles()
        {
            if (isDead || isStunned) return new Tile[0];

            //we do not need to wait for step fire, because we are detect player in next turn
            if (inAlert)
            {
                lastVisibleTiles = CalculateVisibleTiles(nextTurn.position, nextTurn.forward);
                return lastVisibleTiles;
            }

            lastVisibleTiles = CalculateVisibleTiles(transform.position, transform.forward);
            return lastVisibleTiles;
        }

        /// <summary>
        /// An adjacent player is attacked right away. Otherwise the human enters alert; the detect
        /// animation plays only on that first transition. It then records the player's tile
        /// position. OnDetectPlayer fires in both branches, before the attack in the first.
        /// </summary>
        void PlayerDetected()
        {
            if (isStunned || player.isDead || isDead) return;

            icons.AlertMark(true);

            if (CanAttackPlayer(player))
            {
                OnDetectPlayer?.Invoke();
                AttackPlayer(player);
            }
            else
            {
                if (!inAlert)
                {
                    inAlert = true;
                    anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                }
                playerLastDetectedPoint = Tile.GetTileAtPoint(player.position).position;
                OnDetectPlayer?.Invoke();
            }
        }

        /// <summary>
        /// Returns whether the player was found. RunLoopRoutine uses it both before a loop step and
        /// after the step completes.
        /// </summary>
        bool TryDetectPlayer()
        {
            if (detector.TryDetect(out Player _))
            {
                PlayerDetected();
                return true;
            }
            return false;
        }

        #endregion

        #region attack player

        void AttackPlayer(Player player)
        {
            if (player == null || player.isDead || isDead || isStunned) return;

            // The reference direction is the side holding an adjacent entity, checking right
            // first, or forward when neither side has one. The signed angle to the player's
            // forward, which lies in -180..180, is divided by 90 and rounded to -2..2. Example:
            // both facing the same way gives 0 (Backward, an attack from behind); facing each
            // other gives ±180, so ±2 (Forward).
            var myDir = detector.GetEntityFromDirection(Direction.Right, 1) != null ? transform.right : detector.GetEntityFromDirection(Direction.Left, 1) != null ? -transform.right : transform.forward;
            var euler = GetEuler(position, player.position);
            // The 0.2 second rotation tween toward the player is not awaited; the attack continues
            // at once.
            transform.DORotate(euler, .2f);
            var playerForward = player.transform.forward;
            var angle = (int) Mathf.Round(Vector3.SignedAngle(myDir, playerForward, Vector3.up) / 90);

            AttackDirection direction = AttackDirection.Forward;
            switch (angle)
            {
                case 2:
                case -2:
                    direction = AttackDirection.Forward;
                    break;
                case -1:
                    direction = AttackDirection.Left;
                    break;
                case 1:
                    direction = AttackDirection.Right;
                    break;
                case 0:
                    direction = AttackDirection.Backward;
                    break;
            }

            if (player.isDead) return;

            anim.Attack(direction);

            // Only an attack from behind suffocates the player; every other direction is a hit.
            if (direction == AttackDirection.Backward)
            {
                player.DieByHumanSuffocated();
            }
            else
            {
                player.DieByHumanHit();
            }

            switch (direction)
            {
                case AttackDirection.Left:
                    OnAttackPlayer?.Invoke(player, Direction.Left);
                    break;
                case AttackDirection.Right:
                    OnAttackPlayer?.Invoke(player, Direction.Right);
                    break;
                case AttackDirection.Forward:
                    OnAttackPlayer?.Invoke(player, Direction.Forward);
                    break;
                case AttackDirection.Backward:
                    OnAttackPlayer?.Invoke(player, Direction.Backward);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A human standing on a breakable tile with breakSteps above 1 cannot attack. Otherwise
        /// the result is true when any neighbor tile holds a player. Example: breakSteps 2 returns
        /// false; breakSteps 1 falls through to the neighbor check.
        /// </summary>
        bool CanAttackPlayer(Player player)
        {
            var myTile = GetTile();
            if (myTile is BreakableTile b && b.breakSteps > 1) return false;
            return myTile.GetNeighbors().FirstOrDefault(y => y.GetObject<Player>()) != null;
        }
        #endregion

        /// <summary>
        /// The tile one unit ahead along forward must exist, be empty and have no wall between it
        /// and the human. If it is breakable, it must not be fully broken.
        /// </summary>
        bool CanWalk()
        {
            var nextTilePos = transform.position + transform.forward;
            var nextTile = Tile.GetTileAtPoint(nextTilePos);
            var nextTileEmpty = nextTile != null && nextTile.isEmpty;
            if (!nextTileEmpty || HasWall(transform.position, nextTile.position)) return false;
            if (nextTile is BreakableTile b)
            {
                return !b.isFullyBreaked;
            }

            return true;
        }

        #region actions on turn
        /// <summary>
        /// Deferred: nothing runs until subscription. Branches are tried in order: dead, stunned,
        /// alerted, found-once, blocked walk, then the next brain loop. DoOnTerminate resets the
        /// walking and running flags and pins the movement target to the current position, so the
        /// state machine does not keep moving after the turn ends, whatever branch ended it.
        /// </summary>
        public override IObservable<Unit> ProcessTurn()
        {
            return Observable.Create<Unit>(observer =>
                {
                    if (isDead) return Observable.ReturnUnit().Subscribe(observer);

                    isProcessingTurn = true;

                    // Marks from the previous turn are cleared first; the branches below turn back
                    // on the ones they need.
                    icons.QuestionMark(false);
                    icons.AlertMark(false);
                    
                    if (isStunned)
                    {
                        // Stun sets stunCount to 3, so the third processed turn brings it to 0 and
                        // hides the stun mark and animation. Every stunned turn ends without
                        // acting.
                        if (--stunCount <= 0)
                        {
                            icons.StunMark(false);
                            anim.Stunned(false);
                        }
                        return Observable.ReturnUnit().Subscribe(observer);
                    }


                    if (inAlert)
                    {
                        nextTurn = skipTurn.CalculateNextTurn();
                        hasPlayerFoundOnce = true;
                        //here we process if detector of human was shows 
                        if (detector.DetectWithoutTransform<Player>(Direction.Forward, Mathf.Infinity, transform.position, transform.forward) != null || anim.animator.GetCurrentAnimatorStateInfo(0).IsTag("detected"))
                        {
                            return Observable.Timer(TimeSpan.FromSeconds(.2f))
                                .ContinueWith(Observable.FromCoroutine(ChasePlayerRoutine))
                                .Subscribe(observer);
                        }

                        return Observable.FromCoroutine(ChasePlayerRoutine)
                            .Subscribe(observer);

                    }

                    if (hasPlayerFoundOnce)
                    {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }
                    
                    // The current loop is checked before GetLoop is called. A blocked walk ends
                    // the turn with a question mark, without calling GetLoop.
                    if (brainLoop.currentLoop.loopType == Loop.Type.Walk && !CanWalk())
                    {
                        icons.QuestionMark(true);
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    var nextLoop = brainLoop.GetLoop();
                    // nextTurn is computed before the step runs; RunLoopRoutine stores it as
                    // prevTurnData once the step completes.
                    nextTurn = skipTurn.CalculateNextTurn();
                    return RunLoopRoutine(nextLoop)
                        .Subscribe(observer);
                })
                .DoOnTerminate(() =>
                {
                    isProcessingTurn = false;
                    isWalking = false;
                    anim.isRunning = false;
                    entityMovement.targetPosition = transform.position;
                });

        }

        /// <summary>
        /// Runs toward nextTurn.position through the animator's movement behaviour and waits for it
        /// to complete; death or cancellation resets movement and stops. On arrival it attacks an
        /// adjacent player. If the player is on the left or right, it turns 90 degrees toward them
        /// and stays alert. If neither, it waits 0.8 seconds and leaves alert.
        /// </summary>
        IEnumerator ChasePlayerRoutine()
        {
            entityMovement.targetPosition = nextTurn.position;

            anim.BeginRun();
            var movementRoutine = entityMovement.OnCompletedAsObservable()
                .Do(_ =>
                {
                    anim.isRunning = false;
                })
                .ToYieldInstruction();
            isWalking = true;
            while (!movementRoutine.IsDone)
            {
                // Disposing the yield instruction and resetting targetPosition stops the movement
                // behaviour from driving the human further.
                if (isDead || movementRoutine.IsCanceled)
                {
                    movementRoutine.Dispose();
                    isWalking = false;
                    anim.isRunning = false;
                    entityMovement.targetPosition = transform.position;
                    yield break;
                }
                yield return null;
            }
            isWalking = false;
            if (isDead) yield break;

            if (detector.TryDetect(out Player p) && CanAttackPlayer(p))
            {
                AttackPlayer(p);
            }
            else if (detector.TryGetEntityFromDirection(Direction.Left, out p))
            {
                anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                var playerPosition = p.position;
                icons.AlertMark(true);
                var rotToLeft = transform.rotation * Quaternion.AngleAxis(-90, Vector3.up);
                yield return transform.DORotate(rotToLeft.eulerAngles, .3f)
                    .SetEase(Ease.Linear)
                    .WaitForCompletion();
                // The yaw is snapped to the nearest multiple of 90 so the grid facing stays exact
                // after the tween. Example: 89.7 / 90 rounds to 1, giving 90.
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.Round(transform.eulerAngles.y / 90) * 90);
                playerLastDetectedPoint = playerPosition;
                // The turn data is recorded as already taken so the skip-turn calculation
                // continues from this state.
                skipTurn.prevTurnData = nextTurn;
            }
            else if (detector.TryGetEntityFromDirection(Direction.Right, out p))
            {
                anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                var playerPosition = p.position;
                icons.AlertMark(true);
                var rotToRight = transform.rotation * Quaternion.AngleAxis(90, Vector3.up);
                yield return transform.DORotate(rotToRight.eulerAngles, .3f)
                    .SetEase(Ease.Linear)
                    .WaitForCompletion();
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.Round(transform.eulerAngles.y / 90) * 90);
                playerLastDetectedPoint = playerPosition;
                skipTurn.prevTurnData = nextTurn;
                anim.inAlert = true;
            }
            else
            {
                anim.inAlert = false;
                yield return new WaitForSeconds(.8f);

                // The yaw is snapped before alert is cleared, so the next idle or loop turn starts
                // from a grid-aligned facing.
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.Round(transform.eulerAngles.y / 90) * 90);
                inAlert = false;
            }
        }
        #endregion

        #region loop techniques

        /// <summary>
        /// Detection runs first; if the player is found, the turn ends without moving. Idle ends at
        /// once; walk and rotate start an animation and finish on whichever comes first: the exit
        /// of a state tagged "turn" or "walk", or a 0.5 second timer. On completion the yaw is
        /// snapped, the move signal fires, detection runs again and prevTurnData is stored.
        /// </summary>
        IObservable<Unit> RunLoopRoutine(Loop loop)
        {
            return Observable.Create<Unit>(observer =>
            {
                if (TryDetectPlayer()) return Observable.ReturnUnit().Subscribe(observer);

                switch (loop.loopType)
                {
                    //idle loop
                    case Loop.Type.Idle:
                        return Observable.ReturnUnit().Subscribe(observer);
                    //walk loop
                    case Loop.Type.Walk:
                        anim.Walk();
                        break;
                    //turn
                    case Loop.Type.Rotate:
                        switch (loop.rotateDirection)
                        {
                            //left loop
                            case Loop.RotateDirection.Left:
                                anim.TurnLeft();
                                break;
                            //right
                            case Loop.RotateDirection.Right:
                                anim.TurnRight();
                                break;
                            //180
                            case Loop.RotateDirection._180:
                                anim.Turn180();
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                //because movers(like turn or walk) are haves exactly position by grid, we recalculate position
                IObservable<Unit> moveStateExit = animator.OnStateExitAsObservable().First(s => s.StateInfo.IsTag("turn") || s.StateInfo.IsTag("walk")).AsUnitObservable();
                //...but sometimes, we need to wait
                IObservable<Unit> waitTimer = Observable.Timer(TimeSpan.FromSeconds(.5f)).AsUnitObservable();

                // First() takes whichever source emits first, so a missing state exit still ends
                // the step after 0.5 seconds.
                return Observable.Merge(waitTimer, moveStateExit)
                    .First()
                    .DoOnCompleted(() =>
                    {
                        transform.eulerAngles = transform.eulerAngles.WithY(Mathf.Round(transform.eulerAngles.y / 90) * 90);
                        entityMoveSignal.Fire(this);
                        TryDetectPlayer();
                        skipTurn.prevTurnData = nextTurn;
                    })
                    .AsUnitObservable()
                    .Subscribe(observer);
            });
        }

        #endregion
        
        #endregion

        #region actions revived

        /// <summary>
        /// Three turns of stun, counted down in ProcessTurn.
        /// </summary>
        public override void Stun()
        {
            stunCount = 3;
            anim.Stunned(true);
            icons.StunMark(true);
        }

        /// <summary>
        /// Unlike the DieBy methods, this raises no OnDie event.
        /// </summary>
        public override void GetShot()
        {
            Die();
            anim.GotShot(FallDirection.Forward);
            detector.enabled = false;
        }

        /// <summary>
        /// The base death handling runs first, then every icon is hidden.
        /// </summary>
        protected override void Die()
        {
            base.Die();
            icons.HideAll();
        }

        public override void DieBySuffocated()
        {
            Die();
            anim.DieSuffocated();
            detector.enabled = false;
            OnDie?.Invoke(DeathType.Suffocated);
        }

        public override void DieByKnife()
        {
            Die();
            anim.GotShot(FallDirection.Forward);
            OnDie?.Invoke(DeathType.Knife);
        }

        /// <summary>
        /// Only the yaw turns toward the zombie, over 0.3 seconds.
        /// </summary>
        public override void DieByZombie(Zombie zombie)
        {
            Die();
            anim.DieZombie();
            transform.DOLookAt(zombie.position, .3f, AxisConstraint.Y);
            OnDie?.Invoke(DeathType.Zombie);
        }
        
        public override void DieByFallOnHole()
        {
            Die();
            anim.DieFallingHole();
            OnDie?.Invoke(DeathType.FallInHole);
        }

        #endregion

        #region debg

        [Button]
        [DisableInEditorMode]
        void _ProcessTurn()
        {
            ProcessTurn().Subscribe().AddTo(this);
        }

        void OnDrawGizmosSelected()
        {
            if (playerLastDetectedPoint == Vector3.zero) return;
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, playerLastDetectedPoint);
            DebugExtension.DrawPoint(playerLastDetectedPoint, 1);
        }
        
        #region new turn rewind system

        /// <summary>
        /// Jumps straight to the result of nextTurn without playing the turn. It returns true when
        /// the human is dead or does not kill the player, and false when it kills the player.
        /// </summary>
        [Button]
        [DisableInEditorMode]
        public override bool SkipTurnAnimation()
        {
            if (isDead) return true;

            //we need to rebind animator, because it can stop because root transform has changed position(player move)
            anim.animator.Rebind();
            isWalking = false;
            //get state-machine component to handling movement
            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            //set signal for target movement ended
            entityMovement.entityMoveSignal = entityMoveSignal;
            // Pinning the target to the current position keeps the movement behaviour from moving
            // toward an old target after the jump.
            entityMovement.targetPosition = transform.position;

            nextTurn = skipTurn.CalculateNextTurn();
            transform.position = nextTurn.position;
            transform.eulerAngles = nextTurn.eulerAngles;
            // Other entities' move-signal handlers react to the new position here, the
            // subscription in Start included.
            entityMoveSignal.Fire(this);
                
            if (isDead) return true;

            //if player is not in entity FOV, we fire this message for playing don-ont-found animation
            if (inAlert)
            {
                if (!nextTurn.playerHasDetected)
                {
                    anim.animator.Play("DontFound");
                }
            }

            //if we have some actions, that inAlert is true(like previously entity was detect player)
            anim.inAlert = inAlert = nextTurn.playerHasDetected;

            if (nextTurn.playerHasDetected)
            {
                if (!nextTurn.shouldKillPlayer)
                {
                    anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                }
            }

            //if next turn has last seek point, we save it
            if (nextTurn.playerHasDetected)
            {
                playerLastDetectedPoint = nextTurn.meleeNextSeekPoint;
            }

            // The kill is applied only if the player is still alive, for example if another entity
            // has not already killed them during this skip.
            if (nextTurn.shouldKillPlayer && !player.isDead)
            {
                AttackPlayer(nextTurn.playerInstance);
            }

            skipTurn.prevTurnData = nextTurn;

            return !nextTurn.shouldKillPlayer;
        }

        /// <summary>
        /// The keys written here are read back with casts in OnRewindTurn. A missing key or a
        /// different type makes those casts throw. isWalking is not stored; a rewind resets it to
        /// false.
        /// </summary>
        protected override void OnStoreTurnData(System.Collections.Hashtable hashtable)
        {
            base.OnStoreTurnData(hashtable);

            hashtable["inAlert"] = inAlert;
            hashtable["stunCount"] = stunCount;
            hashtable["playerLastDetectedPoint"] = playerLastDetectedPoint;
            hashtable["hasPlayerFoundOnce"] = hasPlayerFoundOnce;
            SaveTurnUtility.SaveAnimationData(hashtable, animator);
        }

        /// <summary>
        /// After restoring fields, nextTurn is recomputed from the restored state, icons are
        /// rebuilt from scratch, and the animator is rebound only for a living human before its
        /// saved state is restored.
        /// </summary>
        protected override void OnRewindTurn(System.Collections.Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);

            isWalking = false;
            inAlert = (bool)hashtable["inAlert"];
            stunCount = (int)hashtable["stunCount"];
            playerLastDetectedPoint = (Vector3)hashtable["playerLastDetectedPoint"];
            hasPlayerFoundOnce = (bool)hashtable["hasPlayerFoundOnce"];

            entityMovement = GetComponent<Animator>().GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;
            
            // The skip-turn component saves its own data before nextTurn is recalculated from the
            // restored position and flags.
            skipTurn.Save();
            nextTurn = skipTurn.CalculateNextTurn();

            icons.HideAll();
            icons.StunMark(isStunned);
            if (!isDead)
            {
                anim.animator.Rebind();
            }
            SaveTurnUtility.RestoreAnimationState(hashtable, animator);

            // The movement behaviour is fetched again after the rebind and restore, and given the
            // move signal again, so entityMovement refers to what the animator now holds.
            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;
        }
        #endregion

        #region message delegates

        /// <summary>
        /// Adapts OnAttackPlayer to an IObservable of Unit and drops the player and direction
        /// arguments. Each subscription adds a handler, and disposing it removes that handler.
        /// </summary>
        public IObservable<Unit> OnAttackPlayerAsObservable()
        {
            return Observable.FromEvent<AttackPlayerDelegate>(h => (player, direction) => h(), e => OnAttackPlayer += e, e => OnAttackPlayer -= e);
        }

        #endregion

        #endregion
    }
}
