using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
/// <summary>
/// Small UI shortcuts, callable as extensions or as static methods.
/// </summary>
public static class UIHelper
{
	/// <summary>
	/// Shows or hides the component's GameObject; isVisible reads the same activeSelf flag.
	/// </summary>
	public static void setVisible(this Component pComponent, bool pVisible)
	{
		pComponent.gameObject.SetActive(pVisible);
	}

	public static bool isVisible(this Component pComponent)
	{
		return pComponent.gameObject.activeSelf;
	}

	/// <summary>
	/// Clones the prefab under pParent, keeping its local position.
	/// </summary>
	public static T instantiate<T>(this T pPrefab, Transform pParent) where T : Component
	{
		return Object.Instantiate(pPrefab, pParent, false);
	}

	public static void setSprite(this Image pImage, Sprite pSprite)
	{
		pImage.sprite = pSprite;
	}

	public static void setText(this Text pText, string pContent)
	{
		pText.text = pContent;
	}
}
}
