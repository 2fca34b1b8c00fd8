/*
 * Popup that presents one shop pack: its price, its pre-discount price when on sale, its name, its
 * reward with any time-limited bonus, and a countdown to the deal's expiration. show fills every
 * label from the ShopItemData. While enabled, iEUpdateTimer ticks the countdown and calls show
 * again when the timed deal lapses, so the reward drops back to the no-bonus form. The buy button
 * goes through GamePayment with a listener whose callbacks end in onPurchaseResult, which releases
 * the processing guard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;
using System.Collections.Generic;

namespace IdleDefense
{
	public class BasicPackPopup : BasePanel
	{

		[SerializeField] Text mTxtPackName;
		[SerializeField] Image mPackIcon;
		[SerializeField] Text mTxtPackPrice;
		[SerializeField] PackRewardShow mPackRewardShow;
		[SerializeField] Button mBtnBuyPack;
		[SerializeField] Text mTxtFakePrice;
		[SerializeField] Text mTxtExpiration;
		[SerializeField] Image mImgBonusMark;

		ShopItemData mPackData;
		bool mProcessing = false;
		/// <summary>
		/// One cached WaitForSeconds is reused on every tick, so the loop allocates no new wait
		/// object per second.
		/// </summary>
		WaitForSeconds mWaitForUpdate = new WaitForSeconds(1f);
		private System.DateTime? mCurrentSeverTime { get { return RServer.getCurrentTime(); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			// The timer starts only if show has already supplied data. On the first enable it is
			// still null, so no countdown runs until the popup is enabled again after show.
			if (mPackData != null)
			{
				StartCoroutine(iEUpdateTimer());
				if (mPackData.isOnSale)
				{
					mTxtFakePrice.transform.parent.SetActive(true);
				}
				else
				{
					mTxtFakePrice.transform.parent.SetActive(false);
				}
			}
		}

		void Start()
		{
			mBtnBuyPack.onClick.AddListener(btnBuyPack_Pressed);
		}

		internal void show(ShopItemData pData)
		{
			mPackData = pData;
			mTxtPackPrice.text = mPackData.displayPrice;
			mTxtFakePrice.text  = mPackData.storeNonDiscountPrice;
            // An idName of 0 or less leaves the name blank instead of looking it up.
            mTxtPackName.text = mPackData.idName > 0 ? Lang.get(mPackData.idName).ToUpper() : string.Empty;
			mImgBonusMark.SetActive(false);
			RewardWillShow reward = new RewardWillShow(0, 0f, 0, 0f, 0);
			// The bonus amount is added to the reward only inside the pack's good-time window.
			// Outside it, the reward keeps its type, amount and id but the bonus is 0.
			if (mPackData.isGoodTime(RServer.getCurrentTime()))
			{
				reward = new RewardWillShow(mPackData.rewardType, mPackData.rewardAmount, mPackData.rewardId, mPackData.getBonusAmount(mPackData.rewardType));

				foreach (var bonus in mPackData.bonusRewards)
				{
					// Only timed power-up bonuses with reward id 4 set the bonus mark. An amount
					// of 60 picks the 1-hour icon and 480 the 8-hour icon; any other amount leaves
					// the mark hidden.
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
			}
			else
			{
				reward = new RewardWillShow(mPackData.rewardType, mPackData.rewardAmount, mPackData.rewardId, 0f);
			}
			mPackRewardShow.Initialize(new List<RewardWillShow>() { reward });
			mPackRewardShow.SetActive(true);
			if (mPackData.isOnSale)
			{
				mTxtFakePrice.transform.parent.SetActive(true);
			}
			else
			{
				mTxtFakePrice.transform.parent.SetActive(false);
			}
		}

		private IEnumerator iEUpdateTimer()
		{
			while (true)
			{
				if (mPackData == null) break;
				if (mCurrentSeverTime.HasValue)
				{
					double timeToUpdate = mPackData.getLeftTimeExpiration(mCurrentSeverTime.Value);
					// Once time runs out and outOfDeal is false, show is re-run so the reward is
					// rebuilt for the new time, and the loop ends.
					if (timeToUpdate <= 0 && !mPackData.outOfDeal())
					{
						mTxtExpiration.text = string.Empty;
						show(mPackData);
						break;
					}
					mTxtExpiration.text = Utils.FormatTimeHHMMss((float)timeToUpdate);
				}
				else
				{
					mTxtExpiration.text = string.Empty;
					break;
				}
				yield return mWaitForUpdate;
			}
		}

		private void btnBuyPack_Pressed()
		{
			if (mProcessing) return;
			try
			{
				GamePayment payment = GamePayment.getInstance();
				if (payment != null)
				{
					// The processing layer and the mProcessing guard are set only off Android, so
					// the early return above blocks repeated presses only there.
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
					
					payment.purchase(mPackData.iapPackage, listener);
				}
				else
				{
					FabricManager.LogEvent("payement_is_null", "package", mPackData.iapPackage, false);
				}
			}
			catch
			{
				FabricManager.LogUnExpectedException("BasicPackPopup:btnBuyPack_Pressed");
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
			if (pSuccessed)
			{
				// Only gem packs get the analytics event and the gem effect. For other reward
				// types a successful purchase just releases the guard here.
				if (mPackData.rewardType == LogicGeneral.REWARD_GEM)
				{
					RFirebaseManager.LogEvent(string.Format("total_buy_gem_pack_{0}", mPackData.getId()), false, true);
					CanvasFX.playGemFX(mPackIcon.transform.position, mPackData.getAmount(mCurrentSeverTime).ToString());
				}
			}
		}


	}
}
