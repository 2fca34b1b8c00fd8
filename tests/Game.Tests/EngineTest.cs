using System;
using System.IO;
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

		public virtual void Dispose()
		{
			FrameDriver.Reset();
			File.Delete(mPrefsFile);
		}
	}
}
