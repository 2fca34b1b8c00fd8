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

	// Counted in double: a float near a day's seconds loses a part of each frame's time.
	private double mRemainSeconds;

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
		return (float)mRemainSeconds;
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

		if (mRemainSeconds > 0)
		{
			return false;
		}

		mRemainSeconds = mRepeat ? mRemainSeconds + mSeconds : 0;

		if (mOnFinished != null)
		{
			mOnFinished();
		}

		return !mRepeat || mCancelled;
	}
}
}
