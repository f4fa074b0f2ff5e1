using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the camera framing the player: it follows the player's moves at the offset it had at start.
/// </summary>
public class CameraController : MonoBehaviour
{
    public float followSpeed = 4f;

    [InjectOptional] Player player;
    Vector3 offset;

    void Start()
    {
        if (player)
            offset = transform.position - player.position;
    }

    void LateUpdate()
    {
        if (!player)
            return;

        var target = player.position + offset;
        transform.position += (target - transform.position) * Mathf.Min(1f, followSpeed * Time.deltaTime);
    }
}
