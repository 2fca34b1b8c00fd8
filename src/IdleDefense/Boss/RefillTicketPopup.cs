using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// Refills the boss tickets to the maximum for gems, then runs the opener's callback so its
	/// counters refresh.
	/// </summary>
	public class RefillTicketPopup : BasePanel
	{
		const int REFILL_GEMS = 50;

		[SerializeField] Text mTxtTickets;
		[SerializeField] Text mTxtPrice;
		[SerializeField] Button mBtnRefill;

		TicketGroup mTicketGroup;
		Action mOnRefilled;

		public override void initialize()
		{
			base.initialize();
			mBtnRefill.onClick.AddListener(btnRefill_Pressed);
		}

		/// <summary>
		/// Called before the popup is shown.
		/// </summary>
		public void setInfo(TicketGroup pTicketGroup, Action pOnRefilled)
		{
			mTicketGroup = pTicketGroup;
			mOnRefilled = pOnRefilled;
			mTxtTickets.text = string.Format("{0}/{1}", pTicketGroup.getTotalTickets(), pTicketGroup.getMaxTicket());
			mTxtPrice.text = REFILL_GEMS.ToString();
		}

		void btnRefill_Pressed()
		{
			if (GameData.getInstance().getCurrencyGroup().payGem(ralderix.BigNumberAlpha.Create(REFILL_GEMS)))
			{
				mTicketGroup.addTicket(mTicketGroup.getMaxTicket() - mTicketGroup.getTotalTickets());
				hidePanel();
				mOnRefilled.Raise();
			}
		}
	}
}
