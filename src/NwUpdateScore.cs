/*
 * Sends a new score for a stage, using the text the caller puts in CurrentStage and NewScore
 * before download starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdateScore : NwBase
{
	public string CurrentStage = string.Empty;
	public string NewScore = string.Empty;
	public NwUpdateScore()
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
			_command = NwDefine.CMD_UPDATE_SCORE;
			
			// 通信データの作成
			CreatePostData();
			// Both are strings sent as given; with their empty defaults, unset fields go out as
			// empty text.
			AddPostData( "currentstage"				, CurrentStage);
			AddPostData( "newscore"					, NewScore);
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
}
