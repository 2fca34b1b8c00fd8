/*
 * Builds the header bar of a big pop-up. create wires the close button to the given scene and sets
 * the optional icon and title. The add…Hub methods instantiate currency hub prefabs under
 * currencyHubParent and return the header so calls can be chained. Each new hub is recorded so
 * refresh can update all of them in one pass. Hubs may be added before or after create, because
 * both paths create the list on demand.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class PopUpHeader : MonoBehaviour
    {
        public Image headerIcon;
        public Text headerTitle;
        public Transform currencyHubParent;
        public Button buttonClose;

        [Header("Prefabs")]
        public CurrencyHub currencyHubPrefab;

        List<CurrencyHub> mCurrencyHubList;

        public void create(BigPopUpScene pScene,Sprite pHeaderIcon, string pHeaderTitle)
        {
            // Hubs added before create are kept and refreshed with the rest.
            if(mCurrencyHubList == null)
            {
                mCurrencyHubList = new List<CurrencyHub>();
            }

            // The lambda captures pScene, so a click is reported to the scene passed on this call.
            buttonClose.onClick.AddListener(() => { pScene.OnClosePopUp(); });

            // A null icon or null title leaves whatever the prefab already shows. SetNativeSize
            // then resizes the image to the new sprite's pixel size.
            if(pHeaderIcon)
            {
                headerIcon.setSprite(pHeaderIcon);
                headerIcon.SetNativeSize();
            }

            if(pHeaderTitle != null)
            {
                headerTitle.setText(pHeaderTitle);
            }
        }

        public PopUpHeader addGoldHub()
        {
            addCurrencyHub().createGold();
            return this;
        }

        public PopUpHeader addGemHub()
        {
            addCurrencyHub().createGem();
            return this;
        }

        public PopUpHeader addRuneHub()
        {
            addCurrencyHub().createRune();
            return this;
        }

        public PopUpHeader addCrystalHub()
        {
            addCurrencyHub().createCrystal();
            return this;
        }

        /// <summary>
        /// Shared by the four add…Hub methods. Each call makes one new instance under
        /// currencyHubParent and appends it, so hubs appear and refresh in the order they were
        /// added.
        /// </summary>
        CurrencyHub addCurrencyHub()
        {
            var hub = currencyHubPrefab.instantiate(currencyHubParent);

            if(mCurrencyHubList == null)
            {
                mCurrencyHubList = new List<CurrencyHub>();
            }

            mCurrencyHubList.Add(hub);
            return hub;
        }

        /// <summary>
        /// Needs create or an add…Hub call first, because the list is only created in those
        /// methods.
        /// </summary>
        public void refresh()
        {
            int currencyHubCount = mCurrencyHubList.Count;
            for(int i = 0; i < currencyHubCount; i++)
            {
                mCurrencyHubList[i].refresh();
            }
        }
    }
}
