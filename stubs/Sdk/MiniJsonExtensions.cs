// Stand-in for MiniJSON's extensions: hands on to System.Text.Json (Hashtable, ArrayList, long, double, string, bool, null).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		return Decode(json) as Hashtable;
	}

	public static ArrayList arrayListFromJson(this string json)
	{
		return Decode(json) as ArrayList;
	}

	public static string toJson(this object obj)
	{
		var stream = new MemoryStream();
		using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
		{
			Write(writer, obj);
		}
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	public static object Decode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			using (var doc = JsonDocument.Parse(json))
			{
				return FromElement(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object FromElement(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (var p in e.EnumerateObject())
				{
					table[p.Name] = FromElement(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (var item in e.EnumerateArray())
				{
					list.Add(FromElement(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				string raw = e.GetRawText();
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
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

	static void WriteDouble(Utf8JsonWriter w, double d)
	{
		if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
		{
			w.WriteRawValue(d.ToString("0.0", CultureInfo.InvariantCulture));
		}
		else
		{
			w.WriteNumberValue(d);
		}
	}

	static void Write(Utf8JsonWriter w, object obj)
	{
		switch (obj)
		{
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case Enum en: w.WriteStringValue(en.ToString()); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case float f when f != Math.Floor(f): w.WriteNumberValue(f); break;
			case float f: WriteDouble(w, f); break;
			case double d: WriteDouble(w, d); break;
			case decimal m: w.WriteNumberValue(m); break;
			case ulong ul: w.WriteNumberValue(ul); break;
			case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Int64:
				w.WriteNumberValue(n.ToInt64(CultureInfo.InvariantCulture)); break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable items:
				w.WriteStartArray();
				foreach (var item in items)
				{
					Write(w, item);
				}
				w.WriteEndArray();
				break;
			default: w.WriteStringValue(Convert.ToString(obj, CultureInfo.InvariantCulture)); break;
		}
	}
}
