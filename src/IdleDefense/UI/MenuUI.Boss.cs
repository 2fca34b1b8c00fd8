using System;

namespace IdleDefense
{
	public partial class MenuUI
	{
		public BossPanel bossPanel;
		public LeaderboardPanel leaderboardPanel;
		public RefillTicketPopup refillTicketPopup;
		public WorldBossFightEndPopup worldBossFightEndPopup;

		public void showBossPanel()
		{
			showPanel(bossPanel);
		}

		public void showLeaderboardPanel()
		{
			showPanel(leaderboardPanel);
		}

		public void showRefillTicketPopup(TicketGroup pTicketGroup, Action pOnRefilled)
		{
			refillTicketPopup.setInfo(pTicketGroup, pOnRefilled);
			showPanel(refillTicketPopup);
		}

		/// <summary>
		/// The end of a world-boss fight shows the popup, then fills it with setRewardsInfo or
		/// setTimeOutInfo.
		/// </summary>
		public void showWorldBossFightEndPopup()
		{
			showPanel(worldBossFightEndPopup);
		}
	}
}
