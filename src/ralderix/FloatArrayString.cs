/*
 * A persisted list of floats, saved comma-separated; each element is read back with float.Parse.
 */
namespace ralderix
{
public class FloatArrayString : ValueArrayString<float>
{
	public FloatArrayString(int pId, float pDefaultValue) : base(pId, pDefaultValue)
	{
	}
	
	protected override float parserValue(string pSaveContent)
	{
		return float.Parse(pSaveContent);
	}

	public static FloatArrayString create(int pId, float pDefaultValue)
	{
		return new FloatArrayString(pId, pDefaultValue);
    }
}
}
