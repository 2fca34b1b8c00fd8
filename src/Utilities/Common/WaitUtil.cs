using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    /// <summary>
    /// One-shot delayed calls, run through CoroutineUtil.
    /// </summary>
    public static class WaitUtil
    {
        public class CountdownEvent
        {
            public int id;
            public float waitTime;
            public Action<float> doSomething;
            public bool unscaledTime;
        }

        /// <summary>
        /// The latest countdown started under each id; an older one with the same id is dropped.
        /// </summary>
        private static Dictionary<int, CountdownEvent> mPending = new Dictionary<int, CountdownEvent>();

        /// <summary>
        /// Calls doSomething once, waitTime seconds later (unscaled if unscaledTime), with the
        /// overshoot. A pending countdown with the same id is replaced.
        /// </summary>
        public static void Start(CountdownEvent pEvent)
        {
            mPending[pEvent.id] = pEvent;
            CoroutineUtil.StartCoroutine(IE_Countdown(pEvent, true));
        }

        /// <summary>
        /// Like a countdown in scaled time with no id, so it replaces nothing.
        /// </summary>
        public static void Start(float pSeconds, Action<float> pOnDone)
        {
            CoroutineUtil.StartCoroutine(IE_Countdown(new CountdownEvent() { waitTime = pSeconds, doSomething = pOnDone }, false));
        }

        /// <summary>
        /// Runs pAction once, on the first frame pCondition is true (at once if it already is).
        /// </summary>
        public static void Start(Action pAction, ConditionalDelegate pCondition)
        {
            CoroutineUtil.StartCoroutine(IE_WaitUntil(pAction, pCondition));
        }

        private static IEnumerator IE_Countdown(CountdownEvent pEvent, bool pKeyed)
        {
            float wElapsed = 0f;
            while (wElapsed < pEvent.waitTime)
            {
                yield return null;
                wElapsed += pEvent.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            }

            if (pKeyed)
            {
                CountdownEvent wLatest;
                if (!mPending.TryGetValue(pEvent.id, out wLatest) || wLatest != pEvent)
                {
                    yield break;
                }
                // Removed before the call, so the callback can start the same id again.
                mPending.Remove(pEvent.id);
            }

            // A callback of a destroyed component is dropped.
            UnityEngine.Object wOwner = pEvent.doSomething != null ? pEvent.doSomething.Target as UnityEngine.Object : null;
            if (!ReferenceEquals(wOwner, null) && wOwner == null)
            {
                yield break;
            }

            pEvent.doSomething.Raise(wElapsed - pEvent.waitTime);
        }

        private static IEnumerator IE_WaitUntil(Action pAction, ConditionalDelegate pCondition)
        {
            while (!pCondition())
            {
                yield return null;
            }

            pAction.Raise();
        }
    }
}
