// Stand-in for the maker's helpers: ads and rate-us prompts (ZenmerexHelper) and analytics
// (StatisticCollector). They only log what they were asked.
using UnityEngine;

public static class ZenmerexHelper
{
	public static void CheckRate() { Debug.Log("Zenmerex: rate-us prompt checked"); }
	public static void CheckNoAds() { Debug.Log("Zenmerex: ads checked"); }
}

public static class StatisticCollector
{
	public static void Error(LogType type, string error, string where, bool send)
	{
		Debug.Log("Statistics: " + type + " " + error + " in " + where);
	}
}
