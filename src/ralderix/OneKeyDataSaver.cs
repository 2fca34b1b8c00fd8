/*
 * Keeps every key/value pair in one in-memory list and stores the whole list as a single string
 * under one root key of an IFileData. The constructor loads that string at once, in either an
 * older JSON layout or a "key,value,key,value" comma layout. setStringValue edits the list and
 * marks it changed; commit writes it back in the comma layout and then commits the file handle.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Text;
namespace ralderix {

	public class OneKeyDataSaver : DataSaver{
		private ListSaveKey mDataList;
		private IFileData mFileHandle;
		private string mRootKey;
		/// <summary>
		/// Set only by setStringValue; clearData does not set it, so commit writes nothing until a
		/// value is stored.
		/// </summary>
		private bool mDataChanged;
		private bool mNeedCompactData;
		private DataGroup mRootGroup;

		private OneKeyDataSaver(string pRootKey, IFileData pFileHandle){
			this.mFileHandle = pFileHandle;
			this.mRootKey = pRootKey;
			this.mDataChanged = false;
			this.loadContent(this.mRootKey);
		}

		public string getFullDataContent(){
			return this.mFileHandle.loadContent(this.mRootKey, string.Empty);
		}


		public void setRootData(DataGroup pGroup){
			this.mRootGroup = pGroup;
		}

		protected  override void setStringValue (string pKey, string pContent){
			this.mDataChanged = true;
			this.mDataList.setString (pKey, pContent);
		}

		protected override string getStringValue (string pKey, string pDefaultValue){
			return this.mDataList.getString (pKey, pDefaultValue);
		}

		public override void commit(){
			if (this.mDataChanged) {
				this.saveContent ();
				this.mFileHandle.commit ();
				this.mDataChanged = false;
			}
		}

		private void saveContent(){
			// Runs once after a JSON-layout load and only when a root group is set; otherwise the
			// loaded list is written unchanged in the comma layout.
			if (this.mRootGroup != null && this.mNeedCompactData) {
				//rebuild things
				this.mNeedCompactData = false;
				this.mRootGroup.setDataChanged(true);
				// Replaced before the root group saves, so no entry of the loaded list is carried
				// into the rebuilt one.
				this.mDataList = new ListSaveKey ();
				this.mRootGroup.save ();
			}
			string content = this.mDataList.formatContent ();
			this.saveTextContent (content);
		}

		private void loadContent(string pRootKey){
			string content = this.getFullDataContent ();
			if (content.Length > 0) {
				// Content starting with {"data" is taken as the JSON form of ListSaveKey; anything
				// else is parsed as commas.
				if (content.StartsWith ("{\"data\"")) {
					//Old Version
					this.mNeedCompactData = true;
					this.mDataList = JsonUtility.FromJson<ListSaveKey> (content);
				}else {
					//New Version
					this.mDataList = parseCommaContent (content);
				}
			} else {
				this.mDataList = new ListSaveKey ();
			}
		}

		/// <summary>
		/// Pairs neighbouring comma-split items, so keys and values must not contain commas.
		/// "a,1,b,2" gives (a,1),(b,2); "a,1,b," splits into four items and gives (a,1),(b,""); an
		/// odd last item, as in "a,1,b", is dropped.
		/// </summary>
		private static ListSaveKey parseCommaContent(string pContent){
			ListSaveKey vDataList = new ListSaveKey ();
			string[] vList = pContent.Split(new char[]{','});
			for (int i = 0, size = vList.Length; i < size; i += 2) {
				int beginKeyIndex = i;
				int beginValueIndex = i + 1;
				if(beginKeyIndex < size && beginValueIndex < size){
					SaveKey wData = new SaveKey ().init (vList[beginKeyIndex], vList[beginValueIndex]);
					vDataList.data.Add (wData);
				}
			}
			return vDataList;
		}

		public void clearData(){
			this.mDataList.clearAll ();
		}

		public static OneKeyDataSaver create(string pRootKey, IFileData pFileHandle){
			return new OneKeyDataSaver (pRootKey, pFileHandle);
		}

		public void saveTextContent(string pJsonData){
			this.mFileHandle.saveContent (this.mRootKey, pJsonData);
		}

		public void loadTextContent(){
			this.loadContent (this.mRootKey);
		}



		public string getUncryptFullDataContent(IDataEncryption pEnc){
			string content = this.getFullDataContent ();
			if (content.Length > 0) {
				// Reads the stored content in either layout, as loadContent does, decrypts each key
				// and value, and joins them as "key,value," with a comma after every pair.
				ListSaveKey wData = content.StartsWith ("{\"data\"") ? JsonUtility.FromJson<ListSaveKey> (content) : parseCommaContent (content);
				for(int i = 0, size = wData.data.Count; i < size; i++){
					wData.data [i].a = pEnc.decryptValue (wData.data [i].a);
					wData.data [i].b = pEnc.decryptValue (wData.data [i].b);
				}
				StringBuilder vBuilder = new StringBuilder ();
				for(int i = 0, size = wData.data.Count; i < size; i++){
					vBuilder.Append (wData.data [i].a);
					vBuilder.Append (",");
					vBuilder.Append (wData.data [i].b);
					// Unlike formatContent this leaves a trailing comma; parseCommaContent would
					// drop the resulting empty last item.
					vBuilder.Append (",");
				}
				return vBuilder.ToString ();
			} else {
				return string.Empty;
			}
		}
	}
	[System.Serializable]
	class ListSaveKey{
		public List<SaveKey> data;
		
		public ListSaveKey(){
			this.data = new List<SaveKey> ();
		}


		/// <summary>
		/// Updates the first entry with the key, else appends, so keys set here stay unique.
		/// </summary>
		public void setString(string pKey, string pContent){
			for (int i = 0, size = this.data.Count; i < size; i++) {
				SaveKey aData = this.data [i];
				if (aData.isSameKey(pKey)) {
					aData.setValue (pContent);
					return;
				}
			}
			this.data.Add (new SaveKey().init(pKey, pContent));
		}

		/// <summary>
		/// Returns the first match, so a key loaded twice is read from its earliest entry.
		/// </summary>
		public string getString(string pKey, string pDefaultValue){
			for (int i = 0, size = this.data.Count; i < size; i++) {
				SaveKey aData = this.data [i];
				if (aData.isSameKey(pKey)) {
					return aData.getValue ();
				}
			}
			return pDefaultValue;
		}

		public void clearAll(){
			this.data.Clear ();
		}

		/// <summary>
		/// No comma after the last pair; an empty list gives an empty string, which loads back as a
		/// fresh list.
		/// </summary>
		public string formatContent(){
			StringBuilder vBuilder = new StringBuilder ();
			for (int i = 0, size = this.data.Count; i < size; i++) {
				SaveKey aData = this.data [i];
				vBuilder.Append (aData.getKey());
				vBuilder.Append (",");
				vBuilder.Append (aData.getValue());
				if (i < size - 1) {
					vBuilder.Append (",");
				}
			}
			return vBuilder.ToString ();
		}
    }
	[System.Serializable]
	class SaveKey{
		/// <summary>
		/// The key; b is its value. These are also the JSON field names.
		/// </summary>
		public string a;
		public string b;

		public SaveKey(){

		}

		public SaveKey init(string pKey, string pValue){
			this.a = pKey;
			this.b = pValue;
			return this;
		}

		public bool isSameKey(string pKey){
			return this.getKey () == pKey;
		}

		public string getKey(){
			return this.a;
		}

		public string getValue(){
			return this.b;
		}

		public void setValue(string pValue){
			this.b = pValue;
		}

	}
}
