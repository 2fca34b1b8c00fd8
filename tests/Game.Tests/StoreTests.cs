/*
 * UI tests click through the built menu scene while a local game server supplies the server time
 * and configuration. The server is started by a field initializer before the base class builds the
 * scene. The constructor then steps frames until the Christmas window has arrived and saves that
 * window, so `Dispose` can undo tests that move it. `Dispose` also resets the billing answer and
 * stops the server. The helpers read labels, visibility and the store scroll position by hierarchy
 * path. `logOf` and `billingAsks` capture console output to count billing requests and check
 * logged values.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Billing;
using GameServer;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The store, its packs, the video ad, hero cards and skins in the scene, with the game-server
	/// stand-in giving the server time (the Christmas window runs from today for 14 days).
	/// </summary>
	public class StoreTests : SceneTest
	{
		/// <summary>
		/// The section prefixes end in a slash so that child names can be appended directly.
		/// Helpers that need the node itself trim that slash.
		/// </summary>
		const string STORE = "Canvas/Menu/StorePanel/";
		const string CONTENT = STORE + "ScrollView/Viewport/Content/";
		const string HERO = "Canvas/Menu/PurchaseCharacterPopup/";
		const string SKINS = "Canvas/Menu/SkinManagerPanel/";

		// Started before the scene is built (field initializers run before the base constructor).
		readonly ServerHost mServer = serve();
		/// <summary>
		/// The window that arrived from the server is kept so that `Dispose` can restore it after
		/// tests that move it.
		/// </summary>
		readonly DateTime mChristmasStart;
		readonly DateTime mChristmasEnd;

		static ServerHost serve()
		{
			ServerHost server = new ServerHost();
			server.Start(ServerAddress.port);
			return server;
		}

		public StoreTests()
		{
			// The server time and then its configuration (the Christmas window) arrive once per run.
			for (int i = 0; i < 2000 && !GameConfig.isChristmas(); i++)
			{
				FrameDriver.Step();
				Thread.Sleep(1);
			}
			Assert.True(GameConfig.isChristmas());
			mChristmasStart = GameConfig.christmasDateStart;
			mChristmasEnd = GameConfig.christmasDateEnd;
			wait(0.5f);
		}

		public override void Dispose()
		{
			GameConfig.christmasDateStart = mChristmasStart;
			GameConfig.christmasDateEnd = mChristmasEnd;
			// Billing refuses by default, and only the paid-pack test turns payment on. Resetting
			// it here keeps that test from affecting the others.
			BillingService.answerPaid = false;
			mServer.Stop();
			base.Dispose();
		}

		string read(string pPath)
		{
			// This throws if the node has no `Text` component, so it is only used on label paths.
			return find(pPath).GetComponent<Text>().text;
		}

		bool shown(string pPath)
		{
			// `activeInHierarchy` is false when any parent is inactive, so a hidden popup counts
			// as hidden even if its own node is active.
			return find(pPath.TrimEnd('/')).activeInHierarchy;
		}

		static double gems()
		{
			return GameData.getInstance().getCurrencyGroup().getGemDisplay().toDouble();
		}

		static void setGems(long pGems)
		{
			CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
			// This adds the difference, which may be negative, from the displayed balance. For
			// example, going from 50 gems with `setGems(500)` adds 450.
			currency.addGem(pGems - (long)gems());
		}

		float contentY()
		{
			// The content's anchored y is the scroll offset that a store target jumps to. It is 0
			// at the top, 3200 for gems and 5600 for skins.
			return find(CONTENT.TrimEnd('/')).GetComponent<RectTransform>().anchoredPosition.y;
		}

		void openStore()
		{
			Assert.True(click("Canvas/HUD/Buttons/Store"));
			wait(0.1f);
		}

		/// <summary>What the game logs while pAction runs.</summary>
		static string logOf(Action pAction)
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				pAction();
			}
			finally
			{
				// The console is restored in `finally`, so the game's output goes back to the real
				// console even if the action throws.
				Console.SetOut(console);
			}
			return log.ToString();
		}

		/// <summary>Counts billing's answers while pAction runs.</summary>
		static int billingAsks(Action pAction)
		{
			// Splitting on the marker gives one more piece than the number of matches. For
			// example, two purchase lines split into three pieces, so the result is 2.
			return logOf(pAction).Split("[Billing] purchase").Length - 1;
		}

		static CharacterData offeredHero(int pSlot)
		{
			GameData data = GameData.getInstance();
			// The daily-offer slot gives a character id, which is then looked up among the allies.
			return data.getAlliesGroup().getCharacterById(data.dailyOfferGroup.getCharacterId(pSlot));
		}

		[Fact]
		public void storeBuildsOverFramesShowsCountdownsAndJumpsToATargetOnce()
		{
			// Each power-up's stock is its type + 1, so the cards' amounts show the types' order.
			foreach (int type in new[] { 0, 1, 2, 4 })
			{
				// Stocks become type 0 = 1, type 1 = 2, type 2 = 3 and type 4 = 5. The amounts
				// read later, x1, x3, x2, x5, x5, map back to types 0, 2, 1, 4, 4.
				GameData.getInstance().getPowerUpGroup().getPowerupByType(type).ForEach(p => p.addToStock(type + 1));
			}
			// Rebuilding the scene makes the store show the new stock.
			restartScene();
			// Right after the rebuild, only the first section has been built. Half a second later,
			// every section is active, which shows that the store builds over several frames.
			Assert.True(find(CONTENT + "DailyOffers/Grid").transform.GetChild(0).gameObject.activeSelf);
			Assert.False(find(CONTENT + "Gems").activeSelf);
			wait(0.5f);
			foreach (string box in new[] { "Chests", "PowerUps", "GoldCards", "Gems", "Misc", "PiggyBank", "Skins" })
			{
				Assert.True(find(CONTENT + box).activeSelf, box);
			}
			Assert.Equal(4, find(CONTENT + "Chests/Grid").transform.childCount);
			// Speed, damage, skill and x2 gold, one of each per row.
			Assert.Equal(new[] { "x1", "x3", "x2", "x5", "x5" },
				Enumerable.Range(1, 5).Select(i => read(CONTENT + "PowerUps/Grid/PowerUp(Clone)#" + i + "/Amount")));
			Assert.Equal(5, find(CONTENT + "PowerUps/Grid").transform.childCount);
			// The one gold card holds 15 minutes of offline gold.
			Assert.Equal(1, find(CONTENT + "GoldCards/Grid").transform.childCount);
			Assert.Equal(LogicGeneral.calcOfflineGold(900, 0, false).GetKKKString(), read(CONTENT + "GoldCards/Grid/PowerUp/Amount"));
			Assert.Equal(3, find(CONTENT + "Gems/Grid").transform.childCount);
			Assert.Equal("Idle Heroes Arena", read(CONTENT + "Misc/Grid/CrossApp/Name"));

			// The Christmas shortcut targets the skins (y 5600).
			Assert.True(click("Canvas/HUD/Shortcuts/Christmas"));
			wait(0.1f);
			Assert.Equal(5600f, contentY());
			// The cooldown text is captured before waiting, so the comparison after the wait
			// proves that the text ticked.
			string cooldown = read(CONTENT + "DailyOffers/Cooldown");
			Assert.Matches(@"^\d\dd \d\d:\d\d:\d\d$", read(CONTENT + "Skins/EventCountdown"));
			// Two seconds hold a tick of the store's 1 s loop even when the loop restarts meanwhile.
			wait(2.1f);
			Assert.NotEqual(cooldown, read(CONTENT + "DailyOffers/Cooldown"));

			Assert.True(click(STORE + "BtnClose"));
			openStore();
			// The Christmas target was used by the first open, so a plain reopen starts at the
			// top.
			Assert.Equal(0f, contentY());

			// A new day targets the daily offers; that target is used by the next open, so a later
			// one is taken.
			ralderix.RGame.raiseEvent(new EndOfDayEvent { totalDay = 2 });
			Assert.True(click(STORE + "BtnClose"));
			openStore();
			Assert.True(click(STORE + "BtnClose"));
			MenuUI.instance.storePanel.setTargetStore(StorePanel.REGION_SKIN, false);
			openStore();
			// The skin target set after the daily-offer target was used is the one this open jumps
			// to.
			Assert.Equal(5600f, contentY());
		}

		[Fact]
		public void packsShowTheirOfferAndWorkAgainAfterBillingRefuses()
		{
			openStore();
			// The second gem pack shows its amount of 1500.
			Assert.Equal("1500", read(CONTENT + "Gems/Grid/ShopItem(Clone)#2/Amount"));

			const string show = CONTENT + "StarterPack/PackShow/";
			Assert.Equal("STARTER PACK", read(show + "Name"));
			Assert.Equal("$1.99", read(show + "Price"));
			Assert.Equal("$5.99", read(show + "FakePrice/Value"));
			Assert.Equal("x500", read(show + "Rewards/Reward/Amount"));
			Assert.True(shown(show + "BonusMark"));
			string left = read(show + "Expiration");
			wait(1.1f);
			Assert.NotEqual(left, read(show + "Expiration"));
			// Billing refuses, so each click reaches billing once and nothing stays locked. Both
			// clicks are therefore counted.
			Assert.Equal(2, billingAsks(() => { click(show + "BtnBuy"); click(show + "BtnBuy"); }));

			Assert.True(click(STORE + "BtnClose"));
			Assert.True(click("Canvas/HUD/Shortcuts/SpecialPack"));
			wait(0.1f);
			const string popup = "Canvas/Menu/SpecialPackPopup/";
			Assert.Equal("STARTER PACK", read(popup + "Name"));
			Assert.True(shown(popup + "FakePrice"));
			Assert.Matches(@"^\d\d:\d\d:\d\d$", read(popup + "Expiration"));
			Assert.Equal(2, billingAsks(() => { click(popup + "BtnBuy"); click(popup + "BtnBuy"); }));
			// After the refusals, the processing overlay is hidden and the balance stays at the
			// fresh save's 50 gems.
			Assert.False(find("Canvas/SuperUI/Processing").activeSelf);
			Assert.Equal(50, gems());
		}

		[Fact]
		public void siloCardOpensThePiggyDealAndReadsMaxAtTheTopLevel()
		{
			openStore();
			const string silo = CONTENT + "PiggyBank/Grid/ShopItem(Clone)/";
			Assert.Equal(1, find(CONTENT + "PiggyBank/Grid").transform.childCount);
			Assert.Equal("1", read(silo + "Level/Value"));
			Assert.True(click(silo + "BtnBuy"));
			Assert.True(shown("Canvas/Menu/PiggyDealPopup"));
			// The popup's name and price are compared as a pair with the card's own price label.
			Assert.Equal(("PIGGY BANK", read(silo + "Price")), (read("Canvas/Menu/PiggyDealPopup/Name"), read("Canvas/Menu/PiggyDealPopup/Price")));

			GameData.getInstance().getGamePlayGroup().upgradeSilo(GameConstants.getMaxSiloLevel());
			Assert.True(click(STORE + "BtnClose"));
			// Reopening rebuilds the card, which now reads MAX at the top silo level.
			openStore();
			Assert.Equal("MAX", read(silo + "Price"));
		}

		[Fact]
		public void videoAdGrantsTenGemsForAViewAndGreysAtZero()
		{
			// One view is left, so a single watch uses it up.
			FreeData.remainingViewAd = 1;
			openStore();
			wait(1.1f);
			Assert.True(click(CONTENT + "Misc/Grid/VideoAd/BtnWatch"));
			// The watch grants 10 gems, taking the balance from 50 to 60. With no views left, the
			// button refuses the second click.
			Assert.Equal(60, gems());
			Assert.Equal(0, FreeData.remainingViewAd);
			Assert.False(click(CONTENT + "Misc/Grid/VideoAd/BtnWatch"));
		}

		[Fact]
		public void heroCardsRankUpThroughTheAnimationCostMoreAndLockAtTwenty()
		{
			setGems(100000);
			CharacterData hero = offeredHero(0);
			int rank = hero.getCurrentRank();
			openStore();
			Assert.True(click(CONTENT + "DailyOffers/Grid/HeroOffer/BtnOpen"));
			Assert.Equal(hero.getName(), read(HERO + "Info/Name"));
			Assert.Equal("Buy 10 cards", read(HERO + "BtnOption2/Label"));
			int price1 = int.Parse(read(HERO + "BtnOption1/Price"));
			int price10 = int.Parse(read(HERO + "BtnOption2/Price"));

			// The 10-card purchase logs the gems it spent, and the log line must carry exactly the
			// displayed price.
			Assert.Contains("total_gem_spent_to_offer total_gem=" + price10 + "\n", logOf(() => click(HERO + "BtnOption2")));
			Assert.Equal(100000 - price10, gems());
			wait(0.1f);
			Assert.Equal(GameData.getInstance().getCurrencyGroup().getGemDisplay().GetKKKString(), read(STORE + "GemHub/Amount"));
			Assert.True(hero.getCurrentRank() > rank);
			// During the animation, the rank label still shows the old rank. A rank of 0 is shown
			// as 1.
			Assert.Equal(Math.Max(1, rank).ToString(), read(HERO + "Info/Rank"));
			wait(20);
			Assert.Equal(hero.getCurrentRank().ToString(), read(HERO + "Info/Rank"));
			// The rank-up raises the single-card price.
			Assert.True(int.Parse(read(HERO + "BtnOption1/Price")) > price1);

			// The second 10-card purchase reaches the rank cap of 20, so both buy buttons turn
			// grey once the animation ends.
			Assert.True(click(HERO + "BtnOption2"));
			wait(20);
			Assert.Equal((Color.grey, Color.grey), (find(HERO + "BtnOption1").GetComponent<Image>().color, find(HERO + "BtnOption2").GetComponent<Image>().color));
		}

		[Fact]
		public void tooFewGemsForHeroCardsSendsThePlayerToTheGemStore()
		{
			setGems(0);
			// Slot 1 counts 15 cards already bought, so the second option offers only the 5 cards
			// up to 20. Its price is the offer cost from 15 to 20.
			GameData.getInstance().dailyOfferGroup.addCharacterBuyCount(1, 15);
			CharacterData hero = offeredHero(1);
			openStore();
			Assert.True(click(CONTENT + "DailyOffers/Grid/HeroOffer(Clone)/BtnOpen"));
			Assert.Equal(hero.getName(), read(HERO + "Info/Name"));
			Assert.Equal("Buy 5 cards", read(HERO + "BtnOption2/Label"));
			Assert.Equal(LogicGeneral.calcDailyOfferCosts(hero.getRarity(), 15, 20).ToString(), read(HERO + "BtnOption2/Price"));
			// With 0 gems, buying a card closes the popup and scrolls the store to the gem
			// section.
			Assert.True(click(HERO + "BtnOption1"));
			Assert.False(shown(HERO));
			wait(2);
			// The gem section's y.
			Assert.Equal(3200f, contentY());
		}

		[Fact]
		public void rewardCharacterGrantsFreeCardsAndClosesAfterTheAnimation()
		{
			CharacterData archer = GameData.getInstance().getAlliesGroup().getCharacterById(2);
			// As reward code does.
			MenuUI.instance.showPurchaseCharacterPopup(archer, -1);
			// Twelve free cards repeat the archer trace: rank 0 to 2, then rank 3. No buy buttons
			// are shown and no gems are spent.
			MenuUI.instance.purchaseCharacterPopup.rewardCharacter(12);
			Assert.Equal(3, archer.getCurrentRank());
			Assert.False(shown(HERO + "BtnOption1"));
			Assert.Equal(50, gems());
			// The popup stays open while the animation plays and closes by itself within the next
			// 10 seconds.
			wait(3);
			Assert.True(shown(HERO));
			wait(10);
			Assert.False(shown(HERO));
			// The animation ranks up as the data does, 0 to 2 to 3, and keeps rank 3's bonus.
			Assert.Equal(("3", "+200%"), (read(HERO + "Info/Rank"), read(HERO + "Info/RankUp/Atk")));
		}

		[Fact]
		public void skinsAreListedGreyWithoutGemsAndBoughtWithGemsThenEquipped()
		{
			const string grid = SKINS + "Grid";
			openStore();
			Assert.True(click(CONTENT + "Skins/Grid/Skin/BtnOpen"));
			wait(0.1f);
			Assert.Equal(new[] { "Knight", "Golden Knight", "Santa Knight", "Nutcracker Knight" },
				new[] { "Skin", "Skin(Clone)", "Skin(Clone)#2", "Skin(Clone)#3" }.Select(s => read(grid + "/" + s + "/Name")));
			Assert.True(shown(grid + "/Skin/Equipped"));
			// The default skin is already equipped, so its EQUIP button refuses clicks.
			Assert.Equal("EQUIP", read(SKINS + "BtnBuy/Label"));
			Assert.False(click(SKINS + "BtnBuy"));

			Assert.True(click(grid + "/Skin(Clone)#2/BtnSelect"));
			// The Christmas skin shows a countdown because the window runs from today.
			Assert.StartsWith("End in: ", read(SKINS + "Countdown"));
			Assert.True(click(grid + "/Skin(Clone)/BtnSelect"));
			Assert.Equal("200", read(SKINS + "Cost/Value"));
			Assert.Equal("BUY", read(SKINS + "BtnBuy/Label"));
			Assert.False(shown(SKINS + "Countdown"));
			// The golden skin costs 200, and the 50-gem balance is too low, so BUY refuses.
			Assert.False(click(SKINS + "BtnBuy"));

			setGems(500);
			Assert.True(click(grid + "/Skin/BtnSelect"));
			Assert.True(click(grid + "/Skin(Clone)/BtnSelect"));
			// Buying spends 200 of the 500 gems, equips the new skin, unequips the default and
			// hides the cost.
			Assert.True(click(SKINS + "BtnBuy"));
			Assert.Equal(300, gems());
			Assert.True(shown(grid + "/Skin(Clone)/Equipped"));
			Assert.False(shown(grid + "/Skin/Equipped"));
			Assert.False(shown(SKINS + "Cost"));
		}

		[Fact]
		public void christmasSkinOutOfSeasonReadsCommingSoonOrExpired()
		{
			CharacterData knight = GameData.getInstance().getAlliesGroup().getCharacterById(1);
			DateTime now = RServer.getCurrentTime().Value;
			// The window is moved to tomorrow, and then into the past. `Dispose` puts it back.
			GameConfig.christmasDateStart = now.AddDays(1);
			GameConfig.christmasDateEnd = now.AddDays(2);
			MenuUI.instance.showSkinManagerPanel(knight);
			wait(0.1f);
			Assert.True(click(SKINS + "Grid/Skin(Clone)#2/BtnSelect"));
			Assert.Equal("Comming soon", read(SKINS + "Countdown"));
			Assert.False(click(SKINS + "BtnBuy"));

			GameConfig.christmasDateStart = now.AddDays(-2);
			GameConfig.christmasDateEnd = now.AddDays(-1);
			Assert.True(click(SKINS + "Grid/Skin(Clone)#3/BtnSelect"));
			Assert.Equal("Expired", read(SKINS + "Countdown"));
			Assert.False(click(SKINS + "BtnBuy"));
		}

		[Fact]
		public void skin108OpensLimitedPack4AndIsUnlockedOncePaid()
		{
			openStore();
			// The fourth Christmas card is the Snow Mage's: it opens the mage's skins.
			Assert.True(click(CONTENT + "Skins/Grid/Skin(Clone)#3/BtnOpen"));
			wait(0.1f);
			Assert.Equal("Winter Mage", read(SKINS + "Grid/Skin(Clone)/Name"));
			Assert.True(click(SKINS + "Grid/Skin(Clone)/BtnSelect"));
			// Buying this skin opens the special pack popup on top of the skin panel, which stays
			// shown.
			Assert.True(click(SKINS + "BtnBuy"));
			wait(0.1f);
			Assert.True(shown(SKINS));
			Assert.Equal("WINTER BUNDLE", read("Canvas/Menu/SpecialPackPopup/Name"));

			ShopPackageData pack = GameData.getInstance().shopItemsGroup.getLimitedPackById(4);
			int purchased = 0, packEvents = 0;
			ralderix.RGame.addListener<PurchasedShopItemEvent>(e => purchased += e.itemData == pack ? 1 : 0);
			pack.onPurchasedEvent += () => packEvents++;
			// With payment on, billing confirms the purchase, and buying the pack unlocks the
			// skin.
			BillingService.answerPaid = true;
			Assert.True(click("Canvas/Menu/SpecialPackPopup/BtnBuy"));
			Assert.False(shown(SKINS + "Grid/Skin(Clone)/Lock"));
			// Granted once: both events, and the one-time pack is gone.
			Assert.Equal((1, 1, true), (purchased, packEvents, pack.outOfDeal()));
		}
	}
}
