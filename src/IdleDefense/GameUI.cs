/*
 * Drives the in-game HUD. It wires the main menu buttons to MenuUI panels, fills the two tower HP
 * bars, spawns floating combat texts from pooled Text objects and reuses a fixed set of upgrade
 * particle effects. initialize must run once before the rest is used: it subscribes to RGame
 * events and MenuUI panel events, which OnDestroy removes again, and then calls refresh. refresh
 * hides every badge and shortcut button, decides from tutorial and progress data which panels are
 * enabled, and starts three self-rescheduling WaitUtil checks for the casino, video-ad and chest
 * notifications. The casino, recommended-ad, special-pack and Christmas shortcuts share screen
 * space, so every path that shows one of them then calls ChooseButtonToShow.
 */
using System;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class GameUI : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Compared with the seconds since lastTimeShowAdNotification in
        /// SteadlyCheckVideoAdNotification. The ad shortcut can only reappear once that gap is
        /// larger than this value.
        /// </summary>
        const float AD_NOTIFICATION_COOLDOWN = 1800.0f;     //After 30 mins
        /// <summary>
        /// Minimum gap in seconds between two automatic starter-pack popups, measured from
        /// lastTimeShowStaterPack.
        /// </summary>
        const float SPECIAL_PACK_COOLDOWN = 86400.0f;	//24hours

        [HeaderAttribute("* Buttons")]
        public Button btnArtifactsPanel;
        public Button btnSettingPanel;
        public Button btnObjectivePanel;
        public Button btnChallengePanel;
        public Button btnStorePanel;
        public Button btnCharactersPanel;
        public Button btnCasino;

        public Button btnSpecialPack;
        public Button btnRecommendAd;
        public Button btnChristmas;

        [HeaderAttribute("* Notifications")]
        [SerializeField]
        GameObject mCharacterNotification;
        [SerializeField]
        GameObject mObjectiveNotification;
        [SerializeField]
        GameObject mStoreNotification;
        [SerializeField]
        GameObject mArtifactNotification;

        [HeaderAttribute("* HP Bars")]
        [SerializeField]
        Image mAlliesTowerHpProgress;
        [SerializeField]
        Image mEnemyTowerHpProgress;

        [HeaderAttribute("* Other")]
        [SerializeField]
        CurrencyView mCurrencyHub;
        [SerializeField]
        PowerUpTimersHUD mPowerUpTimersShow;

        [SerializeField]
        Transform mFXLayer;

        /// <summary>
        /// Guards initialize so that button callbacks and event listeners are added only once.
        /// </summary>
        private bool mInitialized;
        /// <summary>
        /// Makes sure the stage-based artifact badge is raised at most once for the lifetime of
        /// this component.
        /// </summary>
        private bool mShowedArtifactNotinOnce;
        /// <summary>
        /// Set on the first ShowChristmasNotification call even when GameConfig says it is not
        /// Christmas, so every later call does nothing.
        /// </summary>
        private bool mShowedChristmasNotiOnce;

        /// <summary>
        /// Seven upgrade effects created in Start. playUpgradeFX moves the entry it uses to the end
        /// of the list, so entries near the front are the ones played longest ago.
        /// </summary>
        List<CustomParticleFX> mUpgradeFX = new List<CustomParticleFX>();
        /// <summary>
        /// Floating-text pools keyed by effect index (0 damage, 1 crit, 2 gold, 3 heal, 4 miss).
        /// obtainTextEffect creates a pool the first time its index is requested.
        /// </summary>
        Dictionary<int, List<Text>> mTextEffectsPool = new Dictionary<int, List<Text>>();
        #endregion

        #region Others
        GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        GameManager mGameManager
        {
            get
            {
                return GameManager.instance;
            }
        }

        MenuUI mMenuUI
        {
            get
            {
                return MenuUI.instance;
            }
        }

        /// <summary>
        /// While MenuUI reports any open panel, every text-effect method returns without spawning
        /// anything.
        /// </summary>
        bool isBlockedUIView
        {
            get
            {
                return mMenuUI.isThereAnyPanelActive();
            }
        }

        /// <summary>
        /// Null when RServer has no current time. Each time-based method below checks HasValue and
        /// handles the null case on its own.
        /// </summary>
        DateTime? serverTime
        {
            get
            {
                return RServer.getCurrentTime();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Pre-creates the upgrade effects under mFXLayer and deactivates them. playUpgradeFX falls
        /// back to index 0, so it depends on this list not being empty.
        /// </summary>
        void Start()
        {
            ParticleSystem prefabToClone = PrefabCollection.instance.upgradeAlliesEffect;
            for (int i = 0; i < 7; ++i)
            {
                ParticleSystem ps = Instantiate(prefabToClone, mFXLayer);
                mUpgradeFX.Add(new CustomParticleFX(ps.gameObject));
                ps.SetActive(false);
            }
        }

        /// <summary>
        /// Undoes every subscription made in initialize. The Unity bool check on mMenuUI also skips
        /// a MenuUI that has already been destroyed during teardown.
        /// </summary>
        void OnDestroy()
        {
            RGame.removeListener<ItemNotificationEvent>(onShowItemNotification);
            RGame.removeListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            RGame.removeListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            RGame.removeListener<StartTutorialEvent>(onStartTutorial);
            RGame.removeListener<ResetToBeginEvent>(onResetToBegin);
            RGame.removeListener<StageChangeEvent>(onStageChanged);
            RGame.removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
			RGame.removeListener<EndOfDayEvent>(onEndOfDay);

            if (mMenuUI)
            {
                mMenuUI.objectivePanel.onDidHideEvent -= onObjectivePanelHide;
                mMenuUI.objectivePanel.onDidShowEvent -= onObjectivePanelShow;
                mMenuUI.storePanel.onDidShowEvent -= onStorePanelShow;
                mMenuUI.artifactScene.onDidShowEvent -= onArtifactPanelShow;
            }

            mGameData.rewardGroup.onFreeSpinQuantityChanged -= onSpinQuantityChanged;
        }

        /// <summary>
        /// Call only after MenuUI and GameData exist, because the listeners below read their panels
        /// and groups directly.
        /// </summary>
        internal void initialize()
        {
            if (mInitialized) return;
            mInitialized = true;

            btnCharactersPanel.onClick.AddListener(mMenuUI.showEquipCharacterScene);
            btnArtifactsPanel.onClick.AddListener(mMenuUI.showArtifactScene);
            btnStorePanel.onClick.AddListener(mMenuUI.showStorePanel);
            btnObjectivePanel.onClick.AddListener(mMenuUI.showObjectivePanel);
            btnSettingPanel.onClick.AddListener(mMenuUI.showSettingPanel);

            btnCasino.onClick.AddListener(mMenuUI.showCasinoPanel);
            // The casino shortcut starts hidden; SteadlyCheckCasinoNotification decides when it
            // appears.
            btnCasino.SetActive(false);

            btnChallengePanel.onClick.AddListener(btnChallengePanel_Pressed);

            btnSpecialPack.onClick.AddListener(btnSpecialPack_Pressed);
            btnSpecialPack.SetActive(false);

            btnRecommendAd.onClick.AddListener(BtnRecommentAd_Pressed);

            btnChristmas.SetActive(false);
            btnChristmas.onClick.AddListener(BtnChristmas_Pressed);

            RGame.addListener<ItemNotificationEvent>(onShowItemNotification);
            RGame.addListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            RGame.addListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            RGame.addListener<StartTutorialEvent>(onStartTutorial);
            RGame.addListener<ResetToBeginEvent>(onResetToBegin);
            RGame.addListener<StageChangeEvent>(onStageChanged);
            RGame.addListener<CharacterRankedUpEvent>(onCharacterRankedUp);
			RGame.addListener<EndOfDayEvent>(onEndOfDay);

            // These panel events clear the matching badges when the player opens or closes the
            // objective, store and artifact screens.
            mMenuUI.objectivePanel.onDidShowEvent += onObjectivePanelShow;
            mMenuUI.objectivePanel.onDidHideEvent += onObjectivePanelHide;
            mMenuUI.storePanel.onDidShowEvent += onStorePanelShow;
            mMenuUI.artifactScene.onDidShowEvent += onArtifactPanelShow;

            // Lets the casino shortcut appear as soon as free spins arrive, without waiting for
            // the next casino poll.
            mGameData.rewardGroup.onFreeSpinQuantityChanged += onSpinQuantityChanged;
            refresh();
        }

        /// <summary>
        /// Can run again after initialize to rebuild the HUD state. Each call also starts the three
        /// polling checks again.
        /// </summary>
        internal void refresh()
        {
            mCharacterNotification.SetActive(false);
            mArtifactNotification.SetActive(false);
            mObjectiveNotification.SetActive(false);
            mStoreNotification.SetActive(false);
            showHeroNotification(false);
            showObjectiveNotification(false);

            btnCasino.SetActive(false);
            btnRecommendAd.transform.parent.SetActive(false);
            btnSpecialPack.SetActive(false);

            btnChristmas.SetActive(false);

            enableButton(btnCharactersPanel, true);

            // Characters become available once tutorial 2 or 3 is ready or complete, or once the
            // character with id 2 is unlocked.
            bool enableCharacters = mGameData.tutGroup.isReadyOrComplete(2, 3) || mGameData.getAlliesGroup().getCharacterById(2).isUnlocked();
            enableButton(btnCharactersPanel, enableCharacters);

            // Artifacts become available on tutorial 5 or 6, after any earlier reset (resetTime >
            // 0), once any artifact is unlocked, or at or past the stage that
            // LogicGeneral.calcStage(399) returns.
            bool enableArtifacts = mGameData.tutGroup.isReadyOrComplete(5, 6) || mGameData.getGamePlayGroup().resetTime > 0 || mGameData.getArtifactGroup().getTotalArtifactUnlocked() > 0
                || GameManager.instance.currentStage >= LogicGeneral.calcStage(399);
            enableButton(btnArtifactsPanel, enableArtifacts);

            mCurrencyHub.initialize();

            var c = mGameData.getCurrencyGroup();
            // The hub is filled with the currency group's display values, not the raw amounts.
            mCurrencyHub.setAmount(c.getGoldDistplay(), c.getGemDisplay());

            mPowerUpTimersShow.setUp();

            // Each of these checks schedules its next run through WaitUtil, so they keep polling
            // after refresh returns.
            SteadlyCheckCasinoNotification();
            SteadlyCheckVideoAdNotification();
            SteadlyCheckChestNotification();
        }

        /// <summary>
        /// pPercentage is written straight into Image.fillAmount, so callers pass a fraction from 0
        /// to 1. isAlly selects the allies bar; any false value selects the enemy bar.
        /// </summary>
        internal void setTowerHP(float pPercentage, bool isAlly)
        {
            var progressBar = getTowerProgress(GameCharacterType.ALLIES);
            if (!isAlly) progressBar = getTowerProgress(GameCharacterType.ENEMY);
            progressBar.fillAmount = pPercentage;
        }
        #endregion

        #region Text Effect
        /// <summary>
        /// Takes a pooled text for pIndex and moves it to the UI-camera position of pPosition,
        /// jittered sideways by up to 0.5 world units. It scales the text to 0.5 times pScale,
        /// tweens it upward, then deactivates it when the tween completes. Example: pAdd 0.5 and
        /// pScale 2 give a rise of (0.5 ± 0.2) * 2, between 0.6 and 1.4 units, over a random 0.3 to
        /// 0.7 seconds.
        /// </summary>
        internal void spawnTextEffect(int pIndex, string pStr, Vector3 pPosition, float pAdd = 0.5f, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            Vector3 validPos = CameraRenderer.instance.GetCorrespondedPositionInUICamera(pPosition + new Vector3(MathUtils.random(-0.5f, 0.5f), 0.0f));
            Text txt = obtainTextEffect(pIndex, pStr);
            txt.transform.position = validPos;
            txt.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f) * pScale;
            Color color = txt.color;
            // Keeps the text's current tint but forces alpha back to fully opaque.
            txt.color = new Color(color.r, color.g, color.b, 1.0f);
            LeanTween.moveY(txt.gameObject, validPos.y + (pAdd + MathUtils.random(-0.2f, 0.2f)) * pScale, MathUtils.random(0.3f, 0.7f)).setEase(LeanTweenType.easeOutSine)
                .setOnComplete(() =>
                {
                    txt.SetActive(false);
                });
        }

        /// <summary>
        /// Damage numbers use pool 0 and the GetKKKString formatting of BigNumberAlpha.
        /// </summary>
        internal void obtainDmgText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(0, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        /// <summary>
        /// Crit numbers share pool 1 with the string overload below, which shows free text in the
        /// crit style.
        /// </summary>
        internal void obtainCritText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(1, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainCritText(string pContent, Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(1, pContent, pPosition, 0.5f, pScale);
        }

        /// <summary>
        /// Gold texts use pool 2 and rise higher than the others, with pAdd 1.2 instead of 0.5.
        /// </summary>
        internal void obtainGoldText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(2, pValue.GetKKKString(), pPosition, 1.2f, pScale);
        }

        internal void obtainHealText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(3, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        /// <summary>
        /// Uses pool 4 with the fixed text "miss".
        /// </summary>
        internal void obtainMissText(Vector3 pPosition, float pScale = 1.0f)
        {
            if (isBlockedUIView) return;

            spawnTextEffect(4, "miss", pPosition, 0.5f, pScale);
        }

        /// <summary>
        /// Reuses the first idle effect and moves it to the end of mUpgradeFX. If every effect is
        /// still playing, the front entry is restarted at the new position. The local transform is
        /// reset under mFXLayer before the world position is set, so scale or rotation from an
        /// earlier use does not carry over.
        /// </summary>
        internal void playUpgradeFX(Vector3 pPosition)
        {
            CustomParticleFX instancePs = null;
            for (int i = 0; i < mUpgradeFX.Count; ++i)
            {
                if (!mUpgradeFX[i].enabled)
                {
                    instancePs = mUpgradeFX[i];
                    mUpgradeFX.Remove(instancePs);
                    mUpgradeFX.Add(instancePs);
                    break;
                }
            }
            if (instancePs == null) instancePs = mUpgradeFX[0];

            instancePs.transform.parent = mFXLayer;
            instancePs.transform.localPosition = Vector3.zero;
            instancePs.transform.localScale = Vector3.one;
            instancePs.transform.localRotation = Quaternion.identity;

            instancePs.transform.position = pPosition;

            instancePs.play();
            instancePs.autoDeactive();
        }

        /// <summary>
        /// Deactivates every pooled text, including those still rising. Their LeanTween tweens are
        /// not cancelled here.
        /// </summary>
        internal void freeTextEffects()
        {
            foreach (var kvp in mTextEffectsPool)
            {
                foreach (var txt in kvp.Value)
                {
                    txt.SetActive(false);
                }
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// UnityEngine.Random.Range with ints returns 0 to 99, and the button shows when the roll
        /// is &lt;= pShowStaterPackPercent. For example, 30 lets rolls 0 to 30 pass, which is 31 in
        /// 100, and 0 still passes on a roll of 0. Nothing happens without server time or when
        /// getStarterPack returns null.
        /// </summary>
        public void checkToShowStarterPackButton(float pShowStaterPackPercent)
        {
            int percentage = UnityEngine.Random.Range(0, 100);
            if (percentage <= pShowStaterPackPercent)
            {
                DateTime? now = serverTime;

                if (!now.HasValue) return;

                ShopPackageData pack = mGameData.shopItemsGroup.getStarterPack(now);

                if (pack != null)
                {
                    // If the stored timestamp is missing or does not parse, the else branch shows
                    // the popup at once and stores the current time.
                    DateTime lastDate = DateTime.MinValue;

                    //If differ from last date > 24  then show button
                    if (DateTime.TryParse(mGameData.getPlayTrackingGroup().lastTimeShowStaterPack, out lastDate))
                    {
                        TimeSpan timeDif = (now.Value - lastDate);
                        double totalSeconds = timeDif.TotalSeconds;

                        // Example: a popup shown 20 hours ago gives 72000 seconds, which is not
                        // over 86400, so nothing is shown and the timestamp stays as it is.
                        if (totalSeconds > SPECIAL_PACK_COOLDOWN)
                        {
                            mGameData.getPlayTrackingGroup().lastTimeShowStaterPack = now.Value.ToString();

                            btnSpecialPack.SetActive(true);
                            ChooseButtonToShow();

                            // Removing before adding keeps exactly one subscription of
                            // onSpecialPackPopupHide, however often the popup is requested.
                            mMenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                            mMenuUI.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;

                            mMenuUI.mustWaitForTutorial = true;
                            mMenuUI.mustWaitForNoPopup = true;
                            mMenuUI.mustWaitForNoPanel = true;

                            mMenuUI.showSpecialPackPopup(pack);
                        }
                    }
                    else
                    {
                        mGameData.getPlayTrackingGroup().lastTimeShowStaterPack = now.Value.ToString();

                        btnSpecialPack.SetActive(true);
                        ChooseButtonToShow();
                        mMenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                        mMenuUI.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;

                        mMenuUI.mustWaitForTutorial = true;
                        mMenuUI.mustWaitForNoPopup = true;
                        mMenuUI.mustWaitForNoPanel = true;

                        mMenuUI.showSpecialPackPopup(pack);
                    }
                }
            }
        }

        public void showHeroNotification(bool show)
        {
            mCharacterNotification.SetActive(show);
        }

        /// <summary>
        /// Hiding the badge also tells the objective panel to disable its notification tab. Showing
        /// it leaves the tab alone.
        /// </summary>
        public void showObjectiveNotification(bool show)
        {
            mMenuUI.objectivePanel.doNothing();
            mObjectiveNotification.SetActive(show);
            if (!show) mMenuUI.objectivePanel.disableNotificationTab();
        }

        public void showStoreNotification(bool show)
        {
            mStoreNotification.SetActive(show);
        }

        public void showArtifactNotification(bool show)
        {
            mArtifactNotification.SetActive(show);
        }

        /// <summary>
        /// Adds a CanvasGroup when the button has none. A disabled button is drawn at 65% opacity
        /// and cannot be clicked. Button.enabled is set too, and onStageChanged reads that flag.
        /// </summary>
        void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup cg = pButton.GetComponent<CanvasGroup>();
            if (cg == null) cg = pButton.gameObject.AddComponent<CanvasGroup>();
            pButton.enabled = pValue;
            if (!pValue) { cg.alpha = 0.65f; cg.interactable = false; }
            else { cg.alpha = 1.0f; cg.interactable = true; }
        }

        /// <summary>
        /// Hides the casino button at the start of each pass and waits 30 seconds by default. After
        /// tutorial 8 is complete there are three cases. A finished free-spin cooldown shows the
        /// button and rechecks in 5 seconds. No spins left waits out the remaining cooldown.
        /// Otherwise the button shows and the check repeats in 5 seconds. Example: a cooldown of
        /// 120 seconds with 0 spins keeps the button hidden for 120 seconds.
        /// </summary>
        private void SteadlyCheckCasinoNotification()
        {
            const float DEFAUT_TIME = 30.0f;

            float waitTime = DEFAUT_TIME;
            btnCasino.SetActive(false);
            if (mGameData.tutGroup.isTutCompleted(8))
            {
                float freeSpinCoolDown = GameData.getInstance().getFreeSpinCooldown();
                int quantity = mGameData.rewardGroup.getSpinQuantity();

                if (freeSpinCoolDown <= 0)
                {
                    //Show notification right away
                    btnCasino.SetActive(true);

                    waitTime = 5.0f;
                    ChooseButtonToShow();
                }
                else if (quantity <= 0)
                {
                    waitTime = freeSpinCoolDown;
                }
                else
                {
                    btnCasino.SetActive(true);
                    waitTime = 5.0f;
                    ChooseButtonToShow();
                }
            }

            // The offsets 137, 136 and 138 give the casino, video-ad and chest loops different
            // WaitUtil ids on this object.
            WaitUtil.Start(new WaitUtil.CountdownEvent()
            {
                id = GetInstanceID() + 137,
                waitTime = waitTime,
                doSomething = delegate (float s)
                {
                    SteadlyCheckCasinoNotification();
                },
                unscaledTime = true
            });
        }

        /// <summary>
        /// Only an increase above zero acts here. A drop to zero is left to the next casino poll.
        /// </summary>
        private void onSpinQuantityChanged(int pQuantity)
        {
            if (!mGameData.tutGroup.isTutCompleted(8)) return;

            if (pQuantity > 0)
            {
                btnCasino.SetActive(true);
                ChooseButtonToShow();
            }
        }

        /// <summary>
        /// Game mode 0 opens the boss panel; any other mode offers to quit the current session.
        /// </summary>
        private void btnChallengePanel_Pressed()
        {
            int gameMode = mGameManager.getCurrentGameMode();

            if (gameMode == 0)
            {
                mMenuUI.showBossPanel();
            }
            else
            {
                mMenuUI.showQuitSessionPanel();
            }
        }

        Image getTowerProgress(GameCharacterType pCharacterType)
        {
            return (pCharacterType == GameCharacterType.ALLIES) ? mAlliesTowerHpProgress : mEnemyTowerHpProgress;
        }

        /// <summary>
        /// On the first request for an index, this builds a pool from that entry of getEffectTexts,
        /// parented to this transform. Obtain then hands out an entry under mFXLayer. pIndex must
        /// be a valid index into getEffectTexts.
        /// </summary>
        Text obtainTextEffect(int pIndex, string pStr)
        {
            Text txtComponent = null;
            if (!mTextEffectsPool.ContainsKey(pIndex))
            {
                Text textPrefab = PrefabCollection.instance.getEffectTexts()[pIndex];
                List<Text> pool = new List<Text>();
                pool.Prepare(textPrefab, this.transform);
                mTextEffectsPool.Add(pIndex, pool);
            }

            txtComponent = mTextEffectsPool[pIndex].Obtain(mFXLayer);
            txtComponent.text = pStr;
            txtComponent.SetActive(true);

            return txtComponent;
        }

        /// <summary>
        /// With server time known, the shortcut is hidden after the press even when no starter pack
        /// is offered any more. Without server time, nothing happens.
        /// </summary>
        private void btnSpecialPack_Pressed()
        {
            DateTime? now = RServer.getCurrentTime();

            if (now.HasValue)
            {
                ShopPackageData pack = GameData.getInstance().shopItemsGroup.getStarterPack(now);

                if (pack != null)
                {
                    mMenuUI.showSpecialPackPopup(pack);
                }

                btnSpecialPack.SetActive(false);
            }
        }

        /// <summary>
        /// Unsubscribes itself, so it runs once for each popup request made through
        /// checkToShowStarterPackButton. The shortcut stays only while server time is known and a
        /// starter pack is still offered.
        /// </summary>
        private void onSpecialPackPopupHide()
        {
            mMenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;

            DateTime? now = RServer.getCurrentTime();

            if (now.HasValue)
            {
                ShopPackageData pack = GameData.getInstance().shopItemsGroup.getStarterPack(now);

                if (pack == null)
                {
                    btnSpecialPack.SetActive(false);
                }
            }
            else
            {
                btnSpecialPack.SetActive(false);
            }
        }

        /// <summary>
        /// Closing the objective panel clears the badge and asks the objective group to recheck
        /// claimable objectives.
        /// </summary>
        private void onObjectivePanelHide()
        {
            showObjectiveNotification(false);
            mGameData.objectiveGroup.checkClaimableObjective();
        }
        private void onObjectivePanelShow()
        {
            showObjectiveNotification(false);
        }

        /// <summary>
        /// Opens the store at the misc region and hides the ad shortcut. With server time known, it
        /// stamps lastTimeShowAdNotification, which restarts AD_NOTIFICATION_COOLDOWN.
        /// </summary>
        private void BtnRecommentAd_Pressed()
        {
            mMenuUI.storePanel.setTargetStore(StorePanel.REGION_MISC, false);
            mMenuUI.showStorePanel();
            btnRecommendAd.transform.parent.SetActive(false);
            DateTime? now = serverTime;

            if (now.HasValue)
            {
                mGameData.getPlayTrackingGroup().lastTimeShowAdNotification = now.Value;
            }
        }

        /// <summary>
        /// Opens the store at the skin region, hides the shortcut and logs the shortcut use through
        /// RFirebaseManager.
        /// </summary>
        private void BtnChristmas_Pressed()
        {
            mMenuUI.storePanel.setTargetStore(StorePanel.REGION_SKIN, true);
            mMenuUI.showStorePanel();
            btnChristmas.SetActive(false);
            RFirebaseManager.LogEvent("use_christmas_shortcut_icon", false, true);
        }

        #region For Revive, Adsense
        /// <summary>
        /// After tutorials 0 and 1 and with server time known, this refills ad-view chances by 3
        /// for each whole elapsed hour, capped at 5, and stamps the refill time. It then shows the
        /// ad shortcut if a chance is left, an ad is ready and the cooldown has passed. Example:
        /// last refill 9000 seconds ago with 1 chance left gives 2 hours, 1 + 6 = 7 capped to 5,
        /// and a next check in 3600 - 1800 = 1800 seconds.
        /// </summary>
        private void SteadlyCheckVideoAdNotification()
        {
            const float DEFAUT_TIME = 30.0f;

            float waitTime = DEFAUT_TIME;

            //Video Ad
            if (mGameData.tutGroup.isTutCompleted(1) && mGameData.tutGroup.isTutCompleted(0))
            {
                if (serverTime.HasValue)
                {
                    // One hour is the next-check delay used when no earlier refill stamp could be
                    // parsed.
                    int secondsToNextCheck = TimeUtils.SECONDS_PER_HOUR;

                    //Update rewarded times
                    DateTime lastTimeAddViewAd = DateTime.MinValue;
                    if (DateTime.TryParse(FreeData.lastTimeAddViewAd, out lastTimeAddViewAd))
                    {
                        int numberHour = TimeUtils.SECONDS_PER_HOUR;
                        double secondsDif = (serverTime.Value - lastTimeAddViewAd).TotalSeconds;
                        // The cast to int happens before the division, so partial hours are
                        // dropped. For example, 5399 seconds count as 1 hour.
                        int hoursElapsed = (int)secondsDif / numberHour;
                        if (hoursElapsed > 0)
                        {
                            int currentChances = FreeData.remainingViewAd;
                            currentChances += hoursElapsed * 3;
                            currentChances = currentChances > 5 ? 5 : currentChances;
                            FreeData.remainingViewAd = currentChances;
                            FreeData.lastTimeAddViewAd = serverTime.Value.ToString();
                            secondsToNextCheck = numberHour - ((int)secondsDif % numberHour);
                        }
                        else
                        {
                            // Example: 900 seconds since the last refill gives a next check in
                            // 2700 seconds, when the first full hour completes.
                            secondsToNextCheck = numberHour - (int)secondsDif;
                        }
                    }
                    else
                    {
                        // A missing or unparseable stamp grants the full 5 chances and starts the
                        // hourly clock now.
                        FreeData.remainingViewAd = 5;
                        FreeData.lastTimeAddViewAd = serverTime.Value.ToString();
                    }

                    if (FreeData.remainingViewAd > 0 && AdManager.getInstance().isAdReady())
                    {
                        //Last Time
                        DateTime lastTimeShowAds = mGameData.getPlayTrackingGroup().lastTimeShowAdNotification;

                        //Time Elapsed
                        TimeSpan timeDif = (serverTime.Value - lastTimeShowAds);
                        double totalSeconds = timeDif.TotalSeconds;
                        if (totalSeconds > AD_NOTIFICATION_COOLDOWN)
                        {
                            // The casino shortcut is hidden before the ad shortcut appears in its
                            // place.
                            btnCasino.SetActive(false);
                            btnRecommendAd.transform.parent.SetActive(true);
                            ChooseButtonToShow();
                        }
                    }
                    else
                    {
                        // No chances left or no ad ready hides the shortcut, whatever the
                        // cooldown.
                        btnRecommendAd.transform.parent.SetActive(false);
                    }

                    // When the tutorials are not done or server time is missing, the loop retries
                    // after the 30 second default instead.
                    waitTime = secondsToNextCheck;
                }
            }

            WaitUtil.Start(new WaitUtil.CountdownEvent()
            {
                id = gameObject.GetInstanceID() + 136,
                doSomething = delegate (float s)
                {
                    SteadlyCheckVideoAdNotification();
                },
                unscaledTime = true,
                waitTime = waitTime
            });
        }
        #endregion

        /// <summary>
        /// Only the first call can show the shortcut, and only when GameConfig reports Christmas.
        /// </summary>
        public void ShowChristmasNotification()
        {
            if (mShowedChristmasNotiOnce) return;
            mShowedChristmasNotiOnce = true;
            if (!GameConfig.isChristmas()) return;

            btnChristmas.SetActive(true);
            ChooseButtonToShow();
        }

        /// <summary>
        /// Counts the visible shortcuts. When more than two are showing, it hides the special-pack
        /// and ad shortcuts and leaves the Christmas and casino ones. Example: casino, ad and
        /// special pack visible gives a count of 3, so both ad and special pack are hidden and only
        /// the casino stays.
        /// </summary>
        private void ChooseButtonToShow()
        {
            //Check for other Buttons active
            int count = 0;
            if (btnChristmas.gameObject.activeSelf) ++count;
            if (btnCasino.gameObject.activeSelf) ++count;
            if (btnRecommendAd.transform.parent.gameObject.activeSelf) ++count;
            if (btnSpecialPack.gameObject.activeSelf) ++count;

            if (count > 2)
            {
                //Hide some
                btnSpecialPack.SetActive(false);
                btnRecommendAd.transform.parent.SetActive(false);
            }
        }

        #region For Chest Notification
        /// <summary>
        /// Runs only while the store has no targeted region (-1) and tutorial 8 is ready or
        /// complete. Any chest of the four kinds counts, and so does a free gold chest whose
        /// countdown is at most 2 seconds. Raising the badge also targets the chest region and ends
        /// the loop until refresh starts it again; otherwise it retries every 30 seconds.
        /// </summary>
        private void SteadlyCheckChestNotification()
        {
            bool showNoti = false;

            // Check when no UI changed in Store, dont refresh
            if (mMenuUI.storePanel.GetTargetedStore() == -1)
            {
                if (mGameData.tutGroup.isReadyOrComplete(8))
                {
                    int gold = mGameData.rewardGroup.getChestQuantity(0);
                    int crate = mGameData.rewardGroup.getChestQuantity(1);
                    int golden = mGameData.rewardGroup.getChestQuantity(2);
                    int obsidian = mGameData.rewardGroup.getChestQuantity(3);

                    if (gold == 0)
                    {
                        gold = mGameData.rewardGroup.getFreeChestCoutdownSeconds() <= 2.0f ? 1 : 0;
                    }

                    if (gold > 0 || crate > 0 || golden > 0 || obsidian > 0)
                    {
                        showNoti = true;
                        showStoreNotification(showNoti);

                        mMenuUI.storePanel.setTargetStore(StorePanel.REGION_CHEST, false);
                    }
                }
            }

            if (!showNoti)
            {
                WaitUtil.Start(new WaitUtil.CountdownEvent()
                {
                    id = gameObject.GetInstanceID() + 138,
                    doSomething = (float s) =>
                    {
                        SteadlyCheckChestNotification();
                    },
                    unscaledTime = true,
                    waitTime = 30
                });
            }
        }
        #endregion
        #endregion

        #region Events
        private void onStorePanelShow()
        {
            showStoreNotification(false);
        }

        private void onArtifactPanelShow()
        {
            showArtifactNotification(false);
        }

        /// <summary>
        /// Starting tutorial 2 or 3 enables the characters button, and 5 or 6 enables the artifacts
        /// button. The value passed is always true inside these branches, so this handler never
        /// disables a button.
        /// </summary>
        private void onStartTutorial(StartTutorialEvent e)
        {
            int id = e.tutorialId;
            if (id == 2 || id == 3)
            {
                enableButton(btnCharactersPanel, id == 2 || id == 3);
            }
            else if (id == 5 || id == 6)
            {
                enableButton(btnArtifactsPanel, id == 5 || id == 6);
            }
        }

        /// <summary>
        /// Reaching the stage from calcStage(399) enables the artifacts button if it is off and
        /// raises its badge once.
        /// </summary>
        private void onStageChanged(StageChangeEvent e)
        {
            if (e.currentStage >= LogicGeneral.calcStage(399))
            {
                if (!btnArtifactsPanel.enabled) enableButton(btnArtifactsPanel, true);

                if (!mShowedArtifactNotinOnce)
                {
                    showArtifactNotification(true);
                    mShowedArtifactNotinOnce = true;
                }
            }
        }

        private void onResetToBegin(ResetToBeginEvent e)
        {
            showHeroNotification(false);
        }

        /// <summary>
        /// Besides raising the hero badge, an unlock runs the achievement check with argument 3.
        /// </summary>
        private void onUnlockedNewCharacter(UnlockNewCharactersEvent e)
        {
            showHeroNotification(true);

            mGameData.objectiveGroup.checkAchievements(3);
        }

        private void onFinishedObjecitve(FinishedObjectiveEvent e)
        {
            showObjectiveNotification(true);
        }

        private void onCharacterRankedUp(CharacterRankedUpEvent e)
        {
            showHeroNotification(true);
        }

        /// <summary>
        /// Item notifications raise the hero badge, the same as unlocks and rank-ups.
        /// </summary>
        private void onShowItemNotification(ItemNotificationEvent e)
        {
            showHeroNotification(true);
        }

        /// <summary>
        /// From the second day on, the end of each day raises the store badge, targets the
        /// daily-offer region and clears dontShowChristmasPopupAgain.
        /// </summary>
        private void onEndOfDay(EndOfDayEvent e)
        {
            //Dont process at first day
            if (e.totalDay == 1) return;

            showStoreNotification(true);
            mMenuUI.storePanel.setTargetStore(StorePanel.REGION_DAILY_OFFER, false);

            mGameData.playTrackingGroup.dontShowChristmasPopupAgain = false;
        }
        #endregion
    }
}
