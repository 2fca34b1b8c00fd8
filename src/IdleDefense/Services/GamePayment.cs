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
		private static GamePayment sInstance;

		public static GamePayment getInstance()
		{
			if (sInstance == null)
				sInstance = new GamePayment();
			return sInstance;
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
		/// Grants the base reward, plus the bonus amount and bonus rewards while the pack has a
		/// bonus, then tells the listeners (the pack's own event after the general one).
		/// </summary>
		private void grant(ShopItemData pItem)
		{
			float amount = pItem.rewardAmount + (pItem.hasBonus ? pItem.getBonusAmount() : 0f);
			LogicGeneral.collectRewards(pItem.rewardType, amount, pItem.rewardId, false, null, false, false);
			if (pItem.hasBonus)
			{
				foreach (var bonus in pItem.bonusRewards)
					LogicGeneral.collectRewards(bonus.rewardType, bonus.rewardAmount, bonus.rewardId, false, null, false, false);
			}
			pItem.addPurchased();
			RGame.raiseEvent(new PurchasedShopItemEvent(pItem));
			ShopPackageData package = GameData.getInstance().shopItemsGroup.getPackageOf(pItem);
			if (package != null)
				package.raisePurchased();
		}
	}
}
