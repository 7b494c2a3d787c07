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
	// "3;5" split gives {3, 5}
	public static int[] FormatArrayIntFromString(string[] inValues)
	{
		int[] ret = new int[inValues.Length];
		for(int i = 0; i < inValues.Length; i++) {
			ret[i] = int.Parse(inValues[i], CultureInfo.InvariantCulture);
		}
		return ret;
	}

	// r;g;b[;a] as 0..1 values; alpha is 1 when left out
	public static Color FormatColorFromArrayString(string[] inValues)
	{
		float a = inValues.Length > 3 ? _parseFloat(inValues[3]) : 1f;
		return new Color(_parseFloat(inValues[0]), _parseFloat(inValues[1]), _parseFloat(inValues[2]), a);
	}

	// x;y
	public static Vector2 FormatVector2FromArrayString(string[] inValues)
	{
		return new Vector2(_parseFloat(inValues[0]), _parseFloat(inValues[1]));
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
			ret[i] = System.Convert.ToInt32(list[i], CultureInfo.InvariantCulture);
		}
		return ret;
	}

	public static string[] FormatObjectToStringArray(object inObject)
	{
		IList list = inObject as IList;
		if(list == null) return null;

		string[] ret = new string[list.Count];
		for(int i = 0; i < list.Count; i++) {
			ret[i] = list[i].ToString();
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
	/// A roll from 0 to inMax, both included (9999 gives one of 10000 values). UnityEngine.Random.
	/// </summary>
	public static int GetRandom(int inMax)
	{
		return Random.Range(0, inMax + 1);
	}
	#endregion

	#region 非Public メソッド
	private static float _parseFloat(string inValue)
	{
		return float.Parse(inValue, CultureInfo.InvariantCulture);
	}
	#endregion
}
