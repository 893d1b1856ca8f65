// Stand-in for the Unity engine (the host program): Social, a plain sign-in stand-in that signs in
// a local user and keeps the reported scores in memory, a list for each leaderboard.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public string id = string.Empty;
		public bool authenticated;

		// Signs the device's user in; set refuse to answer as a sign-in that failed.
		public bool refuse;

		public void Authenticate(Action<bool> callback)
		{
			authenticated = !refuse;
			id = authenticated ? "g" + SystemInfo.deviceUniqueIdentifier : string.Empty;
			Debug.Log("Social: sign-in " + (authenticated ? "of " + id : "failed"));
			callback(authenticated);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static readonly SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
		public static readonly Dictionary<string, List<long>> leaderboards = new Dictionary<string, List<long>>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (localUser.authenticated)
			{
				if (!leaderboards.ContainsKey(board)) leaderboards[board] = new List<long>();
				leaderboards[board].Add(score);
			}
			callback(localUser.authenticated);
		}

		public static void ShowLeaderboardUI(string board)
		{
			leaderboards.TryGetValue(board, out var scores);
			Debug.Log("Leaderboard " + board + ": " + string.Join(", ", scores ?? new List<long>()));
		}
	}
}
