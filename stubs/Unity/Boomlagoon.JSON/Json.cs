// Stand-in for Boomlagoon.JSON: JSON objects, arrays and values; parsing and writing are handed on
// to System.Text.Json. Parse answers null for text that is not JSON of that kind.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type;
		public string Str;
		public double Number;
		public JsonObject Obj;
		public JSONArray Array;
		public bool Boolean;

		public static implicit operator JSONValue(string s) { return s == null ? new JSONValue() : new JSONValue { Type = JSONValueType.String, Str = s }; }
		public static implicit operator JSONValue(double d) { return new JSONValue { Type = JSONValueType.Number, Number = d }; }
		public static implicit operator JSONValue(bool b) { return new JSONValue { Type = JSONValueType.Boolean, Boolean = b }; }
		public static implicit operator JSONValue(JsonObject o) { return o == null ? new JSONValue() : new JSONValue { Type = JSONValueType.Object, Obj = o }; }
		public static implicit operator JSONValue(JSONArray a) { return a == null ? new JSONValue() : new JSONValue { Type = JSONValueType.Array, Array = a }; }

		public JSONValue() { Type = JSONValueType.Null; }

		internal static JSONValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Object: return JsonObject.From(e);
				case JsonValueKind.Array: return JSONArray.From(e);
				default: return new JSONValue();
			}
		}

		internal void Write(Utf8JsonWriter w)
		{
			switch (Type)
			{
				case JSONValueType.String: w.WriteStringValue(Str); break;
				case JSONValueType.Number: w.WriteNumberValue(Number); break;
				case JSONValueType.Boolean: w.WriteBooleanValue(Boolean); break;
				case JSONValueType.Object: Obj.Write(w); break;
				case JSONValueType.Array: Array.Write(w); break;
				default: w.WriteNullValue(); break;
			}
		}

		internal static T Parse<T>(string text, JsonValueKind kind, System.Func<JsonElement, T> from) where T : class
		{
			try
			{
				using (var doc = JsonDocument.Parse(text ?? string.Empty))
					return doc.RootElement.ValueKind == kind ? from(doc.RootElement) : null;
			}
			catch (JsonException) { return null; }
		}

		internal static string Text(System.Action<Utf8JsonWriter> write)
		{
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				write(w);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public override string ToString() { return Type == JSONValueType.String ? Str : Text(Write); }
	}

	public class JsonObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public static JsonObject Parse(string text) { return JSONValue.Parse(text, JsonValueKind.Object, From); }

		internal static JsonObject From(JsonElement e)
		{
			var o = new JsonObject();
			foreach (var p in e.EnumerateObject()) o.values[p.Name] = JSONValue.From(p.Value);
			return o;
		}

		public void Add(string key, JSONValue value) { values[key] = value; }
		public bool ContainsKey(string key) { return values.ContainsKey(key); }
		public JSONValue GetValue(string key) { return values.TryGetValue(key, out var v) ? v : null; }
		public JSONValue this[string key] { get { return GetValue(key); } }
		public string GetString(string key) { return GetValue(key)?.Str; }
		public double GetNumber(string key) { return GetValue(key)?.Number ?? 0; }
		public bool GetBoolean(string key) { return GetValue(key)?.Boolean ?? false; }
		public JsonObject GetObject(string key) { return GetValue(key)?.Obj; }
		public JSONArray GetArray(string key) { return GetValue(key)?.Array; }

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal void Write(Utf8JsonWriter w)
		{
			w.WriteStartObject();
			foreach (var p in values)
			{
				w.WritePropertyName(p.Key);
				p.Value.Write(w);
			}
			w.WriteEndObject();
		}

		public override string ToString() { return JSONValue.Text(Write); }
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> values = new List<JSONValue>();

		public static JSONArray Parse(string text) { return JSONValue.Parse(text, JsonValueKind.Array, From); }

		internal static JSONArray From(JsonElement e)
		{
			var a = new JSONArray();
			foreach (var item in e.EnumerateArray()) a.values.Add(JSONValue.From(item));
			return a;
		}

		public void Add(JSONValue value) { values.Add(value); }
		public int Length { get { return values.Count; } }
		public JSONValue this[int index] { get { return values[index]; } }

		public IEnumerator<JSONValue> GetEnumerator() { return values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal void Write(Utf8JsonWriter w)
		{
			w.WriteStartArray();
			foreach (var v in values) v.Write(w);
			w.WriteEndArray();
		}

		public override string ToString() { return JSONValue.Text(Write); }
	}
}
