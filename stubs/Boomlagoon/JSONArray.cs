/*
 * Stand-in for the Boomlagoon JSON plug-in's JSONArray: an ordered list of JSONValues that parses
 * real JSON (Parse returns null for input that is not a JSON array) and prints real JSON.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
	public class JSONArray : IEnumerable<JSONValue>
	{
		private readonly List<JSONValue> values = new List<JSONValue>();

		public JSONValue this[int index]
		{
			get { return values[index]; }
			set { values[index] = value; }
		}

		public int Length
		{
			get { return values.Count; }
		}

		public void Add(JSONValue value)
		{
			values.Add(value);
		}

		public void Remove(int index)
		{
			if (index >= 0 && index < values.Count)
				values.RemoveAt(index);
		}

		public void Clear()
		{
			values.Clear();
		}

		public IEnumerator<JSONValue> GetEnumerator()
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
			sb.Append('[');
			for (int i = 0; i < values.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				JSONValue.Write(values[i], sb);
			}
			sb.Append(']');
		}

		/// <summary>
		/// Returns null when the text is not valid JSON or its top level is not an array.
		/// </summary>
		public static JSONArray Parse(string jsonString)
		{
			JSONValue value = JSONParser.Parse(jsonString);
			return value == null ? null : value.Array;
		}
	}
}
