// Stand-in for the Unity engine's JsonUtility: public fields to and from JSON (the data assets that Resources loads).
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static partial class JsonUtility
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = false };

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			object o = Activator.CreateInstance(type, true);
			JsonObject node = JsonNode.Parse(json).AsObject();
			// Only public fields are read and written here; Unity's JsonUtility also takes private
			// fields marked SerializeField.
			foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) {
				JsonNode v;
				if (node.TryGetPropertyValue(f.Name, out v) && v != null) f.SetValue(o, v.Deserialize(f.FieldType, Options));
			}
			return o;
		}
		public static string ToJson(object obj)
		{
			JsonObject node = new JsonObject();
			foreach (var f in obj.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
				node[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(obj), f.FieldType, Options);
			return node.ToJsonString();
		}
	}
}
