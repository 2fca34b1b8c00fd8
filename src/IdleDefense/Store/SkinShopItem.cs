using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// Store card of a seasonal skin. A tap opens the skin panel for the skin's hero.
	/// </summary>
	public class SkinShopItem : MonoBehaviour
	{
		[SerializeField] Text mTxtName;
		[SerializeField] Text mTxtCost;
		[SerializeField] Button mBtnOpen;

		SkinData mSkin;

		void Start()
		{
			mBtnOpen.onClick.AddListener(btnOpen_Pressed);
		}

		public void Init(SkinData pSkin)
		{
			mSkin = pSkin;
			mTxtName.text = pSkin.baseData.displayName;
			mTxtCost.text = pSkin.unlocked ? "OWNED" : pSkin.baseData.unlockValue.ToString();
		}

		void btnOpen_Pressed()
		{
			CharacterData hero = GameData.getInstance().getAlliesGroup().getCharacterById(mSkin.baseData.characterId);
			MenuUI.instance.showSkinManagerPanel(hero);
		}
	}
}
