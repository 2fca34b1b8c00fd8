using UnityEngine;

namespace ralderix
{
/// <summary>
/// The free area of items of type T, such as an inventory. A drag start sets itemBeingDragged;
/// a Slot&lt;T&gt; reads it on the drop and clears it.
/// </summary>
public class MyDragHandeler<T> : MonoBehaviour where T : DragableItem
{
	public static T itemBeingDragged;

	private static MyDragHandeler<T> mFreeArea;

	private void Awake()
	{
		mFreeArea = this;
	}

	/// <summary>
	/// Puts an item pushed out of a slot back under the free area. Without a live free area the
	/// item stays where it is.
	/// </summary>
	public static void freeItem(T pItem)
	{
		if (mFreeArea != null)
		{
			pItem.transform.SetParent(mFreeArea.transform);
		}
	}
}
}
