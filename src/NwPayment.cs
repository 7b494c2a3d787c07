/*
 * Sends a purchase receipt to the payment endpoint and lets the caller apply the coin count the
 * server returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwPayment : NwBase
{
	public string receiptData;

    public NwPayment ()
	{
    }
	
	public IEnumerator download()
	{
		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}
		
		// 通信コマンドの設定
		_command = NwDefine.CMD_PAYMENT;
		
		while(true)
		{
			// 通信データの作成
			CreatePostData();
			
			// receiptData must be set before download starts; it is read again on every pass.
			AddPostData("receipt",	receiptData);		

			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
	
	public void UpdateCoin()
	{
		// Unlike the summed coin updates, this takes one coin value and does not call
		// UserData.Save.
		UserData.coin = System.Convert.ToInt32(((Hashtable)_data)["coin"].ToString());
	}
}
