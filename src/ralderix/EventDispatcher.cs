using System;
using System.Collections.Generic;

namespace ralderix
{
/// <summary>
/// Sends each event to the listeners of its exact type.
/// </summary>
public class EventDispatcher
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	/// <summary>
	/// One multicast delegate per event type. Delegates are immutable, so a raise goes over the
	/// listeners of that moment even when a handler adds or removes one.
	/// </summary>
	private Dictionary<Type, Delegate> mListeners = new Dictionary<Type, Delegate>();

	private Dictionary<Type, Action<Delegate, GameEvent>> mInvokers = new Dictionary<Type, Action<Delegate, GameEvent>>();

	public EventDispatcher()
	{
	}

	public void addListener<T>(EventDelegate<T> pListener) where T : GameEvent
	{
		Delegate wCurrent;
		mListeners.TryGetValue(typeof(T), out wCurrent);
		mListeners[typeof(T)] = Delegate.Combine(wCurrent, pListener);
		mInvokers[typeof(T)] = (pDelegate, pEvent) => ((EventDelegate<T>)pDelegate)((T)pEvent);
	}

	/// <summary>
	/// Matches by delegate equality, so a method group rebuilt by the caller removes its earlier
	/// subscription.
	/// </summary>
	public void removeListener<T>(EventDelegate<T> pListener) where T : GameEvent
	{
		Delegate wCurrent;
		if (mListeners.TryGetValue(typeof(T), out wCurrent))
		{
			mListeners[typeof(T)] = Delegate.Remove(wCurrent, pListener);
		}
	}

	public void raise(GameEvent pEvent)
	{
		Delegate wListeners;
		if (pEvent != null && mListeners.TryGetValue(pEvent.GetType(), out wListeners) && wListeners != null)
		{
			mInvokers[pEvent.GetType()](wListeners, pEvent);
		}
	}

	public void clearAll()
	{
		mListeners.Clear();
	}
}
}
