/*
 * Provides four fixed colors built from six-digit hex strings and cached after first use, plus
 * translucent versions of three of them that reuse those cached values with alpha lowered to 0.2.
 */
using UnityEngine;

public class LHColor{		
	public static Color Yellow
	{
		get
		{
			// The backing field starts as Color.clear, so that value also marks a color not yet
			// converted; "FFCC00" then becomes (1, 0.8, 0, 1).
			if( _yellow == Color.clear )
			{
				_yellow = _convertColor("FFCC00");
			}
			
			return _yellow;
		}
	}
	
	public static Color Green
	{
		get
		{
			if( _green == Color.clear )
			{
				_green = _convertColor("99CC00");
			}
			
			return _green;
		}
	}
	
	public static Color Blue
	{
		get
		{
			if( _blue == Color.clear )
			{
				_blue = _convertColor("0099CC");
			}
			
			return _blue;
		}
	}

	public static Color Red
	{
		get
		{
			if( _red == Color.clear )
			{
				_red = _convertColor("FF3366");
			}
			
			return _red;
		}
	}
	
	//薄い色も登録
	public static Color ThinGreen
	{
		get
		{
			Color newColor = Green;
			// Color is a struct, so this changes only the local copy and the cached Green keeps
			// alpha 1.
			newColor.a = 0.2f;
			return newColor;
		}
	}

	
	public static Color ThinBlue
	{
		get
		{
			Color newColor = Blue;
			newColor.a = 0.2f;
			return newColor;
		}
	}
	
	
	public static Color ThinRed
	{
		get
		{
			Color newColor = Red;
			newColor.a = 0.2f;
			return newColor;
		}
	}
	
	
	private static Color	_yellow	{get;set;}
	private static Color	_green	{get;set;}
	private static Color	_blue	{get;set;}
	private static Color	_red	{get;set;}
	
	//文字から色に変換
	private static Color _convertColor(string inValue)
	{
		// Each two-digit pair is read as base 16 and divided by 255, e.g. "CC" gives 204/255,
		// 0.8.
		float r = (float)_convert16(inValue.Substring(0, 2)) / (float)255;
		float g = (float)_convert16(inValue.Substring(2, 2)) / (float)255;
		float b = (float)_convert16(inValue.Substring(4, 2)) / (float)255;
		
		return new Color(r, g, b, 1.0f);
	}	
	
	//0xを除いた16進数の文字列から数値へ変換
	private static int _convert16(string inValue)
	{
		// Parses one two-character hex pair, e.g. "99" gives 153.
		return System.Convert.ToInt32(inValue, 16);
	}
}
