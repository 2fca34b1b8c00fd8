/*
 * Recycles objects of type T between a cache list and an alive list. obtain reuses the most
 * recently cached item or asks the factory for a new one, and free or freeAll move items back to
 * the cache; optional listeners run after each move.
 */
using System.Collections.Generic;

namespace ralderix{
	public class Pool<T> {
		public delegate T CreateNewObject(Pool<T> pPool);
		private List<T> mCacheList;
		private List<T> mAliveList;
		private CreateNewObject mNewObject;
		private System.Action<Pool<T>, T> mOnObtain;
		private System.Action<Pool<T>, T> mOnFree;
		public Pool(CreateNewObject pNewObject){
			this.mCacheList = new List<T> ();
			this.mAliveList = new List<T> ();
			this.mNewObject = pNewObject;
		}

		public List<T> getAlives(){
			return this.mAliveList;
		}

		public List<T> getCache(){
			return this.mCacheList;
		}
		public Pool<T> setOnObtainListener(System.Action<Pool<T>, T> pOnObtain){
			this.mOnObtain = pOnObtain;
			return this;
		}

		public Pool<T> setOnFreeListener(System.Action<Pool<T>, T> pOnFree){
			this.mOnFree = pOnFree;
			return this;
		}
		public int getCacheTotal(){
			return this.mCacheList.Count;
		}
		public T obtain(){
			T wItem;
			if (this.mCacheList.Count > 0) {
				int wIndex = this.mCacheList.Count - 1;
				wItem = this.mCacheList[wIndex];
				this.mCacheList.RemoveAt (wIndex);
			} else {
				wItem = this.mNewObject (this);
			}
			this.mAliveList.Add (wItem);
			if (this.mOnObtain != null) {
				this.mOnObtain (this, wItem);
			}
			return wItem;
		}

		/// <summary>
		/// Only an item currently in the alive list is cached; anything else returns false with no
		/// listener call.
		/// </summary>
		public bool free(T pItem){
			if (this.mAliveList.Remove (pItem)) {
				this.mCacheList.Add (pItem);
				if (this.mOnFree != null) {
					this.mOnFree (this, pItem);
				}
				return true;
			} else {
				return false;
			}
		}

		public void freeAll(){
			int wSize = this.mAliveList.Count;
			if (wSize > 0) {
				T wItem;
				// Walks from the end, so alive [A,B,C] is cached as C,B,A and the next obtain
				// returns A.
				for (int i = wSize - 1; i >= 0; i--) {
					wItem = this.mAliveList [i];
					this.mCacheList.Add (wItem);
					if (this.mOnFree != null) {
						this.mOnFree (this, wItem);
					}
				}
				this.mAliveList.Clear ();
			}
		}

		/// <summary>
		/// Ensures at least pQuantity cached items; freeAll here also returns every item already
		/// alive, and both listeners fire for each.
		/// </summary>
		public Pool<T> createCache(int pQuantity){
			for (int i = 0; i < pQuantity; i++) {
				this.obtain ();
			}
			this.freeAll ();
			return this;
		}


		public static Pool<T> create(CreateNewObject pNewObject){
			return new Pool<T> (pNewObject);
		}
	}
}
