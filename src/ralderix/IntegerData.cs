/*
 * A persisted int held in memory only as a pair: a seed from ProtectedInteger.seedValue and a
 * stored value derived from it. The int is read back through ProtectedInteger.getValue. Each real
 * change reseeds the pair and marks the data changed. The save string is "seed,stored", not the
 * result of getValue. The default is kept in a ProtectedInteger.
 */
namespace ralderix
{
public class IntegerData : FunData
{
	private int mVirtualValue;

	private int mXorValue;

	private ProtectedInteger mDefaultValue;

	public IntegerData(int pId) : this(pId, 0)
	{
	}

	public IntegerData(int pId, int pDefaultValue) : base(pId)
	{
		mDefaultValue = ProtectedInteger.create().setValue(pDefaultValue);
		
		seedValue(pDefaultValue);
		setDataChanged(false);
	}

	public int getValue()
	{
		return ProtectedInteger.getValue(mVirtualValue, mXorValue);
	}
	
	public IntegerData setValue(int pValue)
	{
		if (getValue() != pValue)
		{
			seedValue(pValue);
			setDataChanged(true);
		}

		return this;
	}

	public IntegerData addValue(int pValue)
	{
		return setValue(getValue() + pValue);
	}

	protected override string getSaveString()
	{
		return string.Format("{0},{1}", mXorValue, mVirtualValue);
	}

	/// <summary>
	/// Expects the "seed,stored" form. Fewer than two parts throws, and loading does not mark the
	/// data changed.
	/// </summary>
	protected override void loadFromString(string pSaveString)
	{
		string[] values = pSaveString.Split(',');

		mXorValue = int.Parse(values[0]);
		mVirtualValue = int.Parse(values[1]);
	}

	public override void resetData()
	{
		setValue(mDefaultValue.getValue());
	}
	
	private void seedValue(int pTrueValue)
	{
		// default value setting
		mXorValue = ProtectedInteger.seedValue();
		mVirtualValue = ProtectedInteger.setValue(pTrueValue, mXorValue);
	}

	public static IntegerData create(int pId)
	{
		return new IntegerData(pId);
    }

	public static IntegerData create(int pId, int pDefaultValue)
	{
		return new IntegerData(pId, pDefaultValue);
    }
}
}
