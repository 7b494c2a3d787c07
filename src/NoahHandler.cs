/*
 * Connects to the Noah SDK at startup and handles its JSON result callbacks. Awake records the
 * singleton, keeps the object across scene loads and picks platform credentials; Start then sets
 * debug mode and calls Connect, so Awake's choice must come first. Each On* callback decodes a
 * Hashtable, maps its numeric "result" through Noah.ConvertResultState and switches on the state.
 * One retry counter is shared by the commit, connect, GUID and banner callbacks. A successful
 * connection sets isConnect, runs the registered success delegates and sends the user ID. Pausing
 * closes the banner and suspends, and resuming reconnects only after an earlier success.
 */
using System;
using System.Collections;
using UnityEngine;
using NoahUnity;

public class NoahHandler : MonoBehaviour , NoahHandlerInterface {

	public static bool noahDebug = false;		// ノアデバッグモード true:開発 false:本番
	/// <summary>
	/// Set true only by a successful OnConnect and cleared in OnDestroy; OnApplicationPause reads
	/// it to decide whether to reconnect on resume.
	/// </summary>
	public static bool isConnect = false;		// ノア接続完了
	/// <summary>
	/// Multicast delegate run once per successful connection; it stays null until something is
	/// registered, which OnConnect checks before calling it.
	/// </summary>
	public DefaultCallback connectSucceededEvent;
	
	// YOUR_APP_ID
	public static string consumer_key = "YOUR_APP_ID";
  	// YOUR_SECRET_KEY
 	public static string secret_key = "YOUR_SECRET_KEY";
  	// YOUR_ACTION_ID
  	public static string action_id = "YOUR_ACTION_ID";	

	/// <summary>
	/// Assigned in Awake, so the most recently awakened handler is the one returned.
	/// </summary>
	public static NoahHandler Instance { get; private set; }
	
	/// <summary>
	/// Counts calls re-issued after a failed result. For example, three failures give retries 1, 2
	/// and 3, and a fourth failure resets the counter to 0 without another call.
	/// </summary>
	private int retry = 0;
	
	public void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(this.transform.gameObject);
        // Only Android and iPhone builds replace the defaults; other platforms keep the initial
        // static values. Because the fields are static, the replaced values persist for later
        // calls.
        if (Application.platform == RuntimePlatform.Android)
            {
                consumer_key = "YOUR_ANDROID_APP_ID";
                secret_key = "YOUR_ANDROID_SECRET_KEY";
                action_id = "YOUR_ANDROID_ACTION_ID";
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                consumer_key = "YOUR_IOS_APP_ID";
                secret_key = "YOUR_IOS_SECRET_KEY";
                action_id = "YOUR_IOS_ACTION_ID";
            }
		
	}
	
	public void Start(){
		// Debug mode is the inverse of LHUtil.IsProduct().
		if(LHUtil.IsProduct()){
			noahDebug = false;
		}else{
			noahDebug = true;
		}
		
		// Debug mode is set before Connect so it applies to the connection attempt.
		Noah.Instance.SetDebugMode(noahDebug);
		Noah.Instance.Connect(consumer_key, secret_key, action_id);
	}
		
	public void OnApplicationPause(bool inPause)
	{
		if(inPause) 
		{
			// The banner is closed before the SDK is suspended.
			Noah.Instance.CloseBanner();
			Noah.Instance.Suspend();
		} else {
			Noah.Instance.Resume();
			// Reconnects on resume only if a connection had already succeeded, using the same
			// credentials as Start.
			if (isConnect) Noah.Instance.Connect(consumer_key, secret_key, action_id);
		}
	}
	
	public void OnDestroy()
	{
		// Cleared first, so a later resume on another handler does not reconnect on this handler's
		// stale state.
		isConnect = false;
		Noah.Instance.Suspend();
		Noah.Instance.Close();
	}
	
	public void On15minutes()
	{
	}
	
	/// <summary>
	/// Replaces every registered delegate, while Add and Remove combine with or detach from the
	/// existing list.
	/// </summary>
	public void SetSuccededEvent(DefaultCallback del)
	{
		this.connectSucceededEvent = del;
	}
	
	public void AddSuccededEvent(DefaultCallback del)
	{
		this.connectSucceededEvent += del;
	}
	
	public void RemoveSuccededEvent(DefaultCallback del)
	{
		this.connectSucceededEvent -= del;
	}

	public void OnCommit(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		// The result is parsed as an integer before ConvertResultState maps it to a state.
		string result = json[ "result" ].ToString();
		// This local reads the action ID from the payload and hides the static field, so a retry
		// re-commits the same action that failed.
		string action_id = json[ "action_id" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			if(retry < 3){
				retry++;
				Noah.Instance.Commit(action_id);
			}else{
				retry = 0;
			}
			break;
		case Noah.ResultState.Success:
			retry = 0;
			break;
		case Noah.ResultState.CommitOver:
			break;
		}
	}
	
	public void OnConnect(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		// Unconnected and Failure are handled the same way: reconnect with the same credentials
		// until the shared counter reaches 3.
		switch(Noah.ConvertResultState(Int32.Parse(result))) 
		{
			case Noah.ResultState.Unconnected:
				if(retry < 3)
				{
					retry++;
					Noah.Instance.Connect(consumer_key, secret_key, action_id);
				}else{
					retry = 0;
				}
				break;
			case Noah.ResultState.Failure:
				if(retry < 3)
				{
					retry++;
					Noah.Instance.Connect(consumer_key, secret_key, action_id);
				}else{
					retry = 0;
				}
				break;
			case Noah.ResultState.Success:
				retry = 0;
				// isConnect is set before the success delegates run, so they already see the
				// connected state.
				isConnect = true;
			
				// ノア接続成功したら前検証　
				if( connectSucceededEvent != null )
				{
					connectSucceededEvent();
				}

				// ノアのグローバルユーザID設定
                Noah.Instance.SetGUID(UserData.userId);

				// Logs the reward count only after a successful connection.
				Debug.Log ("GetRewordNum="+Noah.Instance.GetRewardNum());
				break;
		}
		// Logs the converted state for every decoded result, including states the switch does not
		// handle.
		Debug.Log("NoahConnect------------=" + Noah.ConvertResultState(Int32.Parse(result)));
	}
	
	public void OnDelete(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
			break;
		}
	}
	
	public void OnGetPoint(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
			break;
		}
	}
	
	public void OnGUID(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			// Here the counter changes but no call is re-issued.
			if(retry < 3)
			{
				retry++;
			}else{
				retry = 0;
			}
			break;
		case Noah.ResultState.Success:
			retry = 0;
			break;
		}
	}
	
	public void OnPurchased(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
			break;
		}
	}
	
	public void OnUsedPoint(string arg) {
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
			break;
		case Noah.ResultState.Mismatching:
			break;
		case Noah.ResultState.LackOfPoint:
			break;
		}
	}
	public void OnBannerView(string arg)
	{
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			if(retry < 3)
			{
				retry++;
				
				Noah.BannerSize size;
				
				// iPad uses the doubled wide banner size, and other devices use the normal wide
				// size.
				if(LHUtil.IsIpad())
				{
					size = Noah.BannerSize.SizeWide2x;
				}else{
					size = Noah.BannerSize.SizeWide;
				}
				
				// The size the SDK reports for the chosen banner is used to center it horizontally
				// and to place it at the bottom edge.
				Vector2 viewSize = Noah.Instance.GetBannerSize(size);
				
				if(LHUtil.IsIpad())
				{
					// The extra lift uses integer division. A height of 1536 gives 1536/720 = 2,
					// so the banner rises 80 pixels, while any height under 720 gives 0 and no
					// lift.
					Noah.Instance.ShowBannerView(size, (Screen.width - viewSize.x ) / 2, Screen.height - viewSize.y - 40*(Screen.height / 720)); 
				}else{
					Noah.Instance.ShowBannerView(size, (Screen.width - viewSize.x ) / 2, Screen.height - viewSize.y); 
				}
					
				// The upward effect is set after the banner is shown again.
				Noah.Instance.SetBannerEffect(Noah.BannerEffect.EffectUp); 
			}else{
				retry = 0;
			}
			break;
		case Noah.ResultState.Success:
			retry = 0;
			break;
		case Noah.ResultState.Ok:
			// Ok clears the counter just as Success does.
			retry = 0;
			break;
		case Noah.ResultState.Close:
			break;
		case Noah.ResultState.Change:
			break;
		}
	}
	
	public void OnReview(string arg)
	{
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
				break;
		case Noah.ResultState.Ok:
			break;
		case Noah.ResultState.Close:
			break;
		}
	}
	public void OnRewardView(string arg)
	{
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if (json == null) {
			return;
		}
		string result = json[ "result" ].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))) {
		case Noah.ResultState.Unconnected:
			break;
		case Noah.ResultState.Failure:
			break;
		case Noah.ResultState.Success:
			break;
		}
	}
	
	public void OnOffer(string arg)
	{
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if(json == null){
			return;
		}
		string result = json["result"].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))){
		case Noah.ResultState.Success:
			break;
		case Noah.ResultState.Close:
			break;
		}
	}
	
	public void OnShop(string arg)
	{
		Hashtable json = JSON.JsonDecode(arg) as Hashtable;
		if(json == null){
			return;
		}
		string result = json["result"].ToString();
		switch(Noah.ConvertResultState(Int32.Parse(result))){
		case Noah.ResultState.Success:
			break;
		case Noah.ResultState.Close:
			break;
		}
	}
	
    public void NoahBannerWallViewControllerDidFnish(string arg) {
        // The argument is an integer string cast directly to the SDK's orientation enum.
        NoahiOS.DeviceOrientation orientation = (NoahiOS.DeviceOrientation)(int.Parse(arg));
        // The coroutine is started by name, so it must stay a public IEnumerator method called
        // ResetOrientation.
        StartCoroutine("ResetOrientation",orientation);
    }
 
    public System.Collections.IEnumerator ResetOrientation(NoahiOS.DeviceOrientation orientation) {
        // Values outside the four listed cases leave the orientation as it is before autorotation
        // is restored.
        switch(orientation) {
            case NoahiOS.DeviceOrientation.Portrait: 
                 Screen.orientation = ScreenOrientation.Portrait;
                 break;
            case NoahiOS.DeviceOrientation.PortraitUpsideDown:
                 Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                 break;
            case NoahiOS.DeviceOrientation.LandscapeLeft:
                 Screen.orientation = ScreenOrientation.LandscapeLeft;
                 break;
            case NoahiOS.DeviceOrientation.LandscapeRight:
                 Screen.orientation = ScreenOrientation.LandscapeRight;
                 break;
        }
        // Waits a tenth of a second so the fixed orientation can take effect before autorotation
        // is enabled again.
        yield return new WaitForSeconds(.1f);
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
}
