/*
 * Sends an inquiry made of the address and message the caller puts in mail_Address and
 * mail_Message before download starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdateInquiry : NwBase
{
	public string mail_Address	= string.Empty;
	public string mail_Message	= string.Empty;

	public NwUpdateInquiry()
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
			_command = NwDefine.CMD_UPDATE_SENDMAIL;
			
			// 通信データの作成
			CreatePostData();
			// Both fields default to empty strings, so unset values go out as empty text rather
			// than null.
			AddPostData("mail_address",			mail_Address);
			AddPostData("mail_message",			mail_Message);			

			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
}
