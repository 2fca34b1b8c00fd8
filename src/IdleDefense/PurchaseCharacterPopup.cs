/*
 * Shows a hero's card progress popup and animates buying or receiving cards. setInfo loads a
 * CharacterData and draws the rank bar; when the daily offer index is zero or more, it also prices
 * two gem options. A paid option or rewardCharacter calls process, which stops any running
 * animation and starts iEProcess. iEProcess writes the cards to the data first, then tweens the
 * bar through each completed rank, playing iEPlayRankUpFX for each, and finally tweens the
 * leftover cards. initialize must run before setInfo because updateCosts uses the PriceButton
 * wrappers it creates, and setInfo must run before process.
 */
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class PurchaseCharacterPopup : BasePanel
    {
        /// <summary>
        /// Singular and plural templates used by updateRankInfo: the first argument is the number
        /// of cards still missing and the second is the rank label to reach. DESCRIPTION_3 replaces
        /// them while the hero is at rank 0.
        /// </summary>
        private const string DESCRIPTION_1 = "{0} more card to rank {1}";
        private const string DESCRIPTION_2 = "{0} more cards to rank {1}";
        private const string DESCRIPTION_3 = "Need at least 1 card to be available";
        /// <summary>
        /// Card counts offered by the two options, before updateCosts trims them to the daily limit
        /// of 20.
        /// </summary>
        private const int MAX_OPTION_1_QUANTITY = 1;
        private const int MAX_OPTION_2_QUANTITY = 10;

        /// <summary>
        /// Bar border sprites that setInfo picks by rarity.
        /// </summary>
        [SerializeField]
        private Sprite normalBarSprite;

        [SerializeField]
        private Sprite rareBarSprite;

        [SerializeField]
        private Sprite epicBarSprite;

        [Header("Info")]
        [SerializeField]
        private GameObject mInfoBox;

        [SerializeField]
        private Text mTxtName;

        [SerializeField]
        protected Text mTxtBarValue;

        [SerializeField]
        private Image mImgProcessBorder;

        [SerializeField]
        private Image mImgProcessValue;

        [SerializeField]
        private Text mTxtProcessValue;

        [SerializeField]
        private Image mImgIcon;

        [SerializeField]
        protected Text mTxtDescription;

        [SerializeField]
        protected GameObject mRankUpInfo;

        [SerializeField]
        protected Text mTxtRankUpHP;

        [SerializeField]
        protected Text mTxtRankUpAtk;

        [SerializeField]
        protected Image mImgSkillIcon;

        [SerializeField]
        protected CanvasGroup mRankUpAuraFX;

        [Header("Options")]
        [SerializeField]
        private Button mBtnOption1;

        [SerializeField]
        private Text mTxtOption1Price;

        [SerializeField]
        private Button mBtnOption2;

        [SerializeField]
        private Text mTxtOption2Price;

        [SerializeField]
        private Text mTxtOption1;

        [SerializeField]
        private Text mTxtOption2;

        [Header("FX")]
        [SerializeField]
        protected Image mImgProcessBarBloom;

        [SerializeField]
        private Image mImgIconBloom;

        /// <summary>
        /// Ids of LeanTween tweens that process cancels before a new run, so an interrupted
        /// animation stops driving the bar and bloom images.
        /// </summary>
        protected List<int> mLeanIds = new List<int>();

        /// <summary>
        /// The running iEProcess, which process stops when a new purchase arrives.
        /// </summary>
        private Coroutine mProcessCoroutine;

        /// <summary>
        /// Guards process and hidePanel. It is set in process and cleared inside iEProcess once the
        /// card data has been updated.
        /// </summary>
        private bool mIsProcessing;

        protected CharacterData mCharacterData;

        /// <summary>
        /// Gem price and card count of each option, filled by updateCosts and read by the button
        /// handlers.
        /// </summary>
        private int mOption1Cost;

        private int mOption2Cost;

        private int mOption1Amount;

        private int mOption2Amount;

        /// <summary>
        /// Daily offer slot whose buy count limits and prices the options; a negative value means
        /// costs are never computed.
        /// </summary>
        private int mDailyOfferIndex;

        /// <summary>
        /// Integer card count shown on the bar; its change handler plays the bar-run sound.
        /// </summary>
        ObservedValue<int> observedProgress;

        private PriceButton mPBtnOption1;

        private PriceButton mPBtnOption2;

        /// <summary>
        /// Id of the aura fade tween, kept apart from mLeanIds so that only showRankUpAuraFX
        /// cancels it.
        /// </summary>
        int leanIdAuraFX;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Every time the popup opens, the rank-up details, aura and skill icon start hidden
            // and the plain description is shown.
            mRankUpInfo.SetActive(false);
            mTxtDescription.SetActive(true);
            mRankUpAuraFX.SetActive(false);
            mImgSkillIcon.transform.parent.SetActive(false);
        }

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Popup;
            // Each PriceButton gets the purchase handler plus a second callback that closes the
            // popup and opens the gem region of the store.
            mPBtnOption1 = new PriceButton(mBtnOption1, btnOption1_Pressed, () =>
             {
                 hidePanel();
                 MenuUI.instance.storePanel.moveToStore(StorePanel.REGION_GEM);
             });
            mPBtnOption2 = new PriceButton(mBtnOption2, btnOption2_Pressed, () =>
              {
                  hidePanel();
                  MenuUI.instance.storePanel.moveToStore(StorePanel.REGION_GEM);
              });
        }

        internal virtual void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            // Both buy buttons are shown again because rewardCharacter hides them.
            mBtnOption1.gameObject.SetActive(true);
            mBtnOption2.gameObject.SetActive(true);
            mDailyOfferIndex = pDailyOfferIndex;
            mCharacterData = pCharacterData;
            // updateInfo fills the texts first; for rank 0, the message below then overwrites the
            // description it wrote.
            updateInfo(mCharacterData);
            if (mDailyOfferIndex >= 0)
            {
                updateCosts(mCharacterData.getRarity());
            }
            if (mCharacterData.getCurrentRank() == 0)
            {
                mTxtDescription.text = DESCRIPTION_3;
            }
            // Any rarity other than these three cases keeps the color and border sprite the bar
            // already has.
            switch (mCharacterData.getRarity())
            {
                case (int)Rarity.NORMAL:
                    mImgProcessValue.color = Utils.hexToColor("57D2FFFF");
                    mImgProcessBorder.sprite = normalBarSprite;
                    break;
                case (int)Rarity.RARE:
                    mImgProcessValue.color = Utils.hexToColor("E84FFFFF");
                    mImgProcessBorder.sprite = rareBarSprite;
                    break;
                case (int)Rarity.EPIC:
                    mImgProcessValue.color = Utils.hexToColor("F6C547FF");
                    mImgProcessBorder.sprite = epicBarSprite;
                    break;

            }
            // Bloom images start fully transparent and the icon at normal scale, undoing any state
            // left by a rank-up effect that was cut off.
            Color bloomColor = Color.white;
            bloomColor.a = 0;
            mImgProcessBarBloom.color = bloomColor;
            if (mImgIconBloom != null)
                mImgIconBloom.color = bloomColor;
            if (mImgIcon != null)
                mImgIcon.transform.localScale = Vector3.one;

            // A new observed value starts at the current card count, replacing the one from the
            // previous hero.
            observedProgress = new ObservedValue<int>((int)this.mCharacterData.getCardCollected());
            observedProgress.onValueChange = () =>
              {
                  SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade_bar_run);
              };
        }

        /// <summary>
        /// Grants cards without payment. The buttons are hidden and the popup closes itself 2
        /// seconds after the animation ends.
        /// </summary>
        internal void rewardCharacter(int pQuantity)
        {
            mBtnOption1.gameObject.SetActive(false);
            mBtnOption2.gameObject.SetActive(false);
            process(pQuantity, true);
        }

        private void btnOption1_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            // Cards are added only when payGem reports that the gems were taken; otherwise nothing
            // happens.
            if (currencyGroup.payGem(BigNumberAlpha.Create(mOption1Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                RFirebaseManager.LogEvent("total_gem_spent_to_offer", "total_gem", mOption1Cost, true);
                process(mOption1Amount, false);
            }
        }

        private void btnOption2_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.payGem(BigNumberAlpha.Create(mOption2Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                RFirebaseManager.LogEvent("total_gem_spent_to_offer", "total_gem", mOption2Cost, true);
                process(mOption2Amount, false);
            }
        }

        /// <summary>
        /// Restarts the card animation for pQuantity cards: it resets the previous run's effects,
        /// cancels its tweens and stops its coroutine before the new one begins.
        /// </summary>
        private void process(int pQuantity, bool pAutoHide)
        {
            // Unity runs iEProcess up to its first yield inside StartCoroutine, and that part
            // clears mIsProcessing. The flag is therefore false again when process returns, so a
            // purchase made during the bar animation passes this check and restarts the animation.
            if (mIsProcessing)
                return;
            mIsProcessing = true;
            Color bloomColor = Color.white;
            bloomColor.a = 0;
            if (mImgIconBloom != null)
                mImgIconBloom.color = bloomColor;
            if (mImgIcon != null)
                mImgIcon.transform.localScale = Vector3.one;
            foreach (int leanId in mLeanIds)
                LeanTween.cancel(leanId);
            mLeanIds.Clear();
            if (mProcessCoroutine != null)
                StopCoroutine(mProcessCoroutine);
            mProcessCoroutine = StartCoroutine(iEProcess(pQuantity, pAutoHide));
            mRankUpAuraFX.SetActive(false);
            // Logs a buy_hero event with the hero's rarity name and name on every run, rewards
            // included.
            RFirebaseManager.LogEvent("buy_hero", true, new Parameter[]
            {
                new Parameter("hero_rarity", mCharacterData.getRarityName()),
                new Parameter("hero_name", mCharacterData.getName())
            });
        }

        /// <summary>
        /// Rank, collected count and target are read before collectCard. The animation then starts
        /// from the old state while the data already holds the final result.
        /// </summary>
        private IEnumerator iEProcess(int pQuantity, bool pAutoHide)
        {
            updateInfo(mCharacterData);
            int currentRank = mCharacterData.getCurrentRank();
            int currentCollected = (int)mCharacterData.getCardCollected();
            int nextTarget = (int)mCharacterData.getNextTarget();
            // At rank 0, the first completed target raises the rank by two, so 0 becomes 2; this
            // matches formatRank showing rank 0 as 1.
            int offsetRank = currentRank == 0 ? 1 : 0;
            int quantity = pQuantity;
            mCharacterData.collectCard(quantity);
            DailyOfferGroup dailyOfferData = GameData.getInstance().dailyOfferGroup;
            // Purchases count toward the daily offer, so updateCosts below reprices the options
            // against the new total.
            if (mDailyOfferIndex >= 0)
                dailyOfferData.addCharacterBuyCount(mDailyOfferIndex, quantity);
            updateCosts(mCharacterData.getRarity());

            // Cleared before the first yield, so hidePanel and new purchases are not blocked
            // during the animation.
            mIsProcessing = false;
            //tiến trình auto rank up
            while (quantity + currentCollected >= nextTarget)
            {
                // Each pass animates one completed rank. Example: with 3 of 5 collected and 4 new
                // cards, the bar tweens from 3 to 5, the rank goes up and 2 cards remain against a
                // new target, say 10. Since 2 is below 10, the loop ends and the remainder tween
                // below shows 0 to 2.
                bool wait = true;
                int leanId = LeanTween.value(currentCollected, nextTarget, getTimeTween(nextTarget - currentCollected))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate((float increaseValue) =>
                    {
                        updateProgress(increaseValue, nextTarget);
                    })
                    .setOnComplete(() =>
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(leanId);
                // The coroutine waits frame by frame until the tween's completion callback clears
                // wait.
                while (wait)
                    yield return null;

                // The full-bar description is written for the old rank, then written again with
                // the new rank after the effect.
                updateRankInfo(nextTarget, nextTarget, currentRank);
                currentRank += 1;
                currentRank += offsetRank;
                offsetRank = 0;
                yield return StartCoroutine(iEPlayRankUpFX(currentRank));
                updateRankInfo(nextTarget, nextTarget, currentRank);

                mTxtBarValue.text = formatRank(currentRank);
                updateProgress(0, nextTarget);
                // Cards used to finish this rank, e.g. 3 of 5 collected uses 2 more.
                quantity -= nextTarget - currentCollected;
                currentCollected = 0;
                // The new target comes from the rank just reached, and the next description counts
                // from zero cards.
                nextTarget = mCharacterData.getNextTargetOfRank(currentRank);
                updateRankInfo(currentCollected, nextTarget, currentRank);

            }

            // Leftover cards below the next target fill the bar part way, for example 2 cards from
            // 0 toward 10.
            if (quantity > 0)
            {
                bool wait = true;
                int leanId = LeanTween.value(currentCollected, currentCollected + quantity, getTimeTween(quantity))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate((float increaseValue) =>
                    {
                        updateProgress(increaseValue, nextTarget);
                    })
                    .setOnComplete(() =>
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(leanId);
                while (wait)
                    yield return null;
                updateRankInfo(currentCollected + quantity, nextTarget, currentRank);

            }
            // A final refresh from the data replaces the tweened values with the stored ones.
            updateInfo(mCharacterData);

            // Only rewards close the popup. Invoke calls hidePanel by name 2 seconds later, and
            // hidePanel still does nothing if a run is in progress at that moment.
            if (pAutoHide)
                Invoke("hidePanel", 2f);
        }

        /// <summary>
        /// Plays the rank-up effect for the new rank pRank, taking about 0.95 seconds. The icon
        /// bloom and details come first, then the bar bloom after 0.25 s. After a further 0.35 s
        /// the bar resets to empty against the new rank's target, followed by a final 0.35 s pause.
        /// </summary>
        protected virtual IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            if (mImgIconBloom != null)
            {
                int iconBloomLeanId = FXController.SingleHightLight(mImgIconBloom, 0.5f, null);
                mLeanIds.Add(iconBloomLeanId);
            }
            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            // Attack and HP show the same percentage from getRankUpValue.
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
            showRankUpAuraFX(true);

            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);

            // The skill icon is shown only when one of the hero's skills unlocks exactly at this
            // rank.
            SkillData newSkill = getNewSkill(pRank);
            if (newSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
            }
            else
                mImgSkillIcon.transform.parent.SetActive(false);

            yield return new WaitForSeconds(0.25f);

            int leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, null);
            mLeanIds.Add(leanId);

            yield return new WaitForSeconds(0.35f);

            int nextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(nextTarget, nextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, nextTarget);

            yield return new WaitForSeconds(0.35f);
        }

        /// <summary>
        /// Writes the whole-number count over the target and sets the fill to value/target. It also
        /// feeds the count to observedProgress, whose handler plays the bar sound.
        /// </summary>
        protected void updateProgress(double value, long target)
        {
            mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
            mImgProcessValue.fillAmount = (float)(value / target);
            observedProgress.Value = (int)(value);
        }

        /// <summary>
        /// Redraws icon, name, rank, bar fill and description from the stored data. The fill comes
        /// from getCollectedProgress rather than from the count and target shown.
        /// </summary>
        private void updateInfo(CharacterData pData)
        {
            if (mImgIcon != null)
                mImgIcon.sprite = pData.getUnlockedIcon();
            mTxtName.text = pData.getName();
            int currentRank = pData.getCurrentRank();
            long currentProgress = pData.getCardCollected();
            long nextTarget = pData.getNextTarget();
            mTxtBarValue.text = formatRank(currentRank);
            mImgProcessValue.fillAmount = pData.getCollectedProgress();
            mTxtProcessValue.text = string.Format("{0}/{1}", currentProgress, nextTarget);
            updateRankInfo(currentProgress, nextTarget, currentRank);
        }

        /// <summary>
        /// The power is cast to int before multiplying by 100. Rank 1 gives 1 × 100 = 100; rank 3
        /// gives 2.25, cast to 2, so 200. The digits are then passed to formatUnit with 3.
        /// </summary>
        protected string getRankUpValue(int pRank)
        {
            return LogicGeneral.formatUnit(((int)Mathf.Pow(1.5f, pRank - 1) * 100).ToString(), 3);
        }

        protected void updateRankInfo(long currentCollected, long nextTarget, int currentRank)
        {
            // Uses the singular text when one card or fewer is missing. For example, 4 of 5 at
            // rank 2 gives "1 more card to rank 3". At rank 0 the rank to reach is always shown as
            // 2.
            if (nextTarget - currentCollected <= 1)
                mTxtDescription.text = string.Format(DESCRIPTION_1, nextTarget - currentCollected, formatRank(currentRank == 0 ? 2 : (currentRank + 1)));
            else
                mTxtDescription.text = string.Format(DESCRIPTION_2, nextTarget - currentCollected, formatRank(currentRank == 0 ? 2 : (currentRank + 1)));
        }

        /// <summary>
        /// Tweens last 0.1 s per card, capped at 0.6 s: 4 cards take 0.4 s and 10 cards take 0.6 s.
        /// </summary>
        private float getTimeTween(long value)
        {
            float tweenTime = value * 0.1f;
            if (tweenTime > 0.6f)
                return 0.6f;
            return tweenTime;
        }

        /// <summary>
        /// Prices the options from how many cards this daily offer has already sold, with 20 as the
        /// limit.
        /// </summary>
        private void updateCosts(int rarity)
        {
            if (mDailyOfferIndex < 0)
                return;
            DailyOfferGroup dailyOfferData = GameData.getInstance().dailyOfferGroup;
            int characterBought = dailyOfferData.getCharacterBuyCount(mDailyOfferIndex);
            // Example: 15 bought leaves room for 5. Option 1 stays at 1 card and option 2 drops
            // from 10 to 5. Costs come from calcDailyOfferCosts over the buy-count range, here 15
            // to 16 and 15 to 20.
            int roomLeftChar = 20 - characterBought;

            if (roomLeftChar > 0)
            {
                int amountCharacterOption1 = MAX_OPTION_1_QUANTITY > roomLeftChar ? roomLeftChar : MAX_OPTION_1_QUANTITY;
                int amountCharacterOption2 = MAX_OPTION_2_QUANTITY > roomLeftChar ? roomLeftChar : MAX_OPTION_2_QUANTITY;

                mTxtOption1.text = string.Format("Buy {0} card", amountCharacterOption1);
                mTxtOption2.text = string.Format("Buy {0} cards", amountCharacterOption2);

                mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, characterBought, characterBought + amountCharacterOption1);
                mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, characterBought, characterBought + amountCharacterOption2);

                mTxtOption1Price.text = mOption1Cost.ToString();
                mTxtOption2Price.text = mOption2Cost.ToString();

                // Each button is marked payable when the player holds enough gems for its price.
                checkPrice();
                mOption1Amount = amountCharacterOption1;
                mOption2Amount = amountCharacterOption2;
            }
            else
            {
                // Once 20 or more have been bought, prices are shown for the full quantities
                // counted from 20, but both buttons are marked not payable.
                mTxtOption1.text = string.Format("Buy {0} card", MAX_OPTION_1_QUANTITY);
                mTxtOption2.text = string.Format("Buy {0} cards", MAX_OPTION_2_QUANTITY);
                characterBought = 20;
                mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, characterBought, characterBought + MAX_OPTION_1_QUANTITY);
                mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, characterBought, characterBought + MAX_OPTION_2_QUANTITY);

                mTxtOption1Price.text = mOption1Cost.ToString();
                mTxtOption2Price.text = mOption2Cost.ToString();
                mPBtnOption1.SetPayable(false);
                mPBtnOption2.SetPayable(false);

                mOption1Amount = MAX_OPTION_1_QUANTITY;
                mOption2Amount = MAX_OPTION_2_QUANTITY;
            }
        }

        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            mPBtnOption1.SetPayable(currencyGroup.canPayGem(BigNumberAlpha.Create(mOption1Cost)));
            mPBtnOption2.SetPayable(currencyGroup.canPayGem(BigNumberAlpha.Create(mOption2Cost)));
        }

        /// <summary>
        /// Rank 0 is shown as 1.
        /// </summary>
        protected string formatRank(int rank)
        {
            return Utils.formatString("{0}", MathUtils.max(1, rank));
        }

        /// <summary>
        /// Closing is skipped while mIsProcessing is set.
        /// </summary>
        public override void hidePanel()
        {
            if (mIsProcessing)
                return;
            base.hidePanel();
        }

        /// <summary>
        /// Checks skill indexes 0 to 2 and returns the first whose unlock rank equals pRank, or
        /// null if none does.
        /// </summary>
        protected SkillData getNewSkill(int pRank)
        {
            HeroSkill heroSkill = mCharacterData.getSkillData();
            for (int i = 0; i < 3; i++)
            {
                SkillData skill = heroSkill.getSkillByIndex(i);
                int rankUnlock = skill.getRankToUnlock();

                if (rankUnlock == pRank)
                    return skill;
            }
            return null;
        }

        /// <summary>
        /// Fades the aura in or out over 0.5 s. A fade-in is ignored when the aura is already
        /// active, so repeated rank-ups do not restart it; a fade-out deactivates the aura when it
        /// finishes.
        /// </summary>
        protected void showRankUpAuraFX(bool pValue)
        {
            if (pValue)
            {
                if (mRankUpAuraFX.gameObject.activeSelf)
                    return;
                mRankUpAuraFX.SetActive(true);
                LeanTween.cancel(leanIdAuraFX);
                leanIdAuraFX = LeanTween.value(0, 1, 0.5f)
                    .setOnUpdate((float val) =>
                    {
                        mRankUpAuraFX.alpha = val;
                    }).setOnComplete(() =>
                    {
                    }).id;
            }
            else
            {
                if (!mRankUpAuraFX.gameObject.activeSelf)
                    return;
                LeanTween.cancel(leanIdAuraFX);
                leanIdAuraFX = LeanTween.value(1, 0, 0.5f)
                .setOnUpdate((float val) =>
                {
                    mRankUpAuraFX.alpha = val;
                }).setOnComplete(() =>
                {
                    mRankUpAuraFX.SetActive(false);
                }).id;
            }
        }
    }
}
