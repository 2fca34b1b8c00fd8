using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The game's sound clips, one per KEY. The scene fills mClips in KEY order.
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

		[SerializeField] AudioClip[] mClips;

		void Awake()
		{
			instance = this;
		}

		public AudioClip getClip(KEY pKey)
		{
			int index = (int)pKey;
			return (mClips != null && index < mClips.Length) ? mClips[index] : null;
		}
	}
}
