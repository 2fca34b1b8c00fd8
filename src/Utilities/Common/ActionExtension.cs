/*
 * Null-safe invoke helpers for System.Action and UnityAction delegates that take zero, one or two
 * arguments. Each Raise overload invokes the delegate with its arguments only when it is not null,
 * and otherwise does nothing. This lets callers fire an event field without a null check of their
 * own.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Utilities.Common
{
    public static class ActionExtension
    {
        #region Action Extensions

        public static void Raise(this Action pAction)
        {
            // The test and the call both use the parameter, a copy of the caller's reference, so
            // reassigning the caller's field cannot take effect between them.
            if (pAction != null)
            {
                pAction();
            }
        }

        public static void Raise(this UnityAction pAction)
        {
            if (pAction != null)
            {
                pAction();
            }
        }

        public static void Raise<T>(this Action<T> pAction, T pParam)
        {
            if (pAction != null)
            {
                pAction(pParam);
            }
        }

        public static void Raise<T>(this UnityAction<T> pAction, T pParam)
        {
            if (pAction != null)
            {
                pAction(pParam);
            }
        }

        public static void Raise<T, M>(this Action<T, M> pAction, T pParam1, M pParam2)
        {
            if (pAction != null)
            {
                pAction(pParam1, pParam2);
            }
        }

        public static void Raise<T, M>(this UnityAction<T, M> pAction, T pParam1, M pParam2)
        {
            if (pAction != null)
            {
                pAction(pParam1, pParam2);
            }
        }

        #endregion

    }
}
