// Stand-in for the MiniJSON decoder (namespace MiniJSON, Json.Deserialize), which the game uses to
// read its local saves back. System.Text.Json does the parsing; this builds MiniJSON's result
// types: objects -> Dictionary<string, object>, arrays -> List<object>, strings -> string,
// integral numbers -> long, other numbers -> double, true/false -> bool, null -> null. Text that is
// not JSON decodes to null. Json.Serialize is not called by the game and is left out.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Build(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Build(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> table = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Build(p.Value);
					return table;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Build(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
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
