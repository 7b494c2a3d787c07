/*
 * Static color tag strings, each a six-digit hex RGB value written as [#RRGGBB], for marking up
 * text.
 */
using UnityEngine;

public class TextColor
{
	static public string WHITE = "[#FFFFFF]";
	static public string BLACK = "[#000000]";
	static public string RED = "[#FF0000]";
	static public string BLUE = "[#0000FF]";
	static public string GREEN = "[#00FF00]";
	static public string YELLOW = "[#FFFF00]";
	static public string CYAN = "[#00FFFF]";	// 水色
	static public string PURPLE = "[#FF00FF]";	// 紫
}
