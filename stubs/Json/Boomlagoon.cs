// Working replacement of Boomlagoon.JSON (JSONObject, JSONValue, JSONArray); the parsing is done by System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		// The value's member of that key when the value is an object, else null.
		public JSONValue this[string key] { get { return Obj != null ? Obj[key] : null; } }

		public bool ContainsKey(string key) { return Obj != null && Obj.ContainsKey(key); }

		internal static JSONValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
					return new JSONValue(obj);
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) array.Add(From(item));
					return new JSONValue(array);
				case JsonValueKind.String: return new JSONValue(e.GetString());
				case JsonValueKind.Number: return new JSONValue(e.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				default: return new JSONValue(JSONValueType.Null);
			}
		}
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> m_values = new Dictionary<string, JSONValue>();

		// The value of the key, or null when there is none.
		public JSONValue this[string key]
		{
			get { return GetValue(key); }
			set { m_values[key] = value; }
		}

		public void Add(string key, JSONValue value) { m_values[key] = value; }

		public bool ContainsKey(string key) { return m_values.ContainsKey(key); }

		public bool Has(string key) { return ContainsKey(key); }

		public JSONValue GetValue(string key)
		{
			JSONValue value;
			return m_values.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key) { JSONValue v = GetValue(key); return v != null ? v.Str : string.Empty; }
		public double GetNumber(string key) { JSONValue v = GetValue(key); return v != null ? v.Number : double.NaN; }
		public JSONArray GetArray(string key) { JSONValue v = GetValue(key); return v != null ? v.Array : null; }

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return m_values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		// The object written in the text, or null when the text is not a JSON object.
		public static JSONObject Parse(string jsonString)
		{
			// Malformed text, or text whose root is not an object, gives null here with no log.
			// Boomlagoon's own parser also returns null, but it first logs an error naming what it
			// expected and where.
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(jsonString ?? ""))
					return doc.RootElement.ValueKind == JsonValueKind.Object ? JSONValue.From(doc.RootElement).Obj : null;
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> m_values = new List<JSONValue>();

		public JSONValue this[int index] { get { return m_values[index]; } }

		public int Length { get { return m_values.Count; } }

		public void Add(JSONValue value) { m_values.Add(value); }

		public IEnumerator<JSONValue> GetEnumerator() { return m_values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
