/*
 * Static logging helpers that format a message and send it to the Unity console as a log, error or
 * warning, while one shared runtime flag allows them.
 */
using System;
using UnityEngine;
using Diagnostics = System.Diagnostics;

namespace ralderix{

	public class RLog{
		private static bool mEnable = true;
		public RLog(){
		}

		public static void setEnable(bool pEnable){
			mEnable = pEnable;
		}



		/// <summary>
		/// Calls are compiled in only where DEBUG or UNITY_EDITOR is defined; elsewhere the call
		/// and its argument expressions are dropped.
		/// </summary>
		[Diagnostics.Conditional("DEBUG")]
		[Diagnostics.Conditional("UNITY_EDITOR")]
		public static void d(string pFormat, params object[] pArgs){
			if (mEnable) {
				Debug.Log (formatContent (pFormat, pArgs));
			}
		}

		[Diagnostics.Conditional("DEBUG")]
		[Diagnostics.Conditional("UNITY_EDITOR")]
		public static void e(string pFormat, params object[] pArgs){
			if (mEnable) {
				Debug.LogError (formatContent (pFormat, pArgs));
			}
		}

		[Diagnostics.Conditional("DEBUG")]
		[Diagnostics.Conditional("UNITY_EDITOR")]
		public static void w(string pFormat, params object[] pArgs){
			if (mEnable) {
				Debug.LogWarning (formatContent (pFormat, pArgs));
			}
		}

		private static string formatContent(string pFormat, params object[] pArgs){
			// A malformed format, such as "{0}" with no arguments, logs the raw format instead of
			// throwing.
			try{
                return string.Format(pFormat, pArgs);
            }catch(System.Exception){
                return pFormat;
            }
		}



	}
}
