using System;

namespace ralderix
{
/// <summary>
/// A countdown run by TimerTaskManager. When it reaches zero it calls its callback; a repeating
/// task then starts its countdown again, any other task is done.
/// </summary>
public class TimerTask
{
	private float mSeconds;

	private float mRemainSeconds;

	private Action mOnFinished;

	private bool mRepeat;

	private bool mCancelled;

	public TimerTask(float pSeconds, Action pOnFinished, bool pRepeat = false)
	{
		mSeconds = pSeconds;
		mRemainSeconds = pSeconds;
		mOnFinished = pOnFinished;
		mRepeat = pRepeat;
	}

	public float getRemainSeconds()
	{
		return mRemainSeconds;
	}

	public void setRemainSeconds(float pSeconds)
	{
		mRemainSeconds = pSeconds;
	}

	/// <summary>
	/// The manager drops a cancelled task on its next update without calling it.
	/// </summary>
	public void cancel()
	{
		mCancelled = true;
	}

	/// <summary>
	/// Counts down and fires when due. Returns true once the task is over. The overshoot is kept, so
	/// a repeating task does not drift.
	/// </summary>
	internal bool update(float pDeltaTime)
	{
		if (mCancelled)
		{
			return true;
		}

		mRemainSeconds -= pDeltaTime;

		if (mRemainSeconds > 0f)
		{
			return false;
		}

		mRemainSeconds = mRepeat ? mRemainSeconds + mSeconds : 0f;

		if (mOnFinished != null)
		{
			mOnFinished();
		}

		return !mRepeat || mCancelled;
	}
}
}
