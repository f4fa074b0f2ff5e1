using System;
using UnityEngine;

namespace Entities.Human
{
    /// <summary>
    /// One step of a guard's patrol: stand, walk one tile forward or turn in place.
    /// </summary>
    [Serializable]
    public class Loop
    {
        public enum Type
        {
            Idle,
            Walk,
            Rotate
        }

        public enum RotateDirection
        {
            Left,
            Right,
            _180
        }

        [SerializeField] private Type m_loopType;
        [SerializeField] private RotateDirection m_rotateDirection;

        public Type loopType => m_loopType;
        public RotateDirection rotateDirection => m_rotateDirection;

        /// <summary>
        /// Degrees about world up that a Rotate step turns by; 0 for the other steps.
        /// </summary>
        public float angle => m_loopType != Type.Rotate ? 0 : m_rotateDirection == RotateDirection.Left ? -90 : m_rotateDirection == RotateDirection.Right ? 90 : 180;

        public static Loop Idle() => new Loop { m_loopType = Type.Idle };

        public static Loop Walk() => new Loop { m_loopType = Type.Walk };

        public static Loop Rotate(RotateDirection direction) => new Loop { m_loopType = Type.Rotate, m_rotateDirection = direction };
    }
}
