using UnityEngine;

/// <summary>
/// Gizmo drawing helpers.
/// </summary>
public static class DebugExtension
{
    /// <summary>
    /// Draws a point as three crossing lines of length <paramref name="scale"/>.
    /// </summary>
    public static void DrawPoint(Vector3 position, float scale = 1)
    {
        var half = scale * 0.5f;
        Gizmos.DrawLine(position - Vector3.right * half, position + Vector3.right * half);
        Gizmos.DrawLine(position - Vector3.up * half, position + Vector3.up * half);
        Gizmos.DrawLine(position - Vector3.forward * half, position + Vector3.forward * half);
    }
}
