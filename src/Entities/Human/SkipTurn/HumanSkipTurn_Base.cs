using UnityEngine;

namespace Entities.Human.SkipTurn {
    /// <summary>
    /// Predicts where a guard stands after its turn, from the pose its last finished turn left it in.
    /// </summary>
    public abstract class HumanSkipTurn_Base : MonoBehaviour {

        #region [ Property ]
        public SkipTurnData prevTurnData {
            get; set;
        }
        #endregion

        #region [ Monobehaviour ]

        protected virtual void Awake() {
            Save();
        }

        #endregion

        #region [ Skip Turn ]

        /// <summary>
        /// Takes the current pose as the last finished turn.
        /// </summary>
        public void Save() {
            prevTurnData = new SkipTurnData(transform.position, transform.eulerAngles, GetComponent<IEntity>()) {
                rotation = transform.rotation
            };
        }

        public abstract SkipTurnData CalculateNextTurn();

        /// <summary>
        /// Applies one patrol loop to prevTurnData: a walk moves one tile forward, a turn rotates about
        /// world up.
        /// </summary>
        protected void CalculateBrainLoop(Loop loop, ref SkipTurnData data) {
            var prev = prevTurnData;
            data.entity = prev.entity;
            data.position = prev.position;
            data.rotation = prev.rotation;
            switch (loop.loopType) {
                case Loop.Type.Walk:
                    data.position += prev.forward;
                    break;
                case Loop.Type.Rotate:
                    data.rotation = prev.rotation * Quaternion.AngleAxis(loop.angle, Vector3.up);
                    break;
            }
        }

        #endregion
    }
}
