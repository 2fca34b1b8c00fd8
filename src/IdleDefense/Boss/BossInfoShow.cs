using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Base of a boss card: the fields every card shows and the fight button. mBossInfo is set
	/// through setBossInfo before the card is enabled.
	/// </summary>
	public class BossInfoShow : MonoBehaviour
	{
		[Header("Boss Info")]
		[SerializeField] protected Button mBtnFight;
		[SerializeField] protected GameObject mBtnFightDisable;
		[SerializeField] protected Text mTxtTimer;
		[SerializeField] protected Text mTxtTicketQuantity;
		[SerializeField] protected Text mTxtTicketTimer;
		[SerializeField] protected Text mTxtName;
		[SerializeField] protected Text mTxtLockCondition;
		[SerializeField] protected RectTransform mProgressPointer;
		[SerializeField] protected Image mImgProgressValueBar;

		protected BossInfo mBossInfo;

		public void setBossInfo(BossInfo pBossInfo)
		{
			mBossInfo = pBossInfo;
		}

		protected virtual void Start()
		{
			mBtnFight.onClick.AddListener(btnFight_Pressed);
		}

		protected virtual void btnFight_Pressed()
		{
		}
	}
}
