/*
 * Static holders for Android screen metrics, exposed as read-only properties whose setters are
 * open only to derived classes.
 */
using UnityEngine;

public class DisplayMetricsAndroid
{
	public static float Density { get; protected set; }
	public static int DensityDPI { get; protected set; }
	public static int HeightPixels { get; protected set; }
	public static int WidthPixels { get; protected set; }
	public static float ScaledDensity { get; protected set; }
	public static float XDPI { get; protected set; }
	public static float YDPI { get; protected set; }
	
	/// <summary>
	/// Off Android the static constructor returns at once; the shown code assigns no property, so
	/// each reads as zero unless a derived class sets it.
	/// </summary>
	static DisplayMetricsAndroid()
	{
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
	}
}
