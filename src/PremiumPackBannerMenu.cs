/*
 * A banner whose button hides it and then opens the store menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumPackBannerMenu : SimpleMenu<PremiumPackBannerMenu>
{
    public Button button;

    private void Start()
    {
        button.onClick.AddListener(() =>
        {
            Hide();
            StoreMenu.Show();
        });
    }
}
