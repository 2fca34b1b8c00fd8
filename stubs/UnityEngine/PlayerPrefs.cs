// Stand-in for the Unity engine: PlayerPrefs (strings kept in the JSON file named by PLAYERPREFS_FILE, written on Save) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> sValues;

		static string path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json"; } }

		static Dictionary<string, string> values
		{
			get
			{
				if (sValues == null)
					sValues = File.Exists(path) && new FileInfo(path).Length > 0 ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				return sValues;
			}
		}

		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Only Save writes the file here, whereas Unity's PlayerPrefs also writes to disk by
		/// itself when the application quits.
		/// </summary>
		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(values)); }
	}

	// Maps public and [SerializeField] fields by name, like the engine; arrays and lists of such values nest.
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			Type t = obj.GetType();
			if (t.IsArray || obj is IList || t.IsPrimitive || obj is string) return "{}";
			return toNode(obj, t).ToJsonString();
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			return (T)fromNode(JsonNode.Parse(json), typeof(T), null);
		}

		static IEnumerable<FieldInfo> fields(Type type)
		{
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				list.InsertRange(0, Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly));
			return list;
		}

		static Type elementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static JsonNode toNode(object v, Type t)
		{
			if (v == null) return t == typeof(string) ? JsonValue.Create("") : elementType(t) != null ? new JsonArray() : null;
			if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
			if (t.IsPrimitive || v is string || v is decimal) return JsonValue.Create(v);
			if (v is Object) return new JsonObject { ["instanceID"] = ((Object)v).GetInstanceID() };
			Type e = elementType(t);
			if (e != null)
			{
				var a = new JsonArray();
				foreach (object x in (IEnumerable)v) a.Add(toNode(x, e));
				return a;
			}
			if (v is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			var o = new JsonObject();
			foreach (FieldInfo f in fields(t)) o[f.Name] = toNode(f.GetValue(v), f.FieldType);
			return o;
		}

		static object fromNode(JsonNode n, Type t, object existing)
		{
			if (n == null) return null;
			if (t.IsEnum) return Enum.ToObject(t, n.GetValue<long>());
			if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal)) return n.Deserialize(t);
			Type e = elementType(t);
			if (e != null)
			{
				JsonArray a = n.AsArray();
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				foreach (JsonNode x in a) list.Add(fromNode(x, e, null));
				if (!t.IsArray) return list;
				Array arr = Array.CreateInstance(e, list.Count);
				list.CopyTo(arr, 0);
				return arr;
			}
			if (typeof(Object).IsAssignableFrom(t)) return existing;
			object obj = existing ?? Activator.CreateInstance(t, true);
			JsonObject o = n.AsObject();
			foreach (FieldInfo f in fields(t))
				if (o.TryGetPropertyValue(f.Name, out JsonNode fn))
					f.SetValue(obj, fromNode(fn, f.FieldType, f.GetValue(obj)));
			if (obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
			return obj;
		}
	}
}
