using System;
using UnityEngine;

/// <summary>
/// A payment service without a store of its own.
/// </summary>
public abstract class StandalonePaymentService : AbstractPaymentService {
    /// <summary>
    /// These three only log, so here authorization, wealth changes and income timers have no effect
    /// beyond the output.
    /// </summary>
    public override void OnAuthorized() {
        Debug.Log(GetPartnerName() + ": authorized as " + global::Auth.GetClientUid());
    }

    public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime) {
        Debug.Log(GetPartnerName() + ": " + type + " = " + newValue + " (" + delta + ", " + txType + ")");
    }

    public override void IncomeTimerEnded(WealthType wealthType) {
        Debug.Log(GetPartnerName() + ": income timer ended for " + wealthType);
    }
}
