/*
 * Repeats a timed cycle on a coroutine started through CoroutineUtil until a break condition holds
 * or Kill is called. Each cycle calls onFirstUpdate, waits interval seconds and then calls
 * onLateUpdate, while progress goes from 0 to 1 across the wait. The detail loop checks
 * breakCondition every frame and updates progress continuously. The simple loop checks it only
 * before and after one WaitForSeconds. A break calls onBreak and then Kill, which stops the
 * coroutine and clears isWorking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    public class ScheduledUpdate : IDisposable
    {

        public Action onFirstUpdate;
        public Action onLateUpdate;
        public ConditionalDelegate breakCondition;
        public Action onBreak;
        public float interval;
        public bool needDetail = false;
        /// <summary>
        /// Seconds already counted at the start of every detailed cycle, so a positive offset
        /// shortens each cycle by that amount.
        /// </summary>
        public float timeOffset = 0f;
        public float progress { get; private set; }

        public bool isWorking { get; private set; }

        private Coroutine mCoroutine = null;

        /// <summary>
        /// needDetail is read only here, so changing it after Run does not switch loops.
        /// </summary>
        public void Run()
        {
            if (needDetail)
            {
                mCoroutine = CoroutineUtil.StartCoroutine(IE_RunDetail());
            }
            else
            {
                mCoroutine = CoroutineUtil.StartCoroutine(IE_RunSimple());
            }
        }

        IEnumerator IE_RunDetail()
        {
            while (true)
            {
                isWorking = true;

                if (onFirstUpdate != null)
                {
                    onFirstUpdate();
                }
                progress = 0f;

                // Example: interval 2, timeOffset 0.5 and 0.5 s frames give progress 0.5, 0.75 and
                // 1.0. Elapsed then reaches 2.5 and passes the strict test, so the cycle ends
                // after four frames.
                float elapsedTime = timeOffset;
                while (interval > 0f)
                {
                    if (breakCondition != null && breakCondition())
                    {
                        if (onBreak != null)
                        {
                            onBreak();
                        }
                        Kill();
                        yield break;
                    }

                    yield return null;
                    elapsedTime += Time.deltaTime;
                    progress = elapsedTime / interval;

                    if (elapsedTime > interval) break;
                }
                // A zero interval skips the timing loop, and this one-frame wait keeps the outer
                // loop from cycling again within the same frame.
                if (interval == 0)
                {
                    yield return null;
                }
                progress = 1f;

                if (onLateUpdate != null)
                {
                    onLateUpdate();
                }
            }
        }

        IEnumerator IE_RunSimple()
        {
            while (true)
            {
                isWorking = true;

                if (onFirstUpdate != null)
                {
                    onFirstUpdate();
                }
                progress = 0f;

                if (breakCondition != null && breakCondition())
                {
                    if (onBreak != null)
                    {
                        onBreak();
                    }
                    Kill();
                    yield break;
                }

                if (interval == 0)
                {
                    yield return null;
                }
                else
                {
                    yield return new WaitForSeconds(interval);
                }
                
                progress = 1;

                // The condition is checked again after the wait, so a condition that became true
                // during it ends the loop before onLateUpdate runs.
                if (breakCondition != null && breakCondition())
                {
                    if (onBreak != null)
                    {
                        onBreak();
                    }
                    Kill();
                    yield break;
                }

                if (onLateUpdate != null)
                {
                    onLateUpdate();
                }
            }
        }

        public void Kill()
        {
            if (mCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mCoroutine);
            }
            isWorking = false;
        }

        public void Dispose()
        {
            Kill();
        }
    }
}
