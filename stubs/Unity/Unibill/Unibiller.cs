// Stand-in for Unibill (billing): it takes no payment, so every purchase answers unpaid,
// unless a test's own call to AnswerPaidInTest says otherwise.
using System;
using UnityEngine;

public static class Unibiller
{
	static bool paid;

	public static void AnswerPaidInTest(bool value) { paid = value; }

	public static void initiatePurchase(string itemId, Action<string> onPurchaseComplete, Action<string> onPurchaseFailed)
	{
		Debug.Log("Unibill: purchase of " + itemId + (paid ? " paid" : " not paid"));
		if (paid) onPurchaseComplete(itemId);
		else onPurchaseFailed(itemId);
	}
}
