/*
 * Gives analytics calls one fixed set of virtual methods whose base bodies do nothing, and
 * getAgentVersion returns 0. Singleton creates one FlurryPlugin_iOS on its first call, stores it
 * in _instance, and hands that same object back on every later call. Callers get the object from
 * Singleton and call methods on it, so whatever an override does takes the place of these empty
 * bodies.
 */
using System;

using UnityEngine;

public class FlurryPlugin {
	
	/// <summary>
	/// The iOS subclass casts these values to int and passes them to native code, so renumbering a
	/// member changes what the native side receives.
	/// </summary>
	public enum LogLevel {DEFAULT = 1, DEBUG = 2, HIGHEST = 3};
	public enum Gender {MALE = 1, FEMALE = 2};

	private static FlurryPlugin _instance = null;

	/// <summary>
	/// The null check runs only on the first call, so even a plain FlurryPlugin is never returned
	/// from here.
	/// </summary>
	public static FlurryPlugin Singleton ()
	{
		if (_instance == null) {

			_instance = new FlurryPlugin_iOS ();
		}
		return _instance;
	}
	
    public virtual void onStartSession(String inAPIKey) {}

	public virtual void logEvent(String inEventName) {}
	
	public virtual void logEvent(String inEventName, String[] inParameters) {}
	
	public virtual void logEvent(String inEventName, bool isTimed) {}
	
	public virtual void logEvent(String inEventName, String[] inParameters, bool isTimed) {}
	
	public virtual void onPageView() {}
	
	public virtual void setAge(int inAge) {}
	
	public virtual void setGender(Gender inGender) {}
	
	public virtual void setUserId(String inUserId) {}
	
	public virtual void setVersionName(String inVersion) {}

	public virtual int getAgentVersion() {
		return 0;
	}
	
	public virtual void setContinueSessionMillis (int inSeconds) {}
	
	public virtual void setLogEvents(bool isLogEvents) {}
	
	public virtual void setUseHttps(bool isUseHttps) {}
	
	public virtual void setDebugLogEnabled(bool isEnabled) {}
	
	public virtual void setDebugLogLevel(LogLevel inLogLevel) {}
	
	public virtual void onEndSession() {}
	
	public virtual void setReportLocation(bool isReportLocation) {}
	
	public virtual void endTimedEvent(String inEventName) {}

	public virtual void setCaptureUncaughtExceptions(bool isEnabled) {}
	
	public virtual void onError(String inErrorId, String inMessage, String inErrorClass) {}
	
	public virtual void onEvent (String inEventName)
	{
	}
	
	public virtual void onEvent (String inEventName, String[] inParameters)
	{
	}
	
	public virtual void endTimedEvent(String inEventName, String[] inParameters)
	{}
}
