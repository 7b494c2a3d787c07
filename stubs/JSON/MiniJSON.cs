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
			return JsonTree.Decode(json, () => new Dictionary<string, object>(), () => new List<object>(), e =>
			{
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			});
		}
	}
}
