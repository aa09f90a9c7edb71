// Replacement for the MiniJSON library (single-file JSON reader/writer the scripts call as
// MiniJSON.Serialize/Deserialize). Parsing and writing are handed on to System.Text.Json; values
// come back in MiniJSON's shapes: Dictionary<string, object> for objects, List<object> for arrays,
// long for integers, double for other numbers, bool, string and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	/// <summary>
	/// Parses a JSON text. Returns null for null or malformed text, as MiniJSON does.
	/// </summary>
	public static object Deserialize(string _Json)
	{
		if (_Json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(_Json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				return Convert(document.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Writes dictionaries (any IDictionary, keys by ToString), lists (any IList or other
	/// IEnumerable), strings, chars, bools, numbers and null. Any other value is written as the
	/// string of its ToString.
	/// </summary>
	public static string Serialize(object _Obj)
	{
		using (var stream = new MemoryStream())
		{
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, _Obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static object Convert(JsonElement _Element)
	{
		switch (_Element.ValueKind)
		{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty property in _Element.EnumerateObject())
					dict[property.Name] = Convert(property.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in _Element.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return _Element.GetString();
			case JsonValueKind.Number:
				long integer;
				if (_Element.TryGetInt64(out integer))
					return integer;
				return _Element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	private static void Write(Utf8JsonWriter _Writer, object _Value)
	{
		if (_Value == null)
		{
			_Writer.WriteNullValue();
		}
		else if (_Value is string)
		{
			_Writer.WriteStringValue((string)_Value);
		}
		else if (_Value is char)
		{
			_Writer.WriteStringValue(_Value.ToString());
		}
		else if (_Value is bool)
		{
			_Writer.WriteBooleanValue((bool)_Value);
		}
		else if (_Value is IDictionary)
		{
			_Writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)_Value)
			{
				_Writer.WritePropertyName(entry.Key.ToString());
				Write(_Writer, entry.Value);
			}
			_Writer.WriteEndObject();
		}
		else if (_Value is IEnumerable)
		{
			_Writer.WriteStartArray();
			foreach (object item in (IEnumerable)_Value)
				Write(_Writer, item);
			_Writer.WriteEndArray();
		}
		else if (_Value is float || _Value is double || _Value is decimal)
		{
			_Writer.WriteRawValue(System.Convert.ToDouble(_Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (_Value is Enum)
		{
			_Writer.WriteStringValue(_Value.ToString());
		}
		else if (_Value is IConvertible && IsInteger(_Value))
		{
			_Writer.WriteRawValue(System.Convert.ToString(_Value, CultureInfo.InvariantCulture));
		}
		else
		{
			_Writer.WriteStringValue(_Value.ToString());
		}
	}

	private static bool IsInteger(object _Value)
	{
		return _Value is sbyte || _Value is byte || _Value is short || _Value is ushort || _Value is int
			|| _Value is uint || _Value is long || _Value is ulong;
	}
}
