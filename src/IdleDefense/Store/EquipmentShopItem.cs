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

		public void setData(ItemAtt pItem, int pOfferSlot)
		{
			mTxtName.text = pItem.name;
		}
	}
}
