using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Tile of the misc grid that promotes another app; StorePanel shows it only when there is one.
	/// </summary>
	public class CrossAppItem : MonoBehaviour
	{
		[SerializeField] Text mTxtName;

		StorePanel mStorePanel;
		CrossPromoteApp mApp;

		public void setPanel(StorePanel pStorePanel)
		{
			mStorePanel = pStorePanel;
		}

		public void setData(CrossPromoteApp pApp)
		{
			mApp = pApp;
			mTxtName.text = pApp.appName;
		}
	}
}
