using System;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
/// <summary>
/// Root of the save data. The saved groups are DataGroups under the key "gd", stored in PlayerPrefs
/// one entry per value; each change saves at once.
/// </summary>
public class GameData : DataGroup
{
	private static GameData mInstance;

	public readonly TutorialGroup tutGroup;
	public readonly RewardGroup rewardGroup;
	public readonly ShopItemsGroup shopItemsGroup;
	public readonly PlayTrackingGroup playTrackingGroup;
	public readonly ObjectiveGroup objectiveGroup = new ObjectiveGroup();
	public readonly OnlineEventGroup onlineEventGroup;
	public readonly DailyOfferGroup dailyOfferGroup;
	public readonly SkinsGroup skinsGroup;

	private readonly AlliesGroup mAlliesGroup;
	private readonly GamePlayGroup mGamePlayGroup;
	private readonly ArtifactGroup mArtifactGroup;
	private readonly CurrencyGroup mCurrencyGroup;
	private readonly TicketGroup mTicketGroup;
	private readonly PowerUpGroup mPowerUpGroup;
	private readonly BossFightManager mBossFightManager = new BossFightManager();
	private readonly CrossPromoteGroup mCrossPromoteGroup = new CrossPromoteGroup();

	internal readonly IntegerData mPlayerId = IntegerData.create(100);
	internal readonly IntegerData mRemainingViewAd = IntegerData.create(101);
	internal readonly StringData mLastTimeAddViewAd = StringData.create(102);

	private readonly DateTime mStartTime = DateTime.Now;
	private readonly float mStartUnscaledTime = Time.unscaledTime;

	private GameData() : base(0)
	{
		tutGroup = addData(new TutorialGroup());
		rewardGroup = addData(new RewardGroup());
		shopItemsGroup = addData(new ShopItemsGroup());
		playTrackingGroup = addData(new PlayTrackingGroup());
		onlineEventGroup = addData(new OnlineEventGroup());
		dailyOfferGroup = addData(new DailyOfferGroup());
		skinsGroup = addData(new SkinsGroup());
		mAlliesGroup = addData(new AlliesGroup());
		mGamePlayGroup = addData(new GamePlayGroup());
		mArtifactGroup = addData(new ArtifactGroup());
		mCurrencyGroup = addData(new CurrencyGroup());
		mTicketGroup = addData(new TicketGroup());
		mPowerUpGroup = addData(new PowerUpGroup());
		addData(mPlayerId);
		addData(mRemainingViewAd);
		addData(mLastTimeAddViewAd);

		setKey("gd");
		setDataSaver(PrefDataSaver.create());
		load();
	}

	/// <summary>
	/// The current data, loaded from PlayerPrefs on first use.
	/// </summary>
	public static GameData getInstance()
	{
		return mInstance ?? newInstance();
	}

	/// <summary>
	/// Drops the current data and loads it again from PlayerPrefs (the game's start), and arms the
	/// daily timer when RGame runs. A start on a later day is counted by the start itself
	/// (PlayTrackingGroup.checkNewDay), once the HUD listens.
	/// </summary>
	public static GameData newInstance()
	{
		if (mInstance != null)
		{
			mInstance.playTrackingGroup.stopDailyTimer();
		}

		mInstance = new GameData();
		mInstance.playTrackingGroup.getDailyTimerTask();
		return mInstance;
	}

	/// <summary>
	/// Local time that runs with the engine's unscaled clock, so simulated time counts.
	/// </summary>
	internal static DateTime now()
	{
		GameData data = getInstance();
		return data.mStartTime.AddSeconds(Time.unscaledTime - data.mStartUnscaledTime);
	}

	public AlliesGroup getAlliesGroup() { return mAlliesGroup; }

	public GamePlayGroup getGamePlayGroup() { return mGamePlayGroup; }

	public ArtifactGroup getArtifactGroup() { return mArtifactGroup; }

	public CurrencyGroup getCurrencyGroup() { return mCurrencyGroup; }

	public PlayTrackingGroup getPlayTrackingGroup() { return playTrackingGroup; }

	public TicketGroup getTicketGroup() { return mTicketGroup; }

	public PowerUpGroup getPowerUpGroup() { return mPowerUpGroup; }

	public BossFightManager getBossFightManager() { return mBossFightManager; }

	public CrossPromoteGroup getCrossPromoteGroup() { return mCrossPromoteGroup; }

	/// <summary>
	/// Seconds until the free spin; 0 or less when it is available.
	/// </summary>
	public float getFreeSpinCooldown()
	{
		return rewardGroup.getFreeSpinCooldown();
	}

	/// <summary>
	/// Equipment by id; null when unknown.
	/// </summary>
	public ItemAtt getItemAtt(int pId)
	{
		return Array.Find(BaseData.ITEMS, i => i.id == pId);
	}
}

public static class DataGroupExtensions
{
	/// <summary>
	/// The group's children (all of type T) that match, in a new list.
	/// </summary>
	public static List<T> findChildren<T>(this DataGroup pGroup, Predicate<T> pMatch) where T : FunData
	{
		return pGroup.getChildDatas().FindAll(c => pMatch((T)c)).ConvertAll(c => (T)c);
	}
}
}
