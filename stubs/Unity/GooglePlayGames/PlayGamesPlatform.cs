// Stand-in for Google Play Games (sign-in and leaderboards), over the Social stand-in.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

		public static void Activate() { Debug.Log("PlayGamesPlatform activated"); }

		public void ShowLeaderboardUI(string board) { Social.ShowLeaderboardUI(board); }
	}
}
