/*
 * Runs a single wait of time seconds on a coroutine started through CoroutineUtil. It calls
 * onStart, waits and then calls onDone, unless breakCondition becomes true first, in which case
 * onBreak runs and Kill stops it. The detail loop re-checks the condition every frame and updates
 * progress continuously. The simple loop uses one WaitForSeconds and checks only before and after
 * it, so its progress is only 0 or 1. isWorking is cleared before onDone is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    public class ScheduledWait : IDisposable
    {
        public Action onStart;
        public Action onDone;
        public ConditionalDelegate breakCondition;
        public Action onBreak;

        public float time;
        public float timeOffset;
        public bool needDetail = false;
        public float progress { get; private set; }

        public bool isWorking { get; private set; }

        private Coroutine mCoroutine = null;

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
            isWorking = true;

            if (onStart != null)
            {
                onStart();
            }
            progress = 0f;
            
            // deltaTime is added before the first yield, so the first pass already counts one
            // frame's time. Example: time 1, offset 0 and 0.25 s frames give progress 0.25, 0.5
            // and 0.75, then 1.0 meets the >= test, and the loop exits after three yields.
            float elapsedTime = timeOffset;
            while (true)
            {
                elapsedTime += Time.deltaTime;
                progress = elapsedTime / time;
                // The completion test comes before the break test, so on the final frame a true
                // breakCondition is not seen and onDone runs.
                if (elapsedTime >= time)
                {
                    break;
                }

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
            }
            progress = 1f;

            isWorking = false;

            if (onDone != null)
            {
                onDone();
            }
        }

        IEnumerator IE_RunSimple()
        {
            isWorking = true;

            if (onStart != null)
            {
                onStart();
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

            if (time == 0)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(time);
            }

            if (breakCondition != null && breakCondition())
            {
                if (onBreak != null)
                {
                    onBreak();
                }
                Kill();
                yield break;
            }
            progress = 1;

            isWorking = false;

            if (onDone != null)
            {
                onDone();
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
