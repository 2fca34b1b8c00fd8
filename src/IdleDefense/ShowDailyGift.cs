/*
 * Daily gift entry button that opens the check-in reward panel and can be used only when
 * LogicGeneral.checkDailyGiftCondition passes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ShowDailyGift : MonoBehaviour
    {
        [SerializeField]
        private Button mBtnShowDailyGifts;

        [SerializeField]
        private Text mTxtMessage;

        void Start ()
        {
            mBtnShowDailyGifts.onClick.AddListener(btnShowDailyGift_Pressed);
            mBtnShowDailyGifts.GetComponentInChildren<Text>().text = "OPEN";
        }

        private void OnEnable()
        {
            // Checked again each time the object is enabled. When the condition fails, the Button
            // component is disabled and recolored, and the message shows the unlock hint.
            if (!LogicGeneral.checkDailyGiftCondition())
            {
                mTxtMessage.text = "Unlock at stage 20";
                mBtnShowDailyGifts.enabled = false;
                ButtonExtensions.SwitchButtonColor(mBtnShowDailyGifts, false);
            }
            else
            {
                mTxtMessage.text = "Daily Gift";
                mBtnShowDailyGifts.enabled = true;
                ButtonExtensions.SwitchButtonColor(mBtnShowDailyGifts, true);
            }
        }

        private void btnShowDailyGift_Pressed()
        {
            MenuUI.instance.showCheckinRewardPanel();
        }
    }
}
