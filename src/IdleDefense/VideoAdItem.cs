/*
 * Shop card that grants 10 gems for watching a rewarded video. refreshButton keeps the button's
 * colour and bubble animation in step with the remaining view count and ad readiness. It also
 * starts a once-per-second polling loop the first time it runs after each enable. After a reward,
 * an extra coroutine refreshes every half second for three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using System.Collections;
using ralderix;

namespace IdleDefense
{
    public class VideoAdItem : MonoBehaviour
    {
        [SerializeField] Image mImgIcon;
        [SerializeField] Button mBtnConfirm;

        [SerializeField] Text mTxtDescription;

        bool mRunCouroutine;
        bool mPlayingFX;

        void Start()
        {
            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
            // The label is fixed and matches the 10 gems granted in btnConfirm_Pressed.
            mTxtDescription.text = 10 + " Gems";
        }

        void OnEnable()
        {
            mPlayingFX = false;
            // Unity stops coroutines when the object is disabled, so these flags are reset to let
            // refreshButton start the polling loop and bubble effect again.
            mRunCouroutine = false;
            refreshButton();
        }

        IEnumerator IECustomUpdate()
        {
            WaitForSeconds interval = new WaitForSeconds(1f);
            while (true)
            {
                refreshButton();
                yield return interval;
            }
        }

        void OnDisable()
        {
            // Cancels the bubble tween and restores the scale, so the button is back at normal
            // size when enabled again.
            LeanTween.cancel(mBtnConfirm.gameObject);
            mBtnConfirm.transform.localScale = Vector3.one;
        }

        void btnConfirm_Pressed()
        {
            AdManager.getInstance().showVideoAd((string callback) =>
            {
                RFirebaseManager.LogEvent("watch_ad_in_shop");
                // Inside the ad callback, the reward is granted, the remaining view count drops by
                // one and the button is refreshed.
                LogicGeneral.collectRewardsFixedFX(LogicGeneral.REWARD_GEM, 10, -1, false);
                CanvasFX.playGemMinimalFX(mImgIcon.transform.position, 10.ToString());

                FreeData.remainingViewAd--;
                refreshButton();
                StartCoroutine(iEWaitForAd());
            });
        }

        IEnumerator iEWaitForAd()
        {
            float time = 0;
            // Waits 0.5 s per step until 3 s have passed, giving six extra refreshes.
            while (time < 3)
            {
                yield return new WaitForSeconds(0.5f);
                refreshButton();
                time += 0.5f;
            }

        }

        void refreshButton()
        {
            if (FreeData.remainingViewAd > 0 && AdManager.getInstance().isAdReady())
            {
                // The bubble loop starts only on a change from not ready to ready, so the
                // one-second polling does not stack loops.
                if (!mPlayingFX)
                {
                    FXController.BubbleLoop(mBtnConfirm.transform);
                }
                mPlayingFX = true;
                mBtnConfirm.SwitchButtonColor(true);
            }
            else
            {
                mPlayingFX = false;
                mBtnConfirm.SwitchButtonColor(false);
                LeanTween.cancel(mBtnConfirm.gameObject);
                mBtnConfirm.transform.localScale = Vector3.one;

            }

            if (!mRunCouroutine)
            {
                mRunCouroutine = true;
                StartCoroutine(IECustomUpdate());
            }

        }
    }
}
