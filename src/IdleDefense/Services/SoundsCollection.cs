using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The game's sound clips, one per KEY. The scene fills clips in KEY order.
	/// </summary>
	public class SoundsCollection : MonoBehaviour
	{
		public enum KEY
		{
			upgrade_bar_run,
			card_offer_bought,
			card_rank_up
		}

		public static SoundsCollection instance;

		public AudioClip[] clips;

		void Awake()
		{
			instance = this;
		}

		public AudioClip getClip(KEY pKey)
		{
			int index = (int)pKey;
			return (clips != null && index < clips.Length) ? clips[index] : null;
		}
	}
}
