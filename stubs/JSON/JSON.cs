// Stand-in for the global JSON decoder class the game calls as JSON.JsonDecode (NwBase,
// JsonLoader). System.Text.Json does the parsing; this only builds the result types the callers
// test exactly: objects -> Hashtable, arrays -> ArrayList, strings -> string, integral numbers ->
// boxed int (long past the int range), other numbers -> double, true/false -> bool, null -> null.
// Text that is not JSON decodes to null.
using System.Collections;
using System.Text.Json;

public class JSON
{
	protected JSON() { }

	public static object JsonDecode(string json)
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
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Build(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Build(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				int i;
				long l;
				if (e.TryGetInt32(out i)) return i;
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
