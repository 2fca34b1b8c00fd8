// Stand-in for the Unity engine: GameObject (components, activation with OnEnable/OnDisable down the tree).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		readonly Transform mTransform;

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, whereas in Unity only UI objects have one
			// and others get a plain Transform.
			mTransform = new RectTransform();
			mTransform.gameObject = this;
			mComponents.Add(mTransform);
			FrameDriver.sObjects.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return mActiveSelf && !mDestroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value || mDestroyed) return;
			mActiveSelf = value;
			syncTree(this);
		}

		// Brings every behaviour under go in line with its active/enabled state (Awake, OnEnable, OnDisable).
		internal static void syncTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb) mb.sync();
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				syncTree(child.gameObject);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return mTransform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb)
			{
				FrameDriver.sBehaviours.Add(mb);
				mb.sync();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
				if (c is T t) return t;
			return default(T);
		}

		// Like Unity: this object first, then its active children depth first; nothing on inactive objects.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform child in mTransform.mChildren)
			{
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null) return t;
			}
			return default(T);
		}

		internal void destroyTree(bool detach)
		{
			foreach (Transform child in mTransform.mChildren.ToArray())
				child.gameObject.destroyTree(false);
			mDestroyed = true;
			foreach (Component c in mComponents.ToArray())
				c.destroyComponent();
			if (detach && mTransform.parent != null) mTransform.parent.mChildren.Remove(mTransform);
			FrameDriver.sObjects.Remove(this);
		}
	}
}
