// Stand-in for the UnityScript runtime library (UnityScript.Lang) that the game's scripts
// still call: the parseInt / parseFloat builtins (CSV cells, culture-invariant, surrounding
// whitespace such as a trailing '\r' allowed), the runtime's empty enumerator, and the script
// Array type, kept to what a receiver of a converted System.Array needs to read it.
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public static int parseInt(int value) { return value; }
		/// <summary>Truncates toward zero.</summary>
		public static int parseInt(float value) { return (int)value; }
		public static float parseFloat(string value) { return float.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }
	}

	public static class UnityRuntimeServices
	{
		/// <summary>An enumerator with no items: a coroutine that ends at once.</summary>
		public static readonly IEnumerator EmptyEnumerator = new object[0].GetEnumerator();
	}

	/// <summary>A script array: a read-only view of the elements of the System.Array it was made from.</summary>
	public class Array
	{
		readonly object[] items;

		public Array(params object[] items) { this.items = (object[])items.Clone(); }

		public static implicit operator Array(System.Array array)
		{
			if (array == null) return null;
			object[] items = new object[array.Length];
			array.CopyTo(items, 0);
			return new Array(items);
		}

		public int length { get { return items.Length; } }
		public object this[int index] { get { return items[index]; } }
	}
}
