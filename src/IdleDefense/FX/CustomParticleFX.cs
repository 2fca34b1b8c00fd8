using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// A particle effect's root object. The effect is live while the root is active; the engine
	/// stand-in draws no particles, so an effect lasts LIFETIME seconds.
	/// </summary>
	public class CustomParticleFX
	{
		private const float LIFETIME = 1f;

		private GameObject mRoot;
		private int mLeanId;

		public CustomParticleFX(GameObject pRoot)
		{
			mRoot = pRoot;
		}

		public bool enabled
		{
			get { return mRoot != null && mRoot.activeSelf; }
		}

		public Transform transform
		{
			get { return mRoot.transform; }
		}

		public void play()
		{
			LeanTween.cancel(mLeanId);
			mRoot.SetActive(true);
		}

		/// <summary>
		/// Deactivates the root once the particles have finished.
		/// </summary>
		public void autoDeactive()
		{
			LeanTween.cancel(mLeanId);
			mLeanId = LeanTween.value(0f, 1f, LIFETIME).setOnComplete(clear).id;
		}

		public void clear()
		{
			LeanTween.cancel(mLeanId);
			if (mRoot != null)
				mRoot.SetActive(false);
		}
	}
}
