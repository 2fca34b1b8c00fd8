using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
/// <summary>
/// Game formulas and reward granting.
/// </summary>
public static class LogicGeneral
{
	public const int REWARD_GOLD = 0;
	public const int REWARD_GEM = 1;
	public const int REWARD_CARD = 2;
	public const int REWARD_SPIN = 3;
	public const int REWARD_CHEST = 4;
	public const int REWARD_TICKET = 5;
	public const int REWARD_POWER_UP = 6;
	public const int REWARD_SKIN = 7;
	public const int REWARD_SILO_LEVEL = 8;
	/// <summary>
	/// A timed boost: id is the power-up type, amount its minutes (type 14, id 4, 60 = x2 gold 1 h).
	/// </summary>
	public const int REWARD_TIMED_POWER_UP = 14;

	public const int WAVES_PER_STAGE = 10;

	public const int DAILY_GIFT_STAGE = 20;

	/// <summary>
	/// Ten waves make a stage; stage 1 holds levels 0-9, so calcStage(399) is 40.
	/// </summary>
	public static int calcStage(int pLevel)
	{
		return pLevel / WAVES_PER_STAGE + 1;
	}

	/// <summary>
	/// Gold earned in pSeconds at wave pWave: 5 gold a second, growing 8% a wave; pDoubled for x2.
	/// </summary>
	public static BigNumberAlpha calcOfflineGold(int pSeconds, int pWave, bool pDoubled)
	{
		double perSecond = 5.0 * Math.Pow(1.08, pWave);
		return new BigNumberAlpha(perSecond * pSeconds * (pDoubled ? 2 : 1), 0);
	}

	/// <summary>
	/// Gems for cards number pFromCount .. pToCount-1 of a daily offer. Each card costs the rarity's
	/// base plus a fifth of it per card bought before; the rise stops at 20 cards.
	/// </summary>
	public static int calcDailyOfferCosts(int pRarity, int pFromCount, int pToCount)
	{
		int basePrice = pRarity == (int)Rarity.EPIC ? 50 : pRarity == (int)Rarity.RARE ? 20 : 10;
		int total = 0;
		for (int i = pFromCount; i < pToCount; i++)
		{
			total += basePrice + basePrice * Math.Min(i, 20) / 5;
		}

		return total;
	}

	/// <summary>
	/// "1500" with 3 digits gives "1.5K"; numbers below 1000 stay whole.
	/// </summary>
	public static string formatUnit(string pNumber, int pPrecision)
	{
		return new BigNumberAlpha(double.Parse(pNumber, System.Globalization.CultureInfo.InvariantCulture), 0).format(pPrecision);
	}

	public static Sprite getRewardIcon(int pType, int pId)
	{
		return BaseData.sprite(string.Format("reward_{0}_{1}", pType, pId));
	}

	/// <summary>
	/// The daily gift opens at stage 20 (ShowDailyGift's "Unlock at stage 20").
	/// </summary>
	public static bool checkDailyGiftCondition()
	{
		return calcStage(GameData.getInstance().getGamePlayGroup().getCurrentWave()) >= DAILY_GIFT_STAGE;
	}

	/// <summary>
	/// Grants a reward. The flags and position choose the effect to play, which the screens play
	/// themselves in this build; the grant is the same whatever they are.
	/// </summary>
	public static void collectRewards(int pType, float pAmount, int pId, bool pShowFX, Vector3? pFXPosition, bool pFromPack, bool pSilent)
	{
		GameData data = GameData.getInstance();
		int amount = (int)pAmount;
		switch (pType)
		{
			case REWARD_GOLD:
				data.getCurrencyGroup().addGold(new BigNumberAlpha(pAmount, 0));
				break;
			case REWARD_GEM:
				data.getCurrencyGroup().addGem(amount);
				break;
			case REWARD_CARD:
				CharacterData hero = data.getAlliesGroup().getCharacterById(pId);
				if (hero != null) hero.collectCard(amount);
				break;
			case REWARD_SPIN:
				data.rewardGroup.addSpin(amount);
				break;
			case REWARD_CHEST:
				data.rewardGroup.addChest(pId, amount);
				break;
			case REWARD_TICKET:
				data.getTicketGroup().addTicket(amount);
				break;
			case REWARD_POWER_UP:
				PowerUpData powerUp = data.getPowerUpGroup().getDataById<PowerUpData>(pId);
				if (powerUp != null) powerUp.addToStock(amount);
				break;
			case REWARD_SKIN:
				SkinData skin = data.skinsGroup.getDataById<SkinData>(pId);
				if (skin != null) skin.unlock();
				break;
			case REWARD_SILO_LEVEL:
				data.getGamePlayGroup().upgradeSilo(amount);
				break;
			case REWARD_TIMED_POWER_UP:
				foreach (PowerUpData p in data.getPowerUpGroup().getPowerupByType(pId))
				{
					if (p.durationMinutes == amount)
					{
						p.addToStock(1);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Grants without an effect; the caller plays its own.
	/// </summary>
	public static void collectRewardsFixedFX(int pType, float pAmount, int pId, bool pFromPack)
	{
		collectRewards(pType, pAmount, pId, false, null, pFromPack, true);
	}
}
}
