// Stand-in for the app store's billing service (see README): it is not rebuilt; every purchase answers "not purchased".
using System;
using UnityEngine;

public static class Billing
{
    /// <summary>
    /// What purchases answer; nothing in the game sets it, only a test's own call may.
    /// </summary>
    public static bool purchaseAnswer { get; set; }

    public static void Purchase(string productId, Action<bool> onPurchased)
    {
        Debug.Log($"Billing: {productId} {(purchaseAnswer ? "purchased" : "not purchased")}");
        onPurchased(purchaseAnswer);
    }
}
