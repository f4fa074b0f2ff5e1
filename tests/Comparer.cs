using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Comparers for test assertions.
/// </summary>
public static class Comparer
{
    /// <summary>
    /// Equal when each component is within a small tolerance, taken modulo 360 so that Euler angles 270 and -90 match.
    /// </summary>
    public static IEqualityComparer<Vector3> vector3 { get; } = new Vector3Comparer();

    class Vector3Comparer : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Near(a.x, b.x) && Near(a.y, b.y) && Near(a.z, b.z);

        public int GetHashCode(Vector3 v) => 0;

        static bool Near(float a, float b)
        {
            var d = Mathf.Repeat(a - b, 360);
            return d < .01f || d > 359.99f;
        }
    }
}
