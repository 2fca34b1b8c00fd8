using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Tile of the misc grid that promotes another app; StorePanel shows it only when there is one.
	/// </summary>
	public class CrossAppItem : MonoBehaviour
	{
		StorePanel mStorePanel;
		CrossPromoteApp mApp;

		public void setPanel(StorePanel pStorePanel)
		{
			mStorePanel = pStorePanel;
		}

		public void setData(CrossPromoteApp pApp)
		{
			mApp = pApp;
		}
	}
}
