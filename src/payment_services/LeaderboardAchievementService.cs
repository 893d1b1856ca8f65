using System;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Google Play's sign-in and leaderboards.
/// </summary>
public static class LeaderboardAchievementService {
    /// <summary>
    /// Activate comes first so that Social.localUser is backed by Play Games. onReady receives
    /// whether sign-in succeeded.
    /// </summary>
    public static void Init(Action<bool> onReady) {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(onReady);
    }

    public static bool IsAuthenticated() {
        return Social.localUser.authenticated;
    }

    public static string GetUserId() {
        return Social.localUser.id;
    }

    public static void ShowLeaderboard(string leaderboard) {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboard);
    }

    /// <summary>
    /// An unmapped key is reported under "LEAD_" + campaign + index, as built by
    /// GooglePlus.GetLeaderboardName.
    /// </summary>
    public static void PublishScore(string campaign, int index, long score) {
        var leaderboard = GooglePlus.GetLeaderboardName(index, campaign);
        Social.ReportScore(score, leaderboard, success => Debug.Log("Score " + score + " to " + leaderboard + ": " + success));
    }
}
