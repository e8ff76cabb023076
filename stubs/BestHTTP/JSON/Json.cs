// Stand-in for BestHTTP's BestHTTP.JSON.Json, the decoder of Socket.IO event arguments: decodes JSON into
// Dictionary<string, object> / List<object> / string / double / bool / null (binary placeholders become the received
// byte[] when the attachments are given).
using System.Collections.Generic;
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
	}
}
