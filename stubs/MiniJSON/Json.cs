// Stand-in for the MiniJSON plug-in: JSON text to and from Dictionary<string, object> / List<object> (integers as long, other numbers as double).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = ToObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
				{
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static void Write(Utf8JsonWriter w, object obj)
		{
			if (obj == null)
			{
				w.WriteNullValue();
			}
			else if (obj is string)
			{
				w.WriteStringValue((string)obj);
			}
			else if (obj is bool)
			{
				w.WriteBooleanValue((bool)obj);
			}
			else if (obj is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (obj is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)obj)
				{
					Write(w, item);
				}
				w.WriteEndArray();
			}
			else if (obj is float || obj is double || obj is decimal)
			{
				// A float is widened to double, so 0.1f is written with its double digits;
				// MiniJSON writes floats with round-trip float formatting, as 0.1.
				w.WriteNumberValue(System.Convert.ToDouble(obj, CultureInfo.InvariantCulture));
			}
			else if (obj is System.IConvertible)
			{
				// Enums and chars become numbers here; MiniJSON writes an enum's name and a char
				// as a one-letter string.
				w.WriteNumberValue(System.Convert.ToInt64(obj, CultureInfo.InvariantCulture));
			}
			else
			{
				w.WriteStringValue(obj.ToString());
			}
		}
	}
}
