// Stand-in for BestHTTP's BestHTTP.JSON.Json, the encoder of Socket.IO event arguments: decodes JSON into
// Dictionary<string, object> / List<object> / string / double / bool / null (binary placeholders become the received
// byte[]), and encodes arguments the same way back (byte[] become placeholders, collected as attachments).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace BestHTTP.JSON
{
	internal static class Json
	{
		public static List<object> DecodeArray(string _json, List<byte[]> _attachments)
		{
			using (JsonDocument document = JsonDocument.Parse(_json))
			{
				return Decode(document.RootElement, _attachments) as List<object>;
			}
		}

		public static object Decode(string _json)
		{
			using (JsonDocument document = JsonDocument.Parse(_json))
			{
				return Decode(document.RootElement, null);
			}
		}

		private static object Decode(JsonElement _element, List<byte[]> _attachments)
		{
			switch (_element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonElement placeholder;
					JsonElement num;
					if (_attachments != null && _element.TryGetProperty("_placeholder", out placeholder) && placeholder.ValueKind == JsonValueKind.True
						&& _element.TryGetProperty("num", out num) && num.GetInt32() < _attachments.Count)
					{
						return _attachments[num.GetInt32()];
					}
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in _element.EnumerateObject())
					{
						dictionary[property.Name] = Decode(property.Value, _attachments);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in _element.EnumerateArray())
					{
						list.Add(Decode(item, _attachments));
					}
					return list;
				case JsonValueKind.String:
					return _element.GetString();
				case JsonValueKind.Number:
					return _element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string EncodeArray(IList _values, List<byte[]> _attachments)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					Encode(writer, _values, _attachments);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Encode(Utf8JsonWriter _writer, object _value, List<byte[]> _attachments)
		{
			if (_value == null)
			{
				_writer.WriteNullValue();
			}
			else if (_value is string)
			{
				_writer.WriteStringValue((string)_value);
			}
			else if (_value is bool)
			{
				_writer.WriteBooleanValue((bool)_value);
			}
			else if (_value is byte[])
			{
				_writer.WriteStartObject();
				_writer.WriteBoolean("_placeholder", true);
				_writer.WriteNumber("num", _attachments.Count);
				_writer.WriteEndObject();
				_attachments.Add((byte[])_value);
			}
			else if (_value is IDictionary)
			{
				_writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)_value)
				{
					_writer.WritePropertyName(entry.Key.ToString());
					Encode(_writer, entry.Value, _attachments);
				}
				_writer.WriteEndObject();
			}
			else if (_value is IEnumerable)
			{
				_writer.WriteStartArray();
				foreach (object item in (IEnumerable)_value)
				{
					Encode(_writer, item, _attachments);
				}
				_writer.WriteEndArray();
			}
			else if (_value is sbyte || _value is byte || _value is short || _value is ushort || _value is int || _value is uint || _value is long)
			{
				_writer.WriteNumberValue(Convert.ToInt64(_value));
			}
			else if (_value is ulong)
			{
				_writer.WriteNumberValue((ulong)_value);
			}
			else if (_value is float || _value is double || _value is decimal)
			{
				_writer.WriteNumberValue(Convert.ToDouble(_value));
			}
			else
			{
				JsonSerializer.Serialize(_writer, _value, _value.GetType());
			}
		}
	}
}
