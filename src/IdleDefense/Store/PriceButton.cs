using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// A price button that stays pressable: a press pays when payable, otherwise it runs the
	/// cannot-pay action (the gem store). Not payable greys its image.
	/// </summary>
	public class PriceButton
	{
		Button mButton;
		Action mOnPay;
		Action mOnCannotPay;
		bool mPayable;

		public PriceButton(Button pButton, Action pOnPay, Action pOnCannotPay)
		{
			mButton = pButton;
			mOnPay = pOnPay;
			mOnCannotPay = pOnCannotPay;
			pButton.onClick.AddListener(onClick);
		}

		public void SetPayable(bool pPayable)
		{
			mPayable = pPayable;
			Image image = mButton.GetComponent<Image>();
			if (image != null)
				image.color = pPayable ? Color.white : Color.grey;
		}

		void onClick()
		{
			if (mPayable)
				mOnPay();
			else
				mOnCannotPay();
		}
	}
}
