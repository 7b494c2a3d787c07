using UnityEngine;

// An easing curve: time, start value, change of value and duration give the value at that time.
public delegate float TweenCurveDelegate(float t, float b, float c, float d);
