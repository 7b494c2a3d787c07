/*
 * Sends the player's push setting and the registration ids held in ids to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdatePush : NwBase
{
	public int itemType;
	public string ids = string.Empty;

	public NwUpdatePush()
	{
	}
	
	public IEnumerator download()
	{
		// Converted to text once before the loop, so every pass sends the same value even if the
		// setting changes meanwhile.
		var localPushNotify		= UserData.pushNotify.ToString();
		
		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}
		
		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_UPDATE_PUSH;
			
			// 通信データの作成
			CreatePostData();
			AddPostData( "pushflag"			, localPushNotify);
			AddPostData( "reg_id"			, ids);	
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
}
