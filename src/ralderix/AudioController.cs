/*
 * Owns a fixed array of MyAudioSource players under one GameObject and sends each play request to
 * the first player able to take the clip. Instances are made only through the two static
 * factories, which register them with an RSoundManager as a sound or a music controller. The
 * manager uses that registration to choose which enable flag applies. Volume, enable and mute
 * changes go to every player.
 */
using UnityEngine;

namespace ralderix
{
public class AudioController
{
	private MyAudioSource[] mAudioPlayers;

	private AudioController(string pName, GameObject pGo, int pMaxAudioAtOnce)
	{
		mAudioPlayers = new MyAudioSource[pMaxAudioAtOnce];
		
		for (int i = 0; i < pMaxAudioAtOnce; i++)
		{
			// Each player gets its own child object, named with the controller name and its slot
			// number.
			mAudioPlayers[i] = new MyAudioSource(pName + "_" + i, pGo.transform);
		}
	}

	public static AudioController createSoundController(RSoundManager pManager, string pName, GameObject pGo, int pMaxAudioAtOnce)
	{
		AudioController c = new AudioController(pName, pGo, pMaxAudioAtOnce);

		pManager.addSoundController(c);

		return c;
	}

	public static AudioController createMusicController(RSoundManager pManager, string pName, GameObject pGo, int pMaxAudioAtOnce)
	{
		AudioController c = new AudioController(pName, pGo, pMaxAudioAtOnce);

		pManager.addMusicController(c);

		return c;
	}

	public void playAudio(AudioClip pClip, bool pLoop)
	{
		MyAudioSource player = null;

		// Takes the first player that is idle, has no clip, or already holds this clip. If every
		// player is busy with another clip, the request is dropped.
		for (int i = 0; i < mAudioPlayers.Length; i++)
		{
			MyAudioSource source = mAudioPlayers[i];

			if (source.canPlay(pClip))
			{
				player = mAudioPlayers[i];

				break;
			}
		}

		if (player != null)
		{
			player.playAudio(pClip, pLoop);
		}
	}

	internal void enable(bool pValue)
	{
		for (int i = 0; i < mAudioPlayers.Length; i++)
		{
            mAudioPlayers[i].setEnable(pValue);
		}
    }

	public void setVolume(float pVolume)
	{
		for (int i = 0; i < mAudioPlayers.Length; i++)
		{
			mAudioPlayers[i].setMasterVolume(pVolume);
		}
	}
	
	public void setEnable(bool pEnable)
	{
		for (int i = 0; i < mAudioPlayers.Length; i++)
		{
			mAudioPlayers[i].setEnable(pEnable);
		}
	}

	public int getTotalSources()
	{
		return mAudioPlayers.Length;
	}
	
	public MyAudioSource getSourceByIndex(int pIndex)
	{
		return mAudioPlayers[pIndex];
	}

	public void mute(bool pMute)
	{
		for (int i = 0; i < mAudioPlayers.Length; i++)
		{
			mAudioPlayers[i].mute(pMute);
		}
	}
}
}
