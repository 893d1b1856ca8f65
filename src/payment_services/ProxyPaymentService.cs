using System;
using UnityEngine;

/// <summary>
/// Stands in front of another payment service and hands every member on to it.
/// </summary>
public abstract class ProxyPaymentService : AbstractPaymentService {
    /// <summary>
    /// Must be assigned before any member below is called, since each one dereferences it without a
    /// check. Init and any member not listed here are not forwarded.
    /// </summary>
    public AbstractPaymentService paymentService;

    /// <summary>
    /// A subclass that overrides one of these stops the forwarding (GooglePlus does so for
    /// GetAuthRequest); calling base brings it back.
    /// </summary>
    public override AuthRequest GetAuthRequest() { return paymentService.GetAuthRequest(); }
    public override void Auth(string userID) { paymentService.Auth(userID); }
    public override void InviteFriends() { paymentService.InviteFriends(); }
    public override string GetPartnerName() { return paymentService.GetPartnerName(); }
    public override void OverwriteUserId(string userid) { paymentService.OverwriteUserId(userid); }
    public override void Purchase(PurchaseKind type) { paymentService.Purchase(type); }
    public override void OnFirstRun() { paymentService.OnFirstRun(); }
    public override void SyncFriends(string syncData) { paymentService.SyncFriends(syncData); }
    public override void OnAuthorized() { paymentService.OnAuthorized(); }
    public override Language GetDefaultLanguage() { return paymentService.GetDefaultLanguage(); }
    public override string GetClientId() { return paymentService.GetClientId(); }
    public override void ParseParams(string userid = "") { paymentService.ParseParams(userid); }
    public override void IncomeTimerEnded(WealthType wealthType) { paymentService.IncomeTimerEnded(wealthType); }
    public override void ReportCampaignCompleted(Campaign campaign) { paymentService.ReportCampaignCompleted(campaign); }
    public override void NotifyWhenLivesFull(bool onlyWhenEmpty) { paymentService.NotifyWhenLivesFull(onlyWhenEmpty); }

    public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime) {
        paymentService.OnWealthChanged(type, newValue, delta, txType, updateTime);
    }
}
