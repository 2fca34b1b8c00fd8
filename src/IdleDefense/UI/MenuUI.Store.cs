using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The store, its pack popups, the hero-card popup and the skin panel.
	/// </summary>
	public partial class MenuUI : MonoBehaviour
	{
		public StorePanel storePanel;
		public BasicPackPopup specialPackPopup;
		public BasicPackPopup piggyDealPopup;
		public PurchaseCharacterPopupV2 purchaseCharacterPopup;
		public SkinManagerPanel skinManagerPanel;

		public void showStorePanel()
		{
			showPanel(storePanel);
		}

		public void showSpecialPackPopup(ShopPackageData pPack)
		{
			// Before activation: the popup's OnEnable starts its timer only for a pack already set.
			// It waits while the mustWaitFor... flags hold.
			specialPackPopup.show(pPack);
			showPanelWhenFree(specialPackPopup);
		}

		/// <summary>
		/// The silo (piggy bank) upgrade deal, opened from the store's silo card.
		/// </summary>
		public void showPiggyDealPopup()
		{
			piggyDealPopup.show(GameData.getInstance().shopItemsGroup.getSiloUpgradePacks()[0]);
			showPanel(piggyDealPopup);
		}

		/// <summary>
		/// Cards of a hero on sale in daily offer slot pSlot.
		/// </summary>
		public void showPurchaseCharacterPopup(CharacterData pHero, int pSlot)
		{
			showPanel(purchaseCharacterPopup);
			purchaseCharacterPopup.setInfo(pHero, pSlot);
		}

		public void showSkinManagerPanel(CharacterData pHero)
		{
			showPanel(skinManagerPanel);
			skinManagerPanel.Init(pHero);
		}
	}
}
