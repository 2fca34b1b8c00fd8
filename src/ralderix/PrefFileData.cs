/*
 * Implements IFileData on PlayerPrefs: each content string is stored under its key, and commit
 * calls PlayerPrefs.Save to write pending changes.
 */
using UnityEngine;

namespace ralderix {
	public class PrefFileData : IFileData{
		private PrefFileData(){
		}

		public void saveContent(string pKey, string pContent){
			PlayerPrefs.SetString (pKey, pContent);
		}

		public string loadContent(string pKey, string pDefaultValue){
			return PlayerPrefs.GetString (pKey, pDefaultValue);
		}


		public void commit(){
			PlayerPrefs.Save ();
		}

		public static PrefFileData create (){
			return new PrefFileData ();
		}
	}
}
