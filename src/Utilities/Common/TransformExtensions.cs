/*
 * Extension helpers: Reset returns a Transform to its parent's origin, rotation and scale, and
 * SetX and SetY replace one axis of a RectTransform's anchoredPosition while copying the other.
 */
using UnityEngine;

namespace Utilities.Common
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Local position zero, rotation identity, scale one.
        /// </summary>
        public static void Reset(this Transform pTransform)
        {
            pTransform.localPosition = Vector3.zero;
            pTransform.localRotation = Quaternion.identity;
            pTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Writes anchoredPosition.y and keeps x.
        /// </summary>
        public static void SetY(this RectTransform pRect, float pY)
        {
            // anchoredPosition gives back a Vector2 struct by value, so one axis can only be
            // changed by writing a whole new vector.
            pRect.anchoredPosition = new Vector2(pRect.anchoredPosition.x, pY);
        }

        public static void SetX(this RectTransform pRect, float pX)
        {
            pRect.anchoredPosition = new Vector2(pX, pRect.anchoredPosition.y);
        }
    }
}
