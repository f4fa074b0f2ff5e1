using System.Collections.Generic;
using Extensions;
using UnityEngine;

namespace Interactables
{
    /// <summary>
    /// A brick lying on a tile; the player picks it up by stepping onto it.
    /// </summary>
    public class Brick : MonoBehaviour, IInteractable, ITurnRewindable
    {
        readonly Stack<bool> turnData = new Stack<bool>();

        public Vector3 position => transform.position;

        public bool canJoinTile => true;

        public void Interact(Player player)
        {
            player.brickCount++;
            gameObject.SetActive(false);
        }

        public void SaveTurnData()
        {
            turnData.Push(gameObject.activeSelf);
        }

        public void UndoLastTurn()
        {
            if (turnData.Count > 0)
            {
                gameObject.SetActive(turnData.Count == 1 ? turnData.Peek() : turnData.Pop());
            }
        }
    }
}
