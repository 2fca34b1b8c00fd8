using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Store card of one chest; types 0 to 3 go from wooden to legendary.
	/// </summary>
	public class ChestShopItem : MonoBehaviour
	{
		static readonly string[] NAMES = { "Wooden Chest", "Silver Chest", "Gold Chest", "Legendary Chest" };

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
