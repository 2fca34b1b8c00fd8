/*
 * Holds on/off flags for sound effects and music, plus the AudioController lists that the
 * controller factories register into. Both flags start off. Turning music on or off mutes or
 * unmutes every music controller at once. The sound flag is checked only when a clip is played.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ralderix
{
public class RSoundManager : MonoBehaviour
{
	private const int MAX_SFX_AT_ONCE = 4;

	private bool mSoundEnable = false;

	private bool mMusicEnable = false;

	private List<AudioController> mSoundControllers = null;
	private List<AudioController> mMusicControllers = null;

	public RSoundManager()
	{
	}

	public RSoundManager setSoundEnable(bool pEnable)
	{
		mSoundEnable = pEnable;

		return this;
	}
	
	public RSoundManager setMusicEnable (bool pEnable)
	{
		mMusicEnable = pEnable;

		if (mMusicControllers != null)
		{
			for (int i = 0, cacheSize = mMusicControllers.Count; i < cacheSize; i++)
			{
				mMusicControllers[i].mute(!pEnable);
			}
		}

		return this;
	}

	public void addSoundController (AudioController pController)
	{
		if (mSoundControllers == null)
		{
			mSoundControllers = new List<AudioController>();
		}
		
		mSoundControllers.Add(pController);
	}
	
	public void addMusicController (AudioController pController)
	{
		if (mMusicControllers == null)
		{
			mMusicControllers = new List<AudioController>();
		}
		
		mMusicControllers.Add(pController);
	}

	public bool isSoundEnable()
	{
		return mSoundEnable;
	}
	
	public bool isMusicEnable()
	{
		return mMusicEnable;
	}

	protected void playAudio(AudioController pController, AudioClip pClip, bool pLoop)
	{
		if (pClip != null)
		{
			// A controller in the music list uses the music flag. Any other controller, including
			// one never registered, uses the sound flag.
			bool enable = (mMusicControllers != null && mMusicControllers.Contains(pController)) ? mMusicEnable : mSoundEnable;

			if (enable)
			{
				pController.playAudio(pClip, pLoop);
			}
		}
	}
}
}
