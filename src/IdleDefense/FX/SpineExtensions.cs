namespace IdleDefense
{
	public static class SpineExtensions
	{
		/// <summary>
		/// Guards Skeleton.SetSkin, which throws for a skin the data lacks.
		/// </summary>
		public static bool ContainSkin(this Spine.Skeleton pSkeleton, string pName)
		{
			return pSkeleton.Data.FindSkin(pName) != null;
		}

		/// <summary>
		/// Plays an animation on track 0; pOnComplete runs when it ends (each loop, if looping).
		/// </summary>
		public static void Play(this Spine.Unity.SkeletonGraphic pGraphic, string pAnim, bool pLoop, Spine.AnimationState.TrackEntryDelegate pOnComplete = null)
		{
			Spine.TrackEntry entry = pGraphic.AnimationState.SetAnimation(0, pAnim, pLoop);
			if (pOnComplete != null)
				entry.Complete += pOnComplete;
		}
	}
}
