namespace IdleDefense.Server
{
	/// <summary>
	/// One reward of the world-boss event; the field names are the server's JSON keys.
	/// </summary>
	[System.Serializable]
	public class WBReward
	{
		public int reward_type;
		public float reward_amount;
		public int reward_id;
		public int id_reward_group;
	}
}
