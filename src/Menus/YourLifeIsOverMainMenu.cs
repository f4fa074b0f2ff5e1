using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown in the main menu when a stage is chosen with no lives left: open the store or close.
/// </summary>
public class YourLifeIsOverMainMenu : SimpleMenu<YourLifeIsOverMainMenu>
{
    [SerializeField] Button storeButton;
    [SerializeField] Button closeButton;

    void Start()
    {
        storeButton.onClick.AddListener(() =>
        {
            Hide();
            StoreMenu.Show();
        });
        closeButton.onClick.AddListener(Hide);
    }
}
