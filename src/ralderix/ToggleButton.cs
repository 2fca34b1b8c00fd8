/*
 * Two-state button that swaps sprites and texts through parallel arrays. Image i uses
 * mSpritesEnable or mSpritesDisable at index i. Text i uses mStringsEnable or mStringsDisable at
 * index i. Every one of those arrays needs at least mImgObjects.Length entries. A click flips the
 * value, and onValueChanged is raised only on a real change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField] Button mButton;
        [SerializeField] Sprite[] mSpritesEnable;
        [SerializeField] Sprite[] mSpritesDisable;
        [SerializeField] Image[] mImgObjects;
        [SerializeField] Text[] mTxtObjects;

        [SerializeField] string[] mStringsEnable;
        [SerializeField] string[] mStringsDisable;

        bool mValue;

        public System.Action<bool> onValueChanged;

        public void Start()
        {
            mButton.onClick.AddListener(() => {
                setValue(!mValue);
            });
        }

        /// <summary>
        /// Draws the visuals even when the value does not change, because setValue does nothing in
        /// that case. For example, setUp(false) on a fresh toggle, whose value starts as false,
        /// still shows the disabled state.
        /// </summary>
        public void setUp(bool pValue)
        {
            setValue(pValue);
            for (int i = 0; i < mImgObjects.Length; i++)
            {
                if (pValue)
                {
                    mImgObjects[i].sprite = mSpritesEnable[i];
                    mTxtObjects[i].text = mStringsEnable[i];
                }
                else
                {
                    mImgObjects[i].sprite = mSpritesDisable[i];
                    mTxtObjects[i].text = mStringsDisable[i];
                }
            }
        }

        /// <summary>
        /// The listener runs before the visuals are updated, so at that moment it still sees the
        /// old sprites and texts.
        /// </summary>
        public void setValue(bool pValue)
        {
            if (mValue != pValue)
            {
                mValue = pValue;

                if (onValueChanged != null)
                {
                    onValueChanged(mValue);
                }

                for (int i = 0; i < mImgObjects.Length; i++)
                {
                    if (mValue)
                    {
                        mImgObjects[i].sprite = mSpritesEnable[i];
                        mTxtObjects[i].text = mStringsEnable[i];
                    }
                    else
                    {
                        mImgObjects[i].sprite = mSpritesDisable[i];
                        mTxtObjects[i].text = mStringsDisable[i];
                    }
                }

            }
        }

        public Button getButton()
        {
            return this.mButton;
        }
    }

}
