using System;
using System.Globalization;
using ralderix;

namespace IdleDefense
{
/// <summary>
/// Tutorial states by id: 0 not started, 1 ready (started), 2 completed.
/// </summary>
public class TutorialGroup : DataGroup
{
	private const int READY = 1;
	private const int COMPLETED = 2;

	private readonly IntArrayString mStates = IntArrayString.create(0, 0);

	public TutorialGroup() : base(1)
	{
		addData(mStates);
	}

	/// <summary>
	/// True if any of the ids is ready or completed.
	/// </summary>
	public bool isReadyOrComplete(params int[] pIds)
	{
		return Array.Exists(pIds, id => mStates.getValueAt(id) >= READY);
	}

	public bool isTutCompleted(int pId)
	{
		return mStates.getValueAt(pId) == COMPLETED;
	}
}

/// <summary>
/// Progress of the run: current wave, silo level and how often the player reset.
/// </summary>
public class GamePlayGroup : DataGroup
{
	private readonly IntegerData mWave = IntegerData.create(0);
	private readonly IntegerData mSiloLevel = IntegerData.create(1);
	private readonly IntegerData mResetTime = IntegerData.create(2);

	public GamePlayGroup() : base(2)
	{
		addData(mWave);
		addData(mSiloLevel);
		addData(mResetTime);
	}

	/// <summary>
	/// Resets so far; above 0 once the player has reset.
	/// </summary>
	public int resetTime { get { return mResetTime.getValue(); } }

	public int getCurrentWave() { return mWave.getValue(); }

	public int getSiloLevel() { return mSiloLevel.getValue(); }

	public void upgradeSilo(int pLevels)
	{
		mSiloLevel.setValue(Math.Min(GameConstants.getMaxSiloLevel(), getSiloLevel() + pLevels));
		save();
	}
}

public class ArtifactGroup : DataGroup
{
	private readonly IntegerData mUnlocked = IntegerData.create(0);

	public ArtifactGroup() : base(3)
	{
		addData(mUnlocked);
	}

	public int getTotalArtifactUnlocked() { return mUnlocked.getValue(); }
}

/// <summary>
/// Gold (a BigNumberAlpha) and gems.
/// </summary>
public class CurrencyGroup : DataGroup
{
	public const int START_GEMS = 50;

	/// <summary>
	/// "readable pow", invariant culture.
	/// </summary>
	private readonly StringData mGold = StringData.create(0, "0 0");
	private readonly LongData mGems = LongData.create(1, START_GEMS);

	public CurrencyGroup() : base(4)
	{
		addData(mGold);
		addData(mGems);
	}

	public BigNumberAlpha getGoldDistplay()
	{
		string[] parts = mGold.getValue().Split(' ');
		return new BigNumberAlpha(double.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1]));
	}

	public BigNumberAlpha getGemDisplay()
	{
		return new BigNumberAlpha(mGems.getValue(), 0);
	}

	public void addGold(BigNumberAlpha pAmount)
	{
		BigNumberAlpha gold = getGoldDistplay() + pAmount;
		mGold.setValue(gold.readableValue.ToString("R", CultureInfo.InvariantCulture) + " " + gold.pow);
		save();
	}

	public void addGem(long pAmount)
	{
		mGems.addValue(pAmount);
		save();
	}

	public bool canPayGem(BigNumberAlpha pCost)
	{
		return getGemDisplay() >= pCost;
	}

	/// <summary>
	/// Deducts only when the gems cover the cost; false changes nothing.
	/// </summary>
	public bool payGem(BigNumberAlpha pCost)
	{
		if (!canPayGem(pCost))
		{
			return false;
		}

		addGem(-(long)Math.Round(pCost.toDouble()));
		return true;
	}
}

/// <summary>
/// Casino spins and chests (0 gold/free, 1 crate, 2 golden, 3 obsidian). The casino and chest
/// screens that spend them, and so start the free spin and free chest cooldowns, are not in this
/// slice: both are always ready.
/// </summary>
public class RewardGroup : DataGroup
{
	private readonly IntegerData mSpins = IntegerData.create(0);
	private readonly IntArrayString mChests = IntArrayString.create(1, 0);

	/// <summary>
	/// Raised with the new count whenever the spin count changes.
	/// </summary>
	public event Action<int> onFreeSpinQuantityChanged;

	public RewardGroup() : base(5)
	{
		addData(mSpins);
		addData(mChests);
	}

	public int getSpinQuantity() { return mSpins.getValue(); }

	public void addSpin(int pQuantity)
	{
		mSpins.addValue(pQuantity);
		save();
		onFreeSpinQuantityChanged?.Invoke(getSpinQuantity());
	}

	public int getChestQuantity(int pType) { return mChests.getValueAt(pType); }

	public void addChest(int pType, int pQuantity)
	{
		mChests.setValueAt(pType, getChestQuantity(pType) + pQuantity);
		save();
	}

	public float getFreeSpinCooldown() { return 0f; }

	public float getFreeChestCoutdownSeconds() { return 0f; }
}

/// <summary>
/// Play stamps and the day count. Its daily timer counts down to local midnight, when a new day
/// starts: the day count grows, daily offers are drawn again and EndOfDayEvent is raised.
/// </summary>
public class PlayTrackingGroup : DataGroup
{
	private readonly StringData mLastTimeShowStarterPack = StringData.create(0);
	private readonly LongData mLastTimeShowAdNotification = LongData.create(1);
	private readonly IntegerData mDontShowChristmasPopup = IntegerData.create(2);
	private readonly IntegerData mTotalDay = IntegerData.create(3);
	private readonly IntegerData mLastDay = IntegerData.create(4);

	private TimerTask mDailyTimerTask;
	private RGame mTimerOwner;

	public PlayTrackingGroup() : base(6)
	{
		addData(mLastTimeShowStarterPack);
		addData(mLastTimeShowAdNotification);
		addData(mDontShowChristmasPopup);
		addData(mTotalDay);
		addData(mLastDay);
	}

	/// <summary>
	/// A DateTime.ToString() stamp, stored unchanged.
	/// </summary>
	public string lastTimeShowStaterPack
	{
		get { return mLastTimeShowStarterPack.getValue(); }
		set { mLastTimeShowStarterPack.setValue(value); save(); }
	}

	public DateTime lastTimeShowAdNotification
	{
		get { return new DateTime(mLastTimeShowAdNotification.getValue()); }
		set { mLastTimeShowAdNotification.setValue(value.Ticks); save(); }
	}

	public bool dontShowChristmasPopupAgain
	{
		get { return mDontShowChristmasPopup.getValue() != 0; }
		set { mDontShowChristmasPopup.setValue(value ? 1 : 0); save(); }
	}

	/// <summary>
	/// The countdown to the next day. It runs on RGame's TimerTaskManager, joined as soon as RGame
	/// exists.
	/// </summary>
	public TimerTask getDailyTimerTask()
	{
		RGame game = RGame.getInstance();
		if (mDailyTimerTask == null || (game != null && !ReferenceEquals(game, mTimerOwner)))
		{
			DateTime now = GameData.now();
			mDailyTimerTask = new TimerTask(86400f, () => checkNewDay(GameData.now().AddSeconds(1)), true);
			mDailyTimerTask.setRemainSeconds((float)(now.Date.AddDays(1) - now).TotalSeconds);
			mTimerOwner = game;
			if (game != null)
			{
				game.getTimerTaskManager().addTask(mDailyTimerTask);
			}
		}

		return mDailyTimerTask;
	}

	internal void stopDailyTimer()
	{
		if (mDailyTimerTask != null)
		{
			mDailyTimerTask.cancel();
		}
	}

	internal void checkNewDay(DateTime pNow)
	{
		int today = (int)(pNow.Date.Ticks / TimeSpan.TicksPerDay);
		// A clock that went back (or the same day) counts no new day.
		if (today <= mLastDay.getValue())
		{
			return;
		}

		mLastDay.setValue(today);
		mTotalDay.addValue(1);
		save();
		GameData.getInstance().dailyOfferGroup.regenerate();
		RGame.raiseEvent(new EndOfDayEvent { totalDay = mTotalDay.getValue() });
	}
}

/// <summary>
/// Boss tickets: at most MAX_TICKETS, one more every TICKET_COOLDOWN seconds while below it.
/// </summary>
public class TicketGroup : DataGroup
{
	public const int MAX_TICKETS = 5;
	public const float TICKET_COOLDOWN = 3600f;

	private readonly IntegerData mTickets = IntegerData.create(0, MAX_TICKETS);
	/// <summary>
	/// When the next ticket comes, as ticks; counts only while below the maximum.
	/// </summary>
	private readonly LongData mNextTicket = LongData.create(1);

	public TicketGroup() : base(7)
	{
		addData(mTickets);
		addData(mNextTicket);
	}

	public int getMaxTicket() { return MAX_TICKETS; }

	public int getTotalTickets()
	{
		refill();
		return mTickets.getValue();
	}

	/// <summary>
	/// Seconds to the next ticket; 0 when full.
	/// </summary>
	public float getTicketCooldownSeconds()
	{
		refill();
		if (mTickets.getValue() >= MAX_TICKETS)
		{
			return 0f;
		}

		return (float)(new DateTime(mNextTicket.getValue()) - GameData.now()).TotalSeconds;
	}

	/// <summary>
	/// Spends one ticket; false when none is left. Leaving the maximum starts the cooldown.
	/// </summary>
	public bool useTicket()
	{
		if (getTotalTickets() <= 0)
		{
			return false;
		}

		if (mTickets.getValue() >= MAX_TICKETS)
		{
			mNextTicket.setValue(GameData.now().AddSeconds(TICKET_COOLDOWN).Ticks);
		}

		mTickets.addValue(-1);
		save();
		return true;
	}

	/// <summary>
	/// Adds tickets (a refill or a reward), possibly beyond the maximum.
	/// </summary>
	public void addTicket(int pQuantity)
	{
		refill();
		mTickets.addValue(pQuantity);
		save();
	}

	private void refill()
	{
		DateTime now = GameData.now();
		DateTime next = new DateTime(mNextTicket.getValue());
		bool changed = false;
		while (mTickets.getValue() < MAX_TICKETS && now >= next)
		{
			mTickets.addValue(1);
			next = next.AddSeconds(TICKET_COOLDOWN);
			changed = true;
		}

		if (changed)
		{
			mNextTicket.setValue(next.Ticks);
			save();
		}
	}
}

/// <summary>
/// Objectives (BaseData.OBJECTIVES): type 1 reach a stage, type 3 unlock heroes. One is claimable
/// once reached; claiming happens on the objective screen, not in this slice.
/// </summary>
public class ObjectiveGroup
{
	/// <summary>
	/// Raises FinishedObjectiveEvent if any objective can be claimed.
	/// </summary>
	public void checkClaimableObjective()
	{
		checkAchievements(-1);
	}

	/// <summary>
	/// Raises FinishedObjectiveEvent if an objective of this type (-1: any) can be claimed.
	/// </summary>
	public void checkAchievements(int pType)
	{
		foreach (int[] o in BaseData.OBJECTIVES)
		{
			if ((pType < 0 || o[0] == pType) && progress(o[0]) >= o[1])
			{
				RGame.raiseEvent(new FinishedObjectiveEvent());
				return;
			}
		}
	}

	/// <summary>
	/// The stage at which the boss of this character opens.
	/// </summary>
	public int getUnlockedBossStage(int pCharacterId)
	{
		BossInfo boss = GameData.getInstance().getBossFightManager().getBosses().Find(b => b.getCharacterData().getId() == pCharacterId);
		return boss != null ? boss.unlockStage : 0;
	}

	private static int progress(int pType)
	{
		GameData data = GameData.getInstance();
		if (pType == 1)
		{
			return LogicGeneral.calcStage(data.getGamePlayGroup().getCurrentWave());
		}

		return data.getAlliesGroup().getChildDatas().FindAll(c => ((CharacterData)c).isUnlocked()).Count;
	}
}
}
