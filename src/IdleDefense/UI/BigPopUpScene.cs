using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// A full-screen panel under a PopUpHeader, whose close button calls OnClosePopUp. The header
	/// is refreshed each time the scene shows.
	/// </summary>
	public class BigPopUpScene : BasePanel
	{
		[SerializeField]
		protected PopUpHeader mHeader;

		public void OnClosePopUp()
		{
			hidePanel();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (mInitialized) mHeader.refresh();
		}
	}
}
