/*
 * Predicts a ranged human's next turn. The base class replays the previous brain loop into a fresh
 * SkipTurnData, then the player is looked for from the resulting position and facing. HumanRanged
 * uses this to fill nextTurn and to skip animations.
 */
using UnityEngine;

namespace Entities.Human.SkipTurn {
    public class HumanRangedSkipTurn : HumanSkipTurn_Base {

        #region [ Property ]
        public HumanRanged human {
            get; private set;
        }
        #endregion

        #region [ Monobehaviour ]

        public void Contruct() {
            human = GetComponent<HumanRanged>();
        }
        protected override void Awake() {
            base.Awake();
            human = GetComponent<HumanRanged>();
        }

        #endregion

        #region [ Skip Turn ]

        public override SkipTurnData CalculateNextTurn() {
            var skipTurnData = new SkipTurnData();
            CalculateBrainLoop(human.brainLoop.GetPreviousLoop(), ref skipTurnData);
            CalculatePlayerDetection(ref skipTurnData);
            return skipTurnData;
        }

        /// <summary>
        /// Any detection from the predicted pose is marked as a kill; the ranged human does not
        /// need to reach the player first.
        /// </summary>
        public void CalculatePlayerDetection(ref SkipTurnData skipTurnData) {
            var detector = human.GetComponent<Detector>();
            var detectedPlayer = detector.DetectWithoutTransform<Player>(skipTurnData.position, skipTurnData.forward);

            if (detectedPlayer != null) {
                skipTurnData.playerHasDetected = true;
                skipTurnData.playerInstance = detectedPlayer;
                skipTurnData.shouldKillPlayer = true;
            }
        }
        #endregion
    }
}
