using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The HUD row of running power-up timers. The slice only stocks power-ups and never starts
	/// one, so setUp has nothing to show.
	/// </summary>
	public class PowerUpTimersHUD : MonoBehaviour
	{
		public void setUp()
		{
		}
	}
}
