// Stand-in for the Steam client and Steamworks.NET: Steam is taken as running, and the achievements
// set are kept in memory; each is printed once, when it is first set.
using System;
using System.Collections.Generic;

public static class SteamManager
{
	public static bool Initialized => true;
}

namespace Steamworks
{
	public static class SteamUserStats
	{
		public static readonly HashSet<string> achievements = new HashSet<string>();

		public static bool SetAchievement(string pchName)
		{
			if (achievements.Add(pchName))
				Console.WriteLine("Achievement: " + pchName);
			return true;
		}

		public static bool StoreStats() => true;
	}
}
