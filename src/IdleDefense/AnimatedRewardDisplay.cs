/*
 * Shows one reward entry (icon, "x" quantity, star row and skin mark) and plays a one-second
 * appear animation before switching to idle. show resets any running effect and starts iEPlayFX,
 * which sets the busy flag that isAvailable reads, so callers can tell when the appear phase is
 * over. playRankUpFx adds a particle and a bloom tween whose handles show and stopAllFX later
 * clear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ralderix;


namespace IdleDefense
{

	public class AnimatedRewardDisplay : MonoBehaviour
	{
		public enum AnimationState
		{
			Appear = 1,
			Idle = 2
		}

		[SerializeField] Image mImgRewardIcon;
		[SerializeField] Text mTxtRewardQuantity;
		[SerializeField] CustomUAnimationFX mAnimatorController;
		[SerializeField] Image mImgBloom;
		[SerializeField] Image mImgSkinMark;
		public StarViewer starViewerPrefab;

		int mLeanId;
		Coroutine mCoroutine;
		bool mIsBussy;
		StarViewer mStarViewer;
		CustomParticleFX mRankUpParticle;
		bool mIsSkin;

		void Start()
		{
			mImgSkinMark.SetActive(mIsSkin);
		}

		public void show(Sprite pIcon, int pQuantity, int pStars = 0, bool pIsSkin = false)
		{
			StarViewer.showStar(ref mStarViewer, pStars, starViewerPrefab, transform);
			gameObject.SetActive(true);
			if (mRankUpParticle != null)
			{
				mRankUpParticle.clear();
			}
			mImgRewardIcon.sprite = pIcon;
			// A quantity of 5 is shown as "x5".
			mTxtRewardQuantity.text = "x" + pQuantity.ToString();
			// This cancels the bloom tween and resets its colour to white before stopping the
			// coroutine, so a replayed show does not keep a half-finished highlight. It runs only
			// once a coroutine has been started.
			if (mCoroutine != null)
			{
				LeanTween.cancel(mLeanId);
				mImgBloom.color = Color.white;
				StopCoroutine(mCoroutine);
			}
			mIsSkin = pIsSkin;
			mImgSkinMark.SetActive(mIsSkin);
			mCoroutine = StartCoroutine(iEPlayFX());
		}

		IEnumerator iEPlayFX()
		{
			mIsBussy = true;
			// GetHashCode on an int-backed enum returns its underlying value, so Appear passes 1
			// and Idle passes 2 to play.
			mAnimatorController.play(AnimationState.Appear.GetHashCode());
			yield return new WaitForSeconds(1f);
			mAnimatorController.play(AnimationState.Idle.GetHashCode());
			mIsBussy = false;
		}

		public bool isAvailable()
		{
			return !mIsBussy;
		}

		/// <summary>
		/// Unlike show, this leaves the display active and forces the idle animation at once,
		/// clearing the busy flag so isAvailable returns true.
		/// </summary>
		public void stopAllFX()
		{
			if (mCoroutine != null)
			{
				LeanTween.cancel(mLeanId);
				mImgBloom.color = Color.white;
				StopCoroutine(mCoroutine);
				mIsBussy = false;
			}
			if (mRankUpParticle != null)
			{
				mRankUpParticle.clear();
			}
			mAnimatorController.play(AnimationState.Idle.GetHashCode());
		}

		internal void playRankUpFx()
		{
			mRankUpParticle = CanvasFX.playStarFX(transform.position);
			mLeanId = FXController.SingleHightLight(mImgBloom);
		}
	}

}
