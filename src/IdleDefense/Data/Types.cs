using System.Collections.Generic;

namespace IdleDefense
{
/// <summary>
/// Hero rarity; the int values are CharacterData.getRarity() codes.
/// </summary>
public enum Rarity
{
	NORMAL,
	RARE,
	EPIC
}

public enum GameCharacterType
{
	ALLIES,
	ENEMY
}

/// <summary>
/// One reward line: what a pack or code gives, with the bonus shown beside it. Also a pack's bonus
/// reward (ShopItemData.bonusRewards). pExtra is passed as 0 everywhere and not kept.
/// </summary>
public class RewardWillShow
{
	public int rewardType;
	public float rewardAmount;
	public int rewardId;
	public float bonus;

	public RewardWillShow(int pType, float pAmount, int pId, float pBonus, int pExtra = 0)
	{
		rewardType = pType;
		rewardAmount = pAmount;
		rewardId = pId;
		bonus = pBonus;
	}
}

public static class GameConstants
{
	public const int MAX_SILO_LEVEL = 10;

	public static int getMaxSiloLevel()
	{
		return MAX_SILO_LEVEL;
	}
}

/// <summary>
/// Localised strings by id (English only).
/// </summary>
public static class Lang
{
	private static readonly Dictionary<int, string> STRINGS = new Dictionary<int, string>
	{
		{ 1, "Handful of Gems" },
		{ 2, "Bag of Gems" },
		{ 3, "Chest of Gems" },
		{ 4, "Winter Bundle" },
		{ 5, "Piggy Bank" },
		{ 10, "Starter Pack" },
	};

	/// <summary>
	/// Empty for an unknown id.
	/// </summary>
	public static string get(int pId)
	{
		string s;
		return STRINGS.TryGetValue(pId, out s) ? s : string.Empty;
	}
}

/// <summary>
/// Loose persisted values, kept in GameData's save.
/// </summary>
public static class FreeData
{
	private static GameData data { get { return GameData.getInstance(); } }

	public static int playerId
	{
		get { return data.mPlayerId.getValue(); }
		set { data.mPlayerId.setValue(value).save(); }
	}

	public static int remainingViewAd
	{
		get { return data.mRemainingViewAd.getValue(); }
		set { data.mRemainingViewAd.setValue(value).save(); }
	}

	/// <summary>
	/// A DateTime.ToString() stamp, stored unchanged.
	/// </summary>
	public static string lastTimeAddViewAd
	{
		get { return data.mLastTimeAddViewAd.getValue(); }
		set { data.mLastTimeAddViewAd.setValue(value).save(); }
	}
}
}
