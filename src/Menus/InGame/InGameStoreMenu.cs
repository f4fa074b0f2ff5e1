using UnityEngine;
using UnityEngine.UI;

namespace Menus.InGame
{
    /// <summary>
    /// The store opened in a level when a restart finds no lives; its products are StoreProduct children.
    /// </summary>
    public class InGameStoreMenu : SimpleMenu<InGameStoreMenu>
    {
        [SerializeField] Button closeButton;

        void Start()
        {
            closeButton.onClick.AddListener(Hide);
        }
    }
}
