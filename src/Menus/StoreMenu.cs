using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store of the main menu; its products are StoreProduct children.
/// </summary>
public class StoreMenu : SimpleMenu<StoreMenu>
{
    [SerializeField] Button closeButton;

    void Start()
    {
        closeButton.onClick.AddListener(Hide);
    }
}
