/*
 * Gives static helpers for platform and build checks, the server address, a cached iOS major
 * version, and an HMAC-SHA256 request hash. IOSVersion parses the OS string once and caches it for
 * isEequalsIOS7. IsSmartPhone and Debug.isDebugBuild select the address in GetFQDN and decide
 * which of IsDevelop, IsSandbox and IsProduct holds; on any platform exactly one of those three is
 * true.
 */
using UnityEngine;

using System;
using System.Text;
using System.Security.Cryptography;

public class LHUtil : MonoBehaviour
{
	private static int IOS_VERSION_7 = 7;
	/// <summary>
	/// Holds -1 until the first IOSVersion call, then keeps the parsed value for all later calls.
	/// </summary>
	private static int _IOSVersion = -1;
	
	public static int IOSVersion()
	{
		
		
		if(_IOSVersion == -1)
		{
			
			int version 	= -1;
			
			// ex) 4.3.3 
			int idx 		= SystemInfo.operatingSystem.IndexOf("OS")+3;
			int len 		= SystemInfo.operatingSystem.Length;
			string strVer  = SystemInfo.operatingSystem.Substring(idx,len-idx); 
			
			string[] strSplitVer = strVer.Split('.');
			
			// A failed parse leaves version at 0, and that 0 is cached, so the string is not
			// parsed again.
			int.TryParse( strSplitVer[0], out version );
			
			_IOSVersion = version;
		}
		else
		{
			// Logs only on calls that find a cached value.
			LHDebug.Log("$$$$ _IOSVersion=["+_IOSVersion+"] "); 		
		}
		
		
		return _IOSVersion;
	}
	
	
	public static string NewGuid()
	{
		return System.Guid.NewGuid().ToString();
	}
	
	public static bool isEequalsIOS7()
	{
		
		// An unparsed version caches as 0, so this returns false.
		if( LHUtil.IOSVersion() >= LHUtil.IOS_VERSION_7 ) return true;
		
		return false;
	}
	
	
	public static string GetFQDN ()
	{
		// The server this machine runs in its place, when the setting names one.
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if(!string.IsNullOrEmpty(server))
			return server;
		
		// Without the setting, phone builds pick their address by debug or release build. Every
		// other platform gets the first address.
		if(LHUtil.IsSmartPhone())
		{
			if(Debug.isDebugBuild)
				return "http://203.0.113.10";
			else 
				return "https://api.example";
			
		} 
		else 
		{
			return "http://203.0.113.10";
		}
	}
	
	public static bool IsDevelop()
	{
		if(IsSmartPhone())
			return false;
		
		return true;
	}
	
	public static bool IsSandbox()
	{
		if(IsSmartPhone())
		{
			if(Debug.isDebugBuild)
				return true;
			else
				return false;
		}
		else
		{	
			return  false;
		}
	}
	
	public static bool IsProduct()
	{
		if(IsSmartPhone())
		{
			if(Debug.isDebugBuild)
				return false;
			else
				return true;
		}
		else
		{	
			return  false;
		}
	}
	
	public static bool IsSmartPhone()
	{
		if(IsAndroid() || IsiPhone())
			return true;
		
		return false;
	}
	
	public static bool IsAndroid()
	{
		if(Application.platform == RuntimePlatform.Android)
			return true;
		
		return false;
	}
	
	public static bool IsiPhone()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			return true;
		
		return false;
	}
	
	public static bool IsEditor()
	{
		if(IsWinowsEditor() || IsOSXEditor()) 
			return true;
		
		return false;
	}
	
	public static bool IsWinowsEditor()
	{
		if(Application.platform == RuntimePlatform.WindowsEditor) 
			return true;
		
		return false;
	}
	
	public static bool IsOSXEditor()
	{
		if(Application.platform == RuntimePlatform.OSXEditor) 
			return true;
		
		return false;
	}
	
	public static  bool IsIphone5()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{	
			// Generation is read only after the platform check confirms an iOS player.
			switch(iPhone.generation)
			{
				case iPhoneGeneration.iPhone5:
				case iPhoneGeneration.iPodTouch5Gen:
					return true;
			}
			
			
			return false;
		}
		return false;
	}
	
	public static bool IsIpad()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{	
			switch(iPhone.generation)
			{
				case iPhoneGeneration.iPad1Gen:
				case iPhoneGeneration.iPad2Gen:
				case iPhoneGeneration.iPad3Gen:
				case iPhoneGeneration.iPad4Gen:
				case iPhoneGeneration.iPadMini1Gen:
				case iPhoneGeneration.iPadUnknown:
					return true;
			}
			
			
			return false;
		}
		return false;
	}
	
	public static string MakeHash(string loginhash, string inSecretKdy)
	{
				
		var key 			= Encoding.UTF8.GetBytes(inSecretKdy);
		// The HMAC key is NwDefine.SECRET_KEY followed by loginhash, and the message is
		// inSecretKdy, both as UTF-8.
		var serverkdy 		= Encoding.UTF8.GetBytes(NwDefine.SECRET_KEY + loginhash);
		var sha256 			= new HMACSHA256(serverkdy);
		byte[] hashValue 	= sha256.ComputeHash(key);
		
		sha256.Clear(); 
		
		var hashValStr     	= string.Empty;
		foreach(byte b in hashValue)
		{
			// PadLeft turns byte 0x0a into "0a", so the result is always 64 lowercase hex
			// characters.
			hashValStr 		+= Convert.ToString(b, 16).PadLeft(2, '0');
		}
		
		return hashValStr;
	}

}
