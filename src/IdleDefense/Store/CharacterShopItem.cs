using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Daily-offer card of one hero. A tap opens the hero-card popup for this offer slot.
	/// </summary>
	public class CharacterShopItem : MonoBehaviour
	{
		[SerializeField] Image mImgIcon;
		[SerializeField] Text mTxtName;
		[SerializeField] Button mBtnOpen;

		CharacterData mCharacterData;
		int mOfferSlot;

		void Start()
		{
			mBtnOpen.onClick.AddListener(btnOpen_Pressed);
		}

		public void setData(CharacterData pCharacterData, int pOfferSlot)
		{
			mCharacterData = pCharacterData;
			mOfferSlot = pOfferSlot;
			mImgIcon.sprite = pCharacterData.getUnlockedIcon();
			mTxtName.text = pCharacterData.getName();
		}

		void btnOpen_Pressed()
		{
			MenuUI.instance.showPurchaseCharacterPopup(mCharacterData, mOfferSlot);
		}
	}
}
