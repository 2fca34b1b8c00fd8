/*
 * A persisted float that saves its text form and marks itself changed only when setValue really
 * alters the value. The constructor clears the flag after seeding the default, so a new instance
 * saves nothing until it is modified.
 */
namespace ralderix
{
public class FloatData : FunData
{
	private float mValue;

	private float mDefaultValue;
	
	public FloatData(int pId) : this(pId, 0.0f)
	{
	}

	public FloatData(int pId, float pDefaultValue) : base(pId)
	{
		mDefaultValue = pDefaultValue;
		setValue(pDefaultValue);
		setDataChanged(false);
	}

	public float getValue()
	{
		return mValue;
	}

	public FloatData setValue(float pValue)
	{
		if (mValue != pValue)
		{
			mValue = pValue;
			setDataChanged(true);
		}

		return this;
	}

	public FloatData addValue(float pValue)
	{
		return setValue(getValue() + pValue);
	}

	protected override string getSaveString()
	{
		return "" + getValue();
	}

	protected override void loadFromString(string pSaveString)
	{
		setValue(float.Parse(pSaveString));
	}

	/// <summary>
	/// Goes back to the constructor default, and marks the data changed only if that differs from
	/// the current value.
	/// </summary>
	public override void resetData()
	{
		setValue(mDefaultValue);
	}

	public static FloatData create(int pId)
	{
		return new FloatData(pId);
    }

	public static FloatData create(int pId, float pDefaultValue)
	{
		return new FloatData(pId, pDefaultValue);
    }
}
}
