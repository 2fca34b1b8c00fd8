namespace ralderix
{
/// <summary>
/// Base of every event raised through RGame. Listeners subscribe to the exact subclass.
/// </summary>
public class GameEvent
{
}
}
