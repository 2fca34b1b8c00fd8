using System;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
/// <summary>
/// One store pack: its reward, price texts, a bonus inside a time window, and a purchase limit.
/// The saved value is how often it was bought. GamePayment grants a paid pack.
/// </summary>
public class ShopItemData : IntegerData
{
	/// <summary>
	/// Lang id of the name; 0 or less for none.
	/// </summary>
	public int idName;
	public string iconName;
	public string iapPackage;
	public string displayPrice;
	public string storeNonDiscountPrice;
	public bool isOnSale;
	public bool siloUpgrade;
	public int rewardType;
	public float rewardAmount;
	public int rewardId;
	/// <summary>
	/// Inside [bonusStart, bonusEnd) the pack gives bonusAmount more of its own reward and the
	/// bonusRewards (other types) too. bonusEnd is also the pack's expiry.
	/// </summary>
	public float bonusAmount;
	public List<RewardWillShow> bonusRewards = new List<RewardWillShow>();
	public DateTime bonusStart;
	public DateTime bonusEnd;
	/// <summary>
	/// Purchases allowed; 0 for no limit.
	/// </summary>
	public int limit;

	public ShopItemData(int pId) : base(pId)
	{
	}

	public Sprite getIcon() { return BaseData.sprite(iconName); }

	public bool isSiloUpgrade() { return siloUpgrade; }

	/// <summary>
	/// Inside the bonus window; false while the time is unknown.
	/// </summary>
	public bool isGoodTime(DateTime? pNow)
	{
		return pNow.HasValue && pNow.Value >= bonusStart && pNow.Value < bonusEnd;
	}

	/// <summary>
	/// Seconds until the bonus window ends.
	/// </summary>
	public double getLeftTimeExpiration(DateTime pNow)
	{
		return (bonusEnd - pNow).TotalSeconds;
	}

	/// <summary>
	/// The pack has a bonus and the server time is inside its window.
	/// </summary>
	public bool hasBonus
	{
		get { return (bonusAmount > 0 || bonusRewards.Count > 0) && isGoodTime(GameConfig.serverTime()); }
	}

	/// <summary>
	/// The bonus of that reward type (by default the pack's own), whatever the time.
	/// </summary>
	public float getBonusAmount(int pRewardType = -1)
	{
		int type = pRewardType < 0 ? rewardType : pRewardType;
		float total = type == rewardType ? bonusAmount : 0;
		foreach (RewardWillShow bonus in bonusRewards)
		{
			if (bonus.rewardType == type)
			{
				total += bonus.rewardAmount;
			}
		}

		return total;
	}

	/// <summary>
	/// The reward amount, plus the bonus inside the window.
	/// </summary>
	public float getAmount(DateTime? pNow)
	{
		return rewardAmount + (isGoodTime(pNow) ? getBonusAmount() : 0);
	}

	/// <summary>
	/// The purchase limit is used up.
	/// </summary>
	public bool outOfDeal()
	{
		return limit > 0 && getValue() >= limit;
	}

	/// <summary>
	/// Counts a granted purchase.
	/// </summary>
	public void addPurchased()
	{
		addValue(1);
		save();
	}
}

/// <summary>
/// A bundle (the starter pack, limited packs); raisePurchased runs onPurchasedEvent once granted.
/// </summary>
public class ShopPackageData : ShopItemData
{
	public event Action onPurchasedEvent;

	public ShopPackageData(int pId) : base(pId)
	{
	}

	public void raisePurchased()
	{
		onPurchasedEvent?.Invoke();
	}
}

public class ShopItemsGroup : DataGroup
{
	public const int STARTER_PACK_ID = 10;

	public ShopItemsGroup() : base(11)
	{
		foreach (ShopItemData item in BaseData.shopItems())
		{
			addData(item);
		}
	}

	/// <summary>
	/// Plain packs whose reward is gems.
	/// </summary>
	public List<ShopItemData> getGemPacks()
	{
		return this.findChildren<ShopItemData>(i => !(i is ShopPackageData) && !i.siloUpgrade
			&& i.rewardType == LogicGeneral.REWARD_GEM);
	}

	public List<ShopItemData> getSiloUpgradePacks()
	{
		return this.findChildren<ShopItemData>(i => i.siloUpgrade);
	}

	/// <summary>
	/// The starter pack while it is not bought; null also while the time is unknown.
	/// </summary>
	public ShopPackageData getStarterPack(DateTime? pNow)
	{
		ShopPackageData pack = getLimitedPackById(STARTER_PACK_ID);
		return pNow.HasValue && pack != null && !pack.outOfDeal() ? pack : null;
	}

	/// <summary>
	/// A bundle by id (pack 4 unlocks skin 108); null when unknown.
	/// </summary>
	public ShopPackageData getLimitedPackById(int pId)
	{
		return getDataById<ShopPackageData>(pId);
	}

	/// <summary>
	/// The pack sold as this store product; null when unknown.
	/// </summary>
	public ShopItemData getItemByIapPackage(string pIapPackage)
	{
		return this.findChildren<ShopItemData>(i => i.iapPackage == pIapPackage).Find(i => true);
	}

	/// <summary>
	/// The bundle this pack is, or null for a plain pack.
	/// </summary>
	public ShopPackageData getPackageOf(ShopItemData pItem)
	{
		return pItem as ShopPackageData;
	}
}

/// <summary>
/// Equipment offered in the daily offers.
/// </summary>
public class ItemAtt
{
	public int id;
	public string name;
}

/// <summary>
/// A power-up in stock: 0 speed, 1 skill, 2 damage, 3 gold card, 4 x2 gold. durationMinutes is how
/// long it lasts (a gold card's: the minutes of offline gold it pays).
/// </summary>
public class PowerUpData : IntegerData
{
	public readonly int type;
	public readonly int durationMinutes;

	public PowerUpData(int pId, int pType, int pDurationMinutes) : base(pId)
	{
		type = pType;
		durationMinutes = pDurationMinutes;
	}

	public int getPowerUpType() { return type; }

	public int getQuantityInStock() { return getValue(); }

	public void addToStock(int pQuantity)
	{
		addValue(pQuantity);
		save();
	}
}

public class PowerUpGroup : DataGroup
{
	public PowerUpGroup() : base(12)
	{
		foreach (int[] p in BaseData.POWER_UPS)
		{
			addData(new PowerUpData(p[0], p[1], p[2]));
		}
	}

	public List<PowerUpData> getPowerupByType(int pType)
	{
		return this.findChildren<PowerUpData>(p => p.type == pType);
	}
}

/// <summary>
/// Daily offers: hero cards in slots (with the cards bought per slot today) and equipment. They
/// are drawn again each new day, which raises UpdateDailyOffersEvent.
/// </summary>
public class DailyOfferGroup : DataGroup
{
	public const int CHARACTER_OFFERS = 3;

	private readonly IntArrayString mCharacterIds = IntArrayString.create(0, 0);
	private readonly IntArrayString mBuyCounts = IntArrayString.create(1, 0);
	private readonly IntArrayString mItemIds = IntArrayString.create(2, 0);

	public DailyOfferGroup() : base(13)
	{
		addData(mCharacterIds);
		addData(mBuyCounts);
		addData(mItemIds);
	}

	public int countCharacterOffers() { return mCharacterIds.getTotalValues(); }

	public int getCharacterId(int pSlot) { return mCharacterIds.getValueAt(pSlot); }

	public int countItemOffers() { return mItemIds.getTotalValues(); }

	public int getItemId(int pSlot) { return mItemIds.getValueAt(pSlot); }

	public int getCharacterBuyCount(int pSlot) { return mBuyCounts.getValueAt(pSlot); }

	public void addCharacterBuyCount(int pSlot, int pQuantity)
	{
		mBuyCounts.setValueAt(pSlot, getCharacterBuyCount(pSlot) + pQuantity);
		save();
	}

	/// <summary>
	/// Draws CHARACTER_OFFERS different heroes and one item, with no cards bought yet.
	/// </summary>
	internal void regenerate()
	{
		var random = new System.Random();
		var heroes = new List<FunData>(GameData.getInstance().getAlliesGroup().getChildDatas());
		mCharacterIds.clearValue();
		mBuyCounts.clearValue();
		mItemIds.clearValue();
		for (int i = 0; i < CHARACTER_OFFERS && heroes.Count > 0; i++)
		{
			int pick = random.Next(heroes.Count);
			mCharacterIds.addValue(heroes[pick].getId());
			mBuyCounts.addValue(0);
			heroes.RemoveAt(pick);
		}

		mItemIds.addValue(BaseData.ITEMS[random.Next(BaseData.ITEMS.Length)].id);
		save();
		RGame.raiseEvent(new UpdateDailyOffersEvent());
	}
}
}
