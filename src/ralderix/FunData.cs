/*
 * Base for persisted values. Each has an int id, a string key, a changed flag and a DataSaver.
 * save writes getSaveString under the key only when the data is marked changed, a saver is set and
 * the key is non-empty. load reads the key and passes non-empty content to loadFromString. Commit
 * suppression is one static flag shared by all instances.
 */
namespace ralderix
{
public abstract class FunData
{
	private int mId;

	private string mKey;

	private bool mDataChanged;

	private DataSaver mDataSaver;

	/// <summary>
	/// Static, so setCommitEnable on any instance affects every FunData.
	/// </summary>
	protected static bool mEnableCommit = true;

	public FunData(int pId)
	{
		mId = pId;
		mKey = null;
		mDataChanged = false;
		mDataSaver = null;
	}
	
	public int getId()
	{
		return mId;
	}

	public string getKey()
	{
		return mKey;
	}

	public virtual FunData setKey(string pKey)
	{
		mKey = pKey;
		
		return this;
	}

	public bool hasKey()
	{
		return mKey != null && mKey.Length > 0;
	}

	public DataSaver getDataSaver()
	{
		return mDataSaver;
	}
	
	public virtual FunData setDataSaver(DataSaver pDataSaver)
	{
		mDataSaver = pDataSaver;
		
		return this;
	}
	
	public bool isEnableCommit()
	{
		return mEnableCommit;
	}

	public void setCommitEnable(bool pEnable)
	{
		mEnableCommit = pEnable;
	}

	public bool isDataChanged()
	{
		return mDataChanged;
	}

	public virtual FunData setDataChanged(bool pChanged)
	{
		mDataChanged = pChanged;

		return this;
	}

	public virtual void postLoad()
	{
		
	}
	
	public virtual void load()
	{
		DataSaver pref = getDataSaver();
        
		// A missing or blank entry reads as empty and leaves the current value as it is.
		if (pref != null && hasKey())
		{			
			string saveContent = pref.getString(getKey(), string.Empty);

			if (saveContent != null && saveContent.Length > 0)
			{
				loadFromString(saveContent);
			}
		}
	}

	public virtual void save()
	{
		if (isDataChanged())
		{
			DataSaver pref = getDataSaver();

			if (pref != null)
			{
				if (hasKey())
				{
					string value = getSaveString();
						
					// A null save string writes nothing, but the changed flag is still cleared
					// below.
					if (value != null)
					{
						pref.setString(getKey(), getSaveString());

						if (isEnableCommit())
						{
							commit();
						}
					}

					// Without a saver or key the flag stays set, so a later save once both exist
					// still writes.
					setDataChanged(false);
				}
			}
		}
	}
	
	public void commit()
	{
		DataSaver pref = getDataSaver();

		if (pref != null)
		{
			pref.commit();
		}
	}

	public virtual void clearData()
	{
		DataSaver pref = getDataSaver();

		if (pref != null)
		{
			if (hasKey())
			{
				// Clears by storing an empty string, which load then treats as no saved data.
				pref.setString(getKey(), string.Empty);
			}
		}
	}

	protected abstract void loadFromString(string pSaveString);

	protected abstract string getSaveString();

	public abstract void resetData();
}
}
