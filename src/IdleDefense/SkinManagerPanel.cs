/*
 * Panel for previewing, buying and equipping a hero's skins. Init sets the hero and RefreshSkins
 * rebuilds the item grid, keeping only skins that the hero's skeleton data actually contains, and
 * previews the equipped one. Select, called with a tapped SkinItem, updates the preview, the
 * price, the seasonal countdown and the state of the buy/equip button from the skin's unlock rule.
 * OnBtnBuyOrEquip_Pressed then equips, spends gems or opens a pack popup, and it subscribes to
 * that pack's purchase event, which OnDisable and OnPurchasedSkin remove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Spine.Unity;
using Spine;
using Utilities.Common;
using Spine.Unity.Modules;
using System;
using IdleDefense;

namespace IdleDefense
{
	public class SkinManagerPanel : BasePanel
	{
		[SerializeField] Button mBtnBlackLayer;
		[SerializeField] Text mTxtSelectedSkinName;
		[SerializeField] Text mTxtBuyButton;
		[SerializeField] Text mTxtSkinCost;
		[SerializeField] Text mTxtCountdownTimer;
		[SerializeField] Button mBtnBuy;
		[SerializeField] SkeletonGraphic mAnimModel;
		[SerializeField] List<SkinItem> mSkinItems;
		[SerializeField] GridLayoutGroup mItemsGrid;

		/// <summary>
		/// Reads the GameData singleton on each access instead of caching it.
		/// </summary>
		GameData mGameData { get { return GameData.getInstance(); } }

		CharacterData mSelectedCharacter;
		SkinData mSelectedSkin;
		/// <summary>
		/// Handle to the running Christmas countdown, kept so Select can stop it when another skin
		/// is picked.
		/// </summary>
		Coroutine mCountdownCoroutine;
		/// <summary>
		/// Pack whose onPurchasedEvent this panel is subscribed to. It is kept so the handler can
		/// be removed on disable or after the purchase.
		/// </summary>
		ShopPackageData mCurrentPackage;

		void Start()
		{
			mBtnBlackLayer.onClick.AddListener(hidePanel);
			mBtnBuy.onClick.AddListener(OnBtnBuyOrEquip_Pressed);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (mCurrentPackage != null)
			{
				mCurrentPackage.onPurchasedEvent -= OnPurchasedSkin;
			}
		}

		internal void Init(CharacterData pData)
		{
			mSelectedCharacter = pData;
			RefreshSkins();
		}

		private void RefreshSkins()
		{
			// The current items are released before the grid is rebuilt for the new hero. Each
			// kept skin then takes an item parented under the grid.
			mSkinItems.Free();
			SkeletonDataAsset animAsset = AssetsCollection.instance.GetHeroAnimaAsset(mSelectedCharacter.getId());
			mAnimModel.skeletonDataAsset = animAsset;
			// The model is reinitialized with the new skeleton asset before Skeleton is used by
			// CheckExisted and SetSkin below.
			mAnimModel.Initialize(true);
			List<SkinData> skins = mGameData.skinsGroup.GetSkins(mSelectedCharacter.getId());
			foreach (var skin in skins)
			{
				// Skins listed in game data but missing from the skeleton asset get no grid item.
				if (CheckExisted(skin.baseData.skinName))
				{
					var item = mSkinItems.Obtain(mItemsGrid.transform);
					item.SetActive(true);
					item.transform.localScale = Vector3.one;
					item.Init(skin);

					// The equipped skin becomes the initial selection. The button reads EQUIP but
					// is greyed because there is nothing to change.
					if (skin.equipped)
					{
						mSelectedSkin = skin;
						if (mAnimModel.Skeleton.ContainSkin(mSelectedSkin.baseData.skinName))
						{
							mAnimModel.Skeleton.SetSkin(mSelectedSkin.baseData.skinName);
						}

						mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
						mBtnBuy.SwitchButtonColor(false);
						mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
						mTxtBuyButton.text = "EQUIP";
						mTxtSkinCost.transform.parent.SetActive(false);
						mTxtCountdownTimer.SetActive(false);
						mTxtSelectedSkinName.text = mSelectedSkin.baseData.displayName;
					}
				}
			}
		}

		/// <summary>
		/// Does a linear scan of the skeleton data's skins for an exact name match.
		/// </summary>
		private bool CheckExisted(string pName)
		{
			var list = mAnimModel.skeletonDataAsset.GetSkeletonData(true).Skins;
			foreach (var item in list)
			{
				if (item.name == pName) return true;
			}
			return false;
		}

		public void Select(SkinItem pSkinItem)
		{
			// Re-tapping the current skin does nothing, so the preview and the countdown are not
			// reset.
			if (mSelectedSkin == pSkinItem.skinData) return;

			for (int i = 0; i < mSkinItems.Count; i++)
			{
				mSkinItems[i].transform.localScale = Vector3.one;
			}

			// Every item is first reset to normal scale, so only the tapped item is enlarged, to
			// 1.1.
			pSkinItem.transform.localScale = Vector3.one * 1.1f;
			mSelectedSkin = pSkinItem.skinData;
			if (mAnimModel.Skeleton.ContainSkin(mSelectedSkin.baseData.skinName))
			{
				mAnimModel.Skeleton.SetSkin(mSelectedSkin.baseData.skinName);
			}

			// Defaults are set for an unlocked, unequipped skin, and the locked branches below
			// override them. Any countdown from the previous selection is stopped first.
			mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
			mBtnBuy.SwitchButtonColor(true);
			mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
			mTxtBuyButton.text = "EQUIP";
			mTxtSkinCost.transform.parent.SetActive(false);
			mTxtCountdownTimer.SetActive(false);
			mTxtSelectedSkinName.text = mSelectedSkin.baseData.displayName;

			if (mCountdownCoroutine != null)
			{
				StopCoroutine(mCountdownCoroutine);
			}

			// A locked skin is drawn with the grey material. Condition 2 is priced in gems and
			// greyed when the player cannot pay. Condition 3 shows BUY with no price. Condition 1
			// greys the button.
			if (!mSelectedSkin.unlocked)
			{
				mAnimModel.material = AssetsCollection.instance.greyCoatMat;
				if (mSelectedSkin.baseData.unlockCondition == 2)
				{
					int cost = mSelectedSkin.baseData.unlockValue;
					mTxtSkinCost.transform.parent.SetActive(true);
					mTxtSkinCost.text = cost.ToString();
					mTxtBuyButton.text = "BUY";
					mBtnBuy.SwitchButton(CommonConfig.ButtonType.PurpleButtonB);
					if (!mGameData.getCurrencyGroup().canPayGem(new BigNumberAlpha(cost)))
					{
						mBtnBuy.SwitchButtonColor(false);
					}

					if (mSelectedSkin.baseData.IsChristmasSkin())
					{
						ShowChristmasCountdown();
					}
					else if (mSelectedSkin.baseData.IsHalloweenSkin())
					{
						ShowHallowwenCountdown();
					}
				}
				else if (mSelectedSkin.baseData.unlockCondition == 3)
				{
					mTxtBuyButton.text = "BUY";
					mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
					if (mSelectedSkin.baseData.IsChristmasSkin())
					{
						ShowChristmasCountdown();
					}
					else if (mSelectedSkin.baseData.IsHalloweenSkin())
					{
						ShowHallowwenCountdown();
					}
				}
				else if (mSelectedSkin.baseData.unlockCondition == 1)
				{
					mBtnBuy.SwitchButtonColor(false);
				}
			}
			else
			{
				// An unlocked skin can be equipped only if it is not already equipped.
				mBtnBuy.SwitchButtonColor(!mSelectedSkin.equipped);
			}
		}

		private void ShowChristmasCountdown()
		{
			mTxtCountdownTimer.SetActive(true);
			DateTime? currentTime = RServer.getCurrentTime();
			// The countdown coroutine starts only strictly inside the Christmas window. Before the
			// window, after it, or without server time, the label explains why and the button is
			// greyed.
			if (currentTime.HasValue)
			{
				if (currentTime.Value > GameConfig.christmasDateStart && currentTime.Value < GameConfig.christmasDateEnd)
				{
					mCountdownCoroutine = StartCoroutine(IEUpdateCountdown());
				}
				else if (currentTime.Value < GameConfig.christmasDateStart)
				{
					mTxtCountdownTimer.text = "Comming soon";
					mBtnBuy.SwitchButtonColor(false);
				}
				else if (currentTime.Value > GameConfig.christmasDateEnd)
				{
					mTxtCountdownTimer.text = "Expired";
					mBtnBuy.SwitchButtonColor(false);
				}
			}
			else
			{
				mTxtCountdownTimer.text = "No Connection";
				mBtnBuy.SwitchButtonColor(false);
			}
		}

		private void ShowHallowwenCountdown()
		{
		}

		private IEnumerator IEUpdateCountdown()
		{
			WaitForSeconds oneSecond = new WaitForSeconds(1f);
			while (true)
			{
				float remainSeconds = GameConfig.getRemainChristmasSeconds();
				mTxtCountdownTimer.text = string.Format("End in: {0}", Utils.FormatTimeDayHHMMss(remainSeconds, true));
				yield return oneSecond;
				// The expiry check uses the remaining time read before the wait. Each loop
				// rewrites the label first, so the "End in" text is shown again before the check.
				if (remainSeconds <= 0f)
				{
					mTxtCountdownTimer.text = "Expired";
					mBtnBuy.SwitchButtonColor(false);
				}
			}
		}

		private void OnBtnBuyOrEquip_Pressed()
		{
			// isComplete is set only when a skin was equipped here. The pack path finishes later
			// in OnPurchasedSkin instead.
			bool isComplete = false;
			if (mSelectedSkin.unlocked)
			{
				mSelectedSkin.Equip();
				isComplete = true;
			}
			else
			{
				if (mSelectedSkin.baseData.unlockCondition == 2)
				{
					// The event and the equip follow only a successful Buy. The logged value joins
					// the character name and the skin name with an underscore.
					if (mSelectedSkin.Buy())
					{
						CharacterData charData = GameData.getInstance().getAlliesGroup().getCharacterById(mSelectedSkin.baseData.characterId);
						string buySkin = string.Format("{0}_{1}", charData.getName(), mSelectedSkin.baseData.skinName);
						RFirebaseManager.LogEvent("buy_character_skin", "skin", buySkin, true);

						mSelectedSkin.Equip();
						isComplete = true;
					}
				}
				else if (mSelectedSkin.baseData.unlockCondition == 3)
				{
					// Under condition 3 only skin id 108 has a purchase path: it opens the popup
					// for limited pack 4 and waits for its purchase event.
					if (mSelectedSkin.getId() == 108)
					{
						mCurrentPackage = mGameData.shopItemsGroup.getLimitedPackById(4);
						if (mCurrentPackage != null)
						{
							MenuUI.instance.showSpecialPackPopup(mCurrentPackage);
							mCurrentPackage.onPurchasedEvent += OnPurchasedSkin;
						}
					}
				}
			}

			if (isComplete)
			{
				// After equipping, the preview returns to normal colours, the button is greyed,
				// and every active item refreshes its own state.
				mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
				mBtnBuy.SwitchButtonColor(false);
				mTxtSkinCost.transform.parent.SetActive(false);
				mTxtCountdownTimer.SetActive(false);
				foreach (var item in mSkinItems)
				{
					if (item.gameObject.activeSelf)
					{
						item.Refresh();
					}
				}
			}
		}

		private void OnPurchasedSkin()
		{
			// The handler unsubscribes first, so one subscription triggers it at most once. It
			// resets the panel like a completed equip, without calling Equip itself.
			mCurrentPackage.onPurchasedEvent -= OnPurchasedSkin;
			mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
			mBtnBuy.SwitchButtonColor(false);
			mTxtSkinCost.transform.parent.SetActive(false);
			mTxtCountdownTimer.SetActive(false);
			foreach (var item in mSkinItems)
			{
				if (item.gameObject.activeSelf)
				{
					item.Refresh();
				}
			}
		}
	}
}
