using System;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
	public enum PanelType
	{
		Panel,
		Popup
	}

	/// <summary>
	/// Base of every panel and popup that MenuUI shows. showPanel activates it and raises
	/// onDidShowEvent; hidePanel deactivates it, then runs onDidHide and raises onDidHideEvent.
	/// initialize runs once, possibly while the panel is still inactive.
	/// </summary>
	public class BasePanel : MonoBehaviour
	{
		public event Action onDidShowEvent;

		public event Action onDidHideEvent;

		protected bool mInitialized = false;

		protected PanelType mType = PanelType.Panel;

		public virtual void initialize()
		{
			mInitialized = true;
		}

		public PanelType getPanelType()
		{
			return mType;
		}

		public virtual void showPanel()
		{
			gameObject.SetActive(true);
			onDidShowEvent.Raise();
		}

		public virtual void hidePanel()
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			gameObject.SetActive(false);
			onDidHide();
			onDidHideEvent.Raise();
		}

		protected virtual void onDidHide()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}
	}
}
