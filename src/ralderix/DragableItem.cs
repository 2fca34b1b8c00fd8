using UnityEngine;

namespace ralderix
{
/// <summary>
/// An item that a Slot&lt;T&gt; can hold. The slot tells it where it sits and whether it is
/// equipped.
/// </summary>
public class DragableItem : MonoBehaviour
{
	private object mCurrentSlot;

	/// <summary>
	/// The Slot&lt;T&gt; holding this item, or null when it is free.
	/// </summary>
	public object getCurrentSlot()
	{
		return mCurrentSlot;
	}

	public void setSlot(object pSlot)
	{
		mCurrentSlot = pSlot;
	}

	/// <summary>
	/// Called when the item enters or leaves a slot; subclasses show their equipped look here.
	/// </summary>
	public virtual void setEquipped(bool pEquipped)
	{
	}
}
}
