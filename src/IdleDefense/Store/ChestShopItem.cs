using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Store card of one chest; types 0 gold (free), 1 crate, 2 golden, 3 obsidian.
	/// </summary>
	public class ChestShopItem : MonoBehaviour
	{
		static readonly string[] NAMES = { "Gold Chest", "Crate", "Golden Chest", "Obsidian Chest" };

		[SerializeField] Text mTxtName;

		int mType;

		public void setData(int pChestType)
		{
			mType = pChestType;
			mTxtName.text = NAMES[pChestType];
		}

		public int getType()
		{
			return mType;
		}
	}
}
