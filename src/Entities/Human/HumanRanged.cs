/*
 * A stationary turn-based enemy that finds the player through its Detector and kills them with
 * either a distant shot or a melee strike, chosen by whether the player stands next to it. Each
 * turn, ProcessTurn takes the brain loop and refreshes nextTurn through HumanRangedSkipTurn. It
 * then runs a coroutine that attacks if the player is already detected; otherwise it turns left or
 * right and checks again. GetVisibleTiles works from nextTurn and caches its result, so the
 * waypoint subscription can show an alert mark when the player's planned path crosses the coming
 * view. A helmet absorbs the first shot and makes the next turn play a shot reaction, and the save
 * hooks store and restore that helmet state across rewinds.
 */
using DG.Tweening;
using Entities.Human.SkipTurn;
using Extensions;
using System;
using Interactables;
using Sirenix.OdinInspector;
using System.Collections;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Entities.Human {
    using Animation;

    /// <summary>
    /// Awake fetches HumanRangedAnimation with GetComponent and Start uses detector, so these
    /// components must exist on the same object.
    /// </summary>
    [RequireComponent(typeof(Detector), typeof(HumanRangedAnimation))]
    public class HumanRanged : Human_V2 {

        /// <summary>
        /// hasRangedAttack is true for a shot fired from a distance and false for a melee strike;
        /// direction is the side the strike comes from.
        /// </summary>
        public delegate void AttackPlayerDelegate(Player player, bool hasRangedAttack, Direction direction);

        #region [ Serialized ]

        [Title("Helmet")]
        [SerializeField]
        private GameObject selfHelmetGameObject;

        [SerializeField]
        private GameObject helmetPrefab;

        [Space]
        [SerializeField]
        private GameObject shotSpashGameObject;
        /// <summary>
        /// The x and y values are the lower and upper bounds, in seconds, of the random pause
        /// between idle variations.
        /// </summary>
        [SerializeField, MinMaxSlider(0, 60)]
        private Vector2 idleVariationMinMax = new Vector2(10, 30);

        #endregion

        #region [ Private ]
        /// <summary>
        /// State-exit events from every ObservableStateMachineTrigger on the animator, merged into
        /// one stream; RebindAnimator rebuilds it after the animator is rebound.
        /// </summary>
        private IObservable<ObservableStateMachineTrigger.OnStateInfo> onExitAnimation;
        /// <summary>
        /// The helmet instance spawned when the helmet absorbs a shot; OnRewindTurn destroys it
        /// when the rewind puts the helmet back on.
        /// </summary>
        private GameObject dropedHelmet;
        /// <summary>
        /// Set by GetShot when the helmet absorbs a hit, then cleared by the next ProcessTurn,
        /// which runs the shot-reaction routine instead of the normal one; it is also saved and
        /// restored with turn data.
        /// </summary>
        private bool gotShotLastTurn;
        /// <summary>
        /// The result of the last GetVisibleTiles call, read by the waypoint alert subscription; it
        /// starts empty so Contains works before the first calculation.
        /// </summary>
        private Tile[] lastVisibleTiles;

        /// <summary>
        /// The predicted pose for the coming turn. Awake seeds it from the current transform,
        /// ProcessTurn recomputes it, GetVisibleTiles reads it, and the turn routines copy it into
        /// skipTurn.prevTurnData once the turn is done.
        /// </summary>
        public SkipTurnData nextTurn;
        #endregion

        #region [ Dependency Injection ]
        [Inject]
        EntityMoveSignal entityMoveSignal;
        #endregion

        #region [ Property ]
        public event AttackPlayerDelegate OnAttackPlayer;
        public event DeathDelegate OnDie;

        public HumanRangedAnimation anim { get; private set; }
        public HumanRangedSkipTurn skipTurn { get; private set; }
        #endregion

        #region  [ Monobehaviour ]

        protected override void Awake() {
            base.Awake();
            lastVisibleTiles = new Tile[0];

            anim = GetComponent<HumanRangedAnimation>();
            skipTurn = GetComponent<HumanRangedSkipTurn>();
            nextTurn = new SkipTurnData(transform.position, transform.eulerAngles, this);

            // Built once here; only RebindAnimator rebuilds the stream.
            onExitAnimation = anim.animator
                .GetBehaviours<ObservableStateMachineTrigger>()
                .Select(trigger => trigger.OnStateExitAsObservable()).Merge();
        }

        [Inject]
        public void Constructor([InjectOptional] Player player) {
            if (player == null) {
                return;
            }
            lastVisibleTiles = new Tile[0];

            player.waypointList
                .ObserveCountChanged()
                .Where(_ => !isDead && !isStunned)
                .Select(count => count > 0 && player.waypointList.Any(tile => lastVisibleTiles.Contains(tile)))
                .Subscribe(playerWillBeDetected => {
                    icons.AlertMark(playerWillBeDetected);
                })
                .AddTo(this);
        }

        protected override void Start() {
            base.Start();
            // Detection is rechecked on every entity-move signal, not only on this human's turn,
            // so a player stepping into view is attacked at once.
            entityMoveSignal.Listen(_ => {
                Player playerDetected;
                if (detector.TryDetect(out playerDetected)) {
                    OnEntityDetected(playerDetected);
                }
            });

            // The idle routine runs for the whole lifetime of the component.
            StartCoroutine(IdleVariationRoutine());
        }

        /// <summary>
        /// Loops forever. Each pass waits a random time between the slider bounds (10 to 30 s by
        /// default) and then plays an idle variation.
        /// </summary>
        private IEnumerator IdleVariationRoutine() {
            while (true) {
                var randomWaitSec = Random.Range(idleVariationMinMax.x, idleVariationMinMax.y);
                yield return new WaitForSeconds(randomWaitSec);
                anim.RunIdleVariation();
            }
        }
        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// Ignored while stunned, dead or when the target is dead; only a Player target leads to an
        /// attack.
        /// </summary>
        private void OnEntityDetected(IEntity entity) {
            if (isStunned || isDead || entity.isDead) {
                return;
            }

            if (entity is Player player) {
                AttackPlayer(player);
            }
        }

        #endregion

        #region [ Public Methods ]

        /// <summary>
        /// The player always dies by DieByShot after the rotation tween starts; what follows only
        /// picks the animation and the event arguments. If no neighbouring tile holds the player,
        /// it is a ranged shot; otherwise the strike side comes from the player's facing.
        /// </summary>
        public void AttackPlayer(Player player) {
            if (player.isDead || isStunned || isDead) {
                return;
            }

            // Rotate
            RotateToEnemy(player);
            player.DieByShot();

            if (GetTile().GetNeighbors().All(t => !t.GetObject<Player>())) {
                anim.AttackShoot();
                shotSpashGameObject.SetActive(true);
                // The muzzle splash stays visible for 15 frames.
                Observable.TimerFrame(15)
                    .Subscribe(_ => {
                        shotSpashGameObject.SetActive(false);
                    });

                if (OnAttackPlayer != null) {
                    OnAttackPlayer.Invoke(player, true, Direction.Forward);
                }
                return;
            }

            Vector3 detectionOrigin;
            Vector3 playerForward = player.transform.forward;
            // The reference direction is this human's right or left when the player is detected
            // one tile to that side, and its forward otherwise.
            if (detector.GetEntityFromDirection<Player>(Direction.Right, 1)) {
                detectionOrigin = transform.right;
            } else if (detector.GetEntityFromDirection<Player>(Direction.Left, 1)) {
                detectionOrigin = -transform.right;
            } else {
                detectionOrigin = transform.forward;
            }
            // The signed angle about up, from the reference direction to the player's forward, is
            // rounded to quarter turns in the range -2 to 2. Example: the reference is
            // transform.right and the player faces 90° clockwise from it, so 90/90 = 1, which
            // gives Right. Values of ±2 (opposite facing) and 0 both give Forward.
            var angleBetweenPlayer = Mathf.RoundToInt(Vector3.SignedAngle(detectionOrigin, playerForward, Vector3.up) / 90f);
            switch (angleBetweenPlayer) {
                case -2:
                case 0:
                case 2:
                    // Up
                    anim.AttackMelee(HumanRangedAnimation.AttackDirection.Forward);
                    if (OnAttackPlayer != null) {
                        OnAttackPlayer.Invoke(player, false, Direction.Forward);
                    }
                    break;

                case -1:
                    // Left
                    anim.AttackMelee(HumanRangedAnimation.AttackDirection.Left);
                    if (OnAttackPlayer != null) {
                        OnAttackPlayer.Invoke(player, false, Direction.Left);
                    }
                    break;

                case 1:
                    // Right
                    anim.AttackMelee(HumanRangedAnimation.AttackDirection.Right);
                    if (OnAttackPlayer != null) {
                        OnAttackPlayer.Invoke(player, false, Direction.Right);
                    }
                    break;
            }

        }

        /// <summary>
        /// Tweens the rotation over 0.3 s toward the angles that GetEuler returns for the enemy's
        /// position; the caller does not wait for it to finish.
        /// </summary>
        public void RotateToEnemy(IEntity enemy) {
            var newLookAt = GetEuler(enemy.position);
            transform.DORotate(newLookAt, 0.3f);
        }

        #endregion

        #region [ BrainLoop ]

        /// <summary>
        /// Observable.Create delays the turn logic until subscription, so each subscription runs
        /// one turn. A dead human completes at once. A stunned human decrements stunCount and ends
        /// the stunned animation when it reaches 0; with Stun setting it to 3, that happens on the
        /// third stunned turn.
        /// </summary>
        public override IObservable<Unit> ProcessTurn() {
            if (isDead) {
                return Observable.ReturnUnit();
            }
            return Observable.Create<Unit>(observer => {
                if (isStunned) {
                    if (--stunCount <= 0) {
                        anim.Stunned(false);
                    }
                    return Observable.ReturnUnit()
                        .Subscribe(observer);
                }
                Loop currentLoop = brainLoop.GetLoop();
                // Recomputed before the routine runs; the routine stores it as prevTurnData so the
                // next prediction builds on this turn.
                nextTurn = skipTurn.CalculateNextTurn();

                // Human Turn + Shot reaction
                if (gotShotLastTurn) {
                    // Cleared first so that one absorbed shot plays only one reaction.
                    gotShotLastTurn = false;
                    return Observable
                        .FromCoroutine(() => RunLoopAfterGetShot(currentLoop))
                        .Subscribe(observer);
                }

                // Rotate Only
                if (currentLoop.loopType == Loop.Type.Walk) {
                    // Walk loops are not carried out: an error is logged and the turn completes
                    // without moving.
                    Debug.LogError("Esse humano pode somente rotacionar", this);
                    return Observable.ReturnUnit()
                        .Subscribe(observer);
                }

                // Normal Trun
                return Observable
                    .FromCoroutine(() => RunLoop(currentLoop))
                    .Subscribe(observer);
            });

        }

        /// <summary>
        /// Like RunLoop, but with shot-reaction animations: a non-rotate loop only plays the
        /// reaction in place. A 180 rotation logs an error and leaves prevTurnData unchanged.
        /// Unlike RunLoop, this routine does not snap the yaw after turning.
        /// </summary>
        private IEnumerator RunLoopAfterGetShot(Loop loop) {
            Player playerInstance;
            if (detector.TryDetect<Player>(out playerInstance)) {
                AttackPlayer(playerInstance);
                yield break;
            }
            if (loop.loopType != Loop.Type.Rotate) {
                skipTurn.prevTurnData = nextTurn;
                anim.ShotReactionWithoutTurn();
                yield break;
            }
            switch (loop.rotateDirection) {
                case Loop.RotateDirection._180:
                    Debug.LogError("Esse humano não pode girar 180 graus");
                    yield break;
                case Loop.RotateDirection.Left:
                    anim.TurnLeftWithShotReaction();
                    break;
                case Loop.RotateDirection.Right:
                    anim.TurnRightWithShotReaction();
                    break;
            }

            // Gives the turn 0.3 s before the prediction is stored and detection is rechecked with
            // the new facing.
            yield return new WaitForSeconds(0.3f);

            skipTurn.prevTurnData = nextTurn;

            if (detector.TryDetect<Player>(out playerInstance)) {
                AttackPlayer(playerInstance);
            }
        }

        /// <summary>
        /// An already-detected player is attacked and ends the turn. Non-rotate loops only store
        /// the prediction, and a 180 rotation logs an error and leaves prevTurnData unchanged.
        /// </summary>
        private IEnumerator RunLoop(Loop loop) {
            Player playerInstance;
            if (detector.TryDetect<Player>(out playerInstance)) {
                AttackPlayer(playerInstance);
                yield break;
            }
            if (loop.loopType != Loop.Type.Rotate) {
                if (loop.loopType == Loop.Type.Walk) {
                    Debug.LogError("HumanoRanged não pode andar");
                }
                skipTurn.prevTurnData = nextTurn;
                yield break;
            }

            switch (loop.rotateDirection) {
                case Loop.RotateDirection._180:
                    Debug.LogError("Esse humano não pode girar 180 graus");
                    yield break;
                case Loop.RotateDirection.Left:
                    anim.TurnLeft();
                    break;
                case Loop.RotateDirection.Right:
                    anim.TurnRight();
                    break;
            }

            yield return new WaitForSeconds(0.3f);
            // Snaps the yaw to the nearest multiple of 90 so that detection runs along grid
            // directions. Example: 268.7 / 90 = 2.985, which rounds to 3, so the yaw becomes 270.
            transform.eulerAngles = transform.eulerAngles
                .WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);

            skipTurn.prevTurnData = nextTurn;

            if (detector.TryDetect<Player>(out playerInstance)) {
                AttackPlayer(playerInstance);
            }
        }

        /// <summary>
        /// An inspector button that runs one turn in play mode.
        /// </summary>
        [Button, DisableInEditorMode]
        private void _ProcessTurn() {
            ProcessTurn().Subscribe();
        }

        #endregion

        #region [ Visible Tiles ]

        /// <summary>
        /// Uses the predicted pose in nextTurn, not the transform, so the tiles are those seen in
        /// the coming turn. A dead human returns an empty array and leaves the cache unchanged.
        /// </summary>
        public override Tile[] GetVisibleTiles() {
            if (isDead) {
                return new Tile[0];
            }
            lastVisibleTiles = CalculateVisibleTiles(nextTurn.position, nextTurn.forward);
            return lastVisibleTiles;
        }

        #endregion

        public override void Stun() {
            stunCount = 3;
            anim.Stunned(true);
        }

        [ButtonGroup("death"), DisableInEditorMode]
        public override void GetShot() {
            if (selfHelmetGameObject.activeSelf) {
                dropedHelmet = Instantiate(helmetPrefab, transform.position, transform.rotation);
                selfHelmetGameObject.SetActive(false);
                gotShotLastTurn = true;
            } else {
                isDead = true;
                anim.DieShot(FallDirection.Forward);
                OnDie?.Invoke(DeathType.Shot);
            }
        }

        [ButtonGroup("death"), DisableInEditorMode]
        public override void DieBySuffocated() {
            base.DieBySuffocated();
            anim.DieSuffocated();
            OnDie?.Invoke(DeathType.Suffocated);
        }

        public override void DieByKnife() {
            base.DieByKnife();
            anim.DieShot(FallDirection.Forward);
            OnDie?.Invoke(DeathType.Knife);
        }

        /// <summary>
        /// Sets isDead here and turns toward the zombie on the Y axis only over 0.3 s.
        /// </summary>
        public override void DieByZombie(global::Zombie zombie) {
            base.DieByZombie(zombie);
            isDead = true;
            anim.DieZombie();
            transform.DOLookAt(zombie.position, 0.3f, AxisConstraint.Y);
            OnDie?.Invoke(DeathType.Zombie);
        }

        #region [ Save System ]

        /// <summary>
        /// These keys are read back with the same names and cast to bool in OnRewindTurn.
        /// </summary>
        protected override void OnStoreTurnData(Hashtable hashtable) {
            base.OnStoreTurnData(hashtable);
            hashtable["helmetEnabled"] = selfHelmetGameObject.activeSelf;
            hashtable["gotShotLastTurn"] = gotShotLastTurn;
            SaveTurnUtility.SaveAnimationData(hashtable, animator);
        }

        /// <summary>
        /// Once the restored helmet is active, the dropped copy is destroyed. Alert icons are
        /// hidden and the animator state is restored after skipTurn.Save.
        /// </summary>
        protected override void OnRewindTurn(Hashtable hashtable) {
            base.OnRewindTurn(hashtable);
            selfHelmetGameObject.SetActive((bool)hashtable["helmetEnabled"]);
            gotShotLastTurn = (bool)hashtable["gotShotLastTurn"];
            if (selfHelmetGameObject.activeSelf && dropedHelmet != null) {
                Destroy(dropedHelmet.gameObject);
            }

            skipTurn.Save();
            icons.HideAll();
            SaveTurnUtility.RestoreAnimationState(hashtable, animator);
        }
        #endregion


        #region [ Skip Turn Animation ]

        /// <summary>
        /// Resets the animator and rebuilds the merged state-exit stream from the animator's
        /// current behaviours.
        /// </summary>
        private void RebindAnimator() {
            anim.animator.Rebind();
            onExitAnimation = anim.animator
                .GetBehaviours<ObservableStateMachineTrigger>()
                .Select(trigger => trigger.OnStateExitAsObservable()).Merge();
        }

        [Button, DisableInEditorMode]
        public override bool SkipTurnAnimation() {
            if (isDead) {
                return true;
            }
            RebindAnimator();
            var nextTurnData = skipTurn.CalculateNextTurn();
            transform.position = nextTurnData.position;
            transform.eulerAngles = nextTurnData.eulerAngles;
            if (nextTurnData.shouldKillPlayer) {
                AttackPlayer(nextTurnData.playerInstance);
            }
            skipTurn.prevTurnData = nextTurnData;

            return !nextTurnData.shouldKillPlayer;
        }
        #endregion
    }

}
