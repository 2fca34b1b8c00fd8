/*
 * A full-screen processing blocker and a server error popup, layered over the panels. The popup
 * keeps one close callback, and showing it again replaces any pending one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// The layer over every panel: a full-screen processing blocker and the server error popup.
	/// </summary>
	public class SuperUI : MonoBehaviour
	{
		public static SuperUI instance;

		[SerializeField]
		GameObject mProcessingLayer;

		[SerializeField]
		RectTransform mErrorPopup;

		[SerializeField]
		Text mTxtErrorTitle;

		[SerializeField]
		Text mTxtErrorMessage;

		[SerializeField]
		Button mBtnErrorClose;

		Action mOnErrorClosed;

		void Awake()
		{
			instance = this;
			mBtnErrorClose.onClick.AddListener(closeServerErrorPopup);
		}

		public void showProcessingLayer(bool pShow)
		{
			mProcessingLayer.SetActive(pShow);
		}

		public void showServerErrorPopup(string pMessage, Action pOnClosed, string pTitle, float pWidth, float pHeight)
		{
			mTxtErrorTitle.text = pTitle;
			mTxtErrorMessage.text = pMessage;
			// Width and height come with each call, so every message sets the popup's size anew.
			mErrorPopup.sizeDelta = new Vector2(pWidth, pHeight);
			mOnErrorClosed = pOnClosed;
			mErrorPopup.gameObject.SetActive(true);
		}

		void closeServerErrorPopup()
		{
			mErrorPopup.gameObject.SetActive(false);
			// The callback is taken and cleared before it runs, so a popup reopened from inside
			// the callback keeps its new callback.
			Action onClosed = mOnErrorClosed;
			mOnErrorClosed = null;
			onClosed.Raise();
		}
	}
}
