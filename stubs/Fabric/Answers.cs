// Stand-in for Fabric Answers (analytics): each custom event is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fabric.Answers
{
	public static class Answers
	{
		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			var attributes = customAttributes == null ? string.Empty : string.Join(", ", customAttributes.Select(a => a.Key + "=" + a.Value));
			Console.WriteLine("Answers.LogCustom: " + eventName + " {" + attributes + "}");
		}
	}
}
