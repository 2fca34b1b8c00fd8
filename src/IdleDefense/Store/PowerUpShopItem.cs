using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Store card of one power-up with its stock. A gold card (type 3) shows the panel's
	/// 15-minute offline gold, which the panel recomputes on each enable.
	/// </summary>
	public class PowerUpShopItem : MonoBehaviour
	{
		const int TYPE_GOLD_CARD = 3;

		[SerializeField] Text mTxtAmount;

		PowerUpData mData;
		StorePanel mStorePanel;

		void OnEnable()
		{
			if (mData != null)
				refresh();
		}

		public PowerUpData getData()
		{
			return mData;
		}

		public void setData(PowerUpData pData, StorePanel pStorePanel, int pIndex)
		{
			mData = pData;
			mStorePanel = pStorePanel;
			refresh();
		}

		void refresh()
		{
			if (mData.getPowerUpType() == TYPE_GOLD_CARD)
				mTxtAmount.text = mStorePanel.offlineGold15m.GetKKKString();
			else
				mTxtAmount.text = "x" + mData.getQuantityInStock();
		}
	}
}
