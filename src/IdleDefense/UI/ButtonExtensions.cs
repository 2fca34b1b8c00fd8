using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class CommonConfig
	{
		public enum ButtonType
		{
			GreenButtonB,
			PurpleButtonB
		}
	}

	/// <summary>
	/// Looks of a button: normal or greyed (greyed also stops taps), and a style's sprite, which
	/// leaves the greyed state as it is.
	/// </summary>
	public static class ButtonExtensions
	{
		public static void SwitchButtonColor(this Button pButton, bool pNormalLook)
		{
			pButton.interactable = pNormalLook;
			Image image = pButton.GetComponent<Image>();
			if (image) image.color = pNormalLook ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
		}

		public static void SwitchButton(this Button pButton, CommonConfig.ButtonType pStyle)
		{
			Image image = pButton.GetComponent<Image>();
			if (image) image.sprite = SpritesCollection.instance.GetCommonIcon(pStyle.ToString());
		}
	}
}
