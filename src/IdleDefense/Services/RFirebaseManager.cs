using Firebase.Analytics;

namespace IdleDefense
{
	/// <summary>
	/// Analytics events over Firebase. pAlsoFabric sends the same event to Fabric Answers as well
	/// (FabricManager decides whether Fabric is on).
	/// </summary>
	public static class RFirebaseManager
	{
		public static void LogEvent(string pName)
		{
			FirebaseAnalytics.LogEvent(pName);
		}

		/// <summary>
		/// Every caller passes (false, true); what the two flags select is not known, so the event
		/// is always logged.
		/// </summary>
		public static void LogEvent(string pName, bool pFlag1, bool pFlag2)
		{
			FirebaseAnalytics.LogEvent(pName);
		}

		public static void LogEvent(string pName, string pKey, int pValue, bool pAlsoFabric)
		{
			LogEvent(pName, pKey, pValue.ToString(), pAlsoFabric);
		}

		public static void LogEvent(string pName, string pKey, string pValue, bool pAlsoFabric)
		{
			FirebaseAnalytics.LogEvent(pName, new Parameter(pKey, pValue));
			if (pAlsoFabric)
				FabricManager.LogEvent(pName, pKey, pValue, false);
		}

		public static void LogEvent(string pName, bool pAlsoFabric, Parameter[] pParams)
		{
			FirebaseAnalytics.LogEvent(pName, pParams);
			if (pAlsoFabric)
				FabricManager.LogEvent(pName, null, null, false);
		}
	}
}
