using System;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The solo boss panel, the world-boss leaderboard, the refill-ticket popup and the world-boss
	/// end-of-fight popup.
	/// </summary>
	public partial class MenuUI : MonoBehaviour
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
	}
}
