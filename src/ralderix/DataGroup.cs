/*
 * A FunData made of an ordered list of child data with unique ids, plus an IntegerData child count
 * stored under the group's own key. Setting the key, saver or changed flag on the group passes it
 * on to every child. A child added later inherits the group's saver and gets the key
 * "groupKey.childId". save writes the count and each child with per-item commits switched off,
 * then commits once. load reads the count and then reloads the children already present, without
 * creating any.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ralderix
{
public class DataGroup : FunData
{
	private List<FunData> mChildList;

	private IntegerData mChildCount;

	public DataGroup(int pId) : base(pId)
	{
		mChildCount = IntegerData.create(0);
		mChildList = new List<FunData>();
	}

	#region Get Methods
	
	/// <summary>
	/// Returns null when the index is out of range or the child is not a T.
	/// </summary>
	public T getDataByIndex<T>(int pIndex) where T : FunData
	{
		if (pIndex >= 0 && pIndex < mChildList.Count)
		{
			return mChildList[pIndex] as T;
		}

		return null;
	}

	/// <summary>
	/// Linear scan; ids are unique because insertData rejects duplicates.
	/// </summary>
	public T getDataById<T>(int pId) where T : FunData
	{
		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			if (mChildList[i].getId() == pId)
			{
				return mChildList[i] as T;
			}
		}
		
		return null;
	}

	public List<FunData> getChildDatas()
	{
		return mChildList;
	}

	/// <summary>
	/// Only when the group has a key; otherwise the child's key is left as it is.
	/// </summary>
	public void setChildKey(FunData pData)
	{
		if (hasKey())
		{
			pData.setKey(formatChildKey(pData.getId()));
		}
	}

	/// <summary>
	/// After an insert or delete this equals size(). After load it holds the saved count, whatever
	/// the list currently holds.
	/// </summary>
	public int getLastChildAdded()
	{
		return mChildCount.getValue();
	}
	#endregion
	
	#region Override Methods
	
	/// <summary>
	/// Returning null makes the base save write nothing under the group key, which the child count
	/// shares.
	/// </summary>
	protected override string getSaveString()
	{
		return null;
	}

	protected override void loadFromString(string pSaveString)
	{
		
	}

	public override void load()
	{
		base.load();

		mChildCount.load();
		
		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			mChildList[i].load();
		}
	}

	public override void save()
	{
		// mEnableCommit is static, so switching it off also stops each child and the count from
		// committing on its own during this save.
		bool oldCommitMode = isEnableCommit();
		setCommitEnable(false);

		int cacheSize = mChildList.Count;
		mChildCount.setValue(cacheSize);
		mChildCount.save();

		for (int i = 0; i < cacheSize; i++)
		{
			mChildList[i].save();
		}

		// Last, because clearing the group's own changed flag clears every child's too.
		base.save();

		// A single commit covers the whole tree when committing was on before the save.
		if (oldCommitMode)
		{
			commit();
		}
		
		setCommitEnable(oldCommitMode);
	}

	public override FunData setKey(string pKey)
	{
		base.setKey(pKey);
		
		// The count is stored under the group's own key, which stays free because the group writes
		// no string of its own.
		mChildCount.setKey(pKey);

		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			setChildKey(mChildList[i]);

		}
		
		return this;
	}
	
	public override FunData setDataSaver(DataSaver pDataSaver)
	{
		base.setDataSaver(pDataSaver);
		mChildCount.setDataSaver(pDataSaver);

		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			mChildList[i].setDataSaver(pDataSaver);
		}
		
		return this;
	}

	public override FunData setDataChanged(bool pChanged)
	{
		base.setDataChanged(pChanged);
		mChildCount.setDataChanged(pChanged);

		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			mChildList[i].setDataChanged(pChanged);
		}
		
		return this;
	}

	public override void clearData()
	{
		base.clearData();

		int cacheSize = mChildList.Count;
		// Each child first blanks its stored value, then the list is emptied and the count set to
		// 0.
		for (int i = cacheSize - 1; i >= 0; i--)
		{
			mChildList[i].clearData();
		}

		mChildList.Clear();

		mChildCount.setValue(0);

	}

	/// <summary>
	/// Children are reset to their defaults but kept, and the count is not touched.
	/// </summary>
	public override void resetData()
	{
		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			mChildList[i].resetData();
		}
	}
	
	public override void postLoad()
	{
		base.postLoad();
		
		for (int i = 0, cacheSize = mChildList.Count; i < cacheSize; i++)
		{
			mChildList[i].postLoad();
		}
	}
	
	#endregion

	public T addData<T>(T pData) where T : FunData
	{

		// A negative index makes insertData append.
		return insertData(-1, pData);
	}

	public virtual T insertData<T>(int pIndex, T pData) where T : FunData
	{
		// A duplicate id throws before anything is changed.
		if (containsId(pData.getId()))
		{
			throw new Exception(string.Format("{0}.insertData({1}): id {2} is already used.", GetType().Name, pData.GetType().Name, pData.getId()));
		}
		
		if (pIndex >= 0)
		{
			mChildList.Insert(pIndex, pData);
		}
		else
		{
			mChildList.Add(pData);
		}

		mChildCount.setValue(mChildList.Count);

		// If the group has no key yet, the child's key is filled in later when setKey is called on
		// the group.
		setChildKey(pData);
		pData.setDataSaver(getDataSaver());
		
		return pData;
	}

	public bool containsId(int pId)
	{
		return getDataById<FunData>(pId) != null;
	}

	public int size()
	{
		return mChildList.Count;
	}

	public void deleteDataById(int pId)
	{
		FunData rst = getDataById<FunData>(pId);

		if (rst != null)
		{
			// The stored value is blanked before the child leaves the list. An unknown id does
			// nothing.
			rst.clearData();

			mChildList.Remove(rst);

			mChildCount.setValue(mChildList.Count);
		}
	}

	public void deleteDataByIndex(int pIndex)
	{
		FunData rst = getDataByIndex<FunData>(pIndex);

		if (rst != null)
		{
			// An out-of-range index does nothing.
			rst.clearData();

			mChildList.Remove(rst);

			mChildCount.setValue(mChildList.Count);
		}
	}

	private string formatChildKey(int pChildId)
	{
		// For example, key "inv" and child id 3 give "inv.3".
		return  $"{getKey()}.{pChildId}";
    }

	public static DataGroup create(int pId)
	{
		return new DataGroup(pId);
    }
}

}
