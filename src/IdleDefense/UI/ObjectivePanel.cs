using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The objectives panel; the slice holds only its notification tab.
	/// </summary>
	public class ObjectivePanel : BasePanel
	{
		[SerializeField]
		GameObject mNotificationTab;

		public void doNothing()
		{
		}

		public void disableNotificationTab()
		{
			mNotificationTab.SetActive(false);
		}
	}
}
