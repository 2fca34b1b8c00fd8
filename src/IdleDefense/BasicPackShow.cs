/*
 * Shop tile for one basic pack that shows its price, sale price, name, reward, bonus mark and a
 * live expiration countdown. show fills the tile and, while the pack's good-time window is open,
 * starts iEUpdate through countdown. The mCounting flag lets only one countdown coroutine run at a
 * time. When the countdown ends or server time is missing, iEUpdate calls show again and stops.
 * Purchases go through GamePayment, and onPurchaseResult plays a gem effect sized to the reward
 * plus bonus.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using ralderix;
using Utilities.Common;
using System.Collections.Generic;

namespace IdleDefense
{
	public class BasicPackShow : MonoBehaviour
	{
		[SerializeField] Text mTxtBasicPackName;
		[SerializeField] Image mBasicPackIcon;
		[SerializeField] Text mTxtBasicPackPrice;
		[SerializeField] PackRewardShow mBasicPackRewardShow;
		[SerializeField] Button mBtnBuyBasicPack;
		[SerializeField] Text mTxtFakePrice;
		[SerializeField] Text mTxtExpiration;
		[SerializeField] Image mImgBonusMark;

		ShopItemData mBasicPackData;
		bool mProcessing = false;
		/// <summary>
		/// True while an iEUpdate loop has been started. It is set inside the loop and cleared only
		/// in OnDisable.
		/// </summary>
		bool mCounting;

		void Start()
		{
			mBtnBuyBasicPack.onClick.AddListener(btnBuyBasicPack_Pressed);
		}

		void OnDestroy()
		{

		}

		void OnEnable()
		{
			// The expiration label is hidden first and shown again only if data is already
			// assigned, so a tile enabled before show has no countdown.
			mTxtExpiration.SetActive(false);
			if (mBasicPackData != null)
			{
				mTxtExpiration.SetActive(true);
				countdown();
				if (mBasicPackData.isOnSale)
				{
					mTxtFakePrice.transform.parent.SetActive(true);
				}
				else
				{
					mTxtFakePrice.transform.parent.SetActive(false);
				}
			}
		}

		void OnDisable()
		{
			// Disabling the GameObject stops its coroutines. Clearing the flag here lets the next
			// OnEnable start a fresh countdown.
			mCounting = false;
		}

		void countdown()
		{
			// This guard prevents a second coroutine from ticking the same label when show and
			// OnEnable both call countdown.
			if (mCounting) return;
			StartCoroutine(iEUpdate());
		}

		IEnumerator iEUpdate()
		{
			WaitForSeconds oneSecond = new WaitForSeconds(1f);
			while (true)
			{
				mCounting = true;
				DateTime? currentTime = RServer.getCurrentTime();
				if (currentTime.HasValue)
				{
					double remainTime = mBasicPackData.getLeftTimeExpiration(currentTime.Value);
					// For example, a remaining 3725 seconds is shown through FormatTimeHHMMss. A
					// value of 0 or less, or a deal marked out, hides the label and rebuilds the
					// tile.
					if (remainTime > 0 && !mBasicPackData.outOfDeal())
					{
						mTxtExpiration.SetActive(true);
						mTxtExpiration.text = Utils.FormatTimeHHMMss((float)remainTime);
					}
					else
					{
						mTxtExpiration.SetActive(false);
						// The break leaves mCounting true, so the countdown() call inside this
						// show returns at once. A new countdown can start only after a disable and
						// enable cycle.
						show(mBasicPackData);
						break;
					}
				}
				else
				{
					mTxtExpiration.SetActive(false);
					show(mBasicPackData);
					break;
				}
				yield return oneSecond;
			}
		}

		internal void show(ShopItemData pData)
		{
			mBasicPackData = pData;
			mTxtBasicPackPrice.text = mBasicPackData.displayPrice;
			mTxtFakePrice.text = mBasicPackData.storeNonDiscountPrice;
            mTxtBasicPackName.text = mBasicPackData.idName > 0 ? Lang.get(mBasicPackData.idName).ToUpper() : string.Empty;
			mImgBonusMark.SetActive(false);
			RewardWillShow reward = new RewardWillShow(0, 0f, 0, 0f);
			// Outside the good-time window the bonus is 0 and no countdown starts. Inside it, the
			// bonus is added and the timer runs.
			if (!mBasicPackData.isGoodTime(RServer.getCurrentTime()))
			{
				reward = new RewardWillShow(mBasicPackData.rewardType, mBasicPackData.rewardAmount, mBasicPackData.rewardId, 0f);
			}
			else
			{
				reward = new RewardWillShow(mBasicPackData.rewardType, mBasicPackData.rewardAmount, mBasicPackData.rewardId, mBasicPackData.getBonusAmount(mBasicPackData.rewardType));

				foreach (var bonus in mBasicPackData.bonusRewards)
				{
					// The bonus mark appears only for a timed power-up with reward id 4 whose
					// amount is 60 or 480, each mapped to its own icon name.
					if (bonus.rewardType == LogicGeneral.REWARD_TIMED_POWER_UP && bonus.rewardId == 4)
					{
						if (bonus.rewardAmount == 60f)
						{
							mImgBonusMark.SetActive(true);
							mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold1Hour");
						}
						else if (bonus.rewardAmount == 480f)
						{
							mImgBonusMark.SetActive(true);
							mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold8Hours");
						}
					}
				}
				countdown();
			}

			if (mBasicPackData.isOnSale)
			{
				mTxtFakePrice.transform.parent.SetActive(true);
			}
			else
			{
				mTxtFakePrice.transform.parent.SetActive(false);
			}

			mBasicPackRewardShow.Initialize(new List<RewardWillShow>() { reward });
			mBasicPackRewardShow.SetActive(true);
		}

		private void btnBuyBasicPack_Pressed()
		{
			if (mProcessing) return;
			try
			{
				GamePayment payment = GamePayment.getInstance();
				if (payment != null)
				{
					// As in the popup, the processing layer and the guard are used only on
					// non-Android platforms.
					if (Application.platform != RuntimePlatform.Android)
					{
						SuperUI.instance.showProcessingLayer(true);
						mProcessing = true;
					}
					GamePaymentListener listener = new GamePaymentListener();
					listener.onBuySuccessed = (string packageName) =>
					{
						onPurchaseResult(true);
					};
					listener.onBuyFailed = (string message) =>
					{
						onPurchaseResult(false);
					};
					payment.purchase(mBasicPackData.iapPackage, listener);
				}
				else
				{
					FabricManager.LogEvent("payement_is_null", "package", mBasicPackData.iapPackage, false);
				}
			}
			catch
			{
				FabricManager.LogUnExpectedException("BasickPackShow:btnBuyBasicPack_Pressed");
				mProcessing = false;
			}
		}

		private void onPurchaseResult(bool pSuccessed)
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				SuperUI.instance.showProcessingLayer(false);
			}
			mProcessing = false;
			if (pSuccessed && mBasicPackData.rewardType == LogicGeneral.REWARD_GEM)
			{
				// The gem effect shows the reward plus the bonus when hasBonus is set. For
				// example, 100 gems with a bonus of 20 shows "120".
				float cashAmount = mBasicPackData.rewardAmount;
				if (mBasicPackData.hasBonus)
				{
					cashAmount = mBasicPackData.rewardAmount + mBasicPackData.getBonusAmount();
				}
				RFirebaseManager.LogEvent(string.Format("total_buy_gem_pack_{0}", mBasicPackData.getId()), false, true);
				CanvasFX.playGemFX(mBasicPackIcon.transform.position, cashAmount.ToString());
			}
		}
	}
}
