namespace IdleDefense
{
	/// <summary>
	/// Reads the server's top-level JSON arrays through JsonUtility, which only reads objects.
	/// </summary>
	public static class JsonHelper
	{
		[System.Serializable]
		private class Wrapper<T>
		{
			public T[] items;
		}

		/// <summary>
		/// The array's elements; an empty array (never null) when the text holds no array.
		/// </summary>
		public static T[] getJsonArray<T>(string pJson)
		{
			if (pJson == null || !pJson.TrimStart().StartsWith("["))
			{
				return new T[0];
			}
			var wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>("{\"items\":" + pJson + "}");
			return (wrapper != null && wrapper.items != null) ? wrapper.items : new T[0];
		}
	}
}
