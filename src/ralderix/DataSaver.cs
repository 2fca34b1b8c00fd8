/*
 * An abstract string store that passes keys and values through an optional IDataEncryption before
 * handing them to a subclass's raw storage. Subclasses supply setStringValue, getStringValue and
 * commit.
 */
namespace ralderix
{
public abstract class DataSaver
{
	private IDataEncryption mDataEncryption;

	protected DataSaver()
	{
	}

	public DataSaver setDataEncryption(IDataEncryption pDataEncryption)
	{
		mDataEncryption = pDataEncryption;
		return this;
	}

	public IDataEncryption getDataEncryption()
	{
		return mDataEncryption;
	}

	public void setString(string pKey, string pContent)
	{
		setStringValue(encrypt(pKey), encrypt(pContent));
	}

	public string getString(string pKey, string pDefaultValue)
	{
		// The default is encrypted too. On a missing key, decrypt then gets the encrypted default
		// and returns it, provided decryptValue reverses encryptValue.
		return decrypt(getStringValue(encrypt(pKey), encrypt(pDefaultValue)));
	}

	/// <summary>
	/// With no encrypter set, keys and values pass through unchanged.
	/// </summary>
	private string encrypt(string pValue)
	{
		IDataEncryption encrypter = getDataEncryption();

		if (encrypter != null)
		{
			return encrypter.encryptValue(pValue);
		}

		return pValue;
	}

	private string decrypt(string pValue)
	{
		IDataEncryption encrypter = getDataEncryption();
		
		if (encrypter != null)
		{
			return encrypter.decryptValue(pValue);
		}

		return pValue;
	}

	protected abstract void setStringValue(string pKey, string pContent);

	protected abstract string getStringValue(string pKey, string pDefaultValue);

	public abstract void commit();
}

}
