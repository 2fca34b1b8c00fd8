/*
 * Shakes a Transform around the position it had when shaking began, with a random offset and z
 * rotation whose intensity fades to zero over the duration. shake starts or extends a shake,
 * onManagedUpdate must be called each frame to apply it, and the end restores the position and
 * zeroes the rotation.
 */
using UnityEngine;

namespace ralderix{
	public class ShakingEffect {
		private bool mShaking;
		private float mDuration;
		private float mIntensity;
		private Vector3 mPos;
		private float mCurrentDuration;
		private float dX;
		private float dY;

		private Transform mTransform;

		private float mIntensity0;
		private ShakingEffect(Transform pTransform){
			this.mTransform = pTransform;
		}

		public void shake(float pDuration, float pIntensity){
			if (pDuration < 0) {
				this.mShaking = false;
				this.mDuration = 0;
				this.mIntensity = 0;
			} else {
				if (!this.mShaking) {
					this.mPos = this.mTransform.position;
					this.mShaking = true;
					this.dX = 0;
					this.dY = 0;
					this.mDuration = pDuration;
					this.mIntensity = pIntensity;
				} else {
					// A new shake during one keeps the longer of the new duration and the
					// remaining time, and the larger of the new and starting intensities; elapsed
					// time then restarts at zero.
					this.mDuration -= this.mCurrentDuration;
					this.mDuration = MathUtils.max (pDuration, this.mDuration);
					this.mIntensity = MathUtils.max (pIntensity, this.mIntensity0);
				}
				this.mIntensity0 = this.mIntensity;
			}
			this.mCurrentDuration = 0;
		}

		public void onManagedUpdate(float pSecondsElapsed){
			if (this.mShaking) {
				this.mCurrentDuration += pSecondsElapsed;
				if (this.mIntensity > 0) {
					// Linear fade from the starting intensity: intensity 5 over 0.5 s loses 1 per
					// 0.1 s frame. Offsets scale by 0.1 times intensity, rotation in degrees by
					// intensity.
					this.mIntensity -= this.mIntensity0 * pSecondsElapsed / this.mDuration;
				}
				if (this.mCurrentDuration > this.mDuration) {
					this.mShaking = false;
					this.mCurrentDuration = 0;
					this.mTransform.position = this.mPos;
					this.mTransform.eulerAngles = new Vector3 (0, 0, 0);
					this.dX = 0;
					this.dY = 0;
				} else {
					this.dX = MathUtils.random (-1f, 1f) * this.mIntensity * 0.1f;
					this.dY = MathUtils.random (-1f, 1f) * this.mIntensity * 0.1f;
					this.mTransform.position = this.mPos + new Vector3 (this.dX, this.dY, 0);
					this.mTransform.eulerAngles = new Vector3(0, 0, MathUtils.random (-1f, 1f) * this.mIntensity * 1);
				}
			} else {
				this.dY = 0;
				this.dY = 0;
			}
		}

		public static ShakingEffect create(Transform pTransform){
			return new ShakingEffect (pTransform);
		}
	}
}
