/*
 * A process-wide singleton MonoBehaviour that creates and hosts the time manager, event dispatcher
 * and timer task manager on a GameObject kept across scene loads. newInstance must be called
 * before use; until then getInstance returns null and the static event helpers do nothing. Each
 * frame it advances timer tasks, passes focus changes to the time manager, and clears all
 * listeners when destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ralderix
{
public class RGame : MonoBehaviour
{
	private static RGame mInstance;

	private TimeManager mTimeManager = null;

	private EventDispatcher mEventDispatcher = null;

	private TimerTaskManager mTimerTaskManager = null;
	
	public RGame ()
	{
	}

	public static RGame newInstance()
	{
		// Only the first call creates the object; later calls return the same one.
		if (mInstance == null)
		{
			mInstance = new GameObject ("RGame").AddComponent<RGame>();
			// init runs right after AddComponent, so the managers exist before the first Update.
			mInstance.init ();

			DontDestroyOnLoad (mInstance.gameObject);
		}

		return mInstance;
	}

	public static RGame getInstance()
	{
		return mInstance;
	}

	public TimeManager getTimeManager()
	{
		return mTimeManager;
	}
	
	public EventDispatcher getEventDispatcher()
	{
		return mEventDispatcher;
	}

	public TimerTaskManager getTimerTaskManager()
	{
		return mTimerTaskManager;
	}

	public static void addListener<T>(EventDispatcher.EventDelegate<T> pEvent) where T : GameEvent
	{
		if (getInstance() != null)
		{
			getInstance().getEventDispatcher().addListener<T>(pEvent);
		}
	}

	public static void removeListener<T>(EventDispatcher.EventDelegate<T> pEvent) where T : GameEvent
	{
		if (getInstance() != null)
		{
			getInstance().getEventDispatcher().removeListener<T>(pEvent);
		}
	}

	public static void raiseEvent(GameEvent pEvent)
	{
		if (getInstance() != null)
		{
			getInstance().getEventDispatcher().raise(pEvent);
		}
	}
	
	private void OnDestroy()
	{
		mEventDispatcher.clearAll();
	}
	
	private void Update()
	{
		// Unscaled, so timer tasks keep running while Time.timeScale is 0.
		float deltaTime = Time.unscaledDeltaTime;

		mTimerTaskManager.update(deltaTime);
	}

	private void OnApplicationFocus(bool focus)
	{
		mTimeManager.onApplicationFocus(focus);
	}
	
	private void init()
	{
		Application.targetFrameRate = 60;
		
		mTimeManager = new TimeManager(this);

		mEventDispatcher = new EventDispatcher();

		mTimerTaskManager = new TimerTaskManager(this);
	}

	public void startCoroutine(IEnumerator pIEnumerator)
	{
		StartCoroutine(pIEnumerator);
	}
	
}
}
