/*
 * Shows one group of transforms and hides another from a single boolean through
 * UIHelper.setVisible. Each entry of onTransforms gets pIsOn and each entry of offTransforms gets
 * its negation. A null array is skipped.
 */
using UnityEngine;

namespace ralderix
{
    public class ToggleTransform : MonoBehaviour
    {
        public Transform[] onTransforms;
        public Transform[] offTransforms;

        public void onValueChanged(bool pIsOn)
        {
            if (onTransforms != null)
            {
                for (int i = 0; i < onTransforms.Length; i++)
                {
                    UIHelper.setVisible(onTransforms[i], pIsOn);
                }
            }

            if (offTransforms != null)
            {
                for (int i = 0; i < offTransforms.Length; i++)
                {
                    UIHelper.setVisible(offTransforms[i], !pIsOn);
                }
            }
        }

    }
}
