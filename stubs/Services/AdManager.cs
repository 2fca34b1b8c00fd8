// Stand-in for the game's ad service (rewarded videos): always ready, and each video is watched to the end.
using System;
using UnityEngine;

namespace IdleDefense
{
	public class AdManager
	{
		private static AdManager sInstance;

		public static AdManager getInstance()
		{
			if (sInstance == null)
				sInstance = new AdManager();
			return sInstance;
		}

		public bool isAdReady()
		{
			return true;
		}

		// The reward callback runs only when the video completes, which the stand-in does at once.
		public void showVideoAd(Action<string> pOnRewarded)
		{
			Debug.Log("[Ads] rewarded video completed");
			pOnRewarded("rewarded");
		}
	}
}
