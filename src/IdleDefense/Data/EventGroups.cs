using System;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
/// <summary>
/// A reward marker on a boss's HP bar, reached once the boss's HP falls to hpPercent.
/// </summary>
public class BossReward
{
	public float hpPercent;
	public int rewardType;
	public int rewardId;
	public float rewardAmount;
}

/// <summary>
/// A boss open for fights each day from openHour for openHours hours, once its stage is reached.
/// Its HP is shared by all players; remainHpPercent is the last value known.
/// </summary>
public class BossInfo
{
	public int unlockStage;
	public int openHour;
	public int openHours;
	public float remainHpPercent = 100f;
	public List<BossReward> rewards = new List<BossReward>();

	private readonly CharacterData mCharacter;

	public BossInfo(CharacterData pCharacter)
	{
		mCharacter = pCharacter;
	}

	public CharacterData getCharacterData() { return mCharacter; }

	public List<BossReward> getAllRewards() { return rewards; }

	public float calcGlobalRemainHpPercentage() { return remainHpPercent; }

	public bool isUnlocked()
	{
		return LogicGeneral.calcStage(GameData.getInstance().getGamePlayGroup().getCurrentWave()) >= unlockStage;
	}

	/// <summary>
	/// Unlocked and inside today's window.
	/// </summary>
	public bool isCanFight()
	{
		return isUnlocked() && isOpen();
	}

	private bool isOpen()
	{
		float t = secondOfDay();
		return t >= openHour * 3600 && t < (openHour + openHours) * 3600;
	}

	/// <summary>
	/// Seconds to the window's end while it is open, otherwise to its next start.
	/// </summary>
	public float getSecondsTilReset()
	{
		float t = secondOfDay();
		float start = openHour * 3600;
		if (isOpen())
		{
			return (openHour + openHours) * 3600 - t;
		}

		return t < start ? start - t : 86400 - t + start;
	}

	/// <summary>
	/// The fight itself is not in this slice.
	/// </summary>
	public void startFighting() { }

	private static float secondOfDay()
	{
		return (float)GameData.now().TimeOfDay.TotalSeconds;
	}
}

/// <summary>
/// The bosses and the one chosen for the next boss session (GameManager.startGame(1)).
/// </summary>
public class BossFightManager
{
	private readonly List<BossInfo> mBosses = BaseData.bosses();
	private BossInfo mCurrentBoss;

	public List<BossInfo> getBosses() { return mBosses; }

	public void setCurrentBossFight(BossInfo pBoss) { mCurrentBoss = pBoss; }
}

/// <summary>
/// World-boss event state: the current event, the player's rank in it and the fights used.
/// </summary>
public class OnlineEventGroup : DataGroup
{
	public const int MAX_WB_FIGHTS = 3;

	/// <summary>
	/// Null while there is no event.
	/// </summary>
	public WBEventDefinition curWBEvent;

	/// <summary>
	/// The player's last leaderboard result; id_reward_group 0 (no tier) until one is known.
	/// </summary>
	public Server.WBLeaderboardResult curWbPlayerRank = new Server.WBLeaderboardResult();

	private readonly IntegerData mFights = IntegerData.create(1);

	public OnlineEventGroup() : base(14)
	{
		addData(mFights);
	}

	/// <summary>
	/// Starts a session of this event with no fights used (pNow, its start, is not kept).
	/// </summary>
	public void initWBEvent(WBEventDefinition pEvent, DateTime pNow)
	{
		curWBEvent = pEvent;
		mFights.setValue(0);
		save();
	}

	public void wbEventStartFight()
	{
		mFights.addValue(1);
		save();
	}

	public bool canFightWB()
	{
		return mFights.getValue() < MAX_WB_FIGHTS;
	}
}

/// <summary>
/// Another app promoted in the store.
/// </summary>
public class CrossPromoteApp
{
	public string appName;
}

public class CrossPromoteGroup
{
	/// <summary>
	/// The app to promote; null for none.
	/// </summary>
	public CrossPromoteApp getCrossPromoteApp() { return BaseData.CROSS_PROMOTE_APP; }
}
}
