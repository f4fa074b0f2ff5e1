using UnityEngine;

namespace Entities.Human.SkipTurn {
    /// <summary>
    /// A guard's predicted pose after a turn, and what it will do to the player there.
    /// </summary>
    public struct SkipTurnData {

        #region [ Fields ]
        public Vector3 position;
        public IEntity entity;
        public Player playerInstance;
        public bool playerHasDetected;
        public bool shouldKillPlayer;
        public bool hasHoleOnTheWay;
        public Vector3 meleeNextSeekPoint;

        private Quaternion m_rotation;
        #endregion

        #region [ Constructor ]

        public SkipTurnData(Vector3 position, Vector3 eulerAngles, IEntity entity) : this() {
            this.position = position;
            this.entity = entity;
            this.eulerAngles = eulerAngles;
        }

        #endregion

        #region [ Property ]

        /// <summary>
        /// Kept as a quaternion so turns chain without rounding; an unset (all zero) one reads as
        /// identity.
        /// </summary>
        public Quaternion rotation {
            get => m_rotation.x == 0 && m_rotation.y == 0 && m_rotation.z == 0 && m_rotation.w == 0 ? Quaternion.identity : m_rotation;
            set => m_rotation = value;
        }

        public Vector3 eulerAngles {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// The facing rounded to the grid, so one step forward lands exactly on the next tile.
        /// </summary>
        public Vector3 forward {
            get {
                var f = rotation * Vector3.forward;
                return new Vector3(Mathf.Round(f.x), Mathf.Round(f.y), Mathf.Round(f.z));
            }
        }

        #endregion
    }
}
