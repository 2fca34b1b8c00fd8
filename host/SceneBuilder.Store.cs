/*
 * Builds the store panel and four popups and stores each on a MenuUI field. The store is a
 * ScrollRect whose 7200-high content holds eight 800-high sections placed 800 apart from the top,
 * each a RectTransform set on a named StorePanel field with a Grid inside; card templates go into
 * those grids inactive and are set as the store's prefab fields. packView wires the parts the pack
 * popups and the starter pack show have in common, taking the field names that differ as
 * arguments.
 */
using System.Collections.Generic;
using IdleDefense;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The store with its sections and card templates, the pack popups, the hero-card popup and the
	/// skin panel, wired as the scene would wire them.
	/// </summary>
	public static partial class SceneBuilder
	{
		static partial void buildStore(Transform canvas, MenuUI menu)
		{
			Transform t = menu.transform;
			// Each builder returns its component so the menu field is assigned here; all of them
			// are parented to the menu.
			menu.storePanel = buildStorePanel(t);
			menu.specialPackPopup = buildPackPopup("SpecialPackPopup", t);
			menu.piggyDealPopup = buildPackPopup("PiggyDealPopup", t);
			menu.purchaseCharacterPopup = buildCharacterPopup(t);
			menu.skinManagerPanel = buildSkinPanel(t);
		}

		static StorePanel buildStorePanel(Transform menu)
		{
			// Made with add, not panel, so no mType is set and no panel Close button exists;
			// BtnClose in mBtnCloseStore is its own close.
			StorePanel store = add<StorePanel>("StorePanel", menu, false);
			Transform t = store.transform;
			set(store, "mGemHub", hub("GemHub", t));
			set(store, "mBtnCloseStore", button("BtnClose", t, "X"));
			ScrollRect scroll = add<ScrollRect>("ScrollView", t);
			set(store, "mScrollView", scroll);
			// Viewport is 1200 high inside the scroll view and Content 7200 high inside it, both
			// 1080 wide.
			RectTransform content = rect("Content", rect("Viewport", scroll.transform, 0, 1200), 0, 7200);
			set(store, "mContentRect", content);

			// Section offsets run 0, 800, 1600 up to 5600 in steps of 800; the last ends at 6400,
			// inside the 7200 content.
			Transform box = section(store, "mDailyOfferBox", "DailyOffers", content, 0);
			set(store, "mTxtDailyOfferCooldown", text("Cooldown", box));
			Transform grid = section(store, "mDailyOffersGrid", "Grid", box, 0);
			// A grid at offset 0 sits at the top of its box; the daily offers grid holds two
			// inactive templates, a hero offer and an item offer.
			CharacterShopItem hero = add<CharacterShopItem>("HeroOffer", grid, false);
			set(hero, "mImgIcon", image("Icon", hero.transform));
			set(hero, "mTxtName", text("Name", hero.transform));
			set(hero, "mBtnOpen", button("BtnOpen", hero.transform));
			set(store, "mCharacterOfferPrefab", hero);
			EquipmentShopItem item = add<EquipmentShopItem>("ItemOffer", grid, false);
			set(item, "mTxtName", text("Name", item.transform));
			set(store, "mItemOfferPrefab", item);

			// The inner call makes the Chests box at 800 and sets mChestsBox; the outer one makes
			// its Grid and sets mChestsGrid, which grid now holds.
			grid = section(store, "mChestsGrid", "Grid", section(store, "mChestsBox", "Chests", content, 800), 0);
			ChestShopItem chest = add<ChestShopItem>("Chest", grid, false);
			set(chest, "mTxtName", text("Name", chest.transform));
			set(store, "mBuyChestPrefab", chest);

			// The power-ups grid is left empty here; the next template goes in the gold-cards grid
			// and is stored as mBuyPowerupPrefab.
			section(store, "mPowersupGrid", "Grid", section(store, "mPowersUpBox", "PowerUps", content, 1600), 0);
			grid = section(store, "mGoldCardsGrid", "Grid", section(store, "mGoldBox", "GoldCards", content, 2400), 0);
			PowerUpShopItem power = add<PowerUpShopItem>("PowerUp", grid, false);
			set(power, "mTxtAmount", text("Amount", power.transform));
			set(store, "mBuyPowerupPrefab", power);

			grid = section(store, "mGemsGrid", "Grid", section(store, "mGemBox", "Gems", content, 3200), 0);
			set(store, "mShopItemPrefab", shopItemCard(grid));

			grid = section(store, "mMicsGrid", "Grid", section(store, "mMicsBox", "Misc", content, 4000), 0);
			// VideoAd and CrossApp are created active and are not set on the store as prefabs, so
			// they appear as items whenever the store is shown.
			VideoAdItem video = add<VideoAdItem>("VideoAd", grid);
			set(video, "mImgIcon", image("Icon", video.transform));
			set(video, "mBtnConfirm", button("BtnWatch", video.transform, "WATCH"));
			set(video, "mTxtDescription", text("Description", video.transform));
			CrossAppItem app = add<CrossAppItem>("CrossApp", grid);
			set(app, "mTxtName", text("Name", app.transform));

			section(store, "mPiggyBanksGrid", "Grid", section(store, "mPiggyBankBox", "PiggyBank", content, 4800), 0);

			box = section(store, "mSkinsBox", "Skins", content, 5600);
			set(store, "mTxtEventCountdown", text("EventCountdown", box));
			grid = section(store, "mSkinsGrid", "Grid", box, 0);
			SkinShopItem skin = add<SkinShopItem>("Skin", grid, false);
			set(skin, "mTxtName", text("Name", skin.transform));
			set(skin, "mTxtCost", text("Cost", skin.transform));
			set(skin, "mBtnOpen", button("BtnOpen", skin.transform));
			set(store, "mSkinItemPrefab", skin);

			// The starter pack sits directly in Content with no offset set; its BasicPackShow gets
			// the BasicPack field names through packView.
			PromotionPackShow starter = add<PromotionPackShow>("StarterPack", content);
			BasicPackShow show = add<BasicPackShow>("PackShow", starter.transform);
			packView(show, "mTxtBasicPackName", "mBasicPackIcon", "mTxtBasicPackPrice", "mBasicPackRewardShow", "mBtnBuyBasicPack");
			set(starter, "mPackShow", show);
			set(store, "mStarterPackShow", starter);
			return store;
		}

		static ShopItemCard shopItemCard(Transform grid)
		{
			ShopItemCard card = add<ShopItemCard>("ShopItem", grid, false);
			Transform t = card.transform;
			set(card, "mImgIcon", image("Icon", t));
			set(card, "mTxtName", text("Name", t));
			set(card, "mTxtRewadAmount", text("Amount", t));
			// Level is stored as a GameObject holding the Value text, separate from the text field
			// itself.
			GameObject level = node("Level", t);
			set(card, "mItemLevel", level);
			set(card, "mTxtItemLevel", text("Value", level.transform));
			set(card, "mBtnBuy", button("BtnBuy", t));
			set(card, "mTxtPrice", text("Price", t));
			return card;
		}

		/// <summary>
		/// The shared parts of BasicPackPopup and BasicPackShow; the last three fields have the
		/// same names in both. The fake price sits under its own node, which the code toggles.
		/// </summary>
		static void packView(Component view, string pName, string pIcon, string pPrice, string pRewards, string pBuy)
		{
			Transform t = view.transform;
			set(view, pName, text("Name", t));
			set(view, pIcon, image("Icon", t));
			set(view, pPrice, text("Price", t));
			// The rewards view gets one inactive row template; its Amount and Bonus texts are
			// stored in no field and exist only as children with those names.
			PackRewardShow rewards = add<PackRewardShow>("Rewards", t);
			Image row = image("Reward", rewards.transform);
			row.gameObject.SetActive(false);
			text("Amount", row.transform);
			text("Bonus", row.transform);
			set(rewards, "mRows", new List<Image> { row });
			set(view, pRewards, rewards);
			set(view, pBuy, button("BtnBuy", t, "BUY"));
			set(view, "mTxtFakePrice", text("Value", node("FakePrice", t).transform));
			set(view, "mTxtExpiration", text("Expiration", t));
			set(view, "mImgBonusMark", image("BonusMark", t));
		}

		/// <summary>
		/// SpecialPackPopup and PiggyDealPopup both come from this builder, so their trees differ
		/// only in the root name.
		/// </summary>
		static BasicPackPopup buildPackPopup(string name, Transform menu)
		{
			BasicPackPopup popup = panel<BasicPackPopup>(name, menu, PanelType.Popup);
			packView(popup, "mTxtPackName", "mPackIcon", "mTxtPackPrice", "mPackRewardShow", "mBtnBuyPack");
			return popup;
		}

		static PurchaseCharacterPopupV2 buildCharacterPopup(Transform menu)
		{
			PurchaseCharacterPopupV2 popup = panel<PurchaseCharacterPopupV2>("PurchaseCharacterPopup", menu, PanelType.Popup);
			Transform t = popup.transform;
			set(popup, "mAnimModel", add<SkeletonGraphic>("Model", t));
			// Each rarity fills a sprite field by name: "rare" sets rareBarSprite to a new sprite
			// named rareBar.
			foreach (string rarity in new[] { "normal", "rare", "epic" })
			{
				set(popup, rarity + "BarSprite", new Sprite { name = rarity + "Bar" });
			}
			GameObject info = node("Info", t);
			set(popup, "mInfoBox", info);
			Transform i = info.transform;
			// RankUp sits inside Info and holds the Atk and HP texts and the NewSkill icon.
			GameObject rankUp = node("RankUp", i);
			set(popup, "mRankUpInfo", rankUp);
			set(popup, "mTxtName", text("Name", i));
			set(popup, "mTxtBarValue", text("Rank", i));
			set(popup, "mImgProcessBorder", image("Bar", i));
			set(popup, "mImgProcessValue", image("Fill", i));
			set(popup, "mTxtProcessValue", text("Cards", i));
			set(popup, "mImgIcon", image("Icon", i));
			set(popup, "mImgIconBloom", image("IconBloom", i));
			set(popup, "mImgProcessBarBloom", image("BarBloom", i));
			set(popup, "mTxtDescription", text("Description", i));
			set(popup, "mTxtRankUpAtk", text("Atk", rankUp.transform));
			set(popup, "mTxtRankUpHP", text("HP", rankUp.transform));
			set(popup, "mImgSkillIcon", image("Icon", node("NewSkill", rankUp.transform).transform));
			set(popup, "mRankUpAuraFX", add<CanvasGroup>("Aura", i));
			// Fields go three per option, button then label then price: for k = 1, indexes 3, 4
			// and 5 give mBtnOption2, mTxtOption2 and mTxtOption2Price for the button named
			// BtnOption2.
			string[] fields = { "mBtnOption1", "mTxtOption1", "mTxtOption1Price", "mBtnOption2", "mTxtOption2", "mTxtOption2Price" };
			for (int k = 0; k < 2; k++)
			{
				Button option = button("BtnOption" + (k + 1), t);
				set(popup, fields[k * 3], option);
				set(popup, fields[k * 3 + 1], text("Label", option.transform));
				set(popup, fields[k * 3 + 2], text("Price", option.transform));
			}
			return popup;
		}

		static SkinManagerPanel buildSkinPanel(Transform menu)
		{
			// A popup whose BlackLayer button is stored in mBtnBlackLayer beside the panel's own
			// Close; the grid holds one inactive SkinItem template, the only entry of mSkinItems.
			SkinManagerPanel skins = panel<SkinManagerPanel>("SkinManagerPanel", menu, PanelType.Popup);
			Transform t = skins.transform;
			set(skins, "mBtnBlackLayer", button("BlackLayer", t));
			set(skins, "mAnimModel", add<SkeletonGraphic>("Model", t));
			set(skins, "mTxtSelectedSkinName", text("SkinName", t));
			set(skins, "mTxtSkinCost", text("Value", node("Cost", t).transform));
			set(skins, "mTxtCountdownTimer", text("Countdown", t));
			Button buy = button("BtnBuy", t);
			set(skins, "mBtnBuy", buy);
			set(skins, "mTxtBuyButton", text("Label", buy.transform));
			GridLayoutGroup grid = add<GridLayoutGroup>("Grid", t);
			set(skins, "mItemsGrid", grid);
			SkinItem item = add<SkinItem>("Skin", grid.transform, false);
			set(item, "mTxtName", text("Name", item.transform));
			set(item, "mLockMark", node("Lock", item.transform));
			set(item, "mEquippedMark", node("Equipped", item.transform));
			set(item, "mBtnSelect", button("BtnSelect", item.transform));
			set(skins, "mSkinItems", new List<SkinItem> { item });
			return skins;
		}

		/// <summary>
		/// A store section or grid: a RectTransform pY below its parent's top, assigned to the
		/// store's field.
		/// </summary>
		static RectTransform section(StorePanel store, string field, string name, Transform parent, float pY)
		{
			// Every section and grid is 800 high; it returns the new RectTransform so one call can
			// be the parent of another, as the chest and gold sections do.
			RectTransform r = rect(name, parent, pY, 800);
			set(store, field, r);
			return r;
		}

		static RectTransform rect(string name, Transform parent, float pY, float pHeight)
		{
			// Width is always 1080; pY is negated because anchored y grows upward, so pY 1600 puts
			// the node at (0, -1600), 1600 units lower.
			RectTransform r = add<RectTransform>(name, parent);
			r.sizeDelta = new Vector2(1080, pHeight);
			r.anchoredPosition = new Vector2(0, -pY);
			return r;
		}
	}
}
