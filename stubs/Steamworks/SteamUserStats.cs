// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): keeps the achievements set in memory; reaches no service.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		static readonly HashSet<string> achieved = new HashSet<string>();

		static SteamUserStats()
		{
			// A fresh engine forgets the achievements.
			StandIn.Engine.Resetting += achieved.Clear;
		}

		/// <summary>Stand-in only: the names of the achievements set so far.</summary>
		public static IReadOnlyCollection<string> Achievements
		{
			get { return achieved; }
		}

		public static bool SetAchievement(string pchName)
		{
			achieved.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
