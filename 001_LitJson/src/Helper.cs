using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Small conversions shared by the master-data loader (sub-fields of one CSV column, already split),
/// the save classes (arrays read back by MiniJSON) and the touch code (screen positions).
/// </summary>
public static class Helper
{
	#region マスターデータ
	/// <summary>
	/// "3;5" split gives {3, 5}. An empty column (one empty entry) gives an empty array; an entry
	/// that is not a number reads as 0.
	/// </summary>
	public static int[] FormatArrayIntFromString(string[] inValues)
	{
		if(_isEmpty(inValues)) return new int[0];

		int[] ret = new int[inValues.Length];
		for(int i = 0; i < inValues.Length; i++) {
			ret[i] = _parseInt(inValues[i]);
		}
		return ret;
	}

	/// <summary>
	/// r;g;b[;a] as 0..1 values, as Color holds them; if any part is above 1 all are read as
	/// 0..255. Missing parts are 1, so an empty column gives white (no tint).
	/// </summary>
	public static Color FormatColorFromArrayString(string[] inValues)
	{
		float[] rgba = new float[] { 1f, 1f, 1f, 1f };
		bool isByte = false;
		if(!_isEmpty(inValues)) {
			for(int i = 0; i < inValues.Length && i < rgba.Length; i++) {
				rgba[i] = _parseFloat(inValues[i], 1f);
				if(rgba[i] > 1f) isByte = true;
			}
		}
		if(isByte) {
			for(int i = 0; i < rgba.Length; i++) {
				// Parts left at the default already mean full.
				if(i < inValues.Length) rgba[i] /= 255f;
			}
		}
		return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
	}

	// x;y, a missing part is 0
	public static Vector2 FormatVector2FromArrayString(string[] inValues)
	{
		Vector2 ret = Vector2.zero;
		if(_isEmpty(inValues)) return ret;

		ret.x = _parseFloat(inValues[0], 0f);
		if(inValues.Length > 1) ret.y = _parseFloat(inValues[1], 0f);
		return ret;
	}
	#endregion

	#region セーブデータ
	/// <summary>
	/// A MiniJSON list (of long, or double) to int[]; a JSON null stays null, as a null array was
	/// saved.
	/// </summary>
	public static int[] FormatObjectToIntArray(object inObject)
	{
		IList list = inObject as IList;
		if(list == null) return null;

		int[] ret = new int[list.Count];
		for(int i = 0; i < list.Count; i++) {
			ret[i] = (list[i] == null) ? 0 : System.Convert.ToInt32(list[i], CultureInfo.InvariantCulture);
		}
		return ret;
	}

	public static string[] FormatObjectToStringArray(object inObject)
	{
		IList list = inObject as IList;
		if(list == null) return null;

		string[] ret = new string[list.Count];
		for(int i = 0; i < list.Count; i++) {
			ret[i] = (list[i] == null) ? null : list[i].ToString();
		}
		return ret;
	}
	#endregion

	#region 画面・乱数
	/// <summary>
	/// Screen pixels (origin lower left) to the window space of Config.WINDOW_SIZE_*: origin upper
	/// left, y negative downwards, so the screen's middle becomes (480, -320) on any screen size.
	/// </summary>
	public static Vector2 FormatScreenSize(Vector2 inScreenPos)
	{
		float x = inScreenPos.x * Config.WINDOW_SIZE_WIDTH / Screen.width;
		float y = (inScreenPos.y - Screen.height) * Config.WINDOW_SIZE_HEIGHT / Screen.height;
		return new Vector2(x, y);
	}

	/// <summary>
	/// A roll from 0 to inMax, both included (9999 gives one of 10000 values). UnityEngine.Random,
	/// so a seeded run rolls the same.
	/// </summary>
	public static int GetRandom(int inMax)
	{
		return Random.Range(0, inMax + 1);
	}
	#endregion

	#region 非Public メソッド
	private static bool _isEmpty(string[] inValues)
	{
		return inValues == null || inValues.Length == 0 || (inValues.Length == 1 && inValues[0].Trim() == "");
	}

	// Accepts "3", " 3 " and "3.0" (cut to 3); anything else gives 0.
	private static int _parseInt(string inValue)
	{
		int ret;
		if(inValue != null && int.TryParse(inValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ret)) return ret;
		return (int)_parseFloat(inValue, 0f);
	}

	// Accepts " 0.5 " and "1"; anything else gives inDefault.
	private static float _parseFloat(string inValue, float inDefault)
	{
		float ret;
		if(inValue != null && float.TryParse(inValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out ret)) return ret;
		return inDefault;
	}
	#endregion
}
