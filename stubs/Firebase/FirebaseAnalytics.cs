// Stand-in for Firebase.Analytics: each event goes to the log with its parameters.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string name;
		internal readonly string value;

		public Parameter(string parameterName, string parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}
	}

	public sealed class FirebaseAnalytics
	{
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log("[Firebase] " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
		}
	}
}
