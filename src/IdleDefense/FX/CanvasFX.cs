/*
 * Keeps one CustomParticleFX per effect prefab in a static dictionary and replays it. The gem
 * variants also set the "+amount" label and the scale on that shared copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Effects on the canvas at a world position, made from PrefabCollection's effect prefabs. Each
	/// prefab has one live copy, which a new play restarts.
	/// </summary>
	public static class CanvasFX
	{
		private const float MINIMAL_SCALE = 0.6f;

		private static Dictionary<GameObject, CustomParticleFX> mEffects = new Dictionary<GameObject, CustomParticleFX>();

		public static void playGemMinimalFX(Vector3 pPos, string pAmountText)
		{
			// Every gem play sets the scale, because the shared copy would otherwise keep
			// whichever scale the last gem play left.
			playGem(pPos, pAmountText).transform.localScale = Vector3.one * MINIMAL_SCALE;
		}

		public static void playGemFX(Vector3 pPos, string pAmountText)
		{
			playGem(pPos, pAmountText).transform.localScale = Vector3.one;
		}

		public static CustomParticleFX playStarFX(Vector3 pPos)
		{
			return play(PrefabCollection.instance.starEffect, pPos);
		}

		public static void playRankUpFX(Vector3 pPos)
		{
			play(PrefabCollection.instance.rankUpEffect, pPos);
		}

		private static CustomParticleFX playGem(Vector3 pPos, string pAmountText)
		{
			CustomParticleFX fx = play(PrefabCollection.instance.gemEffect, pPos);
			// The first Text under the copy gets "+" and the amount; "50" shows as "+50".
			fx.transform.GetComponentInChildren<Text>().text = "+" + pAmountText;
			return fx;
		}

		private static CustomParticleFX play(GameObject pPrefab, Vector3 pPos)
		{
			CustomParticleFX fx;
			// The copy is made the first time a prefab is played, and made again when its
			// transform is gone.
			if (!mEffects.TryGetValue(pPrefab, out fx) || fx.transform == null)
			{
				fx = new CustomParticleFX(Object.Instantiate(pPrefab, PrefabCollection.instance.transform));
				mEffects[pPrefab] = fx;
			}
			fx.transform.position = pPos;
			fx.play();
			// Restarts the LIFETIME timer, so the effect hides one LIFETIME after the latest play.
			fx.autoDeactive();
			return fx;
		}
	}
}
