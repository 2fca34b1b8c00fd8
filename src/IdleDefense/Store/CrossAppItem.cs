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

		public void setPanel(StorePanel pStorePanel)
		{
		}

		public void setData(CrossPromoteApp pApp)
		{
			mTxtName.text = pApp.appName;
		}
	}
}
