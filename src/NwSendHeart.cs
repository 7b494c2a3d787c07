/*
 * Sends a heart from the logged-in player's Facebook ID to the IDs in AcceptFaceBookIds, which the
 * caller sets before download starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwSendHeart : NwBase
{
	public string AcceptFaceBookIds = string.Empty;

	public NwSendHeart()
	{
	}

	public IEnumerator download()
	{
		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}

		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_HEART_SENT;
			
			// 通信データの作成
			CreatePostData();
			AddPostData("senderfacebookid"			, UserData.FaceBookIDLogin);		
			// Sent as one string exactly as given; this class neither splits nor checks it.
			AddPostData("acceptfacebookids"			, AcceptFaceBookIds);		

			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
}
