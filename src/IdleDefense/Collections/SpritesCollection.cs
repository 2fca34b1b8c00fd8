using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Sprites by name. The art is not shipped, so each name gets a blank placeholder sprite of that
	/// name, made once.
	/// </summary>
	public class SpritesCollection : MonoBehaviour
	{
		public static SpritesCollection instance;

		private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

		void Awake()
		{
			instance = this;
		}

		public Sprite GetRankSprite(string pName)
		{
			return getSprite(pName);
		}

		public Sprite GetSkillIcon(string pName)
		{
			return getSprite(pName);
		}

		public Sprite GetCommonIcon(string pName)
		{
			return getSprite(pName);
		}

		public Sprite GetStarSprite(int pLevel)
		{
			return getSprite("iconStar" + pLevel);
		}

		private Sprite getSprite(string pName)
		{
			Sprite sprite;
			if (!mSprites.TryGetValue(pName, out sprite))
			{
				sprite = new Sprite { name = pName };
				mSprites.Add(pName, sprite);
			}
			return sprite;
		}
	}
}
