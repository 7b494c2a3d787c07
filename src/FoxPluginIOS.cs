/*
 * Exposes static methods that each pass their arguments unchanged to one native function. The
 * functions are bound with DllImport "__Internal", so they resolve against code linked into the
 * app binary. Overloads that share a name pick different native functions by argument count. No
 * state is kept on the C# side, and the class holds no instance members even though it derives
 * from MonoBehaviour.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class FoxPluginIOS : MonoBehaviour {
	
	/// <summary>
	/// The extern names must exactly match the symbols the native library exports, because
	/// "__Internal" binding finds functions by name.
	/// </summary>
	[DllImport ("__Internal")]
	static extern void _sendConversion();

	[DllImport ("__Internal")]
	static extern void _sendConversionWithStartPage(string url);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionWithStartPageOnConsent(string url);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionWithBuid(string url, string buid);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionForMobageWithAppId(string mbgaAppId);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionForMobageWithStartPage(string url, string mbgaAppId);
	
	[DllImport ("__Internal")]
	static extern void _sendUserIdForMobage(string mbgaUserId);

	[DllImport ("__Internal")]
	static extern void _sendConversionWithCAReward(string url, string carAppKey);

	[DllImport ("__Internal")]
	static extern void _sendConversionWithCARewardBuid(string url, string buid, string carAppKey);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionForMobageWithAppIdCAReward(string mbgaAppId, string carAppKey);
	
	[DllImport ("__Internal")]
	static extern void _sendConversionForMobageWithStartPageCAReward(string url, string mbgaAppId, string carAppKey);

	[DllImport ("__Internal")]
	static extern void _setServerUrl(string serverUrl);

	[DllImport ("__Internal")]
	static extern void _setModeString(string mode);

	[DllImport ("__Internal")]
	static extern void _setMessage(string title, string msg);


  /// <summary>
  /// This native function takes only the int; the two-argument sendLtv overload goes to _sendLtv2
  /// instead.
  /// </summary>
  [DllImport ("__Internal")]
  static extern void _sendLtv(int ltv);
  
  [DllImport ("__Internal")]
  static extern void _sendLtv2(int ltvpoint, string ad);

	[DllImport ("__Internal")]
	static extern void _addParameter(string name, string val);


	//------ LTV ---------

  [DllImport ("__Internal")]
    static extern void _ltvOpenBrowser(string url);
    
  [DllImport ("__Internal")]
    static extern void _setLtvCookie();


	[DllImport ("__Internal")]
		static extern void _sendStartSession();
	
	[DllImport ("__Internal")]
		static extern void _sendEndSession();
	
	/// <summary>
	/// Arguments are marshalled by position, so the native signature must keep this order and these
	/// types: three strings, then an int.
	/// </summary>
	[DllImport ("__Internal")]
		static extern void _sendEvent(string eventName,
	                           string action,
	                           string label,
	                           int value);
	
	/// <summary>
	/// Price crosses as a double and quantity as an int, in this exact order; swapping two string
	/// parameters here would silently mislabel fields on the native side.
	/// </summary>
	[DllImport ("__Internal")]
		static extern void _sendEventPurchase(string eventName,
		                                   string action,
		                                   string label,
		                                   string orderId,
		                                   string sku,
		                                   string itemName,
		                                   double price,
		                                   int quantity,
		                                   string currency);
	
	[DllImport ("__Internal")]
		static extern void _sendUserInfo(string userId,
	                          string userAttr1,
	                          string userAttr2,
	                          string userAttr3,
	                          string userAttr4,
	                          string userAttr5);
	
	/// <summary>
	/// The one-argument overload calls _sendConversionWithStartPage; the two-argument overload
	/// below calls _sendConversionWithBuid, so adding a buid changes which native function runs.
	/// </summary>
	public static void sendConversionWithStartPage(string url){
		_sendConversionWithStartPage(url);
	}

	public static void sendConversion(){
		_sendConversion();
	}

	public static void sendConversionWithStartPageOnConsent(string url){
		_sendConversionWithStartPageOnConsent(url);
	}
	
	
	public static void sendConversionWithStartPage(string url, string buid){
		_sendConversionWithBuid(url, buid);
	}
	
	
	/// <summary>
	/// With one argument only the app id is sent; with two, as below, the url comes first and the
	/// native function changes to the StartPage variant.
	/// </summary>
	public static void sendConversionForMobage(string mbgaAppId){
		_sendConversionForMobageWithAppId(mbgaAppId);
	}
	
	
	
	public static void sendConversionForMobage(string url, string mbgaAppId){
		_sendConversionForMobageWithStartPage(url, mbgaAppId);
	}
	
	
	
	public static void sendUserIdForMobage(string mbgaUserId){
		_sendUserIdForMobage(mbgaUserId);
	}
	

	public static void sendConversionWithCAReward(string url, string carAppKey){
		_sendConversionWithCAReward(url, carAppKey);
	}


	/// <summary>
	/// The three-argument form passes url, buid, then carAppKey, in that order, to
	/// _sendConversionWithCARewardBuid.
	/// </summary>
	public static void sendConversionWithCAReward(string url, string buid, string carAppKey){
		_sendConversionWithCARewardBuid(url, buid, carAppKey);
	}



	public static void sendConversionForMobageWithCAReward(string mbgaAppId, string carAppKey){
		_sendConversionForMobageWithAppIdCAReward(mbgaAppId, carAppKey);
	}



	/// <summary>
	/// The url goes before the app id, matching the one-argument Mobage form with the url added at
	/// the front.
	/// </summary>
	public static void sendConversionForMobageWithCAReward(string url, string mbgaAppId, string carAppKey){
		_sendConversionForMobageWithStartPageCAReward(url, mbgaAppId, carAppKey);
	}

	public static void setServerUrl(string serverUrl)
	{
		_setServerUrl(serverUrl);
	}

	/// <summary>
	/// The public name drops the String suffix but forwards to _setModeString with the text
	/// unchanged.
	/// </summary>
	public static void setMode(string mode)
	{
		_setModeString(mode);
	}

	public static void setMessage(string title, string msg)
	{
		_setMessage(title,msg);
	}
	
	public static void sendLtv(int ltv)
	{
		_sendLtv(ltv);
	}
	
	/// <summary>
	/// The ltv argument is passed as the native ltvpoint parameter, together with the ad string.
	/// </summary>
	public static void sendLtv(int ltv, string ad)
	{
		_sendLtv2(ltv,ad);
	}

	public static void addParameter(string name, string val)
	{
		_addParameter(name, val);
	}

	
	/// <summary>
	/// Start and end are separate native calls and nothing here tracks whether a session is open,
	/// so the caller must pair them.
	/// </summary>
	public static void sendStartSession() {
		_sendStartSession();
	}
	
	public static void sendEndSession() {
		_sendEndSession();
	}
	
	public static void sendEvent(string eventName,
	                             string action,
	                             string label,
	                             int value) {
		_sendEvent(eventName, action, label, value);
	}
	
	public static void sendEventPurchase(string eventName,
		                                  string action,
		                                  string label,
		                                  string orderId,
		                                  string sku,
		                                  string itemName,
		                                  double price,
		                                  int quantity,
		                                  string currency){
		_sendEventPurchase(eventName,
		                   action,
		                   label,
		                   orderId,
		                   sku,
		                   itemName,
		                   price,
		                   quantity,
		                   currency);
	}
	
	/// <summary>
	/// All six strings are forwarded in their declared order; the native side takes them by
	/// position.
	/// </summary>
	public static void sendUserInfo(string userId,
	                                string userAttr1,
	                                string userAttr2,
	                                string userAttr3,
	                                string userAttr4,
	                                string userAttr5){
		_sendUserInfo(userId,
		              userAttr1,
		              userAttr2,
		              userAttr3,
		              userAttr4,
		              userAttr5);
	}
}
