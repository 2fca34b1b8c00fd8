/*
 * Drives the scene's HUD and menus by path, with helpers from SceneTest. Each test changes saved
 * state through GameData groups, sometimes reaching private fields by reflection. It may raise
 * game events with RGame.raiseEvent, then runs frames with wait or rebuilds the scene with
 * restartScene. It then checks text, visibility and clicks. Areas covered include currency across
 * restarts, panels hiding one another, unlocks by tutorial and stage, badges and their clearing,
 * the daily rollover, shortcuts and popups, floating texts, pooled effects, header hubs, the
 * reward display and deferred popups.
 */
using System;
using System.Linq;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start, the HUD, menus and small widgets, through the scene the host builds.
	/// </summary>
	public class HudTests : SceneTest
	{
		/// <summary>
		/// Looked up on every access, so after restartScene it reads the new scene's component.
		/// </summary>
		GameUI hud
		{
			get { return find("Canvas/HUD").GetComponent<GameUI>(); }
		}

		GameData data
		{
			get { return GameData.getInstance(); }
		}

		/// <summary>
		/// Both prefixes end in a slash so a child name can be appended directly.
		/// </summary>
		const string BUTTONS = "Canvas/HUD/Buttons/";
		const string SHORTCUTS = "Canvas/HUD/Shortcuts/";

		string text(string pPath)
		{
			return find(pPath).GetComponent<Text>().text;
		}

		bool shown(string pPath)
		{
			// activeInHierarchy is false if any parent is inactive, so a child of a closed panel
			// counts as hidden.
			return find(pPath).activeInHierarchy;
		}

		[Fact]
		public void startShowsTheSavedGoldAndGemsAndASecondStartKeepsThem()
		{
			// 25 added gems must show as 75, so the state each test starts from holds 50 gems; the
			// header test below relies on the same 50.
			data.getCurrencyGroup().addGem(25);
			data.getCurrencyGroup().addGold(new ralderix.BigNumberAlpha(1500));
			// A short wait lets the HUD refresh before its labels are read.
			wait(0.1f);
			Assert.Equal("75", text("Canvas/HUD/Currency/Gems"));
			// The gold format is not pinned; the text need only be non-zero and unchanged after
			// the restart.
			string gold = text("Canvas/HUD/Currency/Gold");
			Assert.NotEqual("0", gold);

			restartScene();

			Assert.Equal("75", text("Canvas/HUD/Currency/Gems"));
			Assert.Equal(gold, text("Canvas/HUD/Currency/Gold"));
		}

		[Fact]
		public void hudButtonsOpenTheirPanelsAndAPanelHidesTheOtherPanels()
		{
			// click returns false for a button that cannot be pressed, as the greyed buttons below
			// show.
			Assert.True(click(BUTTONS + "Store"));
			Assert.True(shown("Canvas/Menu/StorePanel"));
			Assert.True(click(BUTTONS + "Objectives"));
			Assert.True(shown("Canvas/Menu/Objectives"));
			Assert.False(shown("Canvas/Menu/StorePanel"));
			Assert.True(click(BUTTONS + "Settings"));
			Assert.True(shown("Canvas/Menu/Settings"));
			Assert.True(click("Canvas/Menu/Settings/Close"));
			// Closing Settings leaves no panel open, so opening it had already hidden Objectives.
			Assert.False(MenuUI.instance.isThereAnyPanelActive());
		}

		[Fact]
		public void heroesAndArtifactsStayGreyedUntilTheirTutorialOrStage()
		{
			Assert.False(click(BUTTONS + "Heroes"));
			Assert.False(click(BUTTONS + "Artifacts"));

			// The event makes the HUD react to the completed tutorial without a restart, and wave
			// 399 supplies the stage Artifacts waits for.
			setTutorial(2, 1);
			ralderix.RGame.raiseEvent(new StartTutorialEvent { tutorialId = 2 });
			reachWave(399);

			Assert.True(click(BUTTONS + "Heroes"));
			Assert.True(shown("Canvas/Menu/Heroes"));
			Assert.True(click(BUTTONS + "Artifacts"));
			Assert.True(shown("Canvas/Menu/Artifacts"));
		}

		[Fact]
		public void challengeOpensTheBossPanelInTheIdleGameAndTheQuitPanelInABossSession()
		{
			// Outside a session the button opens the boss panel; after startGame(1) the same
			// button offers to quit.
			Assert.True(click(BUTTONS + "Challenge"));
			Assert.True(MenuUI.instance.bossPanel.gameObject.activeSelf);

			GameManager.instance.startGame(1);
			Assert.True(click(BUTTONS + "Challenge"));
			Assert.True(shown("Canvas/Menu/QuitSession"));
		}

		[Fact]
		public void badgesFollowTheEventsAndClearWhenTheirPanelOpens()
		{
			// Cards, a finished objective, the artifact stage and a second day together must raise
			// all four badges.
			data.getAlliesGroup().getCharacterById(2).collectCard(1000);
			ralderix.RGame.raiseEvent(new FinishedObjectiveEvent());
			reachWave(399);
			ralderix.RGame.raiseEvent(new EndOfDayEvent { totalDay = 2 });
			foreach (string button in new[] { "Heroes", "Objectives", "Artifacts", "Store" })
			{
				Assert.True(shown(BUTTONS + button + "/Badge"), button);
			}

			// Opening three of the panels clears their badges; the Heroes badge is cleared by
			// ResetToBeginEvent instead.
			click(BUTTONS + "Artifacts");
			click(BUTTONS + "Store");
			click(BUTTONS + "Objectives");
			ralderix.RGame.raiseEvent(new ResetToBeginEvent());
			foreach (string button in new[] { "Heroes", "Objectives", "Artifacts", "Store" })
			{
				Assert.False(shown(BUTTONS + button + "/Badge"), button);
			}
		}

		[Fact]
		public void closingTheObjectivesChecksAgainForClaimableObjectives()
		{
			data.getAlliesGroup().getCharacterById(2).collectCard(1000);
			// Opening clears the badge, and closing checks again; the cards still qualify, so it
			// returns.
			click(BUTTONS + "Objectives");
			Assert.False(shown(BUTTONS + "Objectives/Badge"));
			click("Canvas/Menu/Objectives/Close");
			Assert.True(shown(BUTTONS + "Objectives/Badge"));
		}

		[Fact]
		public void theFirstDayRaisesNoStoreBadgeAndAStartOnALaterDayDoes()
		{
			// A first day raises no store badge.
			Assert.False(shown(BUTTONS + "Store/Badge"));

			// The save says the last day played was yesterday.
			ralderix.IntegerData lastDay = (ralderix.IntegerData)field(data.playTrackingGroup, "mLastDay");
			// Yesterday's day is saved so the rebuilt scene starts on a new day.
			lastDay.setValue(lastDay.getValue() - 1);
			data.playTrackingGroup.save();
			restartScene();
			Assert.True(shown(BUTTONS + "Store/Badge"));
		}

		[Fact]
		public void aRunningSessionCrossesMidnightIntoANewDay()
		{
			// A buy count of 5 makes the daily reset visible.
			data.dailyOfferGroup.addCharacterBuyCount(0, 5);
			// The clock reads 23:00, an hour before the daily countdown ends.
			DateTime now = GameData.now();
			set(data, "mStartTime", (DateTime)field(data, "mStartTime") + (now.Date.AddHours(23) - now));
			// One hour left on the daily countdown.
			data.playTrackingGroup.getDailyTimerTask().setRemainSeconds(3600f);

			// Passing the countdown must reset the buy count and restart the timer at a full day;
			// the extra 0.1 s run after the reset explains the 86399 to 86400 range.
			wait(3600.1f);

			Assert.True(shown(BUTTONS + "Store/Badge"));
			Assert.Equal(0, data.dailyOfferGroup.getCharacterBuyCount(0));
			Assert.InRange(data.playTrackingGroup.getDailyTimerTask().getRemainSeconds(), 86399f, 86400f);
		}

		[Fact]
		public void theArtifactBadgeIsRaisedOnceHoweverOftenTheStageIsCrossed()
		{
			// The badge raised at 399 is cleared by opening the panel; crossing again at 409 must
			// not raise it.
			reachWave(399);
			click(BUTTONS + "Artifacts");
			reachWave(409);
			Assert.False(shown(BUTTONS + "Artifacts/Badge"));
		}

		[Fact]
		public void aSavedStagePastTheThresholdEnablesArtifactsAtTheNextStart()
		{
			// Only the saved wave carries over, so Artifacts must unlock from it at the next
			// start.
			reachWave(399);
			restartScene();
			Assert.True(click(BUTTONS + "Artifacts"));
		}

		[Fact]
		public void shortcutsShowAtMostTwoAndTheStarterPackPopupOpensOncePerDay()
		{
			// The server is stopped in finally so a failed assert does not leave the port taken
			// for later tests.
			GameServer.ServerHost server = new GameServer.ServerHost();
			server.Start(ServerAddress.port);
			try
			{
				// A fresh process has no config yet; it asks for it after the server time.
				GameConfig.christmasDateEnd = DateTime.MinValue;
				// Tutorial 8 completed is the state under which the shortcuts are checked.
				setTutorial(8, 2);
				restartScene();
				// Waits for both the popup and the config loaded after the server time, since
				// either may arrive later.
				stepUntil(() => shown("Canvas/Menu/SpecialPackPopup") && GameConfig.christmasDateEnd != DateTime.MinValue);
				wait(0.1f);
				Assert.True(shown(SHORTCUTS + "Christmas"));
				Assert.False(shown(SHORTCUTS + "SpecialPack"));
				// However many shortcuts apply, no more than two show at once.
				int count = new[] { "Christmas", "Casino", "AdShortcut", "SpecialPack" }.Count(s => shown(SHORTCUTS + s));
				Assert.True(count <= 2);

				// A second start on the same day must not open the popup again.
				restartScene();
				// Its absence is checked only once the server time has arrived and another second
				// has run, so it is not just a popup that has yet to open.
				stepUntil(() => RServer.getCurrentTime().HasValue);
				wait(1f);
				Assert.False(shown("Canvas/Menu/SpecialPackPopup"));
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void theCasinoShortcutShowsAtTheNextPollOnceTutorialEightIsDone()
		{
			setTutorial(8, 2);
			Assert.False(shown(SHORTCUTS + "Casino"));
			// 30.5 s is long enough to reach the next poll.
			wait(30.5f);
			Assert.True(shown(SHORTCUTS + "Casino"));
			Assert.True(click(SHORTCUTS + "Casino"));
			Assert.True(shown("Canvas/Menu/Casino"));
		}

		[Fact]
		public void floatingTextsRiseAndReturnToTheirPool()
		{
			Transform fx = find("Canvas/HUD/FX").transform;
			// Damage text is shown in the BigNumberAlpha KKK format.
			hud.obtainDmgText(new ralderix.BigNumberAlpha(1500), Vector3.zero);
			Text damage = fx.GetComponentInChildren<Text>();
			Assert.Equal(new ralderix.BigNumberAlpha(1500).GetKKKString(), damage.text);
			// After 0.8 s the text has risen and gone back to its pool inactive.
			wait(0.8f);
			Assert.True(damage.transform.position.y > 0.2f);
			Assert.False(damage.gameObject.activeSelf);

			hud.obtainDmgText(new ralderix.BigNumberAlpha(7), Vector3.zero);
			hud.obtainGoldText(new ralderix.BigNumberAlpha(7), Vector3.zero);
			hud.obtainHealText(new ralderix.BigNumberAlpha(7), Vector3.zero);
			hud.obtainCritText("CRIT", Vector3.zero);
			hud.obtainMissText(Vector3.zero);
			// The earlier damage text is reused from the pool instead of a new one being made.
			Assert.True(damage.gameObject.activeSelf);
			Assert.Equal(5, texts(fx).Count(t => t.gameObject.activeSelf));
			// freeTextEffects returns every active text at once.
			hud.freeTextEffects();
			Assert.Equal(0, texts(fx).Count(t => t.gameObject.activeSelf));
		}

		[Fact]
		public void noFloatingTextWhileAPanelIsOpen()
		{
			// With a panel open, no text object is made at all, so FX holds no Text, inactive or
			// not.
			click(BUTTONS + "Settings");
			hud.obtainGoldText(new ralderix.BigNumberAlpha(5), Vector3.zero);
			Assert.Empty(texts(find("Canvas/HUD/FX").transform));
		}

		[Fact]
		public void theUpgradeEffectReusesItsSevenInstancesAndTowerBarsFill()
		{
			// Nine plays against seven instances: the pool stops growing at 7 and reuses them.
			for (int i = 0; i < 9; i++) hud.playUpgradeFX(new Vector3(i, 0, 0));
			ParticleSystem[] effects = particles(find("Canvas/HUD/FX").transform);
			Assert.Equal(7, effects.Length);
			Assert.All(effects, e => Assert.True(e.gameObject.activeSelf));
			// After 1.5 s every instance has finished and is inactive.
			wait(1.5f);
			Assert.All(effects, e => Assert.False(e.gameObject.activeSelf));

			// true fills the ally bar, false the enemy bar.
			hud.setTowerHP(0.4f, true);
			hud.setTowerHP(0.7f, false);
			Assert.Equal(0.4f, find("Canvas/HUD/AllyHP").GetComponent<Image>().fillAmount);
			Assert.Equal(0.7f, find("Canvas/HUD/EnemyHP").GetComponent<Image>().fillAmount);
		}

		[Fact]
		public void theDailyGiftIsLockedBeforeStageTwentyAndOpensTheCheckInAfter()
		{
			click(BUTTONS + "Settings");
			Assert.Equal("Unlock at stage 20", text("Canvas/Menu/Settings/DailyGift/Message"));
			Assert.False(click("Canvas/Menu/Settings/DailyGift/Open"));

			// reachWave turns wave 190 into its stage with calcStage; this test expects that stage
			// to unlock the gift.
			reachWave(190);
			// Settings is reopened so it reads the new stage.
			click("Canvas/Menu/Settings/Close");
			click(BUTTONS + "Settings");
			wait(0.1f);
			Assert.Equal("Daily Gift", text("Canvas/Menu/Settings/DailyGift/Message"));
			Assert.True(click("Canvas/Menu/Settings/DailyGift/Open"));
			Assert.True(shown("Canvas/Menu/CheckIn"));
			// The check-in opens over Settings without closing it.
			Assert.True(shown("Canvas/Menu/Settings"));
		}

		[Fact]
		public void popUpHeaderShowsItsHubsRefreshesThemAndItsCloseButtonClosesTheScene()
		{
			const string HEADER = "Canvas/Menu/Artifacts/Header/";
			reachWave(399);
			click(BUTTONS + "Artifacts");
			Assert.Equal("ARTIFACTS", text(HEADER + "Title"));
			Assert.Equal(2, find(HEADER + "Hubs").transform.childCount);

			// The gem hub shows 50 + 10 = 60 only after reopening, so hubs are refreshed when the
			// panel opens.
			data.getCurrencyGroup().addGem(10);
			click(HEADER + "Close");
			Assert.False(shown("Canvas/Menu/Artifacts"));
			click(BUTTONS + "Artifacts");
			Assert.Equal("60", find(HEADER + "Hubs").transform.GetChild(1).GetComponentInChildren<Text>().text);
		}

		[Fact]
		public void aRewardAppearsBusyThenIdlesWithItsStarsAndStopAllFXClearsTheRankUpEffect()
		{
			AnimatedRewardDisplay display = find("Canvas/RewardDisplay").GetComponent<AnimatedRewardDisplay>();
			// Quantity 3 shows as x3, and with 7 the star viewer shows 2 stars.
			display.show(SpritesCollection.instance.GetCommonIcon("iconGem"), 3, 7);
			Assert.False(display.isAvailable());
			Assert.Equal("x3", text("Canvas/RewardDisplay/Quantity"));
			StarViewer stars = display.GetComponentInChildren<StarViewer>();
			Assert.Equal(2, stars.getStarVisible());
			Assert.Equal("iconStar2", stars.firstStar.sprite.name);
			// The display is busy while it animates and free again after 1.1 s.
			wait(1.1f);
			Assert.True(display.isAvailable());

			display.playRankUpFx();
			// The rank-up effect is a clone placed under Collections.
			GameObject starFX = find("Canvas/Collections/StarFX(Clone)");
			Assert.True(starFX.activeSelf);
			display.stopAllFX();
			Assert.False(starFX.activeSelf);
		}

		[Fact]
		public void aPopupShownWhenFreeWaitsForTheOpenPanelToClose()
		{
			MenuUI menu = MenuUI.instance;
			click(BUTTONS + "Settings");
			// With the flag set, the popup is held back while Settings is open; closing it lets
			// the popup show and clears the flag.
			menu.mustWaitForNoPanel = true;
			menu.showPanelWhenFree(menu.checkinRewardPanel);
			wait(0.1f);
			Assert.False(shown("Canvas/Menu/CheckIn"));
			click("Canvas/Menu/Settings/Close");
			wait(0.1f);
			Assert.True(shown("Canvas/Menu/CheckIn"));
			Assert.False(menu.mustWaitForNoPanel);
		}

		/// <summary>
		/// Only direct children that carry a Text are returned.
		/// </summary>
		static Text[] texts(Transform pParent)
		{
			return Enumerable.Range(0, pParent.childCount).Select(i => pParent.GetChild(i).GetComponent<Text>()).Where(t => t != null).ToArray();
		}

		static ParticleSystem[] particles(Transform pParent)
		{
			return Enumerable.Range(0, pParent.childCount).Select(i => pParent.GetChild(i).GetComponent<ParticleSystem>()).Where(p => p != null).ToArray();
		}
	}
}
