#if UNITY_ANDROID
using UnityEngine;
using Boomlagoon.JSON;
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
#endif
using System.Collections.Generic;
using System.Linq;

class GooglePlus : ProxyPaymentService
{
#if UNITY_ANDROID
    protected bool SocialPlatformActivated, SocialPlatformAuthenticated;
    public Progress localProgress;
    public string localHash;
    private string uid;

    /// <summary>
    /// Static leaderbords mapping. Keyes as in config File. Values - as in Google Play
    /// </summary>
    public static Dictionary<string, string> leaderboardsMap = new Dictionary<string, string>();

    public override float GetAuthTimeout() {
        return 30f;
    }

    public override void Auth(string userID) {
    }

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(uid, "ANDROID");
    }
    
    public override string GetClientIdToDisplay() {
        return uid;
    }

	public override void Init(string userid)
	{
		base.Init(userid);
		if (!SocialPlatformActivated)
		{
			PlayGamesPlatform.Activate();
			SocialPlatformActivated = true;
			if (!SocialPlatformAuthenticated)
			{
				Debug.Log ("Google play platform activated");
				Social.localUser.Authenticate(OnCallback);
			}
		}
	}

	void OnCallback(bool success)
	{
		if (success)
			AuthorizationSuccess();
		else
			AuthorizationFailed();
	}
	
	
	/// <summary>
	/// Authorization failed
	/// </summary>
	void AuthorizationFailed(string details = "")
	{
		Debug.Log("Google play platform authentication failed with error: " + details);
		
		The.paymentService = paymentService; // Restore Payment Service, even if not successful
		UnityEngine.Object.Destroy(this);
		IntegrationCallbacks.SyncAllLoginButtons();
	}
	
	/// <summary>
	/// Authorization success
	/// </summary>
	
	void AuthorizationSuccess()
	{
		string userId = Social.localUser.id;
        Debug.Log("Google play platform authenticated, user: " + userId);
		
		SocialPlatformAuthenticated = true;
		
		uid = userId;
		var authRequest = GetAuthRequest();
		
		StartCoroutine(RequestAuthCoroutine(authRequest));
		
		//save authorization
		var authInfo = new AuthorizationInfo(userId, "GOOGLE");
		SetAuthorizationInfo(authInfo.Serialize());
	}

    public override bool EnabledLeaderboards()
    {
        return true;
    }

    public override bool AutoShare()
    {
        return true;
    }

    public override bool CanShare()
    {
        return false;
    }

    public override void InviteFriends() {
        Debug.Log("Inviting friends:" + GetPartnerName());
        base.InviteFriends();
    }

    public override void ReportCampaignCompleted(Campaign campaign) {
        base.ReportCampaignCompleted(campaign);
    }
    public override void NotifyWhenLivesFull(bool onlyWhenEmpty){
        base.NotifyWhenLivesFull(onlyWhenEmpty);
    }

    public override void OnAuthorized()
    {
        base.OnAuthorized();
        
        //authorized now. If it isn't saved before, save authorization for the next time
		if (!HasBeenLoggedIn())
		{
			var authInfo = new AuthorizationInfo(uid, "GOOGLE");
			SetAuthorizationInfo(authInfo.Serialize());
		}

    }

    public override void ShowLeaderboard(Campaign campaign, int levelIndex) {
		
		// Google play services. Показываем лидерборд
		PlayGamesPlatform.Instance.ShowLeaderboardUI(GetLeaderboardName(levelIndex, campaign.ToString()));
    }

    public override void FetchFriendScores(string uid, Campaign campaign, int levelIndex,
                                           Action<FriendScores> scoreCallback) {
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic)
    {
        switch (shareObject.type)
        {
            case ShareActionTypes.BonusDaily:
            case ShareActionTypes.BonusReferral:
            case ShareActionTypes.BonusPerDay:
            case ShareActionTypes.BonusOneTime:
            case ShareActionTypes.BonusVip:
            case ShareActionTypes.CollectArtifact:
            case ShareActionTypes.UnlockMonster:
            case ShareActionTypes.UnlockSpell:
            case ShareActionTypes.UnlockBuilding:
            case ShareActionTypes.UpgradeMonster:
            case ShareActionTypes.UpgradeSpell:
            case ShareActionTypes.UpgradeBuilding:
            case ShareActionTypes.LevelUp:
                break;
            case ShareActionTypes.Win:
                // if we have finished the level
                Debug.Log("Google play Score upload: leaderboard: " + GetLeaderboardName(The.level.Index, The.level.Campaign.ToString()) + " level:" + The.level.Index + " scores: " + ProgressLogic.GetCurrentScore());
                Social.ReportScore(ProgressLogic.GetCurrentScore(), GetLeaderboardName(The.level.Index, The.level.Campaign.ToString()),
                    success => { });
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static string GetLeaderboardName(int index, string campaign) {
        var leaderBoardKey = "LEAD_" + campaign + index;
        string mapped;
        if (leaderboardsMap.TryGetValue(leaderBoardKey.ToUpper(), out mapped)) {
            Debug.Log("Leaderboard " + leaderBoardKey + " found:" + mapped);
            return mapped;
        }
        Debug.Log("Leaderboard for campaign '" + campaign + "' not found");
        return leaderBoardKey;
    }
 
    protected void SetAuthorizationInfo(string data)
	{
		PlayerPrefs.SetString("auth_info", data);
		PlayerPrefs.Save();
	}
	protected string GetAuthorizationInfo()
	{
		return PlayerPrefs.GetString("auth_info");
	}
 
	protected bool HasBeenLoggedIn()
	{
		string data = GetAuthorizationInfo();
        return !String.IsNullOrEmpty(data);
	}

    public override bool CanLoginWithFacebook() {
        return false;
    }

    public override bool CanLoginWithOk() {
        return false;
    }
    
    public override bool CanLoginWithGoogle() {
        return false; // отключаем, т.к. авторизуемся через GooglePlayGames.PlayGamesPlatform.Activate ();
    }
#endif
}
