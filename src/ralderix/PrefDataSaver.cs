/*
 * Implements DataSaver by reading and writing each key directly in PlayerPrefs, with commit
 * calling PlayerPrefs.Save; the second create also installs an IDataEncryption through the base
 * class.
 */
using UnityEngine;

namespace ralderix{
	public class PrefDataSaver : DataSaver {
		private PrefDataSaver(){
		}

		protected override void setStringValue(string pKey, string pContent){
			PlayerPrefs.SetString (pKey, pContent);
		}

		protected override string getStringValue(string pKey, string pDefaultValue){
			return PlayerPrefs.GetString (pKey, pDefaultValue);
		}

		public override void commit(){
			PlayerPrefs.Save ();
		}

		public static PrefDataSaver create(){
			return new PrefDataSaver ();
		}

		public static PrefDataSaver create(IDataEncryption pEncryption){
			PrefDataSaver wSaver = create ();
			wSaver.setDataEncryption (pEncryption);
			return wSaver;
		}
	}
}
