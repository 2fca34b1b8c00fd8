/*
 * Drives the world-boss screens through the scene. Each test reaches a wave, clicks objects by
 * their hierarchy path and reads Text components back, while a ServerHost on ServerAddress.port
 * answers what RServer sends. The constructor and Dispose set and clear PLAYER_ID and PLAYER_NAME
 * around each test, and parallel runs are disabled for the assembly, so no other test sees them.
 * post switches those variables to other players so the leaderboard can hold several scores.
 * stepUntil fails a test whose server answer does not arrive in time.
 */
using System;
using System.Collections.Generic;
using GameServer;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The boss screens of the scene, against the game-server stand-in on ServerAddress.port.
	/// </summary>
	public class BossTests : SceneTest
	{
		/// <summary>
		/// Card paths add the card number right after this prefix, so CARD + "2/Name" is the Name
		/// text of Canvas/Menu/Boss/Boss2.
		/// </summary>
		const string CARD = "Canvas/Menu/Boss/Boss";
		const string END = "Canvas/Menu/WorldBossEnd/";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own server, started in
		/// the constructor and stopped in Dispose.
		/// </summary>
		readonly ServerHost mServer = new ServerHost();

		public BossTests()
		{
			mServer.Start(ServerAddress.port);
			Environment.SetEnvironmentVariable("PLAYER_ID", "player-a");
			Environment.SetEnvironmentVariable("PLAYER_NAME", "Ann");
			RServer.connected = false;
		}

		public override void Dispose()
		{
			mServer.Stop();
			Environment.SetEnvironmentVariable("PLAYER_ID", null);
			Environment.SetEnvironmentVariable("PLAYER_NAME", null);
			base.Dispose();
		}

		string read(string pPath)
		{
			return find(pPath).GetComponent<Text>().text;
		}

		/// <summary>
		/// Uses activeInHierarchy, so an object under an inactive parent counts as hidden even if
		/// it is itself active.
		/// </summary>
		bool shown(string pPath)
		{
			return find(pPath).activeInHierarchy;
		}

		/// <summary>
		/// The wave decides what the cards show (wave 0 leaves card 2 locked, wave 150 shows it at
		/// 35% HP), so it is reached before the panel opens.
		/// </summary>
		void openBossPanel(int pWave)
		{
			reachWave(pWave);
			Assert.True(click("Canvas/HUD/Buttons/Challenge"));
			wait(0.1f);
		}

		/// <summary>Logs the player in (a new one for the server) and posts his score.</summary>
		static void post(string pPlayer, string pName, double pScore)
		{
			Environment.SetEnvironmentVariable("PLAYER_ID", pPlayer);
			Environment.SetEnvironmentVariable("PLAYER_NAME", pName);
			RServer.connected = false;
			bool done = false;
			RServer.wbPostScore(ServerHost.EVENT_ID, new ralderix.BigNumberAlpha(pScore, 0), (ok, result) => done = ok);
			// done takes the ok flag, so a failed post leaves it false and stepUntil fails the
			// test after its 300 frames.
			stepUntil(() => done);
		}

		[Fact]
		public void lockedBossShowsItsUnlockStageAndDashes()
		{
			// Wave 0 is below card 2's unlock stage, so its values are hidden or dashed and only
			// FightDisabled shows.
			openBossPanel(0);
			Assert.Equal("Frost Giant", read(CARD + "2/Name"));
			Assert.Equal("Available at stage 15", read(CARD + "2/LockCondition"));
			Assert.False(shown(CARD + "2/HP"));
			Assert.False(shown(CARD + "2/RewardBar/Pointer"));
			Assert.Equal(("0", "--:--:--"), (read(CARD + "2/Tickets"), read(CARD + "2/TicketTimer")));
			Assert.False(shown(CARD + "2/Fight"));
			Assert.True(shown(CARD + "2/FightDisabled"));
		}

		[Fact]
		public void soloBossShowsHpRewardsAndTickets()
		{
			openBossPanel(150);
			Assert.Equal("Remaining HP 35%", read(CARD + "2/HP"));
			var bar = find(CARD + "2/RewardBar");
			// Expected fill is 0.65 × 0.907 = 0.58955, compared to 3 decimals; the pointer sits at
			// 600 × 0.58955 × 0.99 ≈ 350.19, compared to 2 decimals.
			Assert.Equal(0.65f * 0.907f, bar.GetComponent<Image>().fillAmount, 3);
			Assert.Equal(600f * 0.65f * 0.907f * 0.99f, find(CARD + "2/RewardBar/Pointer").GetComponent<RectTransform>().anchoredPosition.x, 2);
			var phases = active<BossRewardPhase>(bar);
			Assert.Equal(2, phases.Count);
			// 60% is passed at 35% HP left, 30% is not.
			Assert.Equal("reward_1_0", child(phases[0], "Reward/Icon").GetComponent<Image>().sprite.name);
			Assert.Equal("100", text(phases[0], "Reward/Amount"));
			Assert.Equal((true, false), (child(phases[0], "Reached").activeSelf, child(phases[1], "Reached").activeSelf));
			Assert.Equal(("5", "MAX"), (read(CARD + "2/Tickets"), read(CARD + "2/TicketTimer")));
			Assert.False(shown(CARD + "2/BuyTicket"));
		}

		[Fact]
		public void fightSpendsATicketAndRefillRefreshesTheCounters()
		{
			TicketGroup tickets = GameData.getInstance().getTicketGroup();
			openBossPanel(50);
			Assert.True(click(CARD + "1/Fight"));
			Assert.Equal(1, GameManager.instance.getCurrentGameMode());
			Assert.Equal(tickets.getMaxTicket() - 1, tickets.getTotalTickets());
			Assert.False(shown("Canvas/Menu/Boss"));

			while (tickets.useTicket())
			{
			}
			GameManager.instance.startGame(0);
			openBossPanel(50);
			Assert.Equal("0", read(CARD + "1/Tickets"));
			// With no tickets the timer shows a time, and the pattern accepts hours 00 or 01 with
			// any two-digit minutes and seconds, as in 00:59:58.
			Assert.Matches(@"^0[01]:\d\d:\d\d$", read(CARD + "1/TicketTimer"));
			Assert.False(shown(CARD + "1/Fight"));
			Assert.True(shown(CARD + "1/FightDisabled"));
			Assert.False(click(CARD + "1/FightDisabled"));

			Assert.True(click(CARD + "1/BuyTicket"));
			Assert.Equal("0/5", read("Canvas/Menu/RefillTicket/Tickets"));
			Assert.True(click("Canvas/Menu/RefillTicket/Refill"));
			Assert.False(shown("Canvas/Menu/RefillTicket"));
			Assert.Equal(("5", "MAX"), (read(CARD + "1/Tickets"), read(CARD + "1/TicketTimer")));
			Assert.Equal(0, GameData.getInstance().getCurrencyGroup().getGemDisplay().readableValue);
			wait(1f);
			Assert.True(click(CARD + "1/Fight"));
			Assert.Equal(1, GameManager.instance.getCurrentGameMode());
			Assert.Equal(tickets.getMaxTicket() - 1, tickets.getTotalTickets());
		}

		[Fact]
		public void leaderboardShowsRanksAndTiersAndScrollingReusesRows()
		{
			// Scores 999 down to 989 go to P1 through P11, then 1 to Ann, so ranks follow the
			// player numbers and Ann is 12th.
			for (int i = 1; i <= 11; i++)
			{
				post("player-" + i, "P" + i, 1000 - i);
			}
			post("player-a", "Ann", 1);
			openBossPanel(0);
			Assert.True(click("Canvas/Menu/Boss/Leaderboard"));
			var board = MenuUI.instance.leaderboardPanel;
			// Waits until the twelfth player (index 11) and the reward of rank 8 have both arrived
			// from the server.
			stepUntil(() => board.getPlayerInfo(11) != null && board.getRewardOfRank(8).Value != null);
			wait(0.1f);

			var rows = activeRows<LeaderboardPlayerInfo>("Players");
			Assert.Equal(7, rows.Count);
			Assert.Equal(("1", "P1", "iconRankTop1"), (text(rows[0], "Rank"), text(rows[0], "Name"), child(rows[0], "Medal").GetComponent<Image>().sprite.name));
			Assert.Equal(1.2f, child(rows[0], "Medal").transform.localScale.x, 3);
			Assert.False(child(rows[3], "Medal").GetComponent<Image>().enabled);
			Assert.NotEqual(rows[0].GetComponent<Image>().color, rows[1].GetComponent<Image>().color);
			Assert.Equal(rows[0].GetComponent<Image>().color, rows[2].GetComponent<Image>().color);

			var tiers = activeRows<LeaderboardRewardLine>("Rewards");
			Assert.Equal(("Top 1", "iconRankTop1", "500"), (text(tiers[0], "Title"), child(tiers[0], "Medal").GetComponent<Image>().sprite.name, text(tiers[0], "Rewards/Icon/Amount")));
			Assert.Equal("Top 11-100", text(tiers[4], "Title"));
			// Ann is 12th of 12: tier 5.
			Assert.Equal(new[] { 4 }, tiers.FindAll(t => child(t, "Highlight").activeSelf).ConvertAll(t => t.GetIndex()));

			// Setting the value raises onValueChanged; 0 moves the list to its end.
			find("Canvas/Menu/Leaderboard/Players/Scrollbar").GetComponent<Scrollbar>().value = 0f;
			var scrolled = activeRows<LeaderboardPlayerInfo>("Players");
			// Every row after scrolling is one of the seven objects from before, now showing
			// indices 5 to 11, the last seven of the twelve players.
			Assert.All(scrolled, r => Assert.Contains(r, rows));
			Assert.Equal(new List<int> { 5, 6, 7, 8, 9, 10, 11 }, scrolled.ConvertAll(r => r.GetIndex()));
			foreach (var row in scrolled)
			{
				int rank = row.GetIndex() + 1;
				Assert.Equal((rank.ToString(), rank == 12 ? "Ann" : "P" + rank), (text(row, "Rank"), text(row, "Name")));
			}
		}

		/// <summary>
		/// Sorted by row index so the asserts can go by position whatever order the rows have among
		/// their siblings.
		/// </summary>
		List<T> activeRows<T>(string pList) where T : OptimizedScrollItem
		{
			var rows = active<T>(find("Canvas/Menu/Leaderboard/" + pList + "/Viewport/Content"));
			rows.Sort((a, b) => a.GetIndex() - b.GetIndex());
			return rows;
		}

		/// <summary>
		/// Looks at direct children only and uses activeSelf, so a child switched off on its own is
		/// skipped while the parent's state is ignored.
		/// </summary>
		static List<T> active<T>(GameObject pParent) where T : Component
		{
			var items = new List<T>();
			for (int i = 0; i < pParent.transform.childCount; i++)
			{
				T item = pParent.transform.GetChild(i).GetComponent<T>();
				if (item != null && item.gameObject.activeSelf) items.Add(item);
			}
			return items;
		}

		static GameObject child(Component pItem, string pPath)
		{
			return Host.Commands.find(pItem.gameObject, pPath);
		}

		static string text(Component pItem, string pPath)
		{
			return child(pItem, pPath).GetComponent<Text>().text;
		}

		[Fact]
		public void rewardsAreClaimedThroughTheServer()
		{
			post("player-a", "Ann", 10);
			RServer.getDate(null);
			stepUntil(() => RServer.getCurrentTime().HasValue);
			GameData.getInstance().onlineEventGroup.initWBEvent(new WBEventDefinition { id_event = ServerHost.EVENT_ID }, DateTime.Now);
			IdleDefense.Server.WBReward[] rewards = null;
			// The callback stores r whatever ok says, so stepUntil waits for a non-null array.
			RServer.wbGetReward(ServerHost.EVENT_ID, (ok, r) => rewards = r);
			stepUntil(() => rewards != null);

			MenuUI.instance.showPanel(MenuUI.instance.worldBossFightEndPopup);
			MenuUI.instance.worldBossFightEndPopup.setRewardsInfo(rewards);
			wait(0.1f);
			Assert.Equal((true, false), (shown(END + "RewardsTitle"), shown(END + "TimeOutTitle")));
			Assert.Equal("500", read(END + "Rewards/Grid/Icon/Amount"));
			Assert.Equal((false, false), (shown(END + "Quit"), shown(END + "TryAgain")));

			Assert.True(click(END + "Claim"));
			// The claim goes through the server, so the popup closes only after frames are
			// stepped; the Processing overlay is gone by then.
			stepUntil(() => !shown("Canvas/Menu/WorldBossEnd"));
			Assert.False(shown("Canvas/SuperUI/Processing"));
			Assert.Equal(550, GameData.getInstance().getCurrencyGroup().getGemDisplay().readableValue);
		}

		[Fact]
		public void timeOutOffersTryAgainWhileFightsAreLeft()
		{
			OnlineEventGroup group = GameData.getInstance().onlineEventGroup;
			// Ends only once canFightWB turns false, so each pass must use up a fight; the popup
			// is shown anew each time because TryAgain closes it.
			while (group.canFightWB())
			{
				MenuUI.instance.showPanel(MenuUI.instance.worldBossFightEndPopup);
				MenuUI.instance.worldBossFightEndPopup.setTimeOutInfo("1.5K");
				wait(0.1f);
				Assert.Equal("You did 1.5K DMG\nTry harder next time.", read(END + "Description"));
				Assert.True(click(END + "TryAgain"));
				stepUntil(() => !shown("Canvas/Menu/WorldBossEnd"));
				Assert.Equal(1, GameManager.instance.getCurrentGameMode());
			}

			MenuUI.instance.showPanel(MenuUI.instance.worldBossFightEndPopup);
			MenuUI.instance.worldBossFightEndPopup.setTimeOutInfo("2K");
			Assert.False(shown(END + "TryAgain"));
			Assert.True(click(END + "Quit"));
			Assert.Equal(0, GameManager.instance.getCurrentGameMode());
			Assert.False(shown("Canvas/Menu/WorldBossEnd"));
		}

		[Fact]
		public void claimWithTheServerDownShowsTheErrorAndReturnsToTheGame()
		{
			// Stopped before anything is sent, so the claim's request finds no server.
			mServer.Stop();
			GameData.getInstance().onlineEventGroup.initWBEvent(new WBEventDefinition { id_event = ServerHost.EVENT_ID }, DateTime.Now);
			// Mode 1 is set first so that the return to mode 0 after the error can be seen.
			GameManager.instance.startGame(1);
			MenuUI.instance.showPanel(MenuUI.instance.worldBossFightEndPopup);
			MenuUI.instance.worldBossFightEndPopup.setRewardsInfo(new IdleDefense.Server.WBReward[0]);
			wait(0.1f);
			Assert.True(click(END + "Claim"));
			stepUntil(() => shown("Canvas/SuperUI/ServerError"));
			Assert.False(shown("Canvas/SuperUI/Processing"));
			Assert.Equal("CONNECTION ERROR", read("Canvas/SuperUI/ServerError/Title"));
			Assert.True(click("Canvas/SuperUI/ServerError/Close"));
			Assert.Equal(0, GameManager.instance.getCurrentGameMode());
			Assert.False(shown("Canvas/Menu/WorldBossEnd"));
		}
	}
}
