using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	/// <summary>
	/// One skin in SkinManagerPanel's grid; a tap selects it. Refresh shows whether it is owned
	/// and equipped.
	/// </summary>
	public class SkinItem : MonoBehaviour
	{
		[SerializeField] Text mTxtName;
		[SerializeField] GameObject mLockMark;
		[SerializeField] GameObject mEquippedMark;
		[SerializeField] Button mBtnSelect;

		public SkinData skinData { get; private set; }

		void Start()
		{
			mBtnSelect.onClick.AddListener(btnSelect_Pressed);
		}

		public void Init(SkinData pData)
		{
			skinData = pData;
			mTxtName.text = pData.baseData.displayName;
			Refresh();
		}

		public void Refresh()
		{
			mLockMark.SetActive(!skinData.unlocked);
			mEquippedMark.SetActive(skinData.equipped);
		}

		void btnSelect_Pressed()
		{
			MenuUI.instance.skinManagerPanel.Select(this);
		}
	}
}
