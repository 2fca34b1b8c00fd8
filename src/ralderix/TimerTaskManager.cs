using System.Collections.Generic;

namespace ralderix
{
/// <summary>
/// Runs TimerTasks from RGame.Update with the unscaled frame time.
/// </summary>
public class TimerTaskManager
{
	private List<TimerTask> mTasks = new List<TimerTask>();

	public TimerTaskManager(RGame pGame)
	{
	}

	/// <summary>
	/// Adding a task that is already running does nothing.
	/// </summary>
	public void addTask(TimerTask pTask)
	{
		if (!mTasks.Contains(pTask))
		{
			mTasks.Add(pTask);
		}
	}

	/// <summary>
	/// Goes over a copy, since a finishing task may add tasks.
	/// </summary>
	public void update(float pDeltaTime)
	{
		TimerTask[] wTasks = mTasks.ToArray();

		for (int i = 0; i < wTasks.Length; i++)
		{
			if (wTasks[i].update(pDeltaTime))
			{
				mTasks.Remove(wTasks[i]);
			}
		}
	}
}
}
