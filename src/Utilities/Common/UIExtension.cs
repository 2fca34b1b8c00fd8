/*
 * Sets the effect color of the Outline on a Text's GameObject, and does nothing when the
 * GameObject has no Outline.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.Common
{
    public static class UIExtension
    {

        public static void SetOutlineColor(this Text pText, Color pColor)
        {
            Outline lOutline = pText.GetComponent<Outline>();
            if (lOutline != null)
            {
                lOutline.effectColor = pColor;
            }
        }

    }
}
