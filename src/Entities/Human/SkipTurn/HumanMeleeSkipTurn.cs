/*
 * Predicts, without animating, where a melee human ends its coming turn and whether it reaches and
 * kills the player, writing the result into a SkipTurnData. When the human is alert,
 * CalculateSeekTurn chases the player: straight ahead if the player is seen in front, otherwise to
 * the first point on the route to playerLastDetectedPoint where the player stands beside it,
 * otherwise to that last detected point. WillBeInteruptedOnTheWay checks each route for holes,
 * blocking interactables and zombies, which can cut the move short. When the human is not alert,
 * the previous brain loop is replayed and detection is checked from the resulting pose.
 * HumanMeleeSkipTurnMediator settles two predicted moves that meet head on by pulling one back one
 * unit.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Entities.Human.SkipTurn {
    using static Interactables.IInteractable;
    public class HumanMeleeSkipTurn : HumanSkipTurn_Base {

        [SerializeField]
        private bool enableLog;

        /// <summary>
        /// Resolved with GetComponent on first access and then cached; the detector below works the
        /// same way.
        /// </summary>
        private HumanMelee m_human;
        public HumanMelee human {
            get {
                if (m_human == null) {
                    m_human = GetComponent<HumanMelee>();
                }
                return m_human;
            }
        }

        private Detector m_detector;
        public Detector detector {
            get {
                if (m_detector == null) {
                    m_detector = GetComponent<Detector>();
                }
                return m_detector;
            }
        }

        /// <summary>
        /// Only the alert path can set shouldKillPlayer. The non-alert path at most marks the
        /// player as detected and sets a seek point.
        /// </summary>
        public override SkipTurnData CalculateNextTurn() {
            var data = new SkipTurnData();
            if (human.inAlert) {
                CalculateSeekTurn(ref data);
            } else {
                CalculateBrainLoop(human.brainLoop.GetPreviousLoop(), ref data);
                CalculateAfterTurnDetection(ref data);
            }
            return data;
        }

        private void CalculateSeekTurn(ref SkipTurnData data) {
            // Detection starts from the previous predicted pose, not from the current transform.
            var playerInstance = detector.DetectWithoutTransform<Player>(prevTurnData.position, prevTurnData.forward);
            int foundYAngle;
            Vector3 foundPoint;

            // Detectou o player na frente
            if (playerInstance != null) {
                Vector3 humanPosition = human.position;
                Vector3 playerPosition = playerInstance.position;

                // Add delta
                var normalToPlayer = (playerPosition - humanPosition).normalized;

                // The route is checked only up to one unit short of the player. If nothing
                // interrupts it, the human ends one step behind the player along the previous
                // forward. Example: forward (0,0,1) and player at (0,0,5) give (0,0,4). If the
                // route is interrupted, data already holds the stop point written by
                // WillBeInteruptedOnTheWay.
                if (!WillBeInteruptedOnTheWay(humanPosition, playerPosition - normalToPlayer, ref data)) {
                    data.playerInstance = playerInstance;
                    data.shouldKillPlayer = true;
                    data.playerHasDetected = true;
                    data.position = playerInstance.position - prevTurnData.forward;
                    Log("Skip Turn: Detected on forward");
                }
            }
            //Caso o Player não estiver na frente, procurar por ele no caminho
            else if (TryFindPlayerOnTheWay(prevTurnData.position, human.playerLastDetectedPoint, out foundPoint, out playerInstance, out foundYAngle)) {
                // Only the path up to where the player is found counts; what lies beyond is never
                // reached.
                if (!WillBeInteruptedOnTheWay(human.position, foundPoint, ref data)) {
                    data.playerInstance = playerInstance;
                    data.shouldKillPlayer = true;
                    data.playerHasDetected = true;
                    data.position = foundPoint;
                    // Turns the previous heading by -90 or +90 degrees about up to face the side
                    // where the player was found.
                    data.eulerAngles = (Quaternion.AngleAxis(foundYAngle, Vector3.up) * Quaternion.Euler(prevTurnData.eulerAngles)).eulerAngles;
                    Log($"Skip Turn: Detected on way at {foundPoint}");
                }
            }
            //Calcular o caminho até o ponto
            else if (!WillBeInteruptedOnTheWay(human.position, human.playerLastDetectedPoint, ref data)) {
                // The route to the last detected point is clear, so the human looks left and right
                // from that point with unlimited range.
                var playerOnLeft = detector.DetectWithoutTransform<Player>(Direction.Left, float.PositiveInfinity, human.playerLastDetectedPoint, prevTurnData.forward);
                var playerOnRight = detector.DetectWithoutTransform<Player>(Direction.Right, float.PositiveInfinity, human.playerLastDetectedPoint, prevTurnData.forward);

                if (playerOnLeft != null || playerOnRight != null) {
                    playerInstance = playerOnLeft ?? playerOnRight;
                    // When the player is seen on both sides, the left one is used.
                    var angleToUse = playerInstance == playerOnLeft ? -90 : 90;
                    data.playerHasDetected = true;
                    data.playerInstance = playerInstance;
                    data.position = human.playerLastDetectedPoint;
                    data.meleeNextSeekPoint = playerInstance.position;
                    // Only a player within 1.1 units of the point, one tile away, is killed.
                    // Example: at distance 1 the player dies; at distance 2 only
                    // meleeNextSeekPoint is set for a later turn.
                    data.shouldKillPlayer = Vector3.Distance(playerInstance.position, human.playerLastDetectedPoint) <= 1.1f;
                    data.eulerAngles = (Quaternion.AngleAxis(angleToUse, Vector3.up) * Quaternion.Euler(prevTurnData.eulerAngles)).eulerAngles;
                    Log($"Skip Turn: Detected at {(angleToUse == 90 ? "right" : "left")}");
                } else {
                    // Nobody is seen: the human stands at the last detected point with its heading
                    // unchanged.
                    data.position = human.playerLastDetectedPoint;
                    data.eulerAngles = prevTurnData.eulerAngles;
                }
            }
        }

        /// <summary>
        /// Steps from from toward to in whole units, from 1 up to the rounded distance. Example:
        /// (0,0,0) to (0,0,3) checks offsets 1, 2 and 3. The first tile that interrupts the move
        /// writes the stop position and angles into data and returns true. A point with no tile
        /// returns false at once, so the rest of the route goes unchecked. When the method returns
        /// false, data is left unchanged.
        /// </summary>
        public bool WillBeInteruptedOnTheWay(Vector3 from, Vector3 to, ref SkipTurnData data) {
            var length = Mathf.RoundToInt(Vector3.Distance(from, to));
            var normal = (to - from).normalized;
            for (int i = 1; i <= length; i++) {
                var p = from + normal * i;
                var tile = Tile.GetTileAtPoint(p);
                if (tile is BreakableTile breakableTile) {
                    // A fully broken tile stops the human one unit before it; a tile with one
                    // break step left is stepped onto. Both set hasHoleOnTheWay.
                    if (breakableTile.isFullyBreaked) {
                        data.position = breakableTile.position - normal;
                        data.eulerAngles = human.transform.eulerAngles;
                        data.hasHoleOnTheWay = true;
                        return true;
                    } else if (breakableTile.breakSteps == 1) {
                        data.position = tile.position;
                        data.eulerAngles = human.transform.eulerAngles;
                        data.hasHoleOnTheWay = true;
                        return true;
                    }
                }
                if (tile == null) {
                    return false;
                }
                if (tile.TryGetObject<Interactables.IInteractable>(out Interactables.IInteractable interactable)
                    && !interactable.canJoinTile) {
                    // Stops one unit before an interactable that cannot share its tile, on that
                    // tile if one exists, and faces along the route.
                    var positionTo = p - normal;
                    data.position = Tile.TryGetTileAtPoint(positionTo, out Tile moveTo)
                        ? moveTo.position
                        : positionTo;
                    data.eulerAngles = Quaternion.LookRotation(normal).eulerAngles;
                    return true;
                }

                // The side neighbours come from the human's current right vector, not from the
                // route direction; the human stops on the tile, turned toward the zombie that
                // would kill it.
                Tile lookTile = tile.GetNeighborFromDirection(-human.transform.right);
                if (lookTile != null
                    && lookTile.TryGetObject<global::Zombie>(out global::Zombie zombie)
                    && ZombieWillKillMe(tile.position, normal, zombie)) {
                    data.position = tile.position;
                    data.eulerAngles = (Quaternion.AngleAxis(-90, Vector3.up) * (human.transform.rotation)).eulerAngles;
                    return true;
                }

                lookTile = tile.GetNeighborFromDirection(human.transform.right);
                if (lookTile != null
                    && lookTile.TryGetObject<global::Zombie>(out zombie)
                    && ZombieWillKillMe(tile.position, normal, zombie)) {
                    data.position = tile.position;
                    data.eulerAngles = (Quaternion.AngleAxis(90, Vector3.up) * (human.transform.rotation)).eulerAngles;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Eating, dead and stunned zombies, and zombies behind a wall, never kill. A zombie whose
        /// first action is a turn kills unless its heading after the turn, snapped to 90° relative
        /// to the route, equals its turn angle. Example: the route is +z, the zombie faces +z and
        /// turns +90, so it will face +x, the angle is 90 and it does not kill.
        /// </summary>
        public static bool ZombieWillKillMe(Vector3 myPosition, Vector3 myForward, global::Zombie zombie) {
            if (zombie.isEating || zombie.isDead || zombie.isStunned) {
                return false;
            }

            if (Tile.HasWall(myPosition, zombie.position)) {
                return false;
            }

            // Zombie is turning
            if (zombie.currentBrainLoop != null
                && zombie.currentBrainLoop.actions[0].actionType == ZombieAction.ActionType.Turn) {
                var firstAction = zombie.currentBrainLoop.actions[0];

                // Calculando próximo ângulo do zumbi e convertendo em inteiro
                var rotation = Quaternion.AngleAxis(firstAction.angleToTurn, Vector3.up) * Quaternion.Euler(zombie.rot);
                var nextForward = rotation * Vector3.forward;
                int nextEulerAngleBetween = Mathf.RoundToInt(Vector3.SignedAngle(myForward, nextForward, Vector3.up));
                nextEulerAngleBetween = Mathf.RoundToInt(nextEulerAngleBetween / 90f) * 90;

                int zombieAngleToTurn = Mathf.RoundToInt(firstAction.angleToTurn / 90f) * 90;

                // Comparando se a direção que o zumbi aponta é a mesma do caminho que está sendo percorrido
                return nextEulerAngleBetween != zombieAngleToTurn;
            } else {
                var myZombieForward = zombie.transform.forward;
                // precisa ser exatamente 0 para ser na mesma direção
                int eulerAngleBetween = Mathf.RoundToInt(Vector3.Dot(myForward, myZombieForward));
                bool zombieInDesiredTrajectory = eulerAngleBetween != 0;
                if (zombieInDesiredTrajectory) {
                    return true;
                }

                var zombieNormal = (zombie.transform.position - myPosition).normalized;
                var crossVector = Vector3.Cross(zombieNormal, myForward);
                // The rounded cross product gives ±1 depending on the side of the route the zombie
                // stands on.
                var crossDot = Mathf.RoundToInt(Vector3.Dot(crossVector, Vector3.up));

                bool isGoingUpAndZombieLeft = crossDot == -1;
                int zombieAngleBetween = Mathf.RoundToInt(Vector3.SignedAngle(myZombieForward, myForward, Vector3.up) / 90f) * 90;
                bool isGoingRightAndZombieRight = zombieAngleBetween == 90;

                // Kills only when the side and the facing agree. Example: route +z, zombie at +x
                // facing -x: crossDot is -1 and the angle from -x to +z is 90, so the zombie
                // kills. The same zombie facing +x gives -90 and does not kill.
                return (isGoingUpAndZombieLeft && isGoingRightAndZombieRight)
                    || (!isGoingUpAndZombieLeft && !isGoingRightAndZombieRight);
            }
        }

        /// <summary>
        /// Samples points from i = 0 while i is less than the float length, so a length of 2.5
        /// checks offsets 0, 1 and 2. At each point it looks one unit left and right relative to
        /// prevTurnData.forward. The first hit wins, left before right, and yAngle is -90 for left
        /// and +90 for right.
        /// </summary>
        public bool TryFindPlayerOnTheWay(Vector3 from, Vector3 to, out Vector3 foundPoint, out Player player, out int yAngle) {
            float length = Vector3.Distance(from, to);
            var normal = (to - from).normalized;
            for (int i = 0; i < length; i++) {
                var p = from + normal * i;
                var playerOnLeft = detector.DetectWithoutTransform<Player>(Direction.Left, 1, p, prevTurnData.forward);
                var playerOnRight = detector.DetectWithoutTransform<Player>(Direction.Right, 1, p, prevTurnData.forward);

                if (playerOnLeft != null || playerOnRight != null) {
                    player = playerOnLeft ?? playerOnRight;
                    yAngle = player == playerOnLeft ? -90 : 90;
                    foundPoint = p;
                    return true;
                }
            }
            yAngle = 0;
            player = null;
            foundPoint = Vector3.zero;
            return false;
        }

        private void CalculateAfterTurnDetection(ref SkipTurnData data) {
            // Detection from the predicted pose marks the player and sets the seek point but never
            // sets shouldKillPlayer.
            var playerDetectedAfterTurn = detector.DetectWithoutTransform<Player>(data.position, data.forward);
            if (playerDetectedAfterTurn != null) {
                data.playerHasDetected = true;
                data.playerInstance = playerDetectedAfterTurn;
                data.meleeNextSeekPoint = playerDetectedAfterTurn.position;
            }
        }


        private void Log(string message) {
            if (enableLog) {
                Debug.Log(message, this);
            }
        }
    }

    public class HumanMeleeSkipTurnMediator {

        private List<SkipTurnData> previousDatas = new List<SkipTurnData>();

        public void Evaluate(ref SkipTurnData data) {
        }

        public bool IsFaceToFaceCollision() {
            return false;
        }

        public bool IsCrossCollision() {
            return false;
        }

        public void HandleCollision(ref SkipTurnData dataA, ref SkipTurnData dataB) {

        }

        /// <summary>
        /// Steps are the rounded distance from each entity to its predicted position, and dirToB =
        /// -dirToA assumes the two move toward each other. The one with more steps is pulled back
        /// one unit; example: 3 against 2 pulls A back. On a tie, A yields if B's route passes
        /// beside the player, B yields if A's does, and otherwise a coin flip decides.
        /// </summary>
        public void HandleFaceToFaceCollision(ref SkipTurnData aData, ref SkipTurnData bData) {
            int aSteps = Mathf.RoundToInt(Vector3.Distance(aData.entity.position, aData.position));
            int bSteps = Mathf.RoundToInt(Vector3.Distance(bData.entity.position, bData.position));
            var dirToA = (aData.position - aData.entity.position).normalized;
            var dirToB = -dirToA;

            /**
             *  Os dois humanos gastaram a mesma quantidade de passos.
             *  Exemplo: Anda 2 Gira e Anda 2
             *  Anda 1 Gira e anda 3
             */
            if (aSteps == bSteps) {
                if (CanFindPlayerOnDirection(bData.entity.position, dirToB, bSteps)) {
                    aData.position -= dirToA;
                } else if (CanFindPlayerOnDirection(aData.entity.position, dirToA, aSteps)) {
                    bData.position -= dirToB;
                } else {
                    // 50% ou 50%
                    bool randomize = Random.value > 0.5f;
                    if (randomize) {
                        aData.position -= dirToA;
                    } else {
                        bData.position -= dirToB;
                    }
                }
            } else if (aSteps > bSteps) {
                aData.position -= dirToA;
            } else {
                bData.position -= dirToB;
            }
        }

        public void HandleCrossCollision(ref SkipTurnData dataA, ref SkipTurnData dataB) {

        }

        /// <summary>
        /// Raycasts sideways both ways, unlimited distance with layer mask 256, from offsets 1 to
        /// len - 1 along forward, so the endpoints are skipped and a len of 1 or less returns
        /// false. It returns true on the first hit that carries a Player component.
        /// </summary>
        public bool CanFindPlayerOnDirection(Vector3 origin, Vector3 forward, int len) {
            Vector3 rightNormal = Quaternion.LookRotation(forward) * Vector3.right;
            Vector3[] rights = new Vector3[] {
                rightNormal,
                -rightNormal
            };
            for (int i = 1; i < len; i++) {
                foreach (var right in rights) {
                    RaycastHit hit;
                    if (Physics.Raycast(origin + (forward * i), right, out hit, Mathf.Infinity, 256)) {
                        var player = hit.transform.GetComponent<Player>();
                        if (player) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
