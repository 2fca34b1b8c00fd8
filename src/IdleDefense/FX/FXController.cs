using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Small UI effects over LeanTween. Each returns or binds its tween so callers can cancel it.
	/// </summary>
	public static class FXController
	{
		private const float BUBBLE_SCALE = 1.1f;
		private const float BUBBLE_HALF_PERIOD = 0.5f;

		/// <summary>
		/// Fades the image's alpha from 0 up to 1 and back to 0 once, keeping its colour. Returns
		/// the tween's id for LeanTween.cancel.
		/// </summary>
		public static int SingleHightLight(Image pImg, float pDuration = 0.5f, Action pOnComplete = null)
		{
			Color color = pImg.color;
			return LeanTween.value(0f, 1f, pDuration)
				.setOnUpdate((float pVal) =>
				{
					pImg.color = new Color(color.r, color.g, color.b, 1f - Math.Abs(2f * pVal - 1f));
				})
				.setOnComplete(pOnComplete)
				.id;
		}

		/// <summary>
		/// Pulses the scale between 1 and 1.1 until LeanTween.cancel(target.gameObject).
		/// </summary>
		public static void BubbleLoop(Transform pTarget)
		{
			LeanTween.scale(pTarget.gameObject, Vector3.one * BUBBLE_SCALE, BUBBLE_HALF_PERIOD).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
		}
	}
}
