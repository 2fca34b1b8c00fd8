namespace IdleDefense
{
	/// <summary>
	/// A world-boss event as the server describes it; the field names are its JSON keys.
	/// </summary>
	[System.Serializable]
	public class WBEventDefinition
	{
		public int id_event;
	}
}
