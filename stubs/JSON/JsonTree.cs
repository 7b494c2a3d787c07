// Shared by the JSON and MiniJSON stand-ins: System.Text.Json parses, and the result is built
// from the containers and number type each decoder's callers expect.
using System;
using System.Collections;
using System.Text.Json;

static class JsonTree
{
	/// <summary>The decoded value, or null for text that is not JSON.</summary>
	internal static object Decode(string json, Func<IDictionary> newObject, Func<IList> newArray, Func<JsonElement, object> number)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Build(doc.RootElement, newObject, newArray, number);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Build(JsonElement e, Func<IDictionary> newObject, Func<IList> newArray, Func<JsonElement, object> number)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				IDictionary table = newObject();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Build(p.Value, newObject, newArray, number);
				return table;
			case JsonValueKind.Array:
				IList list = newArray();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Build(item, newObject, newArray, number));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return number(e);
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
