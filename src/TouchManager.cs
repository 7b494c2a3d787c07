/*
 * Turns input into gesture messages sent with SendMessage to targetObject, none of which need a
 * receiver. It sends "touch" when one finger lands, "drag" with per-frame movement, and "tap" when
 * a short, still, single touch is released. It also sends "pinch" with the change in two-finger
 * distance and "release" when all fingers lift. Update counts the active fingers in Input.touches
 * and routes the count to one of the updateTouch methods, which together run a state machine over
 * TouchState. NONE stops all processing and WAIT is idle. updateInputMouse maps mouse buttons onto
 * the same flow but is not called from Update.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	static private TouchManager Instance;

	public enum TouchState
	{
		NONE,
		WAIT,
		TOUCH_ONE,
		TOUCH_TWO,
		TOUCH_MULTIPLE
    }
    public TouchState initState;
    public float oneTouchEnabledTime;   // タッチ判定に使用する時間(TouchOneが対象;マルチタッチには設定できない)
    public float minDragDistance;   // ドラッグ判定に使用する距離
    public GameObject targetObject;

    private TouchState _currState { get; set; }
    private float touchOneTime { get; set; }	// タッチ中の合計tap時間
    private Vector2 touchOnePos { get; set; }	// タッチ中の直前の地点
    private float touchTwoDiffDist { get; set; }    // 2点タッチ間の直前の距離
    private bool isDrag { get; set; }           // ドラッグジェスチャのフラグ
    private bool isMultiTouch { get; set; }     // マルチタッチを使ったジェスチャのフラグ

    private string _touchMethodName = "touch";
    private string _tapMethodName = "tap";
    private string _dragMethodName = "drag";
    private string _pinchMethodName = "pinch";
    private string _releaseMethodName = "release";


    public void Awake()
    {
        // Starting in initState means NONE set in the inspector keeps input off until SetTouchFlag
        // or setEnabled switches it to WAIT.
        _currState = initState;
        init();
    }

    public void Update()
    {
        if (_currState == TouchState.NONE)
        {
            return;
        }

        if(targetObject == null)
        {
            return;
        }

        updateInputTouch();
    }

    public void SetTouchFlag(bool isTouch)
    {
        _currState = isTouch ? TouchState.WAIT : TouchState.NONE;
    }

    /// <summary>
    /// マウス入力情報を使ってタッチ情報を更新する
    /// </summary>
    public void updateInputMouse()
    {
        switch (_currState)
        {
            case TouchState.WAIT:
                if (Input.GetMouseButtonDown(0))
                {
                    updateTouchOne(Input.mousePosition);
                }
                else if(Input.GetMouseButtonDown(1))
                {
                    float dDist = Mathf.Sqrt(Input.mousePosition.x * Input.mousePosition.x + Input.mousePosition.y * Input.mousePosition.y);
                    updateTouchTwo(dDist);
                }
                break;
            case TouchState.TOUCH_ONE:
                if (Input.GetMouseButtonUp(0))
                {
                    updateTouchZero();
                }
                else if(Input.GetMouseButtonDown(1))
                {
                    float dDist = Mathf.Sqrt(Input.mousePosition.x * Input.mousePosition.x + Input.mousePosition.y * Input.mousePosition.y);
                    updateTouchTwo(dDist);
                }
                else
                {
                    updateTouchOne(Input.mousePosition);
                }
                break;
            case TouchState.TOUCH_TWO:
                if (Input.GetMouseButtonUp(1))
                {
                    updateTouchZero();
                }
                else
                {
                    float dDist = Mathf.Sqrt(Input.mousePosition.x * Input.mousePosition.x + Input.mousePosition.y * Input.mousePosition.y);
                    updateTouchTwo(dDist);
                }
                break;
        }
    }

    /// <summary>
    /// タッチ入力情報を使ってタッチ情報を更新する
    /// </summary>
    public void updateInputTouch()
    {
        int cnt = 0;
        // Only fingers that have not ended or been canceled are stored, and the loop stops at
        // three, so the array never overflows. Three or more fingers go to updateTouchMultiple.
        Vector2[] touchPosArr = new Vector2[3];
        foreach (var touch in Input.touches)
        {
            if ((touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled))
            {
                continue;
            }

            touchPosArr[cnt] = touch.position;
            cnt++;
            if (cnt >= 3)
            {
                break;
            }
        }
        switch (cnt)
        {
            case 0:
                updateTouchZero();
                break;
            case 1:
                updateTouchOne(touchPosArr[0]);
                break;
            case 2:
                updateTouchTwo(touchPosArr);
                break;
            case 3:
            case 4:
            case 5:
                updateTouchMultiple();
                break;
        }
    }

    public void init()
    {
        touchOneTime = 0.0f;
        isMultiTouch = false;
        isDrag = false;
    }

    public void setEnabled(bool enabled)
    {
        _currState = enabled ? TouchState.WAIT : TouchState.NONE;
    }

    public void updateTouchZero()
    {
        // Returning in WAIT makes release go out once per gesture, not once per idle frame.
        if (_currState == TouchState.WAIT)
        {
            return;
        }

        if (_currState == TouchState.TOUCH_ONE)
        {
            // A tap needs no multi-touch, no drag and a hold shorter than oneTouchEnabledTime.
            // With 0.3 seconds, a still 0.2 second press taps at its last position. After two or
            // more fingers, only release is sent.
            if ((isMultiTouch == false) && (isDrag == false) && (touchOneTime < oneTouchEnabledTime))
            {
                targetObject.SendMessage(_tapMethodName, Helper.FormatScreenSize(touchOnePos), SendMessageOptions.DontRequireReceiver);
            }
        }

        targetObject.SendMessage(_releaseMethodName, null, SendMessageOptions.DontRequireReceiver);
        _currState = TouchState.WAIT;
        init();
    }

    public void updateTouchOne(Vector2 inTouchPos)
    {
        // Once two or more fingers have been seen, going back to one finger does nothing until all
        // fingers lift, because only init clears isMultiTouch.
        if (isMultiTouch == true)
        {
            return;
        }

        if (_currState == TouchState.WAIT)
        {
            _currState = TouchState.TOUCH_ONE;
            targetObject.SendMessage(_touchMethodName, Helper.FormatScreenSize(inTouchPos), SendMessageOptions.DontRequireReceiver);
        }
        else if(_currState == TouchState.TOUCH_ONE)
        {
            // The drag delta is in raw screen units, unlike the touch and tap positions, which go
            // through Helper.FormatScreenSize.
            targetObject.SendMessage(_dragMethodName, (inTouchPos - touchOnePos), SendMessageOptions.DontRequireReceiver);
            
            // Squared lengths are compared. With minDragDistance 10, a move of (6,8) gives 100,
            // which is not above 100, so it is not yet a drag.
            float dragDist = (inTouchPos - touchOnePos).sqrMagnitude;
            if(dragDist > (minDragDistance * minDragDistance))
            {
                isDrag = true;
            }

            touchOneTime += Time.deltaTime;
        }

        touchOnePos = inTouchPos;
    }

    public void updateTouchTwo(Vector2[] inTouchPos)
    {
        float diffX = inTouchPos[0].x - inTouchPos[1].x;
        float diffY = inTouchPos[0].y - inTouchPos[1].y;
		float diffDist = Mathf.Sqrt(diffX * diffX + diffY * diffY);

        updateTouchTwo(diffDist);
    }


    public void updateTouchTwo(float inDiffDist)
    {
        // The first two-finger frame only records the distance, and pinching starts on the next
        // frame. Example: 100 then 120 sends +20, so spreading is positive and closing is
        // negative.
        if (_currState == TouchState.WAIT || _currState == TouchState.TOUCH_ONE)
        {
            _currState = TouchState.TOUCH_TWO;
            isMultiTouch = true;
        }
        else
        {
            if (touchTwoDiffDist != inDiffDist)
            {
                targetObject.SendMessage(_pinchMethodName, (inDiffDist - touchTwoDiffDist), SendMessageOptions.DontRequireReceiver);
            }
        }

        touchTwoDiffDist = inDiffDist;
    }

    public void updateTouchMultiple()
    {
        // Marks the gesture as multi-touch, so no tap follows and single-finger updates are
        // ignored until every finger lifts.
        _currState = TouchState.TOUCH_MULTIPLE;
        isMultiTouch = true;
    }
}
