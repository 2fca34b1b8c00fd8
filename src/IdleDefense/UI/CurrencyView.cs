using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// The HUD's gold and gem amounts. Once initialized it follows the saved amounts every frame.
	/// </summary>
	public class CurrencyView : MonoBehaviour
	{
		[SerializeField]
		Text mTxtGold;

		[SerializeField]
		Text mTxtGems;

		CurrencyGroup mCurrency;

		public void initialize()
		{
			mCurrency = GameData.getInstance().getCurrencyGroup();
		}

		public void setAmount(BigNumberAlpha pGold, BigNumberAlpha pGems)
		{
			mTxtGold.text = pGold.GetKKKString();
			mTxtGems.text = pGems.GetKKKString();
		}

		void Update()
		{
			if (mCurrency != null) setAmount(mCurrency.getGoldDistplay(), mCurrency.getGemDisplay());
		}
	}
}
