/*
 * Runs the store panel as one vertical scroll of section boxes, for daily offers, chests,
 * power-ups, gold, gems, misc, piggy bank and Christmas skins. initialize starts a coroutine that
 * hides every box except daily offers, then fills and reveals the boxes in groups, yielding a
 * frame between groups and setting createDone at the end. A caller picks a section with
 * setTargetStore. On the next enable the panel waits for createDone, jumps the content to that box
 * and clears the target. moveToStore instead tweens to a box while the panel is already active.
 * Daily offers are rebuilt on each UpdateDailyOffersEvent, and the Christmas skin row may be
 * rebuilt when the panel hides.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections;
using Utilities.Common;

namespace IdleDefense
{
    public class StorePanel : BasePanel
    {
        /// <summary>
        /// Region ids taken by setTargetStore and moveToStore. The switch statements in moveToStore
        /// and iEClampScrollView map each id to one section box.
        /// </summary>
        public const int REGION_DAILY_OFFER = 0;
        public const int REGION_CHEST = 1;
        public const int REGION_POWERUP = 2;
        public const int REGION_GEM = 3;
        public const int REGION_GOLD = 4;
        public const int REGION_MISC = 5;
        public const int REGION_PIGGY = 6;
        public const int REGION_SKIN = 7;

        [SerializeField] ScrollRect mScrollView;
        [SerializeField] RectTransform mContentRect;
        
        [Header("* Header")]
        [SerializeField] CurrencyHub mGemHub;
        [SerializeField] Button mBtnCloseStore;

        [Header("* Daily offers")]
        [SerializeField] RectTransform mDailyOfferBox;
        [SerializeField] Transform mDailyOffersGrid;
        [SerializeField] CharacterShopItem mCharacterOfferPrefab;
        [SerializeField] EquipmentShopItem mItemOfferPrefab;
        [SerializeField] Text mTxtDailyOfferCooldown;

        [Header("* Chests")]
        [SerializeField] RectTransform mChestsBox;
        [SerializeField] Transform mChestsGrid;
        [SerializeField] ChestShopItem mBuyChestPrefab;

        [Header("* Powerup")]
        [SerializeField] RectTransform mPowersUpBox;
        [SerializeField] Transform mPowersupGrid;
        [SerializeField] PowerUpShopItem mBuyPowerupPrefab;

        [Header("* Gem cards")]
        [SerializeField] RectTransform mGemBox;
        [SerializeField] Transform mGemsGrid;
        [SerializeField] ShopItemCard mShopItemPrefab;

        [Header("* Gold cards")]
        [SerializeField] RectTransform mGoldBox;
        [SerializeField] Transform mGoldCardsGrid;

        [Header("* Miscs cards")]
        [SerializeField] RectTransform mMicsBox;
        [SerializeField] Transform mMicsGrid;

        [Header("* Skins")]
        [SerializeField] RectTransform mSkinsBox;
        [SerializeField] Transform mSkinsGrid;
        [SerializeField] SkinShopItem mSkinItemPrefab;
        [SerializeField] Text mTxtEventCountdown;

        [Header("* Piggy Bank")]
        [SerializeField] RectTransform mPiggyBankBox;
        [SerializeField] Transform mPiggyBanksGrid;

        [Header("* Starter pack")]
        [SerializeField] PromotionPackShow mStarterPackShow;
        
        /// <summary>
        /// Item pools. For chests, power-ups, shop cards and skins, the prefab is added as the
        /// first element before Free. Later Obtain calls use element 0's GameObject as the template
        /// for each new card.
        /// </summary>
        List<CharacterShopItem> mCharacterOffers = new List<CharacterShopItem>();
        List<EquipmentShopItem> mItemOffers = new List<EquipmentShopItem>(); 

        List<ChestShopItem> mChests = new List<ChestShopItem>();
        List<PowerUpShopItem> mPowersUp = new List<PowerUpShopItem>();
        List<ShopItemCard> mShopItems = new List<ShopItemCard>();
        List<SkinShopItem> mSkinItems = new List<SkinShopItem>();

        /// <summary>
        /// Holds the last silo-upgrade card built in iEInitialize, and refreshCrossPromoteUI moves
        /// it between the piggy bank grid and the misc grid. It stays null until that init step
        /// runs.
        /// </summary>
        ShopItemCard mSiloCard;
        /// <summary>
        /// Taken from the last child of the misc grid during init, and null until then.
        /// </summary>
        CrossAppItem mCrossAppItem;

        internal CustomFX customFX;
        /// <summary>
        /// Computed once during init and again on every enable, from the wave current at that
        /// moment.
        /// </summary>
        internal BigNumberAlpha offlineGold15m;
        /// <summary>
        /// Set to true only as the last step of iEInitialize, and iEClampScrollView polls it before
        /// scrolling.
        /// </summary>
        internal bool createDone = false;

        /// <summary>
        /// -1 means no pending jump. It is cleared after a jump completes, and also on any enable
        /// whose target is not above 0.
        /// </summary>
        int mTargetedStore = -1;
        /// <summary>
        /// False while a pending jump waits for creation. True once the content is at its final
        /// position for this enable.
        /// </summary>
        internal bool reachedStore = false;

        protected  void Start()
        {   
            // The null check lets the panel work in a layout without its own close button.
            if(mBtnCloseStore != null)
            {
                mBtnCloseStore.onClick.AddListener(hidePanel);
            }
        }

        protected  override void OnEnable()
        {
            base.OnEnable();
            
            // Until initialize has run, none of the boxes are set up, so the enable work below is
            // skipped.
            if (!mInitialized)
                return;

            // Target 0 (daily offers) takes the same path as no target: the content goes back to y
            // 0 at once, without waiting for creation, and the target is cleared there.
            if (mTargetedStore > 0)
            {
                reachedStore = false;
                // The coroutine runs on this component, so deactivating the panel before creation
                // finishes stops it. In that case the target stays set for the next enable.
                StartCoroutine(iEClampScrollView());
            }
            else
            {
                mContentRect.SetY(0);
                mTargetedStore = -1;
                reachedStore = true;
            }

            mDailyOfferBox.SetActive(true);

            // Recomputed here so the offline gold shown follows wave progress made since the panel
            // was built.
            int wave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            offlineGold15m = LogicGeneral.calcOfflineGold(900, wave, false);

            // Each enable starts a fresh one-second updater. Unity stops it when the object is
            // deactivated, so the loops do not pile up.
            StartCoroutine(iECustomUpdate());
        }

        void OnDestroy()
        {
            // Removes the listener that iEInitialize registers, so the event no longer reaches
            // this panel after destruction.
            RGame.removeListener<UpdateDailyOffersEvent>(onDailyOffersChanged);
        }

        IEnumerator iECustomUpdate()
        {
            WaitForSeconds interval = new WaitForSeconds(1f);
            while (true)
            {
                // The timer is fetched on every tick rather than cached, so a daily timer replaced
                // in GameData still shows correctly.
                TimerTask timerTask = GameData.getInstance().getPlayTrackingGroup().getDailyTimerTask();
                mTxtDailyOfferCooldown.text = Utils.FormatTimeHHMMss(timerTask.getRemainSeconds());

                // The event countdown is only written during Christmas. Otherwise the text keeps
                // its previous value.
                if (GameConfig.isChristmas())
                {
                    mTxtEventCountdown.text = Utils.FormatTimeDayHHMMss(GameConfig.getRemainChristmasSeconds());
                }
                

                yield return interval;
            }
        }

        protected  override void onDidHide()
        {
            base.onDidHide();

            if (mInitialized)
            {
                // With false, the skin row is rebuilt only when at least four Christmas skins are
                // still left to buy.
                RefreshChristmasSkinShop(false);
            }
        }

        public  override void initialize()
        {
            base.initialize();

            // The build coroutine is started through the Utilities.Common helper rather than
            // through this component's own StartCoroutine.
            mType = PanelType.Panel;

            Utilities.Common.CoroutineUtil.StartCoroutine(iEInitialize());
        }

        /// <summary>
        /// Returns the first power-up item whose type is 0, or null if there is none or the items
        /// are not built yet. As a side effect, when that item's stock is exactly 0, one unit is
        /// added so the returned item has something to use.
        /// </summary>
        public PowerUpShopItem getPowerSpeedUp()
        {
            for (int i = 0; i < mPowersUp.Count; i++)
            {
                PowerUpData powerUpData = mPowersUp[i].getData();
                if (powerUpData.getPowerUpType() == 0)
                {
                    if (powerUpData.getQuantityInStock() == 0)
                    {
                        powerUpData.addToStock(1);
                    }
                    return mPowersUp[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Passing true disables the ScrollRect, which stops dragging and inertial scrolling.
        /// Passing false turns it back on.
        /// </summary>
        public void lockScrollView(bool pValue)
        {
            mScrollView.enabled = !pValue;
        }

        /// <summary>
        /// Returns the first chest item of type 0, or null when none exists or the chests are not
        /// built yet.
        /// </summary>
        public ChestShopItem getWoodenChest()
        {
            foreach (ChestShopItem chest in mChests)
            {
                if (chest.getType() == 0)
                {
                    return chest;
                }
            }

            return null;
        }

        /// <summary>
        /// Needs init to have reached the piggy bank step, where mSiloCard and mCrossAppItem are
        /// assigned. With a cross-promote app, the piggy bank box shows and holds the silo card.
        /// Without one, the box hides and the silo card moves into the misc grid, so it stays
        /// reachable.
        /// </summary>
        public void refreshCrossPromoteUI()
        {
            CrossPromoteApp cpApp = GameData.getInstance().getCrossPromoteGroup().getCrossPromoteApp();

            if (cpApp != null)
            {
                mPiggyBankBox.setVisible(true);
                mSiloCard.transform.SetParent(mPiggyBanksGrid);

                mCrossAppItem.setVisible(true);
                mCrossAppItem.setData(cpApp);
            }
            else
            {
                mPiggyBankBox.setVisible(false);
                mSiloCard.transform.SetParent(mMicsGrid);
                // A sibling index equal to childCount is past the last slot, so the card ends up
                // last in the misc grid.
                mSiloCard.transform.SetSiblingIndex(mMicsGrid.childCount);

                mCrossAppItem.setVisible(false);
            }
        }

        public void moveToStore(int pTargetStore)
        {
            // A panel that is not active ignores the call. For a closed panel, setTargetStore is
            // the route, and the jump is applied on its next enable.
            if (!this.gameObject.activeSelf)
                return;

            RectTransform match = null;

            switch (pTargetStore)
            {
                case REGION_DAILY_OFFER:
                    match = mDailyOfferBox;
                    break;
                case REGION_CHEST:
                    match = mChestsBox;
                    break;
                case REGION_POWERUP:
                    match = mPowersUpBox;
                    break;
                case REGION_GEM:
                    match = mGemBox;
                    break;
                case REGION_GOLD:
                    match = mGoldBox;
                    break;
                case REGION_MISC:
                    match = mMicsBox;
                    break;
                case REGION_PIGGY:
                    match = mPiggyBankBox;
                    break;
                case REGION_SKIN:
                    match = mSkinsBox;
                    break; 
            }

            // The content can scroll at most its height minus the viewport height. For example,
            // content of 3000 in a viewport of 1000 allows a y of at most 2000.
            float contentHeight = mContentRect.rect.height;
            float viewPortHeight = mContentRect.parent.GetComponent<RectTransform>().rect.height;
            float maxContentRectPosY = contentHeight - viewPortHeight;

            // A box below the top has a negative anchored y, so negating it gives the content y
            // that brings the box to the top. A box at y -2500 gives 2500, which is clamped to
            // 2000 in the example above.
            float targetPos = -(match.anchoredPosition.y);

            if (targetPos > maxContentRectPosY)
            {
                targetPos = maxContentRectPosY;
            }

            float from = mContentRect. anchoredPosition.y;
            float to = targetPos;
            // The tween moves at 4000 units per second: going from 0 to 2000 takes 0.5 s, and zero
            // distance gives zero duration.
            float duration = Math.Abs(to - from) / 4000;
            LeanTween.value(from, to, duration).setOnUpdate((float val) =>
            {
                mContentRect.SetY(val);
                // Stopping ScrollRect movement on every step keeps leftover inertia from pulling
                // against the tween.
                mScrollView.StopMovement();
            });

        }

        /// <summary>
        /// The first target wins. Later calls are ignored until the target is cleared back to -1,
        /// unless pPriority is true, which always overwrites it.
        /// </summary>
        public void setTargetStore(int pTargetStore, bool pPriority)
        {
            if (mTargetedStore != -1 && !pPriority)
                return;

            mTargetedStore = pTargetStore;
        }

        public int GetTargetedStore()
        {
            return mTargetedStore;
        }

        /// <summary>
        /// Every box is hidden first so that each section appears only once it has been filled.
        /// Daily offers stay visible throughout.
        /// </summary>
        IEnumerator iEInitialize()
        {
            // * HEADER
            mGemHub.createGem();

            // * CHEST
            mChestsBox.SetActive(false);

            // * POWERUPS
            mPowersUpBox.SetActive(false);

            // * GEM
            mGemBox.SetActive(false);

            // * GOLD
            mGoldBox.SetActive(false);

            // * MICS
            mMicsBox.SetActive(false);

            // * PIGGY
            mPiggyBankBox.SetActive(false);

            // * SKINS
            mSkinsBox.SetActive(false);
            // * END

            mDailyOfferBox.SetActive(true);

            // The listener is registered here and removed in OnDestroy. A synthetic event then
            // builds the first set of offer cards.
            RGame.addListener<UpdateDailyOffersEvent>(onDailyOffersChanged);

            mCharacterOffers.Add(mCharacterOfferPrefab);
            mCharacterOffers.Free();

            mItemOffers.Add(mItemOfferPrefab);
            mItemOffers.Free();

            onDailyOffersChanged(new UpdateDailyOffersEvent());

            // Two frame yields come after the daily offers, before the chest work starts,
            // spreading the build over several frames.
            yield return null;
            yield return null;

            // *CHEST

            mChestsBox.SetActive(true);

            mChests.Add(mBuyChestPrefab);
            mChests.Free();

            // Builds four chest cards with data 0 to 3, each cloned from element 0 of the pool and
            // parented to the chest grid.
            ChestShopItem chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(0);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(1);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(2);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(3);
            chest.SetActive(true);
            chest.transform.Reset();

            yield return null;

            // * POWERUP

            mPowersUp.Add(mBuyPowerupPrefab);
            mPowersUp.Free();

            // The gold box is filled with type 3 power-ups from the same pool as the power-up
            // grid. The offline gold value is refreshed just before that.
            mGoldBox.SetActive(true);

            GameData gameData = GameData.getInstance();
            PowerUpGroup powerUpGroup = gameData.getPowerUpGroup();
            int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            offlineGold15m = LogicGeneral.calcOfflineGold(900, currentWave, false);

            List<PowerUpData> powersUpGold = powerUpGroup.getPowerupByType(3);
            assignPowersUp(powersUpGold, mGoldCardsGrid);

            yield return null;

            mPowersUpBox.SetActive(true);

            List<PowerUpData> powersUpSpeed = powerUpGroup.getPowerupByType(0);
            List<PowerUpData> powersUpDmg = powerUpGroup.getPowerupByType(2);
            List<PowerUpData> powersUpSkill = powerUpGroup.getPowerupByType(1);
            List<PowerUpData> powersUpX2Gold = powerUpGroup.getPowerupByType(4);

            int total = powersUpSpeed.Count + powersUpDmg.Count + powersUpSkill.Count + powersUpX2Gold.Count;
            // Interleaves the four type lists row by row, and i is also passed to each card as its
            // index within its own type list. With two of each type, total is 8 and i runs 0 and
            // 1. That gives the order speed0, dmg0, skill0, x2gold0, speed1, dmg1, skill1,
            // x2gold1.
            for (int i = 0; i < total / 4f; i++)
            {
                if (i < powersUpSpeed.Count)
                    assignPowerUp(powersUpSpeed[i], mPowersupGrid, i);

                if (i < powersUpDmg.Count)
                    assignPowerUp(powersUpDmg[i], mPowersupGrid, i);

                if (i < powersUpSkill.Count)
                    assignPowerUp(powersUpSkill[i], mPowersupGrid, i);

                if (i < powersUpX2Gold.Count)
                    assignPowerUp(powersUpX2Gold[i], mPowersupGrid, i);

            }
            yield return null;

            // * GEM

            mGemBox.SetActive(true);

            // This pool serves both the gem pack cards here and the silo cards in the piggy bank
            // section.
            mShopItems.Add(mShopItemPrefab);
            mShopItems.Free();

            ShopItemsGroup shopItemsGroup = gameData.shopItemsGroup;
            List<ShopItemData> gemPacks = shopItemsGroup.getGemPacks();
            for (int i = 0; i < gemPacks.Count; i++)
            {
                ShopItemCard card = mShopItems.Obtain(mShopItems[0].gameObject, mGemsGrid);
                card.setData(gemPacks[i], this);
                card.transform.Reset();
                card.SetActive(true);
            }

            yield return null;

            // * MICS

            mMicsBox.SetActive(true);

            yield return null;

            // The skin row exists only during Christmas. Passing true builds it whatever the buy
            // count.
            if (GameConfig.isChristmas())
            {
                RefreshChristmasSkinShop(true);

                yield return null;
            }


            // PIGGY BANK

            mPiggyBankBox.SetActive(true);

            // The last child of the misc grid at this point is expected to carry a CrossAppItem,
            // and GetComponent returns null if it does not.
            mCrossAppItem = mMicsGrid.GetChild(mMicsGrid.childCount - 1).GetComponent<CrossAppItem>();
            mCrossAppItem.setPanel(this);

            List<ShopItemData> siloPacks = shopItemsGroup.getSiloUpgradePacks();
            for (int i = 0; i < siloPacks.Count; i++)
            {
                ShopItemCard card = mShopItems.Obtain(mShopItems[0].gameObject, mPiggyBanksGrid);
                card.setData(siloPacks[i], this);
                card.transform.Reset();
                card.SetActive(true);
                // Each silo card is moved to the end of the piggy grid, and mSiloCard keeps the
                // last one built.
                card.transform.SetSiblingIndex(mPiggyBanksGrid.childCount);

                mSiloCard = card;
            }

            refreshCrossPromoteUI();

            yield return null;

            // Once this is set, a jump waiting in iEClampScrollView can proceed.
            createDone = true;
        }

        /// <summary>
        /// Adds one card per entry under pParent, passing each entry's list position as its index.
        /// </summary>
        void assignPowersUp(List<PowerUpData> pPowers, Transform pParent)
        {
            for (int i = 0; i < pPowers.Count; i++)
            {
                PowerUpShopItem itemPowerUp = mPowersUp.Obtain(mPowersUp[0].gameObject,pParent);
                itemPowerUp.setData(pPowers[i], this, i);
                itemPowerUp.transform.Reset();
                itemPowerUp.SetActive(true);
            }
        }

        void assignPowerUp(PowerUpData pPower, Transform pParent, int index)
        {
            PowerUpShopItem itemPowerUp = mPowersUp.Obtain(mPowersUp[0].gameObject, pParent);
            itemPowerUp.setData(pPower,this,index);
            itemPowerUp.transform.Reset();
            itemPowerUp.SetActive(true);
        }

        /// <summary>
        /// Unity's overloaded equality reports a destroyed component as null, so an event arriving
        /// after destruction changes nothing.
        /// </summary>
        void onDailyOffersChanged(UpdateDailyOffersEvent e)
        {
            if (this == null)
            {
                return;
            }

            // The old cards go back to their pools before the rebuild, so the cards shown match
            // the current offer counts.
            mCharacterOffers.Free();
            mItemOffers.Free();

            GameData gameData = GameData.getInstance();
            DailyOfferGroup dailyOfferGroup = gameData.dailyOfferGroup;

            int dailyOfferCount = dailyOfferGroup.countCharacterOffers();
            for (int i = 0; i < dailyOfferCount; i++)
            {
                int charId = dailyOfferGroup.getCharacterId(i);
                CharacterData cd = gameData.getAlliesGroup().getCharacterById(charId);

                // Ids with no character data are skipped. The slot index i is still passed, so
                // each card keeps its offer position.
                if (cd == null)
                {
                    continue;
                }

                CharacterShopItem offerItem = mCharacterOffers.Obtain(mCharacterOfferPrefab.gameObject, mDailyOffersGrid);
                offerItem.setData(cd, i);
                offerItem.SetActive(true);
                offerItem.transform.Reset();

                // Moving each card to the last sibling keeps the grid in the order the offers are
                // read.
                offerItem.transform.SetAsLastSibling();
            }

            dailyOfferCount = dailyOfferGroup.countItemOffers();
            for (int i = 0; i < dailyOfferCount; i++)
            {
                int itemId = dailyOfferGroup.getItemId(i);
                ItemAtt item = gameData.getItemAtt(itemId);

                if (item == null)
                {
                    continue;
                }

                EquipmentShopItem offerItem = mItemOffers.Obtain(mDailyOffersGrid, null);
                offerItem.setData(item, i);
                offerItem.SetActive(true);
                offerItem.transform.Reset();

                offerItem.transform.SetAsLastSibling();

                // co the show nhieu vat pham nhung hien tai chi show mac dinh 1 vat pham
                break;
            }
        }

        void btnCasino_Pressed()
        {
            MenuUI.instance.showCasinoPanel();
        }

        /// <summary>
        /// If creation is still running, this waits frame by frame until it finishes. Otherwise it
        /// waits a single frame, so the jump happens after the enable frame.
        /// </summary>
        IEnumerator iEClampScrollView()
        {
            if (!createDone)
            {
                while (!createDone)
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }

            RectTransform match = null;

            switch (mTargetedStore)
            {
                case REGION_DAILY_OFFER:
                    match = mDailyOfferBox;
                    break;
                case REGION_CHEST:
                    match = mChestsBox;
                    break;
                case REGION_POWERUP:
                    match = mPowersUpBox;
                    break;
                case REGION_GEM:
                    match = mGemBox;
                    break;
                case REGION_GOLD:
                    match = mGoldBox;
                    break;
                case REGION_MISC:
                    match = mMicsBox;
                    break;
                case REGION_PIGGY:
                    match = mPiggyBankBox;
                    break;
                case REGION_SKIN:
                    match = mSkinsBox;
                    break;
            }

            float contentHeight = mContentRect.rect.height;
            float viewPortHeight = mContentRect.parent.GetComponent<RectTransform>().rect.height;
            float maxContentRectPosY = contentHeight - viewPortHeight;

            float targetPos = -(match.anchoredPosition.y);

            if (targetPos > maxContentRectPosY)
            {
                targetPos = maxContentRectPosY;
            }

            // Unlike moveToStore, this sets the position directly with no tween, using the same
            // clamp.
            mContentRect.SetY(targetPos);
            mScrollView.StopMovement();

            // Clearing the target makes the next enable without a new target start at the top.
            mTargetedStore = -1;

            reachedStore = true;
        }
            
        /// <summary>
        /// Builds up to four Christmas paid skin cards. With more than four skins, it walks from
        /// the end and drops unlocked skins while the count is above four, counting locked ones as
        /// buyCount. For example, with six skins where the last two are unlocked, those two are
        /// dropped and the four locked ones give a buyCount of 4.
        /// </summary>
        void RefreshChristmasSkinShop(bool pFirstRefresh)
        {
            if(GameConfig.isChristmas())
            {
                List<SkinData> christmasPaySkins = GameData.getInstance().skinsGroup.GetChristmasPaySkins();
                if(christmasPaySkins.Count ==0) return ;

                int buyCount = 0;

                if(christmasPaySkins.Count > 4)
                {
                    for (int i = christmasPaySkins.Count - 1; i >=0; i--)
                    {
                       SkinData skin = christmasPaySkins[i];
                        // Once the list is down to four, later unlocked skins are kept and not
                        // counted, and locked skins are still counted.
                        if(skin.unlocked && christmasPaySkins.Count > 4)
                        {
                            christmasPaySkins.Remove(skin);
                        }
                        else if(!skin.unlocked)
                        {
                            buyCount++;
                        }
                    }
                }

                // Trims from the end until at most four skins remain.
                while(christmasPaySkins.Count > 4)
                {
                    christmasPaySkins.RemoveAt(christmasPaySkins.Count - 1);
                }

                // buyCount is only counted in the pruning pass. So with four or fewer skins it
                // stays 0, and any refresh other than the first returns here.
                if(buyCount < 4
                    && !pFirstRefresh)
                {
                    return ;
                }
                    
                mSkinsBox.SetActive(true); 

                // Each rebuild adds the prefab and calls Free before new cards are obtained under
                // the skin grid.
                mSkinItems.Add(mSkinItemPrefab);
                mSkinItems.Free();

                foreach (var skin in christmasPaySkins)
                {
                    var skinItem =  mSkinItems.Obtain(mSkinsGrid);
                    skinItem.Init(skin);
                    skinItem.SetActive(true);
                }
            }
        }
    }
}
