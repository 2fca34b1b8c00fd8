// Stand-in for the Unity engine: Time and the frame driver that the host and tests call to run simulated frames.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float time { get { return (float)FrameDriver.sTime; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get { return (float)FrameDriver.sUnscaledTime; } }
		public static float unscaledDeltaTime { get; internal set; }
	}

	public static class FrameDriver
	{
		internal struct Invocation { public MonoBehaviour target; public MethodInfo method; public double due; }

		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<Invocation> sInvokes = new List<Invocation>();
		internal static double sTime, sUnscaledTime;
		internal static int frameCount;

		/// <summary>
		/// Every simulated frame lasts this fixed length, 1/30 s unless changed, whereas Unity
		/// measures each frame's real duration.
		/// </summary>
		public static float frameLength = 1f / 30f;

		// One frame: time advances, then Start, Update, Invoke, coroutines, LateUpdate.
		public static void Step(int frames = 1)
		{
			for (int n = 0; n < frames; n++)
			{
				frameCount++;
				Time.unscaledDeltaTime = frameLength;
				Time.deltaTime = frameLength * Time.timeScale;
				sUnscaledTime += frameLength;
				sTime += Time.deltaTime;

				MonoBehaviour[] all = sBehaviours.ToArray();
				foreach (MonoBehaviour b in all)
					if (b.mOn && !b.mStarted) { b.mStarted = true; b.send("Start"); }
				foreach (MonoBehaviour b in all)
					if (b.mOn && b.mStarted) b.send("Update");
				foreach (Invocation i in sInvokes.ToArray())
				{
					if (i.due > sTime + 1e-6 || !sInvokes.Remove(i)) continue;
					try { i.method.Invoke(i.target, null); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
				foreach (Coroutine c in sCoroutines.ToArray()) c.step();
				foreach (MonoBehaviour b in all)
					if (b.mOn && b.mStarted) b.send("LateUpdate");
			}
		}

		public static void Run(float seconds)
		{
			double end = sUnscaledTime + seconds - 1e-6;
			while (sUnscaledTime < end) Step();
		}

		// An app restart: every object destroyed, time back to 0, PlayerPrefs re-read from its file.
		public static void Reset()
		{
			for (int pass = 0; pass < 5 && sObjects.Count > 0; pass++)
				foreach (GameObject go in sObjects.ToArray())
					if (go.transform.parent == null) Object.Destroy(go);
			sObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sTime = sUnscaledTime = 0;
			frameCount = 0;
			Time.timeScale = 1f;
			Time.deltaTime = Time.unscaledDeltaTime = 0;
			PlayerPrefs.sValues = null;
		}
	}
}
