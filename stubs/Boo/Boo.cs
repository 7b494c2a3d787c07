// Stand-in for the Boo runtime library (Boo.Lang, Boo.Lang.Runtime) that the game's scripts
// import. Boo.Lang only has to exist (its List and Hash types are left out on purpose: they would
// clash with System.Collections); RuntimeServices.op_Equality compares as Boo does: arrays element
// by element, both null equal, one null unequal.
using System;

namespace Boo.Lang
{
	/// <summary>Holds the namespace open; not used.</summary>
	internal static class Placeholder { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool op_Equality(object lhs, object rhs)
		{
			if (lhs == null || rhs == null) return lhs == null && rhs == null;
			Array a = lhs as Array, b = rhs as Array;
			if (a == null || b == null) return lhs.Equals(rhs);
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
				if (!op_Equality(a.GetValue(i), b.GetValue(i))) return false;
			return true;
		}
	}
}
