namespace ralderix
{
/// <summary>
/// Storage of whole text contents by key. loadContent never returns null.
/// </summary>
public interface IFileData
{
	void saveContent(string pKey, string pContent);

	string loadContent(string pKey, string pDefaultValue);

	void commit();
}
}
