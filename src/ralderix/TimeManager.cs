namespace ralderix
{
/// <summary>
/// RGame's time service. It is told of focus changes; nothing in the game reads time from it yet.
/// </summary>
public class TimeManager
{
	public TimeManager(RGame pGame)
	{
	}

	public void onApplicationFocus(bool pFocus)
	{
	}
}
}
