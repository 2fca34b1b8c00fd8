using System.Reflection;
using Host;
using IdleDefense;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Base of the UI tests: the scene the host builds, started by its first frame.
	/// </summary>
	public abstract class SceneTest : EngineTest
	{
		protected GameObject mScene;

		protected SceneTest()
		{
			start();
		}

		/// <summary>
		/// An app restart, then the scene is built and started again over the saved state.
		/// </summary>
		protected void restartScene()
		{
			restart();
			start();
		}

		protected GameObject find(string path)
		{
			return Commands.find(mScene, path);
		}

		protected bool click(string path)
		{
			return Commands.click(mScene, path);
		}

		protected void wait(float seconds)
		{
			FrameDriver.Run(seconds);
		}

		void start()
		{
			// A new process has not asked the server for its time yet.
			typeof(RServer).GetField("mStartSeverTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(RServer).GetField("mCheckingDate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			mScene = SceneBuilder.build();
			FrameDriver.Step();
		}
	}
}
