using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Plays an animator state by id. The engine stand-in has no animator, so the state is only
	/// kept.
	/// </summary>
	public class CustomUAnimationFX : MonoBehaviour
	{
		private int mStateId;

		public void play(int pStateId)
		{
			mStateId = pStateId;
		}
	}
}
