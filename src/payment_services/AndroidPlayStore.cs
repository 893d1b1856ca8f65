/*
 * Android store service that signs in through LeaderboardAchievementService and then logs in to
 * the server with a device request built from the signed-in user id. Leaderboards and score
 * publishing depend on that sign-in.
 */
using UnityEngine;


public class AndroidPlayStore : UnibillPurchaseService {
	private string userId;
	#region implemented abstract members of AbstractPaymentService

	public override void Auth (string userID) {
		Debug.Log ("AndroidPlayStore auth");
		// The sign-in result arrives in OnSocialReady, which either starts the server login or
		// releases Auth.
		LeaderboardAchievementService.Init (OnSocialReady);
	}

	public override bool EnabledLeaderboards () {
		return LeaderboardAchievementService.IsAuthenticated ();
	}

	public override void ShowLeaderboard (Campaign campaign, int levelIndex) {
		LeaderboardAchievementService.ShowLeaderboard (
			GooglePlus.GetLeaderboardName (levelIndex, campaign.ToString ())
		);
	}

	public override void CallStreamPublish (ShareObject shareObject, bool automatic) {
		// Only wins publish, as a score for the current level.
		if (shareObject.type != ShareActionTypes.Win) return;
		LeaderboardAchievementService.PublishScore (
			The.level.Campaign.ToString (), The.level.Index, ProgressLogic.GetCurrentScore ());
	}

	#endregion

	public override bool CanLoginWithGoogle () {
		// Offered only while the user is not yet signed in.
		return !LeaderboardAchievementService.IsAuthenticated ();
	}

	private void OnSocialReady (bool success) {
		if (success) {
			userId = LeaderboardAchievementService.GetUserId ();
			StartCoroutine (RequestAuthCoroutine (GetAuthRequest ()));
		} else {
			global::Auth.SetReady ();
		}
	}

	#region implemented abstract members of AbstractPaymentService

	public override AuthRequest GetAuthRequest () {
		// Null when auth is disabled or sign-in has not happened. OnSocialReady sets userId before
		// it calls this.
		if (!global::Auth.IsAuthEnabled ()) return null;
		if (!LeaderboardAchievementService.IsAuthenticated ()) return null;

		return new DeviceAuthRequest (userId, "ANDROID");
	}

	#endregion
}
