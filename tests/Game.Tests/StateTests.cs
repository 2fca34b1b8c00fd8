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
			RGame.newInstance();
			mData = GameData.newInstance();
		}

		public override void Dispose()
		{
			GameConfig.serverTime = RServer.getCurrentTime;
			GameConfig.christmasDateStart = GameConfig.christmasDateEnd = DateTime.MinValue;
			base.Dispose();
		}

		[Fact]
		public void PayingGemsNeedsEnoughGems()
		{
			CurrencyGroup currency = mData.getCurrencyGroup();
			Assert.False(currency.payGem(BigNumberAlpha.Create(CurrencyGroup.START_GEMS + 1)));
			Assert.Equal(CurrencyGroup.START_GEMS, currency.getGemDisplay().toDouble());

			Assert.True(currency.payGem(BigNumberAlpha.Create(30)));
			Assert.Equal(CurrencyGroup.START_GEMS - 30, currency.getGemDisplay().toDouble());
		}

		[Fact]
		public void CollectingCardsRanksUpAcrossSeveralRanks()
		{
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
			Assert.Single(events.FindAll(e => e is UnlockNewCharactersEvent));
			Assert.Equal(2, events.FindAll(e => e is CharacterRankedUpEvent).Count);
		}

		[Fact]
		public void DailyOfferPriceGrowsWithCountAndStopsAt20()
		{
			int rare = (int)Rarity.RARE;
			Assert.True(LogicGeneral.calcDailyOfferCosts(rare, 20, 21) > LogicGeneral.calcDailyOfferCosts(rare, 19, 20));
			Assert.Equal(LogicGeneral.calcDailyOfferCosts(rare, 20, 21), LogicGeneral.calcDailyOfferCosts(rare, 30, 31));
			Assert.Equal(LogicGeneral.calcDailyOfferCosts(rare, 0, 1) + LogicGeneral.calcDailyOfferCosts(rare, 1, 2),
				LogicGeneral.calcDailyOfferCosts(rare, 0, 2));
		}

		[Fact]
		public void BuyingSkinWithGemsAndEquippingMovesTheMark()
		{
			List<SkinData> skins = mData.skinsGroup.GetSkins(1);
			SkinData gold = skins.Find(s => s.getId() == 102);
			mData.getCurrencyGroup().addGem(gold.baseData.unlockValue);
			Assert.True(gold.Buy());
			gold.Equip();

			Assert.Equal(CurrencyGroup.START_GEMS, mData.getCurrencyGroup().getGemDisplay().toDouble());
			Assert.Equal(new[] { gold }, skins.FindAll(s => s.equipped));
			Assert.False(skins.Find(s => s.getId() == 101).equipped);
		}

		[Fact]
		public void UsingTicketsAndTheCooldownRefill()
		{
			TicketGroup tickets = mData.getTicketGroup();
			Assert.Equal(0f, tickets.getTicketCooldownSeconds());
			for (int i = 0; i < TicketGroup.MAX_TICKETS; i++)
			{
				Assert.True(tickets.useTicket());
			}

			Assert.False(tickets.useTicket());
			Assert.InRange(tickets.getTicketCooldownSeconds(), TicketGroup.TICKET_COOLDOWN - 1, TicketGroup.TICKET_COOLDOWN);

			runSeconds(TicketGroup.TICKET_COOLDOWN * 2 + 10);

			Assert.Equal(2, tickets.getTotalTickets());
			Assert.InRange(tickets.getTicketCooldownSeconds(), TicketGroup.TICKET_COOLDOWN - 11, TicketGroup.TICKET_COOLDOWN - 9);
		}

		[Fact]
		public void ShopItemBonusAndExpiryOnlyInsideItsWindow()
		{
			ShopItemData pack = mData.shopItemsGroup.getGemPacks().Find(p => p.bonusAmount > 0);
			DateTime inside = pack.bonusStart.AddHours(1);
			DateTime after = pack.bonusEnd.AddSeconds(1);

			Assert.True(pack.isGoodTime(inside));
			Assert.Equal(pack.rewardAmount + pack.bonusAmount, pack.getAmount(inside));
			Assert.True(pack.getLeftTimeExpiration(inside) > 0);
			GameConfig.serverTime = () => inside;
			Assert.True(pack.hasBonus);

			Assert.False(pack.isGoodTime(after));
			Assert.False(pack.isGoodTime(null));
			Assert.Equal(pack.rewardAmount, pack.getAmount(after));
			Assert.True(pack.getLeftTimeExpiration(after) < 0);
			GameConfig.serverTime = () => after;
			Assert.False(pack.hasBonus);
		}

		[Fact]
		public void OfflineGoldGrowsWithWaveAndCalcStage()
		{
			Assert.Equal(1, LogicGeneral.calcStage(9));
			Assert.Equal(2, LogicGeneral.calcStage(10));

			BigNumberAlpha gold = LogicGeneral.calcOfflineGold(900, 0, false);
			Assert.Equal("4.5K", gold.GetKKKString());
			Assert.Equal("2.3K", BigNumberAlpha.Create(2300).GetKKKString());
			Assert.True(LogicGeneral.calcOfflineGold(900, 10, false).toDouble() > gold.toDouble());
			Assert.Equal(2 * gold.toDouble(), LogicGeneral.calcOfflineGold(900, 0, true).toDouble());
		}

		[Fact]
		public void ChristmasWindowComesFromSetKeyValues()
		{
			GameConfig.serverTime = () => new DateTime(2030, 12, 14);
			GameConfig.setKeyValues("[{\"key\":\"christmas_date_start\",\"value\":\"2030-12-15 00:00:00\"},"
				+ "{\"key\":\"christmas_date_end\",\"value\":\"2030-12-29 00:00:00\"}]");
			Assert.False(GameConfig.isChristmas());

			GameConfig.serverTime = () => new DateTime(2030, 12, 28);
			Assert.True(GameConfig.isChristmas());
			Assert.Equal(86400f, GameConfig.getRemainChristmasSeconds());

			GameConfig.serverTime = () => new DateTime(2030, 12, 29, 0, 0, 1);
			Assert.False(GameConfig.isChristmas());
			Assert.True(GameConfig.getRemainChristmasSeconds() <= 0);
		}

		[Fact]
		public void StateIsKeptAcrossARestart()
		{
			mData.getCurrencyGroup().addGem(500);
			mData.getAlliesGroup().getCharacterById(3).collectCard(6);
			SkinData skin = mData.skinsGroup.getDataById<SkinData>(109);
			skin.Buy();
			skin.Equip();
			mData.getTicketGroup().useTicket();
			mData.getPlayTrackingGroup().lastTimeShowStaterPack = "12/24/2030 10:00:00";
			FreeData.lastTimeAddViewAd = "12/25/2030 08:00:00";

			restart();
			RGame.newInstance();
			GameData data = GameData.newInstance();

			Assert.Equal(CurrencyGroup.START_GEMS + 500 - 150, data.getCurrencyGroup().getGemDisplay().toDouble());
			Assert.Equal(2, data.getAlliesGroup().getCharacterById(3).getCurrentRank());
			Assert.Equal(5, data.getAlliesGroup().getCharacterById(3).getCardCollected());
			Assert.True(data.skinsGroup.getDataById<SkinData>(109).equipped);
			Assert.False(data.skinsGroup.getDataById<SkinData>(107).equipped);
			Assert.Equal(TicketGroup.MAX_TICKETS - 1, data.getTicketGroup().getTotalTickets());
			Assert.Equal("12/24/2030 10:00:00", data.playTrackingGroup.lastTimeShowStaterPack);
			Assert.Equal("12/25/2030 08:00:00", FreeData.lastTimeAddViewAd);
		}

		private static void runSeconds(float pSeconds)
		{
			float frame = FrameDriver.frameLength;
			FrameDriver.frameLength = 5f;
			try
			{
				FrameDriver.Run(pSeconds);
			}
			finally
			{
				FrameDriver.frameLength = frame;
			}
		}
	}
}
