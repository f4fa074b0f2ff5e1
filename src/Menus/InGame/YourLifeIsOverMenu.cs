using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Menus.InGame
{
    /// <summary>
    /// Shown in a level when the last life is gone: open the store or go home.
    /// </summary>
    public class YourLifeIsOverMenu : SimpleMenu<YourLifeIsOverMenu>
    {
        [SerializeField] Button storeButton;
        [SerializeField] Button homeButton;

        [Inject] IGameManager gameManager;

        void Start()
        {
            storeButton.onClick.AddListener(InGameStoreMenu.Show);
            homeButton.onClick.AddListener(() => gameManager.QuitToMainMenu());
        }
    }
}
