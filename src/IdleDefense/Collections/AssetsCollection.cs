using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Hero skeletons and their blank placeholder materials. Each hero's skeleton has the animations idle and idle2,
	/// the rank skins "1".."RANK_SKINS" and the skins its SkinData names.
	/// </summary>
	public class AssetsCollection : MonoBehaviour
	{
		private const int RANK_SKINS = 10;
		private const float IDLE_SECONDS = 1f;
		private const float IDLE2_SECONDS = 1.2f;

		public static AssetsCollection instance;

		// Shared; its _FillPhase goes from 0 (normal) to 1 (all white).
		public Material fillableWhiteMat;
		public Material skeletonDefaultMat;
		// The look of a locked skin.
		public Material greyCoatMat;

		private Dictionary<int, SkeletonDataAsset> mHeroAssets = new Dictionary<int, SkeletonDataAsset>();

		void Awake()
		{
			instance = this;
			fillableWhiteMat = new Material { name = "fillableWhite" };
			skeletonDefaultMat = new Material { name = "skeletonDefault" };
			greyCoatMat = new Material { name = "greyCoat" };
		}

		public SkeletonDataAsset GetHeroAnimaAsset(int pHeroId)
		{
			SkeletonDataAsset asset;
			if (!mHeroAssets.TryGetValue(pHeroId, out asset))
			{
				List<Skin> skins = new List<Skin>();
				for (int rank = 1; rank <= RANK_SKINS; rank++)
					skins.Add(new Skin(rank.ToString()));
				foreach (SkinData skin in GameData.getInstance().skinsGroup.GetSkins(pHeroId))
					skins.Add(new Skin(skin.baseData.skinName));
				Spine.Animation[] animations = { new Spine.Animation("idle", IDLE_SECONDS), new Spine.Animation("idle2", IDLE2_SECONDS) };
				asset = new SkeletonDataAsset(new SkeletonData(skins, animations));
				mHeroAssets.Add(pHeroId, asset);
			}
			return asset;
		}
	}
}
