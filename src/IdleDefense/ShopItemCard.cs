/*
 * Displays one store item and starts its in-app purchase. setData stores the item and panel and
 * hooks up the buy button; updateInfo redraws the name, icon, price and reward amount, plus the
 * next level for the silo upgrade item. While enabled, the card listens for
 * PurchasedShopItemEvent. For an item inside its time window, it also polls once per second until
 * the item expires or its deal runs out, then refreshes. Other purchases go through GamePayment,
 * whose success or failure callback calls onPurchaseResult.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class ShopItemCard : MonoBehaviour
    {
        [SerializeField]
        private Image mImgIcon;

        [SerializeField]
        private Text mTxtName;

        [SerializeField]
        private Text mTxtRewadAmount;

        [SerializeField]
        private GameObject mItemLevel;

        [SerializeField]
        private Text mTxtItemLevel;

        [SerializeField]
        private Button mBtnBuy;

        [SerializeField]
        private Text mTxtPrice;
        /// <summary>
        /// Reference
        /// </summary>
        private StorePanel mStorePanel;

        private ShopItemData mShopItem;

        /// <summary>
        /// Blocks repeated purchases until a result arrives; it is set only on platforms other than
        /// Android.
        /// </summary>
        private bool mProcessing;

        /// <summary>
        /// Fetched again from GameData.getInstance() on every use.
        /// </summary>
        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }

        private void Start()
        {
        }

        void OnDestroy()
        {
        }

        private void OnEnable()
        {
            // Before setData runs nothing is drawn, but the listener below is still registered.
            if (mShopItem != null)
            {
                updateInfo();
                if (mShopItem.isGoodTime(RServer.getCurrentTime()))
                    StartCoroutine(iEUpdate());
            }
            // Registered here and removed in OnDisable, so only enabled cards react to purchases.
            RGame.addListener<PurchasedShopItemEvent>(onPurchasedAnyShopItem);
        }

        void OnDisable()
        {
            RGame.removeListener<PurchasedShopItemEvent>(onPurchasedAnyShopItem);
        }

        /// <summary>
        /// Refreshes once and stops when the time runs out or the deal ends. Disabling the object
        /// also ends it, and OnEnable starts a new one.
        /// </summary>
        private IEnumerator iEUpdate()
        {
            WaitForSeconds oneSecond = new WaitForSeconds(1f);
            while (true)
            {
                double remainTime = mShopItem.getLeftTimeExpiration(RServer.getCurrentTime().Value);
                if (remainTime <= 0.0 || mShopItem.outOfDeal())
                {
                    updateInfo();
                    break;
                }
                yield return oneSecond;
            }
        }

        public void setData(ShopItemData pShopItem, StorePanel pStorePanel)
        {
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);
            mStorePanel = pStorePanel;
            mShopItem = pShopItem;
            updateInfo();
        }

        private void updateInfo()
        {
            // An idName of 0 or less means no name, so the name text is hidden.
            string name = mShopItem.idName > 0 ? Lang.get(mShopItem.idName) : string.Empty;
            mTxtName.SetActive(!string.IsNullOrEmpty(name));
            mTxtName.text = name;
            mImgIcon.sprite = mShopItem.getIcon();
            mImgIcon.SetNativeSize();
            mTxtPrice.text = mShopItem.displayPrice;
            mItemLevel.SetActive(false);
            mTxtRewadAmount.SetActive(false);
            // The amount is shown only for rewards above 1, and it is read from getAmount at the
            // current server time rather than from rewardAmount.
            if (mShopItem.rewardAmount > 1)
            {
                mTxtRewadAmount.SetActive(true);
                mTxtRewadAmount.text = mShopItem.getAmount(RServer.getCurrentTime()).ToString();
            }
            if (mShopItem.isSiloUpgrade())
            {
                mItemLevel.SetActive(true);
                int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
                // Shows the level after the current one, so level 3 shows 4, and replaces the
                // price with MAX at the maximum level.
                mTxtItemLevel.text = (siloLevel + 1).ToString();
                if (siloLevel >= GameConstants.getMaxSiloLevel())
                    mTxtPrice.text = "MAX";
            }
        }

        private void btnBuy_Pressed()
        {
            // Silo upgrades open the piggy deal popup instead of starting a store purchase.
            if (mShopItem.isSiloUpgrade())
                MenuUI.instance.showPiggyDealPopup();
            else
            {
                try
                {
                    GamePayment payment = GamePayment.getInstance();
                    if (payment != null)
                    {
                        if (mProcessing)
                            return;
                        // On Android the flag stays false, so taps are not blocked there.
                        if (Application.platform != RuntimePlatform.Android)
                            mProcessing = true;

                        GamePaymentListener listener = new GamePaymentListener();
                        listener.onBuySuccessed = (string packageName) =>
                        {
                            onPurchaseResult(true);
                        };
                        listener.onBuyFailed = (string message) =>
                        {
                            onPurchaseResult(false);
                        };

                        payment.purchase(mShopItem.iapPackage, listener);
                    }
                    else
                    {
                        // A null GamePayment instance is only logged, and no purchase starts.
                        FabricManager.LogEvent("payement_is_null", "package", mShopItem.iapPackage, false);
                    }
                }
                catch
                {
                    // Any exception is logged and the flag cleared so the button can be used
                    // again.
                    FabricManager.LogUnExpectedException("ShopItemCard:btnBuy_Pressed");
                    mProcessing = false;
                }
            }
        }

        private void onPurchaseResult(bool pSuccessed)
        {
            // The flag is cleared on failure as well.
            mProcessing = false;
            if (!pSuccessed)
                return;
            if (mShopItem.rewardType == LogicGeneral.REWARD_GEM)
            {
                float rewardAmount = mShopItem.rewardAmount;
                // With a bonus, the gem amount shown is rewardAmount plus getBonusAmount; for
                // example, 100 + 20 shows 120.
                if (mShopItem.hasBonus)
                    rewardAmount = mShopItem.rewardAmount + mShopItem.getBonusAmount();
                RFirebaseManager.LogEvent(string.Format("total_buy_gem_pack_{0}", mShopItem.getId()), false, true);
                CanvasFX.playGemMinimalFX(mImgIcon.transform.position, rewardAmount.ToString());
            }
            updateInfo();
        }

        private void endProcessing()
        {
            mProcessing = false;
        }

        /// <summary>
        /// Dims a button to 65% opacity and makes it non-interactive, or restores it. A CanvasGroup
        /// is added when the button has none.
        /// </summary>
        private void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup canvasGroup = pButton.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
                canvasGroup = pButton.gameObject.AddComponent<CanvasGroup>();
            if (!pValue)
            {
                canvasGroup.alpha = 0.65f;
                canvasGroup.interactable = false;
            }
            else
            {
                canvasGroup.alpha = 1f;
                canvasGroup.interactable = true;
            }
        }

        private void onPurchasedAnyShopItem(PurchasedShopItemEvent e)
        {
            // Item id 4 refreshes at once; any other item refreshes after 0.1 s through
            // iKLateUpdateInfo.
            if (e.itemData.getId() == 4)
                updateInfo();
            else
                Invoke("iKLateUpdateInfo", 0.1f);
        }

        private void iKLateUpdateInfo()
        {
            updateInfo();
        }
    }
}
