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

	public void removeTask(TimerTask pTask)
	{
		mTasks.Remove(pTask);
	}

	/// <summary>
	/// Goes over a copy, since a finishing task may add or remove tasks. A task removed by an
	/// earlier one in the same update is skipped.
	/// </summary>
	public void update(float pDeltaTime)
	{
		TimerTask[] wTasks = mTasks.ToArray();

		for (int i = 0; i < wTasks.Length; i++)
		{
			if (mTasks.Contains(wTasks[i]) && wTasks[i].update(pDeltaTime))
			{
				mTasks.Remove(wTasks[i]);
			}
		}
	}
}
}
