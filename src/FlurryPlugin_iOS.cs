using System;

using UnityEngine;
using System.Runtime.InteropServices;

public class FlurryPlugin_iOS : FlurryPlugin {
	
	#if UNITY_IOS
	[DllImport ("__Internal")]
	static extern void onStartSession_(String inAPIKey);

	[DllImport ("__Internal")]
	static extern void logEvent1_(String inEventName);
	
	[DllImport ("__Internal")]
	static extern void logEvent2_(String inEventName, String[] inParameters, int inLength);
	
	[DllImport ("__Internal")]
	static extern void logEvent3_(String inEventName, bool isTimed);
	
	[DllImport ("__Internal")]
	static extern void logEvent4_(String inEventName, String[] inParameters, int inLength, bool isTimed);
	
	[DllImport ("__Internal")]
	static extern void onPageView_();
	
	[DllImport ("__Internal")]
	static extern void setAge_(int inAge);
	
	[DllImport ("__Internal")]
	static extern void setGender_(int inGender);
	
	[DllImport ("__Internal")]
	static extern void setUserId_(String inUserId);
	
	[DllImport ("__Internal")]
	static extern void setVersionName_(String inVersion);

	[DllImport ("__Internal")]
	static extern int getAgentVersion_();
	
	[DllImport ("__Internal")]
	static extern void setContinueSessionMillis_ (int inSeconds);
	
	[DllImport ("__Internal")]
	static extern void setLogEvents_(bool isLogEvents);
	
	[DllImport ("__Internal")]
	static extern void setUseHttps_(bool isUseHttps);
	
	[DllImport ("__Internal")]
	static extern void setLogEnabled_(bool isEnabled);
	
	[DllImport ("__Internal")]
	static extern void setDebugLogLevel_(int inLogLevel);

	[DllImport ("__Internal")]
	static extern void endTimedEvent_(String inEventName, String[] inParameters, int inLength);
	#endif
	
	public override void onStartSession(string inAPIKey) {
		#if UNITY_IOS
		onStartSession_(inAPIKey);
		#endif
	}
	
	public override void logEvent(String inEventName) {
		#if UNITY_IOS
		logEvent1_(inEventName);
		#endif
	}
	
	public override void logEvent(String inEventName, String[] inParameters) {
		#if UNITY_IOS
		int length = inParameters.Length;
		logEvent2_(inEventName, inParameters, length);
		#endif
	}
	
	public override void logEvent(String inEventName, bool isTimed) {
		#if UNITY_IOS
		logEvent3_(inEventName, isTimed);
		#endif
	}
	
	public override void logEvent(String inEventName, String[] inParameters, bool isTimed) {
		#if UNITY_IOS
		int length = inParameters.Length;
		logEvent4_(inEventName, inParameters, length, isTimed);
		#endif
	}
	
	public override void onPageView() {
		#if UNITY_IOS
		onPageView_();
		#endif
	}
	
	public override void setAge(int inAge) {
		#if UNITY_IOS
		setAge_(inAge);
		#endif
	}
	
	public override void setGender(Gender inGender) {
		#if UNITY_IOS
		setGender_((int)inGender);
		#endif
	}
	
	public override void setUserId(String inUserId) {
		#if UNITY_IOS
		setUserId_(inUserId);
		#endif
	}
	
	public override void setVersionName(String inVersion) {
		#if UNITY_IOS
		setVersionName_(inVersion);
		#endif
	}

	public override int getAgentVersion() {
		#if UNITY_IOS
		return getAgentVersion_();
		#else
		return 0;
		#endif
	}
	
	public override void setContinueSessionMillis (int inSeconds) {
		#if UNITY_IOS
		setContinueSessionMillis_(inSeconds);
		#endif
	}
	
	public override void setLogEvents(bool isLogEvents) {
		#if UNITY_IOS
		setLogEvents_(isLogEvents);
		#endif
	}
	
	public override void setUseHttps(bool isUseHttps) {
		#if UNITY_IOS
		setUseHttps_(isUseHttps);
		#endif
	}
	
	public override void setDebugLogEnabled(bool isEnabled) {
		#if UNITY_IOS
		setLogEnabled_(isEnabled);
		#endif
	}
	
	public override void setDebugLogLevel(LogLevel inLogLevel) {
		#if UNITY_IOS
		setDebugLogLevel_((int)inLogLevel);
		#endif
	}
	
	public override void endTimedEvent (String inEventName, String[] inParameters)
	{
		#if UNITY_IOS
		int length = inParameters.Length;
		endTimedEvent_(inEventName, inParameters, length);
		#endif
	}

	/*
	 * not available
	 */
	public override void onEndSession() {
	}
	
	public override void setReportLocation(bool isReportLocation) {
	}
	
	public override void setCaptureUncaughtExceptions(bool isEnabled) {
	}
	
	public override void endTimedEvent(String inEventName) {
	}
	
	public override void onError(String inErrorId, String inMessage, String inErrorClass) {
	}
	
	public override void onEvent (String inEventName) {
	}
	
	public override void onEvent (String inEventName, String[] inParameters) {
	}
}
