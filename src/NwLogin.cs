/*
 * Logs in at the endpoint held in CommandType, sending a hash built from ResHash and the user id
 * plus the local data, and on success passes the returned uuid and token to Setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwLogin : NwBase
{
	public string ResHash = string.Empty;
	public string ResToken = string.Empty;
	public string CommandType = string.Empty;

	public NwLogin()
	{
	}

	public IEnumerator download()
	{
		if (!NwDefine.IsLoadFromNetwork) yield break;
		
		// Set once before the loop, so CommandType and ResHash must be assigned before download
		// starts.
		_command = CommandType;
		
		while(true)
		{
			// 通信データの作成
			CreatePostData();
			
			AddPostData("login_hash",	NwBase.MakeHashLogin(ResHash, UserData.userId));		
						
			AddPostData("localdata",	UserData.GetLocalData());
						
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
		
		if( !IsSuccess ) yield break;
		// uuid goes through ToString, while token is cast directly, so token has to arrive as a
		// string.
		string returnUUID  = ((Hashtable)_data)["uuid"].ToString();
		string returnToken = (string)((Hashtable)_data)["token"];

		Setting(true, returnUUID, returnToken);
	}

	public void ReLogin()
	{
		Setting(false, string.Empty, string.Empty);
	}
}
