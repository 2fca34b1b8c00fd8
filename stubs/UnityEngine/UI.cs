// Stand-in for the Unity engine: UnityEngine.UI components (values only; no layout, drawing or input).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public virtual Material material { get; set; }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
		/// <summary>
		/// Leaves the size unchanged, whereas Unity sets the RectTransform to the sprite's size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	// A press is onClick.Invoke().
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	// Setting value (clamped to 0..1) calls onValueChanged when it changes.
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		float mValue;
		public float value
		{
			get { return mValue; }
			set
			{
				value = Mathf.Clamp01(value);
				if (value == mValue) return;
				mValue = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content, viewport;
		public Scrollbar verticalScrollbar;
		public void StopMovement() { }
	}

	public class Mask : UIBehaviour { }

	public class GridLayoutGroup : UIBehaviour { }

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	// Holds a plain vertex list; the vertex stream is every vertex in order.
	public class VertexHelper
	{
		readonly List<UIVertex> mVerts = new List<UIVertex>();
		public int currentVertCount { get { return mVerts.Count; } }
		public void AddVert(UIVertex v) { mVerts.Add(v); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = mVerts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { mVerts[i] = vertex; }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(mVerts); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Outline : BaseMeshEffect
	{
		public Color effectColor = new Color(0, 0, 0, 0.5f);
		/// <summary>
		/// Adds no vertices, whereas Unity's Outline adds shifted copies of the mesh in
		/// effectColor.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh) { }
	}
}
