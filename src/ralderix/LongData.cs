/*
 * A persisted long held as an int seed and a long stored value derived through ProtectedLong. A
 * new seed is drawn on each real change, which also marks the data changed. The save string is
 * "seed,stored", and loading restores both parts without marking the data changed. resetData goes
 * back to the default kept in a ProtectedLong.
 */
namespace ralderix
{
public class LongData : FunData
{
	private long mVirtualValue;

	private int mXorValue;
	
	private ProtectedLong mDefaultValue;

	public LongData(int pId) : this(pId, 0L)
	{
	}

	public LongData(int pId, long pDefaultValue) : base(pId)
	{
		mDefaultValue = ProtectedLong.create().setValue(pDefaultValue);
		seedValue(pDefaultValue);
		setDataChanged(false);
	}

	public long getValue()
	{
		return ProtectedLong.getValue(mVirtualValue, mXorValue);
	}
	
	public LongData setValue(long pValue)
	{
		if (getValue() != pValue)
		{
			seedValue(pValue);
			setDataChanged(true);
		}

		return this;
	}

	public LongData addValue(long pValue)
	{
		return setValue(getValue() + pValue);
	}

	protected override string getSaveString()
	{
		return string.Format("{0},{1}", mXorValue, mVirtualValue);
	}

	/// <summary>
	/// Expects two comma-separated parts; a missing second part throws.
	/// </summary>
	protected override void loadFromString(string pSaveString)
	{
		string[] values = pSaveString.Split(',');

		mXorValue = int.Parse(values[0]);
		mVirtualValue = long.Parse(values[1]);
	}

	public override void resetData()
	{
		setValue(mDefaultValue.getValue());
	}
	
	private void seedValue(long pTrueValue)
	{
		// The seed comes from ProtectedInteger even for a long value.
		mXorValue = ProtectedInteger.seedValue();
		mVirtualValue = ProtectedLong.setValue(pTrueValue, mXorValue);
	}

	public static LongData create(int pId)
	{
		return new LongData(pId);
    }

	public static LongData create(int pId, long pDefaultValue)
	{
		return new LongData(pId, pDefaultValue);
    }
}
}
