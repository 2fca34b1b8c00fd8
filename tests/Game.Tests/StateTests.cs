/*
 * Each test checks a game rule against a fresh save. The constructor creates a new engine instance
 * and a new `GameData` before every test. Some tests change global state, such as the server-time
 * hook or the frame length. Each one restores that state in `Dispose` or in a `finally` block so
 * that later tests see the defaults. The restart test saves, rebuilds the engine and the data, and
 * then reads every value back from the reloaded save.
 */
using System;
using System.Collections.Generic;
using IdleDefense;
using ralderix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's state and rules (GameData, LogicGeneral, GameConfig) over a fresh save.
	/// </summary>
	public class StateTests : EngineTest
	{
		private GameData mData;

		public StateTests()
		{
			// xUnit builds a new test class for each fact. Creating the engine first and then the
			// data gives every test its own unshared save.
			RGame.newInstance();
			mData = GameData.newInstance();
		}

		public override void Dispose()
		{
			// The shop test replaces the server-time hook with fixed clocks. Putting back the real
			// one here keeps later tests from seeing a frozen time.
			GameConfig.serverTime = RServer.getCurrentTime;
			base.Dispose();
		}

		[Fact]
		public void collectingCardsRanksUpAcrossSeveralRanks()
		{
			// Both event kinds go into one list, so the assertions can count each kind separately
			// with `FindAll`.
			var events = new List<GameEvent>();
			RGame.addListener<UnlockNewCharactersEvent>(e => events.Add(e));
			RGame.addListener<CharacterRankedUpEvent>(e => events.Add(e));
			CharacterData archer = mData.getAlliesGroup().getCharacterById(2);

			// 1 card takes rank 0 to 2, 10 more take it to 3, and 1 card is left towards 15.
			archer.collectCard(12);

			Assert.Equal(3, archer.getCurrentRank());
			Assert.Equal(1, archer.getCardCollected());
			Assert.Equal(15, archer.getNextTarget());
			Assert.True(archer.isUnlocked());
			// Reaching rank 2 from rank 0 unlocks the hero once. It raises two rank-up events: one
			// for the step to rank 2 and one for the step to rank 3.
			Assert.Single(events.FindAll(e => e is UnlockNewCharactersEvent));
			Assert.Equal(2, events.FindAll(e => e is CharacterRankedUpEvent).Count);
		}

		[Fact]
		public void usingTicketsAndTheCooldownRefill()
		{
			TicketGroup tickets = mData.getTicketGroup();
			// A fresh save has full tickets, so no cooldown is running.
			Assert.Equal(0f, tickets.getTicketCooldownSeconds());
			for (int i = 0; i < TicketGroup.MAX_TICKETS; i++)
			{
				Assert.True(tickets.useTicket());
			}

			Assert.False(tickets.useTicket());
			// After the last ticket is spent, the cooldown starts at about one full period. The
			// range allows one second of slack.
			Assert.InRange(tickets.getTicketCooldownSeconds(), TicketGroup.TICKET_COOLDOWN - 1, TicketGroup.TICKET_COOLDOWN);

			// Running two full cooldowns plus 10 seconds refills two tickets and leaves the third
			// refill 10 seconds in. The remaining time should therefore be about `TICKET_COOLDOWN`
			// minus 10, within ±1 second for frame granularity.
			runSeconds(TicketGroup.TICKET_COOLDOWN * 2 + 10);

			Assert.Equal(2, tickets.getTotalTickets());
			Assert.InRange(tickets.getTicketCooldownSeconds(), TicketGroup.TICKET_COOLDOWN - 11, TicketGroup.TICKET_COOLDOWN - 9);
		}

		[Fact]
		public void shopItemBonusAndExpiryOnlyInsideItsWindow()
		{
			// The test picks the first gem pack with a positive bonus, so that the amount with the
			// bonus differs from the amount without it.
			ShopItemData pack = mData.shopItemsGroup.getGemPacks().Find(p => p.bonusAmount > 0);
			// One hour after the start is inside the window, and one second after the end is
			// outside it.
			DateTime inside = pack.bonusStart.AddHours(1);
			DateTime after = pack.bonusEnd.AddSeconds(1);

			Assert.True(pack.isGoodTime(inside));
			Assert.Equal(pack.rewardAmount + pack.bonusAmount, pack.getAmount(inside));
			Assert.True(pack.getLeftTimeExpiration(inside) > 0);
			// `hasBonus` reads the time from `GameConfig.serverTime` instead of taking an
			// argument, so the clock is set before each check.
			GameConfig.serverTime = () => inside;
			Assert.True(pack.hasBonus);

			Assert.False(pack.isGoodTime(after));
			// Without a time, the pack is never in its window.
			Assert.False(pack.isGoodTime(null));
			Assert.Equal(pack.rewardAmount, pack.getAmount(after));
			Assert.True(pack.getLeftTimeExpiration(after) < 0);
			GameConfig.serverTime = () => after;
			Assert.False(pack.hasBonus);
		}

		[Fact]
		public void offlineGoldGrowsWithWaveAndCalcStage()
		{
			// Waves 9 and 10 fall on different stages, so the stage changes between them.
			Assert.Equal(1, LogicGeneral.calcStage(9));
			Assert.Equal(2, LogicGeneral.calcStage(10));

			// The first argument, 900, is in seconds (15 minutes of offline gold). A larger second
			// argument gives more gold, and `true` doubles the result exactly.
			BigNumberAlpha gold = LogicGeneral.calcOfflineGold(900, 0, false);
			Assert.Equal("4.5K", gold.GetKKKString());
			// `GetKKKString` keeps one decimal for thousands, so 2300 reads as "2.3K".
			Assert.Equal("2.3K", BigNumberAlpha.Create(2300).GetKKKString());
			Assert.True(LogicGeneral.calcOfflineGold(900, 10, false).toDouble() > gold.toDouble());
			Assert.Equal(2 * gold.toDouble(), LogicGeneral.calcOfflineGold(900, 0, true).toDouble());
		}

		[Fact]
		public void stateIsKeptAcrossARestart()
		{
			mData.getCurrencyGroup().addGem(500);
			// Six cards give the same split as the archer test: one card reaches rank 2, and the
			// other 5 count towards the next rank.
			mData.getAlliesGroup().getCharacterById(3).collectCard(6);
			SkinData skin = mData.skinsGroup.getDataById<SkinData>(109);
			skin.Buy();
			skin.Equip();
			mData.getTicketGroup().useTicket();
			mData.getPlayTrackingGroup().lastTimeShowStaterPack = "12/24/2030 10:00:00";
			FreeData.lastTimeAddViewAd = "12/25/2030 08:00:00";

			// Restarting, then rebuilding the engine and the data, makes the game reload
			// everything from the saved state rather than from memory.
			restart();
			RGame.newInstance();
			GameData data = GameData.newInstance();

			Assert.Equal(CurrencyGroup.START_GEMS + 500 - 150, data.getCurrencyGroup().getGemDisplay().toDouble());
			Assert.Equal(2, data.getAlliesGroup().getCharacterById(3).getCurrentRank());
			Assert.Equal(5, data.getAlliesGroup().getCharacterById(3).getCardCollected());
			Assert.True(data.skinsGroup.getDataById<SkinData>(109).equipped);
			// Equipping skin 109 leaves skin 107 unequipped after the reload.
			Assert.False(data.skinsGroup.getDataById<SkinData>(107).equipped);
			Assert.Equal(TicketGroup.MAX_TICKETS - 1, data.getTicketGroup().getTotalTickets());
			Assert.Equal("12/24/2030 10:00:00", data.playTrackingGroup.lastTimeShowStaterPack);
			Assert.Equal("12/25/2030 08:00:00", FreeData.lastTimeAddViewAd);
		}

		private static void runSeconds(float pSeconds)
		{
			// The test uses 5-second frames so that long spans run in few steps. For example, two
			// cooldowns plus 10 seconds take that span divided by 5 frames.
			float frame = FrameDriver.frameLength;
			FrameDriver.frameLength = 5f;
			try
			{
				FrameDriver.Run(pSeconds);
			}
			finally
			{
				// The frame length is restored in `finally`, so other tests keep the normal frame
				// length even if `Run` throws.
				FrameDriver.frameLength = frame;
			}
		}
	}
}
