// Stand-in for spine-unity (namespaces Spine.Unity, Spine.Unity.Modules): a UI skeleton that animates in time and draws nothing.
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	// Holds its skeleton data in memory (the real asset parses exported JSON and an atlas).
	public class SkeletonDataAsset
	{
		private readonly SkeletonData skeletonData;

		public SkeletonDataAsset(SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData;
		}

		public SkeletonData GetSkeletonData(bool quiet)
		{
			return skeletonData;
		}
	}

	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;

		public Skeleton Skeleton { get; private set; }
		public AnimationState AnimationState { get; private set; }

		public void Initialize(bool overwrite)
		{
			if (Skeleton != null && !overwrite)
				return;
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			Skeleton = new Skeleton(data);
			AnimationState = new AnimationState(data);
		}

		// Advances the animations by scaled time, like the real component's Update.
		void Update()
		{
			if (AnimationState != null)
				AnimationState.Update(Time.deltaTime);
		}
	}
}

namespace Spine.Unity.Modules
{
	// Imported by the code but unused; present so the namespace exists.
	public class SkeletonGraphicMirror : MonoBehaviour
	{
	}
}
