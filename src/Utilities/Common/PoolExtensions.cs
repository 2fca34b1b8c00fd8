using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    /// <summary>
    /// A List&lt;T&gt; used as a pool of views. An item is free when its GameObject is inactive
    /// (activeSelf), so deactivating an item returns it to the pool.
    /// </summary>
    public static class PoolExtensions
    {
        /// <summary>
        /// Appends pCount inactive clones of pPrefab made under pParent; the prefab itself is not
        /// added.
        /// </summary>
        public static void Prepare<T>(this List<T> pList, T pPrefab, Transform pParent, int pCount = 1) where T : Component
        {
            for (int i = 0; i < pCount; i++)
            {
                T wItem = Object.Instantiate(pPrefab, pParent);
                wItem.gameObject.SetActive(false);
                pList.Add(wItem);
            }
        }

        /// <summary>
        /// Returns the first free item, moved under pParent. When none is free, clones pTemplate
        /// (or else the first item) under pParent and appends it. The caller activates it.
        /// </summary>
        public static T Obtain<T>(this List<T> pList, Transform pParent, GameObject pTemplate = null) where T : Component
        {
            for (int i = 0; i < pList.Count; i++)
            {
                if (!pList[i].gameObject.activeSelf)
                {
                    pList[i].transform.SetParent(pParent);
                    return pList[i];
                }
            }

            T wItem = pTemplate != null ? Object.Instantiate(pTemplate, pParent).GetComponent<T>() : Object.Instantiate(pList[0], pParent);
            pList.Add(wItem);
            return wItem;
        }

        public static T Obtain<T>(this List<T> pList, GameObject pTemplate, Transform pParent) where T : Component
        {
            return pList.Obtain(pParent, pTemplate);
        }

        /// <summary>
        /// Deactivates every item, the first included; with pParent, also moves them under it.
        /// </summary>
        public static void Free<T>(this List<T> pList, Transform pParent = null) where T : Component
        {
            for (int i = 0; i < pList.Count; i++)
            {
                pList[i].gameObject.SetActive(false);

                if (pParent != null)
                {
                    pList[i].transform.SetParent(pParent);
                }
            }
        }
    }
}
