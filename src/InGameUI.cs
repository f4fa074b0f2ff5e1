using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The level's HUD: undo the last turn, and skip the enemies' turn while they act.
/// </summary>
public class InGameUI : MonoBehaviour
{
    public Button undoButton;
    public Button skipButton;

    [Inject] IGameManager gameManager;

    void Start()
    {
        undoButton.onClick.AddListener(() => gameManager.UndoLastTurn());
        skipButton.onClick.AddListener(() =>
        {
            if (gameManager.CanSkipTurn())
                gameManager.SkipEnemiesTurn();
        });
    }

    void Update()
    {
        skipButton.interactable = gameManager.CanSkipTurn();
    }
}
