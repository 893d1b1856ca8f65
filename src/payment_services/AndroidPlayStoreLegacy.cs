/*
 * Android store service whose server login uses the device's unique identifier, or sends no
 * request when auth is disabled.
 */
using UnityEngine;

public class AndroidPlayStoreLegacy : UnibillPurchaseService {
    #region implemented abstract members of AbstractPaymentService

    public override AuthRequest GetAuthRequest()
    {
        if (!global::Auth.IsAuthEnabled()) return null;
        return new DeviceAuthRequest(SystemInfo.deviceUniqueIdentifier, "ANDROID");
    }

#endregion
}
