/*
 * Adds the boss screens to the menu while SceneBuilder builds the scene: a solo boss panel with
 * one card per entry of BaseData.bosses(), a leaderboard popup with two scroll lists, a ticket
 * refill popup and the world-boss end popup. Each helper creates a child object, adds a component
 * and fills its serialized fields by name through set, so a field renamed in a game class makes
 * the build throw MissingFieldException. Row and icon templates are created inactive, so they stay
 * out of view, and out of Commands.print, once the root is activated.
 */
using System.Collections.Generic;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneBuilder
	{
		// The boss screen (one card per boss), the world-boss leaderboard, the ticket refill and the
		// end-of-fight popup, all under the menu.
		static partial void buildBoss(Transform canvas, MenuUI menu)
		{
			Transform t = menu.transform;
			// Cards are named Boss1, Boss2 and so on under this panel, so
			// Canvas/Menu/Boss/Boss1/Fight is the first card's fight button; panel also gives the
			// panel its Close button.
			menu.bossPanel = panel<BossPanel>("Boss", t);
			// BossPanel.showPanel hands its boss list to mBossShows by position, so cards are
			// added in index order; with three bosses, Boss1 to Boss3 make a three-entry list.
			int bosses = BaseData.bosses().Count;
			var cards = new List<SoloBossInfoShow>();
			for (int i = 0; i < bosses; i++)
			{
				cards.Add(bossCard("Boss" + (i + 1), menu.bossPanel.transform));
			}
			set(menu.bossPanel, "mBossShows", cards);
			set(menu.bossPanel, "mBtnLeaderboard", button("Leaderboard", menu.bossPanel.transform, "LEADERBOARD"));

			menu.leaderboardPanel = panel<LeaderboardPanel>("Leaderboard", t, PanelType.Popup);
			Transform board = menu.leaderboardPanel.transform;
			// The players list uses the OptimizedVerticalScrollView visible through the usings,
			// the rewards list the one in Utilities.Components; scrollList takes a plain Component
			// so one helper wires both.
			var players = add<OptimizedVerticalScrollView>("Players", board);
			set(menu.leaderboardPanel, "mPlayersView", players);
			set(players, "prefab", playerRow(menu.leaderboardPanel, scrollList(players)));
			var rewards = add<Utilities.Components.OptimizedVerticalScrollView>("Rewards", board);
			set(menu.leaderboardPanel, "mRewardsView", rewards);
			set(rewards, "prefab", rewardRow(menu.leaderboardPanel, scrollList(rewards)));

			menu.refillTicketPopup = panel<RefillTicketPopup>("RefillTicket", t, PanelType.Popup);
			Transform refill = menu.refillTicketPopup.transform;
			set(menu.refillTicketPopup, "mTxtTickets", text("Tickets", refill));
			set(menu.refillTicketPopup, "mTxtPrice", text("Price", refill));
			set(menu.refillTicketPopup, "mBtnRefill", button("Refill", refill, "REFILL"));

			// endPopup is built with add rather than panel, so it sets its own mType and has no
			// Close button.
			menu.worldBossFightEndPopup = endPopup(t);
		}

		/// <summary>
		/// set walks base types, so the protected BossInfoShow fields such as mBtnFight and
		/// mTxtName are filled on this SoloBossInfoShow along with its own fields.
		/// </summary>
		static SoloBossInfoShow bossCard(string name, Transform parent)
		{
			SoloBossInfoShow card = add<SoloBossInfoShow>(name, parent);
			Transform t = card.transform;
			set(card, "mTxtName", text("Name", t));
			set(card, "mTxtHp", text("HP", t));
			set(card, "mTxtLockCondition", text("LockCondition", t));
			set(card, "mTxtTimer", text("Timer", t));
			set(card, "mImgProgressValueBar", image("HpBar", t));
			// The reward bar gets an explicit 600x40 size; the pointer and the single inactive
			// reward-phase template are its children, so they are laid out inside that bar.
			Image bar = image("RewardBar", t);
			((RectTransform)bar.transform).sizeDelta = new Vector2(600f, 40f);
			set(card, "mRewardBarRt", bar.transform);
			set(card, "mProgressPointer", image("Pointer", bar.transform).transform);
			BossRewardPhase phase = add<BossRewardPhase>("Phase", bar.transform, false);
			set(phase, "mIcon", fullIcon("Reward", phase.transform));
			set(phase, "mReached", node("Reached", phase.transform));
			set(card, "mImgRewardIcons", new List<BossRewardPhase> { phase });
			set(card, "mTxtTicketQuantity", text("Tickets", t));
			set(card, "mTxtTicketTimer", text("TicketTimer", t));
			set(card, "mBtnBuyTicket", button("BuyTicket", t, "+"));
			// Two fight buttons: Fight is live and gets btnFight_Pressed in BossInfoShow.Start,
			// while FightDisabled is non-interactable and stored only as a GameObject, so
			// Commands.click refuses it and print marks it "[button off]".
			Button fight = button("Fight", t, "FIGHT");
			set(card, "mBtnFight", fight);
			Text required = text("TicketRequired", fight.transform);
			required.gameObject.AddComponent<Outline>();
			set(card, "mTxtTicketRequired", required);
			Button disabled = button("FightDisabled", t, "FIGHT");
			disabled.interactable = false;
			set(card, "mBtnFightDisable", disabled.gameObject);
			return card;
		}

		static FullIcon fullIcon(string name, Transform parent, bool active = true)
		{
			FullIcon icon = add<FullIcon>(name, parent, active);
			set(icon, "mImgIcon", image("Icon", icon.transform));
			set(icon, "mTxtAmount", text("Amount", icon.transform));
			return icon;
		}

		// A scroll list (either OptimizedVerticalScrollView) over a 600x450 viewport; returns its
		// content, where the row template goes.
		static Transform scrollList(Component view)
		{
			// The ScrollRect goes on the view's own object; the Mask child is the 600x450
			// viewport, Content under it takes the rows, and the scrollbar starts at 1, the top in
			// a ScrollRect's vertical normalized position. The same three objects also fill the
			// view's scrollView, container and mask fields.
			ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
			Mask mask = add<Mask>("Viewport", view.transform);
			scroll.viewport = (RectTransform)mask.transform;
			scroll.viewport.sizeDelta = new Vector2(600f, 450f);
			scroll.content = (RectTransform)node("Content", mask.transform).transform;
			scroll.verticalScrollbar = add<Scrollbar>("Scrollbar", view.transform);
			scroll.verticalScrollbar.value = 1f;
			set(view, "scrollView", scroll);
			set(view, "container", scroll.content);
			set(view, "mask", mask);
			return scroll.content;
		}

		static LeaderboardPlayerInfo playerRow(LeaderboardPanel board, Transform content)
		{
			// One inactive 600x100 template per list; it keeps a reference back to the leaderboard
			// panel and takes two greys, 0.9 and 0.7, under the field names as they stand.
			LeaderboardPlayerInfo row = add<LeaderboardPlayerInfo>("Row", content, false);
			((RectTransform)row.transform).sizeDelta = new Vector2(600f, 100f);
			set(row, "mLeaderboardPanel", board);
			set(row, "mImgBackground", row.gameObject.AddComponent<Image>());
			set(row, "mImgRankIcon", image("Medal", row.transform));
			set(row, "mTxtRank", text("Rank", row.transform));
			set(row, "mTxtName", text("Name", row.transform));
			set(row, "mTxtScore", text("Score", row.transform));
			set(row, "mLightColor", new Color(0.9f, 0.9f, 0.9f, 1f));
			set(row, "mDarkColork", new Color(0.7f, 0.7f, 0.7f, 1f));
			return row;
		}

		static LeaderboardRewardLine rewardRow(LeaderboardPanel board, Transform content)
		{
			// The tier text is named Title but stored in mTxtRank; the Rewards node holds one
			// inactive FullIcon template, the only entry of mImgRewardIcons.
			LeaderboardRewardLine row = add<LeaderboardRewardLine>("Tier", content, false);
			((RectTransform)row.transform).sizeDelta = new Vector2(600f, 100f);
			set(row, "mLeaderboardPanel", board);
			set(row, "mHightLight", image("Highlight", row.transform));
			set(row, "mImgRankIcon", image("Medal", row.transform));
			set(row, "mTxtRank", text("Title", row.transform));
			Transform icons = node("Rewards", row.transform).transform;
			set(row, "mRewardsContain", icons);
			set(row, "mImgRewardIcons", new List<FullIcon> { fullIcon("Icon", icons, false) });
			return row;
		}

		static WorldBossFightEndPopup endPopup(Transform parent)
		{
			// Created inactive; its two titles and the "No rewards" text are stored as
			// GameObjects, and its reward icon is one inactive template inside a GridLayoutGroup
			// under the Rewards node.
			WorldBossFightEndPopup popup = add<WorldBossFightEndPopup>("WorldBossEnd", parent, false);
			set(popup, "mType", PanelType.Popup);
			Transform t = popup.transform;
			set(popup, "mTimeOutTitle", text("TimeOutTitle", t, "TIME OUT").gameObject);
			set(popup, "mRewardsShowTitle", text("RewardsTitle", t, "REWARDS").gameObject);
			set(popup, "mTxtDescription", text("Description", t));
			set(popup, "mNothingShow", text("Nothing", t, "No rewards").gameObject);
			GameObject rewards = node("Rewards", t);
			set(popup, "mRewardsShow", rewards);
			GridLayoutGroup grid = add<GridLayoutGroup>("Grid", rewards.transform);
			set(popup, "mRewardsGrid", grid);
			set(popup, "mRewardsIcon", new List<FullIcon> { fullIcon("Icon", grid.transform, false) });
			set(popup, "mBtnQuit", button("Quit", t, "QUIT"));
			set(popup, "mBtnTryAgain", button("TryAgain", t, "TRY AGAIN"));
			set(popup, "mBtnClaimReward", button("Claim", t, "CLAIM"));
			return popup;
		}
	}
}
