/*
 * Sends analytics to the Flurry plugin through static calls that share an API key and an
 * initialized flag. Initialize picks a key by build environment; when one is set, it starts a
 * session, reports the client version and logs a page view, and only then reports success.
 * logEvent sends only a non-blank event name while the network is reachable. EndSession clears the
 * state and ends the session on Android only.
 */
using UnityEngine;
using System;

public class FlurryManager 
{
	private static bool _isInitialize;
	private static string _apiKey = string.Empty;

	public FlurryManager() 
    {
    }

	public static void Initialize() 
    {
		if (LHUtil.IsProduct()) 
        {
			_apiKey = "YOUR_FLURRY_API_KEY_PRODUCT";
		}
        else if (LHUtil.IsSandbox())
        {
			_apiKey = "YOUR_FLURRY_API_KEY_SANDBOX";
		}
		_isInitialize = false;
		if (!string.IsNullOrEmpty(_apiKey)) 
        {
            FlurryPlugin.Singleton().onStartSession(_apiKey);
            FlurryPlugin.Singleton().setVersionName(Config.CLIENT_VERSION);
			FlurryPlugin.Singleton().onPageView();
			_isInitialize = true;
		}
		Debug.Log ("--  FlurryManager:Initialize() _isInitialize="+_isInitialize);
	}
	public static bool isInit() {
		return _isInitialize;
	}

	
	public static void logEvent(string inEventName) 
    {
		// An empty array sends the event through the plugin overload that takes no parameters.
		logEvent(inEventName, new string[0]);
	}
	

	public static void logEvent(string inEventName, string[] inParameters) 
    {
		// inEventName must not be null, because Trim is called on it directly.
		if (inEventName.Trim().Length == 0) return;
		if (Application.internetReachability == NetworkReachability.NotReachable) return;

        if (inParameters.Length == 0)
        {
            FlurryPlugin.Singleton().logEvent(inEventName);
        }
        else 
        {
            FlurryPlugin.Singleton().logEvent(inEventName, inParameters);
        }
        Debug.Log("--  FlurryManager:logEvent() inEventName=" + inEventName + " Parameters.Length=" + inParameters.Length);
    }
	
	public static void EndSession() {
		// On other platforms, the key and flag stay set and no session end is sent.
		if(Application.platform == RuntimePlatform.Android){
			_apiKey = string.Empty;
			_isInitialize = false;
            FlurryPlugin.Singleton().onEndSession();
		}

		Debug.Log ("--  FlurryManager:EndSession() ");
	}
}
