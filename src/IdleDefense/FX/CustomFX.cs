namespace IdleDefense
{
	/// <summary>
	/// Named by StorePanel.customFX, which nothing assigns or reads.
	/// </summary>
	public class CustomFX
	{
	}
}
