/*
 * Stand-in for the Boomlagoon JSON plug-in's JSONObject: a JSON object of named JSONValues that
 * parses real JSON (Parse returns null for input that is not a JSON object) and prints real JSON.
 * Missing keys read as "" (GetString), NaN (GetNumber), false (GetBoolean) and null (the rest).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public JSONValue this[string key]
		{
			get { return GetValue(key); }
			set { values[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		public JSONValue GetValue(string key)
		{
			JSONValue value;
			values.TryGetValue(key, out value);
			return value;
		}

		public string GetString(string key)
		{
			JSONValue value = GetValue(key);
			// A missing key silently gives an empty string in this stub, unlike Boomlagoon, whose
			// getters also log an error through its JSON logger.
			if (value == null || value.Type != JSONValueType.String)
				return string.Empty;
			return value.Str;
		}

		public double GetNumber(string key)
		{
			JSONValue value = GetValue(key);
			if (value == null || value.Type != JSONValueType.Number)
				return double.NaN;
			return value.Number;
		}

		public bool GetBoolean(string key)
		{
			JSONValue value = GetValue(key);
			return value != null && value.Type == JSONValueType.Boolean && value.Boolean;
		}

		public JSONObject GetObject(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? null : value.Obj;
		}

		public JSONArray GetArray(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? null : value.Array;
		}

		public void Add(string key, JSONValue value)
		{
			values[key] = value;
		}

		public void Remove(string key)
		{
			values.Remove(key);
		}

		public void Clear()
		{
			values.Clear();
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var pair in values)
			{
				if (!first)
					sb.Append(',');
				first = false;
				JSONValue.WriteString(pair.Key, sb);
				sb.Append(':');
				JSONValue.Write(pair.Value, sb);
			}
			sb.Append('}');
		}

		/// <summary>
		/// Returns null when the text is not valid JSON or its top level is not an object.
		/// </summary>
		public static JSONObject Parse(string jsonString)
		{
			JSONValue value = JSONParser.Parse(jsonString);
			return value == null ? null : value.Obj;
		}
	}

	/// <summary>
	/// Stand-in helper: reads text with System.Text.Json and builds the JSONValue tree.
	/// </summary>
	internal static class JSONParser
	{
		static readonly JsonDocumentOptions options = new JsonDocumentOptions {
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static JSONValue Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			if (text[0] == '\uFEFF')
				text = text.Substring(1);
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text, options))
				{
					return Build(document.RootElement);
				}
			}
			catch (Exception)
			{
				// Text that fails to parse gives null here without a message, unlike Boomlagoon's
				// own parser, which logs an error before returning null.
				return null;
			}
		}

		static JSONValue Build(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONObject();
					foreach (JsonProperty property in element.EnumerateObject())
						obj.Add(property.Name, Build(property.Value));
					return new JSONValue(obj);
				case JsonValueKind.Array:
					var array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
						array.Add(Build(item));
					return new JSONValue(array);
				case JsonValueKind.String:
					return new JSONValue(element.GetString());
				case JsonValueKind.Number:
					return new JSONValue(element.GetDouble());
				case JsonValueKind.True:
					return new JSONValue(true);
				case JsonValueKind.False:
					return new JSONValue(false);
				default:
					return new JSONValue(JSONValueType.Null);
			}
		}
	}
}
