/*
 * End-of-fight popup for the world boss. setTimeOutInfo sets it up with the damage dealt, a quit
 * button and, when another fight is allowed, a try-again button; setRewardsInfo sets it up with
 * reward icons and a claim button. Claiming sends the current event id to the server and collects
 * each returned reward. It then re-checks the event, initialising the event group when a different
 * event id comes back, and closes the popup. Try again checks the connection before starting the
 * fight. Connection failures show an error popup whose action, like Quit, hides all panels and
 * calls startGame(0).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class WorldBossFightEndPopup : BasePanel
    {
        [SerializeField] GameObject mTimeOutTitle;
        [SerializeField] GameObject mRewardsShowTitle;

        [SerializeField] Text mTxtDescription;

        [SerializeField] GameObject mNothingShow;
        [SerializeField] GameObject mRewardsShow;

        [SerializeField] Button mBtnQuit;
        [SerializeField] Button mBtnTryAgain;
        [SerializeField] Button mBtnClaimReward;

        [SerializeField] List<FullIcon> mRewardsIcon;
        [SerializeField] GridLayoutGroup mRewardsGrid;

        OnlineEventGroup mOnlineEventGroup { get => GameData.getInstance().onlineEventGroup; }
        WBEventDefinition mlastWBEvent { get => mOnlineEventGroup.curWBEvent; }
        /// <summary>
        /// Nullable; the claim flow reads .Value when it initialises a new event, so a time must be
        /// available at that point.
        /// </summary>
        DateTime? now { get => RServer.getCurrentTime(); }

        GameManager mGameManager { get => GameManager.instance; }
        MenuUI mMenuScene { get => MenuUI.instance; }

        void Start()
        {
            mBtnQuit.onClick.AddListener(btnQuit_Pressed);
            mBtnTryAgain.onClick.AddListener(btnTryAgain_Pressed);
            mBtnClaimReward.onClick.AddListener(btnClaimReward_Pressed);

        }

        void btnClaimReward_Pressed()
        {
            // The processing layer stays up across both server calls and is lowered on both the
            // success and the failure path.
            SuperUI.instance.showProcessingLayer(true);
            // Reads curWBEvent directly, so an event must be set when the button is pressed.
            RServer.wbClaimReward(mOnlineEventGroup.curWBEvent.id_event, (success, results) =>
            {
                if (success)
                {
                    for (int i = 0; i < results.Length; i++)
                    {
                        var reward = results[i];
                        // The rewards granted come from the server's reply, not from the icons
                        // shown by setRewardsInfo; each is collected with no callback and all
                        // flags false.
                        LogicGeneral.collectRewards(reward.reward_type, reward.reward_amount, reward.reward_id, false, null, false, false);
                    }

                    // The event is fetched again after claiming. hidePanel runs in this callback
                    // whether or not an event came back.
                    RServer.wbCheckEvent(wbEvent =>
                    {
                        SuperUI.instance.showProcessingLayer(false);

                        if (wbEvent != null)
                        {
                            // Initialisation happens when there was no previous event or the id
                            // changed; the same id keeps the current state.
                            if (mlastWBEvent == null || wbEvent.id_event != mlastWBEvent.id_event)
                            {
                                // new session
                                mOnlineEventGroup.initWBEvent(wbEvent, now.Value);
                            }
                        }

                        hidePanel();
                    });

                    // Logged as soon as the check request is sent, without waiting for its reply.
                    RFirebaseManager.LogEvent("world_boss_claim_reward", false, true);
                }
                else
                {
                    SuperUI.instance.showProcessingLayer(false);
                    // On failure the player stays on this popup until the error popup's action
                    // hides all panels and calls startGame(0).
                    SuperUI.instance.showServerErrorPopup("Couldn't connect to server!", () =>
                    {
                        mMenuScene.hideAllPanels();
                        mGameManager.startGame(0);
                    }, "CONNECTION ERROR", 700f, 460f);
                }
            });
        }

        void btnTryAgain_Pressed()
        {
            // The connection is checked first, so the fight starts only when the server can be
            // reached.
            RServer.checkConnection(connected =>
            {
                if (connected)
                {
                    mMenuScene.hideAllPanels();
                    // startGame(1) is called before wbEventStartFight is recorded on the event
                    // group.
                    mGameManager.startGame(1);
                    mOnlineEventGroup.wbEventStartFight();
                }
                else
                {
                    SuperUI.instance.showServerErrorPopup("Couldn't connect to server!", () =>
                    {
                        mMenuScene.hideAllPanels();
                        mGameManager.startGame(0);
                    }, "CONNECTION ERROR", 700f, 460f);
                }
            });
        }

        void btnQuit_Pressed()
        {
            mMenuScene.hideAllPanels();
            mGameManager.startGame(0);
        }

        public void setTimeOutInfo(string pDamage)
        {
            mTimeOutTitle.SetActive(true);
            mRewardsShowTitle.SetActive(false);

            mNothingShow.SetActive(true);
            mRewardsShow.SetActive(false);

            mTxtDescription.text = string.Format("You did {0} DMG\nTry harder next time.", pDamage);
            mBtnClaimReward.SetActive(false);
            // Try again appears only when canFightWB allows another fight.
            mBtnTryAgain.SetActive(mOnlineEventGroup.canFightWB());
            mBtnQuit.SetActive(true);
        }

        public void setRewardsInfo(Server.WBReward[] pRewards)
        {
            mTimeOutTitle.SetActive(false);
            mRewardsShowTitle.SetActive(true);

            mNothingShow.SetActive(false);
            mRewardsShow.SetActive(true);

            mTxtDescription.text = string.Format("Thank you for your efforts, this is your Rewards!");
            mBtnClaimReward.SetActive(true);
            mBtnQuit.SetActive(false);
            mBtnTryAgain.SetActive(false);

            // Free is called before one icon per server reward is obtained under the grid.
            mRewardsIcon.Free();
            for (int i = 0; i < pRewards.Length; i++)
            {
                var wbReward = pRewards[i];
                var icon = mRewardsIcon.Obtain(mRewardsGrid.transform, null);
                // Uses the same "#" formatting as the reward table, so a zero amount shows an
                // empty label.
                icon.setIcon(LogicGeneral.getRewardIcon(wbReward.reward_type, wbReward.reward_id), wbReward.reward_amount.ToString("#"));
                icon.gameObject.SetActive(true);
            }
        }
    }
}
