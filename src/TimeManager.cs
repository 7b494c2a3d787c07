/*
 * Keeps one game-wide speed step in static state shared by every caller. SetTimeScale remembers
 * the previous step for ReturnPrevTimeScale and derives an integer frame rate from the rate table.
 * The other setters leave STOP untouched.
 */
using UnityEngine;

public class TimeManager {
    public enum TimeScale {
        STOP = 0,
        NORMAL = 1,
        FAST = 2,
        VERY_FAST = 3,
        DEBUG = 4,
        NUM,
        OFF = STOP,
        Stop = STOP,
        MID = NORMAL
    }
    /// <summary>
    /// Indexed by the TimeScale value: NUM is 5, which matches the five entries.
    /// </summary>
    static float[] _timeScaleRates = { 0.0f, 1.0f, 2.0f, 4.0f, 24.0f };

    /// <summary>
    /// 1フレームの更新をすべて実施済みか
    /// </summary>
    public static int frameProgress { get; set; }

    static TimeScale _prevScale { get; set; }
    static TimeScale _currScale { get; set; }
    static int _frameRate { get; set; }

    /// <summary>
    /// Mainloop（System）を止めて、GameUpdateを動かす
    /// </summary>
    public static void StopOnlyMainLoop() {
        SetTimeScale( TimeScale.STOP );
        // Unity's own time keeps running while IsUpdate reports false.
        Time.timeScale = 1.0f;
    }
    public static bool IsUpdate {
        get {
            return _currScale != TimeScale.STOP;
        }
    }
    public static int FrameRate {
        get {
            return _frameRate;
        }
    }
    public static TimeScale CurrScale {
        get {
            return _currScale;
        }
    }
    public static void SetTimeScale(TimeScale inScale) {
        if(_currScale == inScale) {
            return;
        }
        _prevScale = _currScale;
        _currScale = inScale;
        // For example, FAST is index 2, so the rate is 2.0 and the frame rate is 2.
        _frameRate = (int)_timeScaleRates[(int)inScale];
    }
    public static void ReturnPrevTimeScale() {
        SetTimeScale( _prevScale );
    }
    public static void NextTimeScale() {
        if ( !IsUpdate ) {
            return;
        }
        // From DEBUG (4), next is 5, which equals NUM, so the cycle wraps to NORMAL. Cycling never
        // lands on STOP.
        var next = (int)_currScale + 1;
        if(next >= (int)TimeScale.NUM) {
            next = (int)TimeScale.NORMAL;
        }
        SetTimeScale( (TimeScale)next );
    }
    /// <summary>
    /// STOP状態でなければ、NORMALに遷移させる処理
    /// </summary>
    public static void SetNormalTime() {
        if ( _currScale != TimeScale.STOP ) {
            SetTimeScale( TimeScale.NORMAL );
        }
    }

    /// <summary>
    /// STOP状態でなければ、VERY_FAST状態に遷移させる処理
    /// </summary>
    public static void SetFastTime() {
        if ( _currScale != TimeScale.STOP ) {
            SetTimeScale( TimeScale.VERY_FAST );
        }
    }
    /// <summary>
    /// 倍速ファームウェアを適用した場合
    /// 倍速＝現在のVERY_FAST速度になる
    /// </summary>
    public static void SetAccelTime() {
        // _frameRate keeps its old value until SetTimeScale switches to a different step.
        _timeScaleRates[(int)TimeScale.VERY_FAST] = _timeScaleRates[(int)TimeScale.DEBUG];
    }
}
