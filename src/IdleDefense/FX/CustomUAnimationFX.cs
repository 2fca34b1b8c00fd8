using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Plays an animator state by id. The engine stand-in has no animator, so playing does
	/// nothing.
	/// </summary>
	public class CustomUAnimationFX : MonoBehaviour
	{
		public void play(int pStateId)
		{
		}
	}
}
