using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// One currency's icon and amount in a header. Once created it follows its amount every frame,
	/// as the HUD's CurrencyView does. The slice keeps no runes or crystals, so those hubs read 0.
	/// </summary>
	public class CurrencyHub : MonoBehaviour
	{
		[SerializeField]
		Image mImgIcon;

		[SerializeField]
		Text mTxtAmount;

		Func<string> mAmount;

		public void createGold()
		{
			create("iconGold", () => GameData.getInstance().getCurrencyGroup().getGoldDistplay().GetKKKString());
		}

		public void createGem()
		{
			create("iconGem", () => GameData.getInstance().getCurrencyGroup().getGemDisplay().GetKKKString());
		}

		public void createRune()
		{
			create("iconRune", null);
		}

		public void createCrystal()
		{
			create("iconCrystal", null);
		}

		public void refresh()
		{
			mTxtAmount.text = mAmount == null ? "0" : mAmount();
		}

		void Update()
		{
			if (mAmount != null) refresh();
		}

		void create(string pIcon, Func<string> pAmount)
		{
			mImgIcon.sprite = SpritesCollection.instance.GetCommonIcon(pIcon);
			mAmount = pAmount;
			gameObject.SetActive(true);
			refresh();
		}
	}
}
