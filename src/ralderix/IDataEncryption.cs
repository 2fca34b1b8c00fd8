namespace ralderix
{
/// <summary>
/// Cipher for saved keys and values. It must be deterministic and give decryptValue(encryptValue(x))
/// == x, the empty string included.
/// </summary>
public interface IDataEncryption
{
	string encryptValue(string pValue);

	string decryptValue(string pValue);
}
}
