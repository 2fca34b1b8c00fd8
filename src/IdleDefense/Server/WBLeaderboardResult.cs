namespace IdleDefense.Server
{
	/// <summary>
	/// One leaderboard row of the world-boss event; the field names are the server's JSON keys.
	/// </summary>
	[System.Serializable]
	public class WBLeaderboardResult
	{
		public int rank;
		public string displayName;
		public double score_readable;
		public int score_pow;
		// Reward tier 1-9 the rank falls in (0 without a score).
		public int id_reward_group;
	}
}
