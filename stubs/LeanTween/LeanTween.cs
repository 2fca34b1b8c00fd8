// Stand-in for LeanTween: value, moveY and scale tweens run by a hidden MonoBehaviour each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutSine, easeInOutSine }

public class LTDescr
{
	internal int mId;
	internal GameObject mTarget;
	internal float mTime, mElapsed;
	internal Vector3 mFrom, mTo;
	internal Action<Vector3> mApply;
	internal Action<float> mOnUpdate;
	internal Action mOnComplete;
	internal LeanTweenType mEase = LeanTweenType.linear;
	internal bool mIgnoreTimeScale, mPingPong;

	public int id { get { return mId; } }
	public LTDescr setOnUpdate(Action<float> onUpdate) { mOnUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { mOnComplete = onComplete; return this; }
	public LTDescr setEase(LeanTweenType easeType) { mEase = easeType; return this; }
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { mIgnoreTimeScale = useUnScaledTime; return this; }
	public LTDescr setLoopPingPong() { mPingPong = true; return this; }

	static float ease(LeanTweenType e, float t)
	{
		switch (e)
		{
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
			default: return t;
		}
	}

	// Advances by one frame; true once the tween is over.
	internal bool update()
	{
		if (!ReferenceEquals(mTarget, null) && mTarget == null) return true;
		mElapsed += mIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float t = mTime <= 0 ? 1 : Mathf.Min(1, mElapsed / mTime);
		float e = ease(mEase, t);
		Vector3 v = mFrom + (mTo - mFrom) * e;
		if (mApply != null) mApply(v);
		if (mOnUpdate != null) mOnUpdate(v.x);
		if (t < 1) return false;
		if (mPingPong)
		{
			Vector3 f = mFrom; mFrom = mTo; mTo = f;
			mElapsed = 0;
			return false;
		}
		if (mOnComplete != null) mOnComplete();
		return true;
	}
}

public class LeanTween
{
	/// <summary>
	/// This list grows without limit, unlike LeanTween, which holds a fixed number of simultaneous
	/// tweens (400 unless LeanTween.init sets another).
	/// </summary>
	static readonly List<LTDescr> sTweens = new List<LTDescr>();
	static int sNextId;
	static Runner sRunner;

	class Runner : MonoBehaviour
	{
		void Update()
		{
			foreach (LTDescr d in sTweens.ToArray())
			{
				if (!sTweens.Contains(d)) continue;
				bool over;
				try { over = d.update(); }
				catch (Exception e) { Debug.LogException(e); over = true; }
				if (over) sTweens.Remove(d);
			}
		}
	}

	static LTDescr add(GameObject target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
	{
		if (sRunner == null)
		{
			sTweens.Clear();
			var go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			sRunner = go.AddComponent<Runner>();
		}
		var d = new LTDescr { mId = ++sNextId, mTarget = target, mFrom = from, mTo = to, mTime = time, mApply = apply };
		sTweens.Add(d);
		return d;
	}

	public static LTDescr value(float from, float to, float time)
	{
		return add(null, new Vector3(from, 0, 0), new Vector3(to, 0, 0), time, null);
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, new Vector3(t.position.y, 0, 0), new Vector3(to, 0, 0), time, v => { Vector3 p = t.position; p.y = v.x; t.position = p; });
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, t.localScale, to, time, v => t.localScale = v);
	}

	public static void cancel(int uniqueId) { sTweens.RemoveAll(d => d.mId == uniqueId); }

	public static void cancel(GameObject gameObject) { sTweens.RemoveAll(d => ReferenceEquals(d.mTarget, gameObject)); }
}
