using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// Rows of a pack's rewards: icon, amount and, when not 0, the bonus. Each row is an Image
	/// whose first child is the amount text and second the bonus text; mRows[0] is the template.
	/// </summary>
	public class PackRewardShow : MonoBehaviour
	{
		[SerializeField] List<Image> mRows;

		public void Initialize(List<RewardWillShow> pRewards)
		{
			mRows.Free();
			foreach (RewardWillShow reward in pRewards)
			{
				Image row = mRows.Obtain(transform);
				row.gameObject.SetActive(true);
				row.sprite = LogicGeneral.getRewardIcon(reward.rewardType, reward.rewardId);
				row.transform.GetChild(0).GetComponent<Text>().text = "x" + reward.rewardAmount;
				Text bonus = row.transform.GetChild(1).GetComponent<Text>();
				bonus.gameObject.SetActive(reward.bonus != 0);
				bonus.text = "+" + reward.bonus;
			}
		}
	}
}
