// Stand-in for the Android in-app billing plugin (a store service, not rebuilt). It answers through IAB_Manager's own
// callbacks, as the plugin does: billing is not available on this machine, so the item data fails and every purchase
// comes back failed. Only a test's own call (AnswerPaidForTests) makes it answer a purchase as paid.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class BillingService
{
    static MonoBehaviour Listener;
    static readonly HashSet<string> Owned = new HashSet<string>();
    static bool PaidForTests;

    // For tests only: purchases from now on are paid and reported as owned.
    public static void AnswerPaidForTests() { PaidForTests = true; }

    public static void Init(MonoBehaviour listener, string publicKey, List<string> consumables, List<string> nonConsumables)
    {
        Listener = listener;
        Owned.Clear();
        PaidForTests = false;
        Answer("OnBillingSupported", false, ((int)IAB_Manager.BillingResponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE).ToString());
        Answer("OnItemDataFailed", "Billing is not available on this device");
    }

    public static void Purchase(string productId, string developerPayload)
    {
        if (!PaidForTests)
        {
            Answer("OnPurchaseFailed", productId, "Billing is not available on this device");
            return;
        }
        if (!Owned.Add(productId)) { Answer("OnItemAlreadyOwned", productId); return; }
        Answer("OnOwnedItemReported", productId);
    }

    public static void Consume(string productId)
    {
        if (Owned.Remove(productId)) Answer("OnItemConsumed", productId);
        else Answer("OnItemFailedToConsume", productId);
    }

    // The plugin's messages reach IAB_Manager's private callbacks by name.
    static void Answer(string callback, params object[] args)
    {
        if (Listener == null) return;
        Debug.Log("Billing: " + callback + " " + string.Join(", ", args));
        Listener.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Listener, args);
    }
}
