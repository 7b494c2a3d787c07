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
		return JsonTree.Decode(json, () => new Hashtable(), () => new ArrayList(), e =>
		{
			int i;
			long l;
			if (e.TryGetInt32(out i)) return i;
			if (e.TryGetInt64(out l)) return l;
			return e.GetDouble();
		});
	}
}
