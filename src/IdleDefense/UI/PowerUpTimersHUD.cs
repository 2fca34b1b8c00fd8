using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The HUD row of running power-up timers, one child per timer. The slice only stocks
	/// power-ups and never starts one, so setUp leaves the row empty.
	/// </summary>
	public class PowerUpTimersHUD : MonoBehaviour
	{
		public void setUp()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).SetActive(false);
			}
		}
	}
}
