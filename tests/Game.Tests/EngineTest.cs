using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of every test: a fresh engine (no objects, time at zero) over its own PlayerPrefs file.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string mPrefsFile;

		protected EngineTest()
		{
			mPrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs");
			// An empty save file, as a new player may have made, holds no values yet.
			File.WriteAllText(mPrefsFile, "");
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", mPrefsFile);
			FrameDriver.Reset();
		}

		/// <summary>
		/// What a restart does: every object is gone and PlayerPrefs reads its file again.
		/// </summary>
		protected void restart()
		{
			FrameDriver.Reset();
		}

		/// <summary>
		/// Steps frames, each with a moment of real time for the server stand-in, until pDone.
		/// </summary>
		protected static void stepUntil(Func<bool> pDone, int pFrames = 300)
		{
			for (int i = 0; i < pFrames && !pDone(); i++)
			{
				FrameDriver.Step();
				System.Threading.Thread.Sleep(2);
			}
			Assert.True(pDone(), "no answer from the server");
		}

		/// <summary>
		/// A private field, for state that only code outside this slice (the fight, the tutorial) sets.
		/// </summary>
		internal static object field(object pTarget, string pName)
		{
			return pTarget.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pTarget);
		}

		internal static void set(object pTarget, string pField, object pValue)
		{
			pTarget.GetType().GetField(pField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pTarget, pValue);
		}

		public virtual void Dispose()
		{
			FrameDriver.Reset();
			File.Delete(mPrefsFile);
		}
	}
}
