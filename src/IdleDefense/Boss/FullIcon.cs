using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// One reward: its icon with the amount under it.
	/// </summary>
	public class FullIcon : MonoBehaviour
	{
		[SerializeField] Image mImgIcon;
		[SerializeField] Text mTxtAmount;

		public void setIcon(Sprite pIcon, string pAmountText)
		{
			mImgIcon.sprite = pIcon;
			mTxtAmount.text = pAmountText;
		}
	}
}
