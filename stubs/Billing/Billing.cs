// Stand-in for the app store's billing service (see README): it is not rebuilt; every purchase answers "not purchased".
using System;
using UnityEngine;

public static class Billing
{
    public static void Purchase(string productId, Action<bool> onPurchased)
    {
        Debug.Log($"Billing: {productId} not purchased");
        onPurchased(false);
    }
}
