/*
 * A persisted list of longs, saved comma-separated; each element is read back with long.Parse.
 */
namespace ralderix
{
public class LongArrayString : ValueArrayString<long>
{
	public LongArrayString(int pId, long pDefaultValue) : base(pId, pDefaultValue)
	{
	}
	
	protected override long parserValue(string pSaveContent)
	{
		return long.Parse(pSaveContent);
	}

	public static LongArrayString create(int pId, long pDefaultValue)
	{
		return new LongArrayString(pId, pDefaultValue);
    }
}
}
