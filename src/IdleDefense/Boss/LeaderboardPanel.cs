using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The current world-boss event's top players and reward tiers. Each show asks the server
	/// again: the event, then its leaderboard, the player's own rank (which tier is highlighted)
	/// and the rewards grouped by tier.
	/// </summary>
	public class LeaderboardPanel : BasePanel
	{
		[SerializeField] OptimizedVerticalScrollView mPlayersView;
		[SerializeField] Utilities.Components.OptimizedVerticalScrollView mRewardsView;

		Server.WBLeaderboardResult[] mPlayers = new Server.WBLeaderboardResult[0];
		List<KeyValuePair<int, List<Server.WBReward>>> mRewardTiers = new List<KeyValuePair<int, List<Server.WBReward>>>();

		protected override void OnEnable()
		{
			base.OnEnable();
			RServer.wbCheckEvent(wbEvent =>
			{
				if (wbEvent != null)
				{
					load(wbEvent.id_event);
				}
			});
		}

		void load(int pEventId)
		{
			RServer.wbGetLeaderboardPlayer(pEventId, (success, results) =>
			{
				if (success && results != null && results.Length > 0)
				{
					GameData.getInstance().onlineEventGroup.curWbPlayerRank = results[0];
					mRewardsView.RefreshVisible();
				}
			});

			RServer.wbGetLeaderboardTop(pEventId, (success, results) =>
			{
				mPlayers = success && results != null ? results : new Server.WBLeaderboardResult[0];
				// Initialize skips an unchanged count, so the rows it keeps are redrawn here.
				mPlayersView.Initialize(mPlayers.Length);
				foreach (var row in mPlayersView.GetListItem())
				{
					row.Refresh();
				}
			});

			RServer.wbGetAllRewards(pEventId, (success, results) =>
			{
				var tiers = new SortedDictionary<int, List<Server.WBReward>>();
				for (int i = 0; success && results != null && i < results.Length; i++)
				{
					if (!tiers.ContainsKey(results[i].id_reward_group))
					{
						tiers[results[i].id_reward_group] = new List<Server.WBReward>();
					}
					tiers[results[i].id_reward_group].Add(results[i]);
				}
				mRewardTiers = new List<KeyValuePair<int, List<Server.WBReward>>>(tiers);
				mRewardsView.Initialize(mRewardTiers.Count, true);
			});
		}

		public Server.WBLeaderboardResult getPlayerInfo(int pRow)
		{
			return pRow >= 0 && pRow < mPlayers.Length ? mPlayers[pRow] : null;
		}

		/// <summary>
		/// Key is the tier (1 Top 1 ... 9 Participate); a row past the last tier has a null Value.
		/// </summary>
		public KeyValuePair<int, List<Server.WBReward>> getRewardOfRank(int pRow)
		{
			return pRow >= 0 && pRow < mRewardTiers.Count ? mRewardTiers[pRow] : default(KeyValuePair<int, List<Server.WBReward>>);
		}
	}
}
