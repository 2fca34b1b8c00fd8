/*
 * A UI slot component that holds at most one draggable item of type T. Pointer enter and exit
 * track hovering, and Update treats a left-button release over the slot as a drop. OnDrop swaps or
 * moves the dragged item in, and equipItem and unEquipItem keep the item's slot, equipped flag and
 * optional change callback in step.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace ralderix{
	using System;
	public class Slot<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler where T : DragableItem {
		private T mCurrentItem;
		private Action<Slot<T>, T, bool> mOnSlotItemChanged;
		private bool isEntered;
		private bool mIntendExit;
		public Slot(){
		}

		public T getCurrentItem(){
			return this.mCurrentItem;
		}

		public void setOnSlotItemChanged(Action<Slot<T>, T, bool> pOnSlotItemChanged){
			this.mOnSlotItemChanged = pOnSlotItemChanged;
		}

		public virtual void OnPointerEnter (PointerEventData eventData) {
			this.isEntered = true;
			this.mIntendExit = false;
		}

		public virtual void OnPointerExit (PointerEventData eventData) {
			this.mIntendExit = true;
		}

		private void Update () {
			// Checked before the exit flag is handled, so a release in the same frame the pointer
			// leaves still counts as a drop.
			if (Input.GetMouseButtonUp(0) && this.isEntered) {
				this.OnDrop ();
				this.isEntered = false;
            }
            if (mIntendExit)
            {
                isEntered = false;
                mIntendExit = false;
            }
		}



		public virtual void OnDrop() {
			T wDraggable = MyDragHandeler<T>.itemBeingDragged;
			if (wDraggable != null && this.mCurrentItem != wDraggable) {
				// Swap: the slot's current item moves to the dragged item's old slot, or, when the
				// dragged item had no slot, is unequipped and handed to MyDragHandeler.freeItem.
				if (this.mCurrentItem != null) {
					object wOldSlot = wDraggable.getCurrentSlot ();

					if (wOldSlot != null) {
						(wOldSlot as Slot<T>).equipItem (this.mCurrentItem);
					} else {
						T wItem = this.mCurrentItem;
						this.unEquipItem ();
						MyDragHandeler<T>.freeItem (wItem);
					}
				} else {
					object wOldSlot = wDraggable.getCurrentSlot ();
					if (wOldSlot != null) {
						(wOldSlot as Slot<T>).unEquipItem ();
					}
				}

				this.equipItem (wDraggable);
			} 
			// Cleared whether or not anything moved.
			MyDragHandeler<T>.itemBeingDragged = null;
		}

		public void equipItem(T pItem){
			if (pItem != null) {
				this.mCurrentItem = pItem;
				this.mCurrentItem.setSlot (this);
				this.mCurrentItem.setEquipped (true);

				Transform wTrans = this.mCurrentItem.transform;
				// Reparented and centred on the slot; unEquipItem does not reparent.
				wTrans.SetParent (this.transform);
				wTrans.localPosition = Vector3.zero;
				if (this.mOnSlotItemChanged != null) {
					this.mOnSlotItemChanged (this, this.mCurrentItem, true);
				}
			}
		}

		public void unEquipItem(){
			if (this.mCurrentItem != null) {
				this.mCurrentItem.setEquipped (false);
				this.mCurrentItem.setSlot (null);
				if (this.mOnSlotItemChanged != null) {
					this.mOnSlotItemChanged (this, this.mCurrentItem, false);
				}
			}
			this.mCurrentItem = null;
		}
	}
}
