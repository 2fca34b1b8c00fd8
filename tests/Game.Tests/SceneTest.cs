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

		/// <summary>
		/// The wave the fight (not in this slice) reached: saved, with the stage change it raises.
		/// </summary>
		protected static void reachWave(int pWave)
		{
			GamePlayGroup play = GameData.getInstance().getGamePlayGroup();
			((ralderix.IntegerData)field(play, "mWave")).setValue(pWave);
			play.save();
			ralderix.RGame.raiseEvent(new StageChangeEvent { currentStage = LogicGeneral.calcStage(pWave) });
		}

		/// <summary>
		/// A tutorial's saved state (1 ready, 2 completed), as the tutorial (not in this slice) keeps it.
		/// </summary>
		protected static void setTutorial(int pId, int pState)
		{
			TutorialGroup tutorials = GameData.getInstance().tutGroup;
			((ralderix.IntArrayString)field(tutorials, "mStates")).setValueAt(pId, pState);
			tutorials.save();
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
