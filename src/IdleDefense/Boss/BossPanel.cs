using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// The solo boss screen: one card per boss and the world-boss leaderboard button. Each card
	/// gets its boss before the panel (and so the card) is enabled.
	/// </summary>
	public class BossPanel : BasePanel
	{
		[SerializeField] List<SoloBossInfoShow> mBossShows;
		[SerializeField] Button mBtnLeaderboard;

		public override void initialize()
		{
			base.initialize();
			mBtnLeaderboard.onClick.AddListener(MenuUI.instance.showLeaderboardPanel);
		}

		public override void showPanel()
		{
			var bosses = GameData.getInstance().getBossFightManager().getBosses();
			for (int i = 0; i < mBossShows.Count; i++)
			{
				mBossShows[i].setBossInfo(bosses[i]);
			}
			base.showPanel();
		}
	}
}
