using UnityEngine;

namespace Entities
{
    /// <summary>
    /// A raven standing in the level; the environment sounds play its calls while one is in the scene.
    /// </summary>
    public class Raven : MonoBehaviour
    {
    }
}
