using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// One product of a store menu: its button buys it through Billing, and a paid purchase adds its contents to
/// the inventory.
/// </summary>
public class StoreProduct : MonoBehaviour
{
    [SerializeField] string productId;
    [SerializeField] Button buyButton;
    [SerializeField] int lives;
    [SerializeField] int coins;
    [SerializeField] int bullets;
    [SerializeField] bool infiniteLives;

    [Inject] Inventory inventory;

    void Start()
    {
        buyButton.onClick.AddListener(() => Billing.Purchase(productId, Deliver));
    }

    void Deliver(bool purchased)
    {
        if (!purchased)
        {
            return;
        }

        inventory.life += lives;
        inventory.AddMoney(coins);
        inventory.AddBullet(bullets);
        if (infiniteLives)
        {
            inventory.hasInfiniteLives = true;
        }
    }
}
