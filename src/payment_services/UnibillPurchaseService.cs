using System;
using UnityEngine;

/// <summary>
/// Purchases through Unibill (the store of the platform); signs in with the service's AuthRequest.
/// </summary>
public abstract class UnibillPurchaseService : StandalonePaymentService {
    /// <summary>
    /// Auth runs right after base Init. The id it receives is not used; the request comes from
    /// GetAuthRequest.
    /// </summary>
    public override void Init(string userid) {
        base.Init(userid);
        Auth(userid);
    }

    public override void Auth(string userID) {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override void Purchase(PurchaseKind type) {
        Unibiller.initiatePurchase(type.ToString(), OnPurchaseComplete, OnPurchaseFailed);
    }

    private void OnPurchaseComplete(string itemId) {
        // Item ids must be exact PurchaseKind names, because Enum.Parse throws on any other id.
        var type = (PurchaseKind)Enum.Parse(typeof(PurchaseKind), itemId);
        var value = Payments.GetItemValue(type);
        // premium_account and no_ads pass 1 as the new value. Other kinds pass the new rubies
        // total, e.g. 40 held + 100 bought gives 140.
        var isRubies = type != PurchaseKind.premium_account && type != PurchaseKind.no_ads;
        Payments.PurchaseMade(type, isRubies ? Wealth.Get(WealthType.RUBIES) + value : 1, value);
    }

    private void OnPurchaseFailed(string itemId) {
        Debug.LogWarning("Purchase failed: " + itemId);
    }

    public override void InviteFriends() {
        Debug.Log("Inviting friends:" + GetPartnerName());
    }

    public override string GetPartnerName() {
        return "GOOGLE";
    }

    public override void OverwriteUserId(string userid) { }

    public override void OnFirstRun() { }

    public override void SyncFriends(string syncData) {
        Debug.Log(GetPartnerName() + ": friends are not synced");
    }

    public override Language GetDefaultLanguage() {
        return Language.English;
    }

    public override string GetClientId() {
        return global::Auth.GetClientUid();
    }

    public override void ParseParams(string userid = "") { }
}
