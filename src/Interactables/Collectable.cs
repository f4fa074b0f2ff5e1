using UnityEngine;
using Zenject;

namespace Interactables
{
    /// <summary>
    /// A collectable (a clue); using it stores its key in the collectable progress. One that can be joined is picked up.
    /// </summary>
    public class Collectable : MonoBehaviour, IInteractable
    {
        [SerializeField] string m_key;
        [SerializeField] bool m_canJoinTile = true;

        [InjectOptional] ICollectableProgress progress;

        public bool canJoinTile => m_canJoinTile;

        public bool alreadyInteracted { get; private set; }

        public void Interact(Player player)
        {
            if (alreadyInteracted)
            {
                return;
            }

            alreadyInteracted = true;
            if (!string.IsNullOrEmpty(m_key))
            {
                progress?.StoreKey(m_key);
            }

            if (m_canJoinTile)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
