// Stand-in for Facebook.MiniJSON (Facebook SDK for Unity): real JSON to and from Dictionary<string, object>, List<object>, long, double, string, bool, null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Returns null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (JsonElement c in e.EnumerateArray()) l.Add(Convert(c));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			switch (v)
			{
				case null: sb.Append("null"); break;
				case string s: sb.Append(JsonSerializer.Serialize(s, Opt)); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				// Only these four number types are written as numbers here; others such as
				// decimal, short or uint fall to the default case and come out as quoted strings,
				// where MiniJSON writes them as numbers.
				case int or long or float or double:
					sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture)); break;
				case IDictionary<string, object> d:
					sb.Append('{');
					bool first = true;
					foreach (var p in d) { if (!first) sb.Append(','); first = false; Write(sb, p.Key); sb.Append(':'); Write(sb, p.Value); }
					sb.Append('}'); break;
				case IEnumerable l:
					sb.Append('[');
					first = true;
					foreach (object c in l) { if (!first) sb.Append(','); first = false; Write(sb, c); }
					sb.Append(']'); break;
				default: Write(sb, v.ToString()); break;
			}
		}
	}
}
