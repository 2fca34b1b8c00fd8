// Stand-in for the platform sign-in (Google Play Games): the signed-in player comes from settings.
using System;

namespace IdleDefense
{
	/// <summary>
	/// The player named by PLAYER_ID, PLAYER_NAME and PLAYER_EMAIL; signed in when PLAYER_ID is set.
	/// </summary>
	public static class GPlayManager
	{
		public static bool hasUserId { get { return !string.IsNullOrEmpty(userId); } }
		public static string userId { get { return Environment.GetEnvironmentVariable("PLAYER_ID"); } }
		public static string userName { get { return Environment.GetEnvironmentVariable("PLAYER_NAME") ?? string.Empty; } }
		public static string email { get { return Environment.GetEnvironmentVariable("PLAYER_EMAIL") ?? string.Empty; } }
	}
}
