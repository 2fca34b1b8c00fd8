/*
 * Shows the solo boss card: name, remaining HP bars with reward markers, unlock condition,
 * countdown, ticket count and fight buttons. OnEnable returns early when there is no boss info.
 * Otherwise it fills the card once through showInfo and starts a coroutine that, every second,
 * refreshes the ticket display, recomputes mCanFight, toggles the fight buttons and rewrites the
 * timer. mCanFight is shared by showInfo, the coroutine, canFight and btnFight_Pressed. Pressing
 * fight spends one ticket, registers the boss as the current fight and calls
 * GameManager.startGame(1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class SoloBossInfoShow : BossInfoShow
    {
        /// <summary>
        /// This scales the damage fraction for both bars. For example, 40% HP left gives (1 - 0.4)
        /// * 0.907 = 0.5442.
        /// </summary>
        const float FIXED_MAX_HP_BAR = 0.907f;

        [Header("Solo Boss Info")]
        [SerializeField] Text mTxtHp;

        [SerializeField] RectTransform mRewardBarRt;
        [SerializeField] List<BossRewardPhase> mImgRewardIcons;
        [SerializeField] Button mBtnBuyTicket;
        [SerializeField] Text mTxtTicketRequired;

        /// <summary>
        /// Fetched from mRewardBarRt only in OnEnable, before showInfo runs, because showInfo
        /// writes to it.
        /// </summary>
        private Image mImgRewardBarValue;
        private bool mCanFight;
        private float mTicketCooldown;

        /// <summary>
        /// Both properties look up GameData again on every access instead of caching it.
        /// </summary>
        GameData mGameData { get => GameData.getInstance(); }
        TicketGroup mTicketGroup { get => GameData.getInstance().getTicketGroup(); }

        protected override void Start()
        {
            base.Start();

            mBtnBuyTicket.onClick.AddListener(btnBuyTicket_Pressed);
        }

        void OnEnable()
        {
            // Without boss info nothing is drawn, and the coroutine is not started because it
            // reads mBossInfo on every tick.
            if (mBossInfo == null)
            {
                return;
            }

            if (mImgRewardBarValue == null) mImgRewardBarValue = mRewardBarRt.GetComponent<Image>();
            showInfo();

            StartCoroutine(iEUpdateOneSecond());
        }

        IEnumerator iEUpdateOneSecond()
        {
            // A single WaitForSeconds is created once and reused on every iteration.
            WaitForSeconds oneSecond = new WaitForSeconds(1);
            while (true)
            {
                updateTicket();

                // Fighting needs both the boss to be fightable and at least one ticket. For
                // example, with 0 tickets the disabled button shows even while the boss is active.
                mCanFight = mBossInfo.isCanFight() && mTicketGroup.getTotalTickets() > 0;
                mBtnFight.SetActive(mCanFight);
                mBtnFightDisable.SetActive(!mCanFight);

                string remainTime = ralderix.Utils.FormatTimeHHMMss(mBossInfo.getSecondsTilReset(), true);
                // The same countdown is labelled "End in" while the boss can be fought and "Start in"
                // otherwise, whatever the tickets.
                mTxtTimer.text = string.Format(mBossInfo.isCanFight() ? "End in: {0}" : "Start in: {0}", remainTime);

                yield return oneSecond;
            }
        }

        void btnBuyTicket_Pressed()
        {
            if (mTicketGroup != null)
            {
                MenuUI.instance.showRefillTicketPopup(mTicketGroup, updateTicket);
            }
        }

        public bool canFight()
        {
            // Returns the value set by the last showInfo call or coroutine tick, so it can lag a
            // ticket change by up to one second.
            return mCanFight;
        }

        void showInfo()
        {
            mImgRewardIcons.Free();

            mTxtTicketQuantity.text = mTicketGroup.getTotalTickets().ToString();
            // Starts as "MAX"; the first coroutine tick replaces it with the formatted cooldown
            // when the boss is unlocked and a cooldown is running.
            mTxtTicketTimer.text = "MAX";

            mTicketCooldown = mTicketGroup.getTicketCooldownSeconds();

            bool unlocked = mBossInfo.isUnlocked();
            mCanFight = mBossInfo.isCanFight() && mTicketGroup.getTotalTickets() > 0;
            mTxtName.text = mBossInfo.getCharacterData().getName();

            mTxtHp.SetActive(unlocked);
            mTxtLockCondition.SetActive(!unlocked);
            mTxtTimer.SetActive(unlocked);
            mProgressPointer.SetActive(unlocked);
            if (unlocked)
            {
                // The value is treated as 0 to 100; dividing by 100 below turns it into a fraction
                // before taking the damage share.
                float remainHp = mBossInfo.calcGlobalRemainHpPercentage();

                mTxtHp.text = string.Format("Remaining HP {0}%", remainHp);
                mImgProgressValueBar.fillAmount = (1f - remainHp / 100f) * FIXED_MAX_HP_BAR;
                mImgRewardBarValue.fillAmount = (1f - remainHp / 100f) * FIXED_MAX_HP_BAR;

                float progressWidth = mRewardBarRt.sizeDelta.x;
                var listReward = mBossInfo.getAllRewards();
                for (int i = 0; i < listReward.Count; i++)
                {
                    // Each marker is obtained under the parent of the list's first entry, so the
                    // list must hold at least one item. Each marker receives the bar width and the
                    // remaining HP.
                    var rewardPhase = mImgRewardIcons.Obtain(mImgRewardIcons[0].transform.parent, null);
                    rewardPhase.setInfo(listReward[i], progressWidth, remainHp);
                    rewardPhase.SetActive(true);
                }

                // The pointer sits at 99% of the filled width. For example, a width of 500 and a
                // fill of 0.5442 put it at about 269.4.
                mProgressPointer.SetX(progressWidth * mImgRewardBarValue.fillAmount * 0.99f);
                // At 0% HP the fill reaches FIXED_MAX_HP_BAR, so the HP bar snaps to full and the
                // pointer moves to 94% of the width. A reward-bar fill at or below 0.032 pins the
                // pointer at 3.2% of the width instead.
                if(mImgProgressValueBar.fillAmount >= FIXED_MAX_HP_BAR)
                {
                    mImgProgressValueBar.fillAmount = 1f;
                    mProgressPointer.SetX(progressWidth * 0.94f);
                }
                else if(mImgRewardBarValue.fillAmount <= 0.032f)
                {
                    mProgressPointer.SetX(progressWidth * 0.032f);
                }
            }
            else
            {
                mImgProgressValueBar.fillAmount = 0f;
                mImgRewardBarValue.fillAmount = 0f;
                // For a locked boss both bars are emptied, and the text names the stage that
                // objectiveGroup reports for this character id.
                mTxtLockCondition.text = string.Format("Available at stage {0}", mGameData.objectiveGroup.getUnlockedBossStage(mBossInfo.getCharacterData().getId()));
            }

            mBtnFight.SetActive(mCanFight);
            mBtnFightDisable.SetActive(!mCanFight);
            // The outline color follows mCanFight. The cost label is fixed at "1", matching the
            // single useTicket call made when fighting.
            mTxtTicketRequired.SetOutlineColor(mCanFight? ralderix.Utils.hexToColor("10581DFF") : ralderix.Utils.hexToColor("363636FF"));
            mTxtTicketRequired.text = "1";
        }

        protected override void btnFight_Pressed()
        {
            // mCanFight can be up to a second old, so the result of useTicket is checked before
            // anything changes.
            if (mCanFight)
            {
                if (mGameData.getTicketGroup().useTicket())
                {
                    MenuUI.instance.hideAllPanels();

                    // The boss is marked as fighting and registered with the boss fight manager
                    // before startGame(1) is called.
                    mBossInfo.startFighting();
                    mGameData.getBossFightManager().setCurrentBossFight(mBossInfo);
                    GameManager.instance.startGame(1);
                }
            }
        }

        private void updateTicket()
        {
            mTicketCooldown = mTicketGroup.getTicketCooldownSeconds();

            // A locked boss shows zero tickets and a dashed timer whatever the real ticket count
            // is.
            if (mBossInfo.isUnlocked())
            {
                // A cooldown of 0 shows "MAX"; any positive cooldown is formatted with
                // FormatTimeHHMMss.
                mTxtTicketTimer.text = mTicketCooldown > 0 ? ralderix.Utils.FormatTimeHHMMss(mTicketCooldown, true) : "MAX";
                mTxtTicketQuantity.text = mTicketGroup.getTotalTickets().ToString();
            }
            else
            {
                mTxtTicketQuantity.text = "0";
                mTxtTicketTimer.text = "--:--:--";
            }
            // The buy button shows only while the total is below the maximum. For example, 2 of 5
            // shows it and 5 of 5 hides it.
            mBtnBuyTicket.SetActive(mTicketGroup.getTotalTickets() < mTicketGroup.getMaxTicket());
        }
    }
}
