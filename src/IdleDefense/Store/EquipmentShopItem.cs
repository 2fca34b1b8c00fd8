using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Daily-offer card of one piece of equipment.
	/// </summary>
	public class EquipmentShopItem : MonoBehaviour
	{
		[SerializeField] Text mTxtName;

		ItemAtt mItem;
		int mOfferSlot;

		public void setData(ItemAtt pItem, int pOfferSlot)
		{
			mItem = pItem;
			mOfferSlot = pOfferSlot;
			mTxtName.text = pItem.name;
		}
	}
}
