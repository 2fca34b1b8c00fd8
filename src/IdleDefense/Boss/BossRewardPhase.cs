using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// One reward marker on the boss's HP bar, at the point where the boss's remaining HP reaches
	/// the reward's threshold; its tick shows once that point is passed.
	/// </summary>
	public class BossRewardPhase : MonoBehaviour
	{
		/// <summary>
		/// The HP bar's scale (SoloBossInfoShow.FIXED_MAX_HP_BAR), so markers meet the fill.
		/// </summary>
		const float FIXED_MAX_HP_BAR = 0.907f;

		[SerializeField] FullIcon mIcon;
		[SerializeField] GameObject mReached;

		public void setInfo(BossReward pReward, float pProgressWidth, float pRemainHpPercent)
		{
			(transform as RectTransform).SetX(pProgressWidth * (1f - pReward.hpPercent / 100f) * FIXED_MAX_HP_BAR);
			mIcon.setIcon(LogicGeneral.getRewardIcon(pReward.rewardType, pReward.rewardId), pReward.rewardAmount.ToString("#"));
			mReached.SetActive(pRemainHpPercent <= pReward.hpPercent);
		}
	}
}
