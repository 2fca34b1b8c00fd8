/*
 * A generic persisted list, saved as its elements joined by commas and rebuilt with the subclass's
 * parserValue. Reads out of range return the default value, and writes past the end pad with it.
 * Every mutator marks the data changed; loading does not. Elements are written with
 * StringBuilder.Append, so their text must parse back and must not contain commas.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ralderix
{
public abstract class ValueArrayString<T> : FunData
{
	private List<T> mValueList;
	
	private T mDefaultValue;

	public ValueArrayString(int pId, T pDefaultValue) : base(pId)
	{
		mValueList = new List<T>();
		mDefaultValue = pDefaultValue;
	}

	public int getIndexOf(T pValue)
	{
		return mValueList.IndexOf(pValue);
	}

	public T getValueAt(int idx)
	{
		if (idx >= 0 && idx < mValueList.Count)
		{
			return mValueList[idx];
		}

		// An out-of-range read returns the default without growing the list.
		return mDefaultValue;
	}

	public bool setValueAt(int idx, T pValue)
	{
		if (idx >= 0)
		{
			if (idx < mValueList.Count)
			{
				mValueList[idx] = pValue;
			}
			else
			{
				// For example, with 2 elements, setValueAt(5, x) adds defaults at 2, 3 and 4, then
				// x at 5.
				for (int i = mValueList.Count; i < idx; i++)
				{
					mValueList.Add(mDefaultValue);
				}

				mValueList.Add(pValue);
			}

			setDataChanged(true);
			return true;
		}

		return false;
	}
	
	public ValueArrayString<T> addValue(T pValue)
	{
		mValueList.Add(pValue);

		setDataChanged(true);

		return this;
	}
	
	public ValueArrayString<T> clearValue()
	{
		mValueList.Clear();

		setDataChanged(true);

		return this;
	}
	
	public bool containValue(T value)
	{
		return mValueList.Contains(value);
	}
	
	public int getTotalValues()
	{
		return mValueList.Count;
	}

	protected override string getSaveString()
	{
		if (mValueList != null)
		{
			int cacheSize = mValueList.Count;
	
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < cacheSize; i++)
			{
				builder.Append(mValueList[i]);
				if (i < cacheSize - 1)
				{
					builder.Append(",");
				}
			}
	
			// An empty list gives "", which load skips, so the in-memory list is kept as it is.
			return builder.ToString();
		}
		
		return null;
	}

	protected abstract T parserValue(string pSaveContent);

	protected override void loadFromString(string pSaveString)
	{
		if (pSaveString != null && pSaveString.Length > 0)
		{
			string[] values = pSaveString.Split(',');
	
			// Cleared first so loading replaces the list instead of appending to it.
			mValueList.Clear();
			for (int i = 0; i < values.Length; i++)
			{
				mValueList.Add(parserValue(values[i]));
			}
		}
	}

	public override void resetData()
	{
		// Reset empties the list rather than filling it with defaults.
		mValueList.Clear();
		setDataChanged(true);
	}

	public override void clearData()
	{
		// The base call then stores an empty string under the key.
		clearValue();
		
		base.clearData();
	}

	public List<T> listValues()
	{
		// The live list is returned; edits made through it do not set the changed flag.
		return mValueList;
	}

	public void copy(ValueArrayString<T> pValue)
	{
		clearValue();

		List<T> array = pValue.listValues();

		for (int i = 0; i < array.Count; i++)
		{
			mValueList.Add(array[i]);
		}

		setDataChanged(true);
	}
}
}
