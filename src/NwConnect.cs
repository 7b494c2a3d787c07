/*
 * Requests a token from the server with the connect command and, on success, keeps the returned
 * hash, token and present state and passes the token to Setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwConnect : NwBase
{
	public int MagzineFlg = 0;
	public string ResHash = string.Empty;
	public string ResToken = string.Empty;

	public NwConnect()
	{
	}

	public IEnumerator download()
	{
		if (!NwDefine.IsLoadFromNetwork) yield break;

		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_CONNECT;
			
			// 通信データの作成
			CreatePostData();
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
		
		if( IsSuccess )
		{
			ResHash  = (string)((Hashtable)_data)["hash"];
			ResToken = (string)((Hashtable)_data)["token"];

			// present_state goes through ToString first, so Convert.ToInt32 accepts it whether it
			// arrives as a number or as text; 1 and "1" both give 1.
			MagzineFlg = System.Convert.ToInt32(((Hashtable)_data)["present_state"].ToString());

			Setting(true, ResToken);
		}
	}
}
