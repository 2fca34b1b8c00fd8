// Stand-in for the Unity engine: MonoBehaviour (messages by name, coroutines, Invoke), Coroutine, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
		internal bool mAwoken, mStarted, mOn;
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		// The most-derived declaration of a message, whatever its access.
		internal static MethodInfo findMethod(Type type, string name)
		{
			if (sMessages.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length == 0) { m = c; break; }
			return sMessages[(type, name)] = m;
		}

		internal void send(string message)
		{
			MethodInfo m = findMethod(GetType(), message);
			if (m == null) return;
			try { m.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// Awake once the object is first active, then OnEnable/OnDisable as active-and-enabled changes.
		internal void sync()
		{
			bool active = !mDestroyed && gameObject.activeInHierarchy;
			if (active && !mAwoken) { mAwoken = true; send("Awake"); }
			if (!active) StopAllCoroutines();
			bool on = active && mEnabled;
			if (on == mOn) return;
			mOn = on;
			send(on ? "OnEnable" : "OnDisable");
		}

		internal override void destroyComponent()
		{
			mDestroyed = true;
			sync();
			base.destroyComponent();
			FrameDriver.sBehaviours.Remove(this);
			FrameDriver.sInvokes.RemoveAll(i => i.target == this);
			if (mAwoken) send("OnDestroy");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (mDestroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			mCoroutines.Add(c);
			FrameDriver.sCoroutines.Add(c);
			c.step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.finish();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mCoroutines.ToArray()) c.finish();
		}

		public void Invoke(string methodName, float time)
		{
			MethodInfo m = findMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
			FrameDriver.sInvokes.Add(new FrameDriver.Invocation { target = this, method = m, due = FrameDriver.sTime + time });
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour mOwner;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool done;
		double mResumeTime;
		int mWaitFrame = -1;
		Coroutine mWaitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mStack.Push(routine);
		}

		internal void finish()
		{
			done = true;
			mOwner.mCoroutines.Remove(this);
			FrameDriver.sCoroutines.Remove(this);
		}

		// Runs the routine until its next wait that is not over yet.
		internal void step()
		{
			while (!done)
			{
				if (FrameDriver.frameCount <= mWaitFrame || FrameDriver.sTime + 1e-6 < mResumeTime || (mWaitFor != null && !mWaitFor.done)) return;
				mWaitFrame = -1;
				mResumeTime = 0;
				mWaitFor = null;
				IEnumerator top = mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); finish(); return; }
				if (done) return;
				if (!more)
				{
					mStack.Pop();
					if (mStack.Count == 0) finish();
					continue;
				}
				object y = top.Current;
				if (y is WaitForSeconds w) { mResumeTime = FrameDriver.sTime + w.mSeconds; mWaitFrame = FrameDriver.frameCount; }
				else if (y is IEnumerator e) mStack.Push(e);
				else if (y is Coroutine c) mWaitFor = c;
				else mWaitFrame = FrameDriver.frameCount;
			}
		}
	}
}
