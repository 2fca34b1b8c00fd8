/*
 * Wraps one AudioSource on its own child GameObject. It keeps a master volume and a per-source
 * volume, and applies their product to the source. It says whether it can take a new clip, plays
 * looping clips through the source's clip and plays the others through PlayOneShot.
 */
using UnityEngine;

namespace ralderix
{
public class MyAudioSource
{
	private AudioSource mSource;

	private float mMasterVolume;
	private float mVolume;

	public MyAudioSource (string pName, Transform pTransform)
	{
		GameObject go = new GameObject(pName);
		go.transform.SetParent(pTransform);
		mSource = go.AddComponent<AudioSource>();
		mSource.playOnAwake = false;

		mMasterVolume = 1.0f;
		mVolume = 1.0f;
    }

	public void setMasterVolume(float pVolume)
	{
		mMasterVolume = pVolume;
		// Reapplies the stored volume so the product updates. With master 0.5 and volume 0.8 the
		// source gets 0.4.
		setVolume(mVolume);
	}

	public void setVolume(float pVolume)
	{
		mVolume = pVolume;
		mSource.volume = mVolume * mMasterVolume;
    }

	public float getVolume()
	{
		return mVolume;
	}
	
	public void setEnable(bool pEnable)
	{
		mSource.enabled = pEnable;
	}

	public bool canPlay(AudioClip pClip)
	{
		// Free when idle, empty, or already set to the same clip, so a repeated clip reuses its
		// own player.
		bool valid = !mSource.isPlaying || mSource.clip == null || mSource.clip == pClip; 

		return valid;
	}

	public void playAudio(AudioClip pClip, bool pLoop)
	{
		mSource.Stop();

		// The clip is set even for one-shots, so canPlay can match it later.
		setCurrentClip(pClip, pLoop);

		if (pLoop)
		{
			mSource.Play();
		}
		else
		{
			mSource.PlayOneShot(pClip);
		}
	}

	public void mute(bool pMute)
	{
		mSource.mute = pMute;
	}

	public bool isPlaying()
	{
		return mSource.isPlaying;
	}

	public void setCurrentClip(AudioClip pClip, bool pLoop)
	{
		mSource.clip = pClip;
		mSource.loop = pLoop;
	}
	
	internal void stop()
	{
		mSource.Stop();
    }

	internal void playAudio()
	{
		mSource.Play();
	}
}

}
