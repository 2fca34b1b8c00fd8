/*
 * A persisted string that saves its value as it is and resets to the constructor default.
 */
namespace ralderix
{
public class StringData : FunData
{
	private string mDefaultValue;

	public StringData(int pId) : this(pId, string.Empty)
	{
	}

	private string mValue = string.Empty;

	public StringData(int pId, string pDefaultValue) : base(pId)
	{
		mDefaultValue = pDefaultValue;
		setValue(pDefaultValue);
		setDataChanged(false);
	}

	public string getValue()
	{
		return mValue;
	}
	
	public StringData setValue(string pValue)
	{
		// Ordinal comparison, so case and culture never hide a change; a null current value always
		// counts as changed.
		if (getValue() == null || string.CompareOrdinal(getValue(), pValue) != 0)
		{
			mValue = pValue;

			setDataChanged(true);
		}
		
		return this;
	}

	protected override string getSaveString()
	{
		// A null value writes nothing. An empty value is written, but load skips empty content, so
		// it reads back as no change.
		return getValue();
	}

	protected override void loadFromString(string pSaveString)
	{
		setValue(pSaveString);
	}

	public override void resetData()
	{
		setValue(mDefaultValue);
	}

	public static StringData create(int pId)
	{
		return new StringData(pId);
    }
	
	public static StringData create(int pId, string pDefaultValue)
	{
		return new StringData(pId, pDefaultValue);
    }
}
}
