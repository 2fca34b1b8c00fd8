/*
 * A persisted list of ints, saved comma-separated; each element is read back with Int32.Parse,
 * which throws on text that is not an int.
 */
using System;

namespace ralderix
{
public class IntArrayString : ValueArrayString<int>
{
	public IntArrayString(int pId, int pDefaultValue) : base(pId, pDefaultValue)
	{
	}
	
	protected override int parserValue(string pSaveContent)
	{
		return Int32.Parse(pSaveContent);
	}

	public static IntArrayString create(int pId, int pDefaultValue)
	{
		return new IntArrayString(pId, pDefaultValue);
    }
}
}
