using UnityEngine;

/// <summary>
/// Marks the scene object that holds a level's game manager components.
/// </summary>
public class GameManager : MonoBehaviour
{
}
