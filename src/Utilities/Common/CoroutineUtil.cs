using System.Collections;
using UnityEngine;

namespace Utilities.Common
{
    /// <summary>
    /// Runs coroutines on a hidden, always active object, so they work while the caller is
    /// inactive. The object is made again on first use after it was destroyed.
    /// </summary>
    public static class CoroutineUtil
    {
        private static Runner mRunner;

        public static Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (mRunner == null)
            {
                GameObject wHost = new GameObject("CoroutineUtil");
                Object.DontDestroyOnLoad(wHost);
                mRunner = wHost.AddComponent<Runner>();
            }

            return mRunner.StartCoroutine(pRoutine);
        }

        /// <summary>
        /// May be called from inside the routine itself.
        /// </summary>
        public static void StopCoroutine(Coroutine pRoutine)
        {
            if (mRunner != null && pRoutine != null)
            {
                mRunner.StopCoroutine(pRoutine);
            }
        }

        private class Runner : MonoBehaviour
        {
        }
    }
}
