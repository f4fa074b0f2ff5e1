using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Menus.InGame
{
    /// <summary>
    /// Shown in a level when the player died with lives left: restart the level or go home.
    /// </summary>
    public class GameoverMenu : SimpleMenu<GameoverMenu>
    {
        [SerializeField] Button restartButton;
        [SerializeField] Button homeButton;

        [Inject] IGameManager gameManager;

        void Start()
        {
            restartButton.onClick.AddListener(() => gameManager.Restart());
            homeButton.onClick.AddListener(() => gameManager.QuitToMainMenu());
        }
    }
}
