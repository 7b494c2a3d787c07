/*
 * Each curve is a pure static function with no shared state, so a tween can call any of them every
 * frame with its own four arguments; TweenType chooses which one. d must not be zero, since t is
 * divided by it. The In curves start slowly, the Out curves end slowly, and the InOut curves split
 * at d / 2, where they pass through b + c / 2.
 */
using UnityEngine;

/// <summary>
/// Robert Penner's easing equations. Every curve takes t (time since the start), b (start value),
/// c (change: end minus start) and d (duration), gives b at t = 0 and b + c at t = d.
/// </summary>
public static class TweenCurves
{
	/// <summary>
	/// Scales t / d, which runs from 0 to 1, to a quarter turn for the sine curves.
	/// </summary>
	private const float HALF_PI = Mathf.PI / 2f;

	public static float LinearIn(float t, float b, float c, float d)
	{
		// Worked example: t = 1, b = 0, c = 10, d = 4 gives 2.5.
		return c * t / d + b;
	}

	//Quad
	public static float EaseInQuad(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t + b;
	}

	public static float EaseOutQuad(float t, float b, float c, float d)
	{
		t /= d;
		// With t normalised, -t(t - 2) = 2t - t², which runs from 0 to 1 and flattens at the end;
		// t = 0.5 gives b + 0.75c.
		return -c * t * (t - 2f) + b;
	}

	public static float EaseInOutQuad(float t, float b, float c, float d)
	{
		// The first half eases in to the midpoint, the second half eases out from it.
		t /= d / 2f;
		if(t < 1f) return c / 2f * t * t + b;
		t -= 1f;
		// After the shift, the second half starts at b + c / 2 when t = 0 and reaches b + c when t
		// = 1.
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}

	//Cubic
	public static float EaseInCubic(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t + b;
	}

	public static float EaseOutCubic(float t, float b, float c, float d)
	{
		// Shifting t to the range -1..0 makes t³ + 1 rise from 0 to 1, fast at first and slow at
		// the end.
		t = t / d - 1f;
		return c * (t * t * t + 1f) + b;
	}

	public static float EaseInOutCubic(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if(t < 1f) return c / 2f * t * t * t + b;
		// The second half, scaled time 1..2, is moved to -1..0 so the Out form applies from the
		// midpoint.
		t -= 2f;
		return c / 2f * (t * t * t + 2f) + b;
	}

	//Quart
	public static float EaseInQuart(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t * t + b;
	}

	public static float EaseOutQuart(float t, float b, float c, float d)
	{
		t = t / d - 1f;
		return -c * (t * t * t * t - 1f) + b;
	}

	public static float EaseInOutQuart(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if(t < 1f) return c / 2f * t * t * t * t + b;
		t -= 2f;
		return -c / 2f * (t * t * t * t - 2f) + b;
	}

	//Quint
	public static float EaseInQuint(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t * t * t + b;
	}

	public static float EaseOutQuint(float t, float b, float c, float d)
	{
		t = t / d - 1f;
		return c * (t * t * t * t * t + 1f) + b;
	}

	public static float EaseInOutQuint(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if(t < 1f) return c / 2f * t * t * t * t * t + b;
		t -= 2f;
		return c / 2f * (t * t * t * t * t + 2f) + b;
	}

	//Sine
	public static float EaseInSine(float t, float b, float c, float d)
	{
		return -c * Mathf.Cos(t / d * HALF_PI) + c + b;
	}

	public static float EaseOutSine(float t, float b, float c, float d)
	{
		return c * Mathf.Sin(t / d * HALF_PI) + b;
	}

	public static float EaseInOutSine(float t, float b, float c, float d)
	{
		return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
	}

	//Expo
	public static float EaseInExpo(float t, float b, float c, float d)
	{
		// 2^(-10) is not quite zero, so the start is given exactly.
		if(t == 0f) return b;
		return c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b;
	}

	public static float EaseOutExpo(float t, float b, float c, float d)
	{
		// 2^(-10) is not quite zero either, so the end is given exactly.
		if(t == d) return b + c;
		return c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b;
	}

	public static float EaseInOutExpo(float t, float b, float c, float d)
	{
		if(t == 0f) return b;
		if(t == d) return b + c;
		t /= d / 2f;
		if(t < 1f) return c / 2f * Mathf.Pow(2f, 10f * (t - 1f)) + b;
		t -= 1f;
		return c / 2f * (-Mathf.Pow(2f, -10f * t) + 2f) + b;
	}

	//Circ
	public static float EaseInCirc(float t, float b, float c, float d)
	{
		t /= d;
		// Sqrt needs t within 0..d; beyond that 1 - t² is negative and the result is NaN.
		return -c * (Mathf.Sqrt(1f - t * t) - 1f) + b;
	}

	public static float EaseOutCirc(float t, float b, float c, float d)
	{
		t = t / d - 1f;
		return c * Mathf.Sqrt(1f - t * t) + b;
	}

	public static float EaseInOutCirc(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if(t < 1f) return -c / 2f * (Mathf.Sqrt(1f - t * t) - 1f) + b;
		t -= 2f;
		return c / 2f * (Mathf.Sqrt(1f - t * t) + 1f) + b;
	}
}
