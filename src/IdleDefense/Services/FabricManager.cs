using System.Collections.Generic;
using Fabric.Answers;

namespace IdleDefense
{
	/// <summary>
	/// Custom events over Fabric Answers, sent only while the remote config enables them.
	/// pAlsoFirebase logs the same event to Firebase too.
	/// </summary>
	public static class FabricManager
	{
		public static void LogEvent(string pName, string pKey, string pValue, bool pAlsoFirebase)
		{
			if (GameConfig.enableFabricEvent)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				if (pKey != null)
					attributes.Add(pKey, pValue);
				Answers.LogCustom(pName, attributes);
			}
			if (pAlsoFirebase)
				RFirebaseManager.LogEvent(pName, pKey, pValue, false);
		}

		public static void LogUnExpectedException(string pWhere)
		{
			LogEvent("unexpected_exception", "where", pWhere, false);
		}
	}
}
