// Stand-in for the Unity engine: Object (fake null once destroyed, Destroy, Instantiate copying serialized fields), Component, Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		readonly int mId = ++sNextId;
		internal bool mDestroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() { return mId; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull(a), bn = isNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return mId; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Does nothing here, unlike Unity, which keeps the object alive through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>
		/// Destruction happens at once here, whereas Unity defers it to the end of the current
		/// frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (isNull(obj)) return;
			if (obj is GameObject go) go.destroyTree(true);
			else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
			else if (obj is Component c) c.destroyComponent();
			else obj.mDestroyed = true;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			GameObject src = original is GameObject g ? g : ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = cloneObject(src, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) copyFields(c, (Component)pair.Value, map);
			clone.name = src.name + "(Clone)";
			clone.transform.SetParent(parent, false);
			if (worldPositionStays) clone.transform.position = src.transform.position;
			return (T)map[original];
		}

		static GameObject cloneObject(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			go.mActiveSelf = src.mActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			src.transform.copyTo(go.transform);
			foreach (Component c in src.mComponents)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.mComponents.Add(copy);
				if (copy is MonoBehaviour mb) FrameDriver.sBehaviours.Add(mb);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.mChildren)
				cloneObject(child.gameObject, map).transform.attach(go.transform);
			return go;
		}

		static void copyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).mEnabled = b.mEnabled;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
						f.SetValue(dst, remap(f.GetValue(src), map));
		}

		static object remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is UnityEventBase) return Activator.CreateInstance(v.GetType());
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(remap(a.GetValue(i), map), i);
				return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(remap(e, map));
				return nl;
			}
			return v;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		internal virtual void destroyComponent()
		{
			mDestroyed = true;
			gameObject.mComponents.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set { if (mEnabled != value) { mEnabled = value; if (this is MonoBehaviour mb) mb.sync(); } }
		}
	}
}
