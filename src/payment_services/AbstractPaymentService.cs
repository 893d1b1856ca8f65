/*
 * Base Unity component for platform payment and social services. Subclasses supply authentication,
 * purchases and partner details through the abstract members. The shared code builds the ruby pack
 * lists from the partner price config, runs the server login coroutine with its error handling and
 * retries, and wires share buttons and share links. Init must run before the pack lists are read,
 * or they stay null. A subclass starts RequestAuthCoroutine with its own GetAuthRequest, and the
 * coroutine calls OnAuthorized once a login token arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractPaymentService : MonoBehaviour {
    internal string playerName = string.Empty;
    /// <summary>
    /// Filled by InitRubiesForSell and null until Init runs. It holds only packs whose price entry
    /// is not hidden, while allRubies also keeps the hidden ones.
    /// </summary>
    private PurchaseKind[] rubiesForSell;
    private PurchaseKind[] allRubies;

    public abstract AuthRequest GetAuthRequest();
    public abstract void Auth(string userID);

    public abstract void InviteFriends();

    /// <summary>
    /// Get prefix for some social network like FB, VK, OK
    /// </summary>
    /// <returns></returns>
    public abstract string GetPartnerName();
    public abstract void OverwriteUserId(string userid);
    public abstract void Purchase(PurchaseKind type);
    public abstract void OnFirstRun();
    public abstract void SyncFriends(string syncData);
    public abstract void OnAuthorized();
    public abstract Language GetDefaultLanguage();
    public abstract string GetClientId();
    public abstract void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime);
    public abstract void ParseParams(string userid = "");
    public abstract void IncomeTimerEnded(WealthType wealthType);

    public virtual void Init(string userid) {
        InitRubiesForSell();
    }

    /// <summary>
    /// Walks every price entry of the current partner config and skips no_ads and premium_account.
    /// For example, with entries for no_ads and two packs, one of them hidden, allRubies gets both
    /// packs and rubiesForSell gets only the visible one. The order follows the dictionary's
    /// enumeration.
    /// </summary>
    internal void InitRubiesForSell() {
        List<PurchaseKind> enabled = new List<PurchaseKind>();
        List<PurchaseKind> all = new List<PurchaseKind>();

        foreach (KeyValuePair<PurchaseKind, ItemPrice> kvp in PartnerSetup.currentPartnerConfig.prices) {
            if (kvp.Key != PurchaseKind.no_ads && kvp.Key != PurchaseKind.premium_account) {
                all.Add(kvp.Key);
                if (!kvp.Value.hidden) enabled.Add(kvp.Key);
            }
        }
        rubiesForSell = enabled.ToArray();
        allRubies = all.ToArray();
    }

    public virtual string GetPartnerUrl() {
        var packName = string.Empty;

        if (LanguageConfig.CurrentLanguage == Language.English) {
            packName = "id=" + The.config.bundleID;
        } else
            packName = "id=" + The.config.bundleID;

		return "https://play.google.com/store/apps/details?" + packName;
    }

    /// <summary>
    /// Logs in to the server with the given request. When a token decodes, it stores the auth and
    /// login data and calls OnAuthorized. An ErrorException that RequestAuthCoroutineCheckError
    /// treats as final ends the coroutine; any other failure drops into an endless retry loop.
    /// </summary>
    public IEnumerator RequestAuthCoroutine(AuthRequest request) {
        yield return new WaitForSeconds(0.1f);

        // A null result means there is nothing to send, so Auth is marked ready and the coroutine
        // stops.
        var authWWW = WWWRequestEncoder.EncodeRequestWWWPost(request);
        

        if (authWWW == null) {
            global::Auth.SetReady();
            yield break;
        }

        var startTime = Time.time;
        yield return StartCoroutine(authWWW.www.WaitForResponse());
        var finishTime = Time.time - startTime;

        LoginToken loginToken = null;

        try {
            // A transport error is rethrown as a plain Exception, so it lands in the second catch
            // and not on the ErrorException path.
            if (authWWW.www.exception != null) {
                throw new Exception("Connection problems: " + authWWW.www.exception);
            }
            loginToken = WWWRequestEncoder.DecodeResponse(authWWW, LoginToken.Deserialize);
            Debug.LogWarning(Time.time + ": (" + finishTime + ") loginToken: " + loginToken + ". DeviceID: " + GlobalSetup.deviceID);
        } catch (ErrorException exception) {
            Debug.LogWarning(Time.time + ": Error" + exception);
            StatisticCollector.Error(LogType.Error, exception.error, "RequestAuthCoroutine", true);

            // Only "Signature is wrong" returns false here. That case marks Auth ready and goes on
            // to the retry loop below with loginToken still null.
            if (RequestAuthCoroutineCheckError(request, exception)) {
                yield break;
            }
            global::Auth.SetReady();
        } catch (Exception exception) {
            Debug.LogError("Error while connecting:" + exception);
            // Failures other than server errors also end up in the retry loop below.
            HTTP.Request.wwwGlobalFallback = false;
        }

        if (loginToken != null) {
            global::Auth.currentAuth = new AuthData(loginToken.loginToken);
            global::Auth.loginData = new LoginData(loginToken);
            // The flag was set by an earlier run of RequestAuthCoroutineCheckError after
            // LoginCredentialsWrong. A later successful login then reports the failed login once
            // and clears the flag instead of signalling success; OnAuthorized runs either way.
            if (loginCredentialsWrong) {
                loginCredentialsWrong = false;
                IntegrationCallbacks.OnLoginFailed("LoginCredentialsWrong");
            }
            else {
                Integration.OnAuthorizationSuccessSaveReady();
            }
			OnAuthorized();
        } else {
            // Without connectivity, Auth is released at once so the game is not blocked while
            // retries go on.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                global::Auth.SetReady();
            }
            yield return new WaitForSeconds(1f);
            // Retries every 60 seconds until a token decodes, swallowing server errors and calling
            // Auth.SetReady after each failed attempt. Success here calls OnAuthorized without the
            // loginCredentialsWrong check.
            while (true) {
                authWWW = WWWRequestEncoder.EncodeRequestWWWPost(request);
                yield return StartCoroutine(authWWW.www.WaitForResponse());
                if (authWWW.www.exception == null) {
                    try {
                        loginToken = WWWRequestEncoder.DecodeResponse(authWWW, LoginToken.Deserialize);
                    } catch (ErrorException) {
                    }
                    if (loginToken != null) {
                        global::Auth.currentAuth = new AuthData(loginToken.loginToken);
                        global::Auth.loginData = new LoginData(loginToken);
                        OnAuthorized();
                        yield break;
                    }
                }
        		global::Auth.SetReady();
                yield return new WaitForSeconds(60);
            }
        }
    }

    /// <summary>
    /// Set only for the LoginCredentialsWrong error and consumed by the next successful token in
    /// RequestAuthCoroutine.
    /// </summary>
    bool loginCredentialsWrong;

    /// <summary>
	/// Проверка кода ошибки при входе.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="exception"></param>
    /// <returns>Прервать?</returns>
    private bool RequestAuthCoroutineCheckError(AuthRequest request, ErrorException exception) {
        // Returns true when RequestAuthCoroutine must stop without retrying. Device-limit and
        // authentication errors report a connection failure. Bad arguments or credentials wipe the
        // saved login and the request's email and password, so they are not resent, and then
        // report a login failure. Unknown errors report a connection failure and stop. Only the
        // signature error returns false: it turns off the global WWW fallback and leaves the
        // caller to retry.
        switch (exception.error) {
            // Ошибки прерывающие вход в игру
            case "TooManyDevices":
            case "AuthenticationException":
                IntegrationCallbacks.OnConnectionFailed(exception.error);
                global::Auth.SetReady();
                return true;

            // Ошибки при которых отправляется форма входа
            case "InvalidArguments":
            case "LoginCredentialsWrong":
                PlayerPrefs.DeleteKey("login");
                PlayerPrefs.DeleteKey("password");
                request.email = string.Empty;
                request.password = string.Empty;
                IntegrationCallbacks.OnLoginFailed(exception.error);
                if (exception.error == "LoginCredentialsWrong") loginCredentialsWrong = true;
                return true;

            // Неправильная подпись кода входа
            case "Signature is wrong":
                HTTP.Request.wwwGlobalFallback = false;
                IntegrationCallbacks.OnConnectionFailed(exception.error);
                break;

            // Любая другая ошибка
            default:
                IntegrationCallbacks.OnConnectionFailed(exception.error);
                global::Auth.SetReady();
                return true;
        }

        return false;
    }

    public virtual void NotifyWhenLivesFull(bool onlyWhenEmpty) { }

    public virtual void ShowLeaderboard(Campaign campaign, int levelIndex) {
        // The key joins "LEAD_", the upper-cased campaign name and the level index, so a campaign
        // named Main at level 3 gives LEAD_MAIN3. The base version only logs it.
        var leaderBoardKey = "LEAD_" + campaign.ToString().ToUpper() + levelIndex;
        Debug.Log("Abstract payment service! Leaderboard " + leaderBoardKey + string.Empty);
    }

    public virtual void FetchFriendScores(string uid, Campaign campaign, int levelIndex,
            Action<FriendScores> scoreCallback) { }

    public virtual int FetchFriendScores(string uid, Campaign campaign, int levelIndex) { return 0; }

    public virtual string GetClientIdToDisplay() {
        return GetClientId();
    }
        
    public string GetClientName() {
        return playerName;
    }

    public virtual string GetItemPrice(PurchaseKind type) {
        // Inserts the numeric price from Payments into the localized item template.
        return string.Format(Localization.Get("msa_item_name_template"), Payments.GetItemPriceFloat(type));
    }
    #region Helpers

    public virtual bool IsFriendsSupported() {
        return PartnerSetup.currentPartnerConfig.isFriendsSupported;
    }

    public virtual void ReportCampaignCompleted(Campaign campaign) { }
    #endregion

    public PurchaseKind[] ListAvailableForSellRubiesPacks() {
        return rubiesForSell;
    }

    public PurchaseKind[] GetAllRubiesPacks() {
        return allRubies;
    }
    #region Config from partner setup
    /// <summary>
    /// Returns a shorter timeout when the device reports no network, so an offline login gives up
    /// sooner.
    /// </summary>
    public virtual float GetAuthTimeout() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return 1f;
        }
        return 8f;
    }

    public virtual bool CanLoginWithFacebook() {
        return PartnerSetup.currentPartnerConfig.canLoginWithFb;
    }

    public virtual bool CanLoginWithOk() {
        return PartnerSetup.currentPartnerConfig.canLoginWithOk;
    }

    public virtual bool CanLoginWithGoogle() {
        return PartnerSetup.currentPartnerConfig.canLoginWithGoogle;
    }

    public virtual bool CanShare() {
        return PartnerSetup.currentPartnerConfig.canShare;
    }

    public virtual bool AutoShare() {
        return PartnerSetup.currentPartnerConfig.autoShare;
    }

    /// <summary>
    /// Calls stream publish.
    /// </summary>
    /// <param name="shareObject">Share object.</param>
    /// <param name="automatic">If set to <c>true</c>, then player already pressed "share" button. Otherwise it's auto-sharing</param>
    public virtual void CallStreamPublish(ShareObject shareObject, bool automatic) {
        // Builds a Facebook sharer link from the share object's title, message and image plus the
        // store URL. Each newline becomes " \r\n" before URL-escaping, and the automatic flag is
        // not used here.
        var imageUrl = shareObject.imageUrl;
        var packUrl = GetPartnerUrl();
        var message = WWW.EscapeURL(shareObject.message.Replace("\n", " \r\n"));
        var title = WWW.EscapeURL(shareObject.title.Replace("\n", " \r\n"));
        imageUrl = WWW.EscapeURL(imageUrl);
        packUrl = WWW.EscapeURL(packUrl);
        var link = "http://www.facebook.com/sharer.php?m2w&s=100&" +
            "p[title]=" + title + "&" +
            "p[summary]=" + message + "&" +
            "p[url]=" + packUrl + "&" +
            "p[images][0]=" + imageUrl;

        Utils.OpenUrl(link, 723, 325, false);
    }

    public void CallStreamPublish() {
        // Shares only the escaped store URL.
        var link = "http://www.facebook.com/sharer.php?u=" + WWW.EscapeURL(GetPartnerUrl());
        Utils.OpenUrl(link, 723, 325, false);
    }

	
    public virtual void ProcessGift(GiftResponse giftResponse)
    { 
    }
    public virtual bool EnabledLeaderboards()
    {
        return PartnerSetup.currentPartnerConfig.enabledLeaderboards;
    }
    #endregion
	#region choose share button



	/// <summary>
	/// Each network-specific button that is passed in is hidden but still wired to shareAction. The
	/// default button is shown only when CanShare is true. defaultShareButton is dereferenced
	/// without a null check, so it must be supplied.
	/// </summary>
	public virtual void ChooseShareButton(EventDelegate.Callback shareAction, UIButton defaultShareButton,
	                             UIButton facebookShareButton, UIButton okShareButton, UIButton googleShareButton,
	                             UIButton vkShareButton)
	{
		if (facebookShareButton != null) {
			NGUITools.SetActive(facebookShareButton.gameObject, false);
			EventDelegate.Set(facebookShareButton.onClick, shareAction);
		} 

		if (okShareButton != null) {
			NGUITools.SetActive(okShareButton.gameObject, false);
			EventDelegate.Set(okShareButton.onClick, shareAction);
		}

		if (googleShareButton != null) {
			NGUITools.SetActive(googleShareButton.gameObject, false);
			EventDelegate.Set(googleShareButton.onClick, shareAction);
		}

		if (vkShareButton != null) {
			NGUITools.SetActive(vkShareButton.gameObject, false);
			EventDelegate.Set(vkShareButton.onClick, shareAction);
		}
		
		NGUITools.SetActive(defaultShareButton.gameObject, CanShare());
		EventDelegate.Set(defaultShareButton.onClick, shareAction);
	}

	#endregion
}
