// Stand-in for the SimpleJSON library core: JSON.Parse and JSONNode over System.Text.Json.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		// Null for text that is not JSON.
		public static JSONNode Parse(string aJSON)
		{
			try { return JSONNode.wrap(JsonNode.Parse(aJSON)); }
			catch (Exception) { return null; }
		}
	}

	// A missing key or index, and JSON null, give a node that equals null. Conversions throw on values of the wrong kind.
	public class JSONNode
	{
		readonly JsonNode mNode;
		JSONNode(JsonNode node) { mNode = node; }
		internal static JSONNode wrap(JsonNode node) { return node == null ? null : new JSONNode(node); }

		public JSONNode this[string aKey]
		{
			get { return new JSONNode(mNode is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode n) ? n : null); }
		}

		// On an object, the value at that position.
		public JSONNode this[int aIndex]
		{
			get
			{
				JsonNode n = null;
				if (mNode is JsonArray a && aIndex >= 0 && aIndex < a.Count) n = a[aIndex];
				else if (mNode is JsonObject o && aIndex >= 0 && aIndex < o.Count) n = o.ElementAt(aIndex).Value;
				return new JSONNode(n);
			}
		}

		public string Value
		{
			get
			{
				if (mNode == null) return null;
				return mNode.GetValueKind() == JsonValueKind.String ? mNode.GetValue<string>() : mNode.ToJsonString();
			}
		}

		double number()
		{
			if (mNode.GetValueKind() == JsonValueKind.Number) return mNode.GetValue<double>();
			return double.Parse(mNode.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static bool isNull(object o) { return o == null || (o is JSONNode j && j.mNode == null); }
		public static bool operator ==(JSONNode a, object b) { return isNull(a) && isNull(b) || ReferenceEquals(a, b); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return mNode == null ? 0 : mNode.GetHashCode(); }
		public override string ToString() { return mNode == null ? "null" : mNode.ToJsonString(); }

		public static implicit operator string(JSONNode d) { return isNull(d) ? null : d.Value; }
		/// <summary>
		/// A missing key or JSON null throws here; SimpleJSON gives 0 for int and float and false
		/// for bool.
		/// </summary>
		public static implicit operator int(JSONNode d) { return (int)d.number(); }
		public static implicit operator float(JSONNode d) { return (float)d.number(); }
		public static implicit operator bool(JSONNode d)
		{
			switch (d.mNode.GetValueKind())
			{
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number: return d.number() != 0;
				default:
					string s = d.mNode.GetValue<string>();
					return bool.TryParse(s, out bool b) ? b : d.number() != 0;
			}
		}
	}
}
