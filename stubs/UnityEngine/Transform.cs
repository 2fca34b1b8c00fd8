// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and plain values; positions add up parents' offsets only, no layout).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		Transform mParent;
		internal Vector3 mLocalPosition;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.position + mLocalPosition; }
			set { mLocalPosition = mParent == null ? value : value - mParent.position; }
		}
		/// <summary>
		/// Unlike Unity, where eulerAngles is the world rotation, this stub reads and writes the
		/// local rotation.
		/// </summary>
		public Vector3 eulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			attach(p);
			if (worldPositionStays) position = world;
			GameObject.syncTree(gameObject);
		}

		internal void attach(Transform p)
		{
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
		}

		internal virtual void copyTo(Transform t)
		{
			t.mLocalPosition = mLocalPosition;
			t.localRotation = localRotation;
			t.localScale = localScale;
		}

		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetSiblingIndex(int index)
		{
			// A transform without a parent stays where it is, whereas Unity reorders it among the
			// scene's root objects.
			if (mParent == null) return;
			List<Transform> list = mParent.mChildren;
			list.Remove(this);
			list.Insert(Mathf.Max(0, Mathf.Min(index, list.Count)), this);
		}
	}

	// anchoredPosition is the local position; rect is centred and sized by sizeDelta.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		internal override void copyTo(Transform t)
		{
			base.copyTo(t);
			((RectTransform)t).sizeDelta = sizeDelta;
		}
	}
}
