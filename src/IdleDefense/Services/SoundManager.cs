using UnityEngine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// The game's sound manager: ralderix's RSoundManager with one pool of sources for UI effects.
	/// Sound starts off, as in RSoundManager; the settings turn it on with setSoundEnable.
	/// </summary>
	public class SoundManager : RSoundManager
	{
		private const int MAX_UI_SFX_AT_ONCE = 4;

		public static SoundManager instance;

		private AudioController mUIController;

		void Awake()
		{
			instance = this;
			mUIController = AudioController.createSoundController(this, "ui_sfx", gameObject, MAX_UI_SFX_AT_ONCE);
		}

		public static void PlayUISFX(SoundsCollection.KEY pKey)
		{
			if (instance != null && SoundsCollection.instance != null)
				instance.playAudio(instance.mUIController, SoundsCollection.instance.getClip(pKey), false);
		}
	}
}
