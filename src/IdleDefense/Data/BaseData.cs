using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
/// <summary>
/// The game's fixed data, a few entries of each kind. Tables that hold saved state are built anew
/// for each GameData.
/// </summary>
public static class BaseData
{
	/// <summary>
	/// A blank placeholder named as its key; the real art is not part of this project.
	/// </summary>
	public static Sprite sprite(string pKey)
	{
		return new Sprite { name = pKey };
	}

	public static List<CharacterData> heroes()
	{
		return new List<CharacterData>
		{
			new CharacterData(1, "Knight", Rarity.NORMAL, 1, skills(1)),
			new CharacterData(2, "Archer", Rarity.NORMAL, 0, skills(2)),
			new CharacterData(3, "Mage", Rarity.RARE, 0, skills(3)),
			new CharacterData(4, "Dragon", Rarity.EPIC, 0, skills(4)),
		};
	}

	private static HeroSkill skills(int pHero)
	{
		return new HeroSkill(new SkillData("skill_" + pHero + "_1", 2), new SkillData("skill_" + pHero + "_2", 4),
			new SkillData("skill_" + pHero + "_3", 6));
	}

	public static List<BossInfo> bosses()
	{
		return new List<BossInfo>
		{
			new BossInfo(new CharacterData(101, "Orc Warlord", Rarity.NORMAL, 1, skills(101)))
			{
				unlockStage = 5, openHour = 0, openHours = 24,
				rewards = { reward(75, 1, 50), reward(50, 1, 100), reward(25, 4, 1, 2) },
			},
			new BossInfo(new CharacterData(102, "Frost Giant", Rarity.RARE, 1, skills(102)))
			{
				unlockStage = 15, openHour = 12, openHours = 12, remainHpPercent = 35f,
				rewards = { reward(60, 1, 100), reward(30, 2, 5, 3) },
			},
		};
	}

	private static BossReward reward(float pHp, int pType, float pAmount, int pId = 0)
	{
		return new BossReward { hpPercent = pHp, rewardType = pType, rewardAmount = pAmount, rewardId = pId };
	}

	/// <summary>
	/// Each hero's default skin is named "default"; the other names are Spine skin names too.
	/// </summary>
	public static readonly SkinBaseData[] SKINS =
	{
		skin(101, 1, "default", "Knight", 0, 0),
		skin(102, 1, "gold", "Golden Knight", 2, 200),
		skin(103, 1, "xmas", "Santa Knight", 2, 150, "christmas"),
		skin(113, 1, "nutcracker", "Nutcracker Knight", 2, 250, "christmas"),
		skin(104, 2, "default", "Archer", 0, 0),
		skin(105, 2, "shadow", "Shadow Archer", 1, 0),
		skin(106, 2, "xmas", "Elf Archer", 2, 150, "christmas"),
		skin(107, 3, "default", "Mage", 0, 0),
		skin(108, 3, "winter", "Winter Mage", 3, 0, "christmas"),
		skin(109, 3, "xmas", "Snow Mage", 2, 150, "christmas"),
		skin(110, 4, "default", "Dragon", 0, 0),
		skin(111, 4, "pumpkin", "Pumpkin Dragon", 2, 300, "halloween"),
		skin(112, 4, "xmas", "Reindeer Dragon", 2, 200, "christmas"),
	};

	private static SkinBaseData skin(int pId, int pHero, string pName, string pDisplay, int pCondition, int pValue, string pSeason = null)
	{
		return new SkinBaseData { id = pId, characterId = pHero, skinName = pName, displayName = pDisplay,
			unlockCondition = pCondition, unlockValue = pValue, season = pSeason };
	}

	/// <summary>
	/// Bonus windows run from today for three days.
	/// </summary>
	public static List<ShopItemData> shopItems()
	{
		DateTime start = DateTime.Today;
		DateTime end = start.AddDays(3);
		return new List<ShopItemData>
		{
			new ShopItemData(1) { idName = 1, iconName = "gems_1", iapPackage = "idledefense.gems1", displayPrice = "$0.99",
				rewardType = 1, rewardAmount = 100 },
			new ShopItemData(2) { idName = 2, iconName = "gems_2", iapPackage = "idledefense.gems2", displayPrice = "$4.99",
				storeNonDiscountPrice = "$6.99", isOnSale = true, rewardType = 1, rewardAmount = 550 },
			new ShopItemData(3) { idName = 3, iconName = "gems_3", iapPackage = "idledefense.gems3", displayPrice = "$9.99",
				rewardType = 1, rewardAmount = 1200, bonusAmount = 300, bonusStart = start, bonusEnd = end,
				bonusRewards = { new RewardWillShow(14, 480, 4, 0) } },
			new ShopPackageData(4) { idName = 4, iconName = "pack_4", iapPackage = "idledefense.winterbundle", displayPrice = "$2.99",
				rewardType = 7, rewardAmount = 1, rewardId = 108, limit = 1 },
			new ShopItemData(5) { idName = 5, iconName = "silo_1", iapPackage = "idledefense.silo1", displayPrice = "$1.99",
				siloUpgrade = true, rewardType = 8, rewardAmount = 1 },
			new ShopPackageData(10) { idName = 10, iconName = "pack_starter", iapPackage = "idledefense.starter", displayPrice = "$1.99",
				storeNonDiscountPrice = "$5.99", isOnSale = true, rewardType = 1, rewardAmount = 500, limit = 1,
				bonusStart = start, bonusEnd = end, bonusRewards = { new RewardWillShow(14, 60, 4, 0), new RewardWillShow(2, 10, 3, 0) } },
		};
	}

	/// <summary>
	/// { id, type, minutes }: speed, skill, damage, the gold card of 15 minutes, x2 gold 1 h and 8 h.
	/// </summary>
	public static readonly int[][] POWER_UPS =
	{
		new[] { 1, 0, 15 }, new[] { 2, 1, 15 }, new[] { 3, 2, 15 }, new[] { 4, 3, 15 },
		new[] { 6, 4, 60 }, new[] { 7, 4, 480 },
	};

	public static readonly ItemAtt[] ITEMS =
	{
		new ItemAtt { id = 1, name = "Iron Sword" },
	};

	/// <summary>
	/// { type, target }: type 1 reach a stage, type 3 unlock heroes.
	/// </summary>
	public static readonly int[][] OBJECTIVES =
	{
		new[] { 1, 5 }, new[] { 3, 2 },
	};

	public static readonly CrossPromoteApp CROSS_PROMOTE_APP = new CrossPromoteApp
	{
		appName = "Idle Heroes Arena",
	};
}
}
