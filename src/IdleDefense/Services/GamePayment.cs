using Billing;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// In-app purchases: asks the store's billing service and, once paid, grants the pack. The UI
	/// never grants; it only shows the result.
	/// </summary>
	public class GamePayment
	{
		private static GamePayment mInstance;

		public static GamePayment getInstance()
		{
			if (mInstance == null)
				mInstance = new GamePayment();
			return mInstance;
		}

		public void purchase(string pIapPackage, GamePaymentListener pListener)
		{
			BillingService.Purchase(pIapPackage, (bool pPaid, string pAnswer) =>
			{
				ShopItemData item = pPaid ? GameData.getInstance().shopItemsGroup.getItemByIapPackage(pIapPackage) : null;
				if (item == null)
				{
					pListener.onBuyFailed(pPaid ? "unknown package " + pIapPackage : pAnswer);
					return;
				}
				grant(item);
				pListener.onBuySuccessed(pIapPackage);
			});
		}

		/// <summary>
		/// Grants the reward, plus its bonus amount and the bonus rewards inside the bonus window,
		/// counts the purchase, then tells the listeners (the bundle's own event after the general
		/// one). The screens play their own effects.
		/// </summary>
		private void grant(ShopItemData pItem)
		{
			bool bonus = pItem.hasBonus;
			LogicGeneral.collectRewardsFixedFX(pItem.rewardType, pItem.rewardAmount + (bonus ? pItem.bonusAmount : 0f), pItem.rewardId, true);
			if (bonus)
			{
				foreach (var reward in pItem.bonusRewards)
					LogicGeneral.collectRewardsFixedFX(reward.rewardType, reward.rewardAmount, reward.rewardId, true);
			}
			pItem.addPurchased();
			RGame.raiseEvent(new PurchasedShopItemEvent(pItem));
			ShopPackageData package = GameData.getInstance().shopItemsGroup.getPackageOf(pItem);
			if (package != null)
				package.raisePurchased();
		}
	}
}
