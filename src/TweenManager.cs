/*
 * Runs float tweens: a TweenData holds start and end values, a duration and an easing curve, and
 * each frame the manager passes the eased value to the tween's value delegate. TweenData.Play
 * takes a fresh id from the manager and registers itself under it. Update measures elapsed time
 * with DateTime.Now, so Time.timeScale does not change tween speed. When a tween finishes, Update
 * sends EndValue, resets it and calls its end callback. LateUpdate removes finished, stopped or
 * delegate-less entries. Instance is set in Awake, so a manager must be awake before any tween
 * plays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TweenManager : MonoBehaviour 
{
	public static TweenManager Instance { get; private set; }

	/// <summary>
	/// Goes up by one for each Play and returns to 0 in Clear, so ids restart after a Clear.
	/// </summary>
	private int curIndex = 0;
	private Dictionary<int, TweenData> playingDatas = new Dictionary<int, TweenData>();
	private List<int> releaseIds = new List<int>();

	void Awake()
	{
		Instance = this;
	}
	
	void Update () 
	{
		// A copy is looped over because a value delegate or end callback may play or stop tweens.
		foreach(TweenData tweenData in new List<TweenData>(playingDatas.Values))
		{
			// A tween without a value delegate is dropped without its end callback.
			if(!tweenData.IsPlaying || tweenData.ValueDelegate == null)
			{
				// Ids are gathered and removed in LateUpdate, after every tween of this frame has run.
				releaseIds.Add(tweenData.TweenId);
				continue;
			}
			else if(tweenData.IsPause)
			{
				continue;
			}

			// Example: paused at 1.0 second and resumed 0.5 seconds ago gives 1.5; with Duration 2
			// the curve is still used.
			float curTime = tweenData.GetCurTime();
			if(curTime >= tweenData.Duration)
			{
				releaseIds.Add(tweenData.TweenId);
				tweenData.ValueDelegate(tweenData.EndValue);
				// Reset clears the id, so the release list must already hold the id before this
				// runs; it comes before the end callback so the callback can play the tween again.
				tweenData.Reset();
				if(tweenData.EndCallback != null)
				{
					tweenData.EndCallback(tweenData);
				}
				continue;
			}
			
			// GetCurveValue passes time, start value, total change and duration to the curve.
			tweenData.ValueDelegate(tweenData.GetCurveValue(curTime));
		}
	}

	void LateUpdate()
	{
		foreach (int key in releaseIds)
		{
			// The check covers ids listed twice or already removed by Stop or Clear during the
			// frame.
			if(playingDatas.ContainsKey(key))
			{
				playingDatas.Remove(key);
			}
		}
		releaseIds.Clear();
	}

	public void Clear()
	{
		// A copy is looped over because Stop removes entries from the dictionary; the tween's own
		// Stop also resets it, so it can be played again.
		foreach(TweenData tweenData in new List<TweenData>(playingDatas.Values))
		{
			if(tweenData.IsPlaying)
			{
				tweenData.Stop();
			}
		}
		playingDatas.Clear();
	    curIndex = 0;
	}

	/// <summary>
	/// Only builds the tween; nothing runs until TweenData.Play registers it.
	/// </summary>
	public TweenData Create(TweenType tweenType, float duration, float startValue, float endValue, TweenValueDelegate valDelegate)
	{
		TweenData tweenData = new TweenData(tweenType, duration, startValue, endValue, valDelegate);
		
		return tweenData;
	}

	public int GetCurTweenId()
	{
		// Post-increment, so the first id handed out is 0.
		return curIndex++;
	}

	public void Play(TweenData tweenData)
	{
		// Keyed by TweenId, so registering the same tween twice does not add a second entry.
		if(!playingDatas.ContainsKey(tweenData.TweenId))
		{
			playingDatas.Add(tweenData.TweenId, tweenData);
		}
	}

	public void Stop(TweenData tweenData)
	{
		// Only removes the entry; TweenData.Stop also resets the tween.
		if(playingDatas.ContainsKey(tweenData.TweenId))
		{
			playingDatas.Remove(tweenData.TweenId);
		}
	}
}

public class TweenData
{
	public TweenData(TweenType tweenType, float duration, float startValue, float endValue, TweenValueDelegate valDelegate)
	{
		// Reset leaves TweenId at -1 and IsPlaying false until Play.
		Reset();
		SetType(tweenType);
		Duration = duration;
		StartValue = startValue;
		EndValue = endValue;
		ValueDelegate = valDelegate;
	}

	public TweenType TweenType { get; private set; }
	public int TweenId { get; private set; }
	public float Duration { get; private set; }
	public float StartValue { get; set; }
	public float EndValue { get; set; }
	public float CurTime { get; private set; }
	public bool IsPlaying { get; private set; }
	public bool IsPause { get; private set; }

	public TweenValueDelegate ValueDelegate { get; set; }
	public TweenCurveDelegate CurveDelegate { get; private set; }
	public TweenEndCallback EndCallback { get; private set; }

	public DateTime StartTime { get; private set; }

	public void SetType(TweenType tweenType)
	{
		this.TweenType = tweenType;

		// A type not listed leaves CurveDelegate as it was, which is null on a newly constructed
		// tween.
		switch(tweenType)
		{
		case global::TweenType.LinearIn:
			this.CurveDelegate = TweenCurves.LinearIn;
			break;
		case global::TweenType.EaseInQuad:
			this.CurveDelegate = TweenCurves.EaseInQuad;
			break;
		case global::TweenType.EaseOutQuad:
			this.CurveDelegate = TweenCurves.EaseOutQuad;
			break;
		case global::TweenType.EaseInOutQuad:
			this.CurveDelegate = TweenCurves.EaseInOutQuad;
			break;
		case global::TweenType.EaseInCubic:
			this.CurveDelegate = TweenCurves.EaseInCubic;
			break;
		case global::TweenType.EaseOutCubic:
			this.CurveDelegate = TweenCurves.EaseOutCubic;
			break;
		case global::TweenType.EaseInOutCubic:
			this.CurveDelegate = TweenCurves.EaseInOutCubic;
			break;
		case global::TweenType.EaseInQuart:
			this.CurveDelegate = TweenCurves.EaseInQuart;
			break;
		case global::TweenType.EaseOutQuart:
			this.CurveDelegate = TweenCurves.EaseOutQuart;
			break;
		case global::TweenType.EaseInOutQuart:
			this.CurveDelegate = TweenCurves.EaseInOutQuart;
			break;
		case global::TweenType.EaseInQuint:
			this.CurveDelegate = TweenCurves.EaseInQuint;
			break;
		case global::TweenType.EaseOutQuint:
			this.CurveDelegate = TweenCurves.EaseOutQuint;
			break;
		case global::TweenType.EaseInOutQuint:
			this.CurveDelegate = TweenCurves.EaseInOutQuint;
			break;
		case global::TweenType.EaseInSine:
			this.CurveDelegate = TweenCurves.EaseInSine;
			break;
		case global::TweenType.EaseOutSine:
			this.CurveDelegate = TweenCurves.EaseOutSine;
			break;
		case global::TweenType.EaseInOutSine:
			this.CurveDelegate = TweenCurves.EaseInOutSine;
			break;
		case global::TweenType.EaseInExpo:
			this.CurveDelegate = TweenCurves.EaseInExpo;
			break;
		case global::TweenType.EaseOutExpo:
			this.CurveDelegate = TweenCurves.EaseOutExpo;
			break;
		case global::TweenType.EaseInOutExpo:
			this.CurveDelegate = TweenCurves.EaseInOutExpo;
			break;
		case global::TweenType.EaseInCirc:
			this.CurveDelegate = TweenCurves.EaseInCirc;
			break;
		case global::TweenType.EaseOutCirc:
			this.CurveDelegate = TweenCurves.EaseOutCirc;
			break;
		case global::TweenType.EaseInOutCirc:
			this.CurveDelegate = TweenCurves.EaseInOutCirc;
			break;
		default:
			break;
		}
	}

	public void Reset()
	{
		TweenId = -1;
		CurTime = 0;
		IsPlaying = false;
		IsPause = false;
	}

	public void Play(TweenEndCallback endCallback = null)
	{
		if(IsPlaying)
		{
			return;
		}

		TweenId = TweenManager.Instance.GetCurTweenId();
		IsPlaying = true;
		// CurTime is 0 here from the last Reset, so elapsed time starts at zero from this moment.
		StartTime = DateTime.Now; 
		EndCallback = endCallback;
		TweenManager.Instance.Play(this);
	}
	
	public void Stop()
	{
		if(!IsPlaying)
		{
			return;
		}
		
		TweenManager.Instance.Stop(this);
		Reset();
	}

	public void Pause()
	{
		if(IsPause)
		{
			return;
		}
		
		// Folds the elapsed time into CurTime. Resume then restarts the clock, so the paused span
		// is not counted: paused at 0.8 s, then resumed, the count goes on from 0.8.
		CurTime = GetCurTime();
		IsPause = true;
	}

	public void Resume()
	{
		if(!IsPause)
		{
			return;
		}
		
		IsPause = false;
		StartTime = DateTime.Now;
	}

	public float GetCurveValue(float time)
	{
		return CurveDelegate(time, StartValue, EndValue - StartValue, Duration);
	}

	public float GetCurTime()
	{
		TimeSpan ts = DateTime.Now - StartTime;
		// Elapsed seconds are CurTime plus the wall-clock milliseconds since StartTime times
		// 0.001.
		return CurTime + (float)ts.TotalMilliseconds * 0.001f;
	}
}
