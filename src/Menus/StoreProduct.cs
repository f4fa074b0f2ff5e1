using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product of a store menu: its button asks Billing to buy it. There is no billing here: the stand-in
/// answers "not purchased", so nothing is delivered.
/// </summary>
public class StoreProduct : MonoBehaviour
{
    [SerializeField] string productId;
    [SerializeField] Button buyButton;

    void Start()
    {
        buyButton.onClick.AddListener(() => Billing.Purchase(productId, _ => { }));
    }
}
