using UnityEngine;

namespace Extensions
{
    public static class DirectionExtensions
    {
        /// <summary>
        /// The world vector of a direction taken relative to a transform's facing.
        /// </summary>
        public static Vector3 DirectionToRelativeVector3(this Direction direction, Transform relativeTo)
        {
            switch (direction)
            {
                case Direction.Forward: return relativeTo.forward;
                case Direction.Backward: return -relativeTo.forward;
                case Direction.Right: return relativeTo.right;
                default: return -relativeTo.right;
            }
        }
    }
}
