/*
 * Submits the code in magzineCode, then lets the caller read the returned state and apply the
 * returned coin counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdateMagzine : NwBase
{
	public string magzineCode;
	
	public NwUpdateMagzine()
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
			_command = NwDefine.CMD_UPDATE_MAGZINE;
			
			// 通信データの作成
			CreatePostData();
			// magzineCode has no default, so it must be set before download or null is passed to
			// AddPostData.
			AddPostData( "code"					, magzineCode);
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
	
	public int get_userstate()
	{
		return System.Convert.ToInt32(((Hashtable)_data)["usestate"].ToString());
	}
	
	public void UpdateCoin()
	{
		// Same sum as the other coin updates: coin_free plus coin_ios on iPhone, coin_android on
		// Android or the editor, else coin_amazon; e.g. 0 and 50 store 50, then save.
		int coin = System.Convert.ToInt32(((Hashtable)_data)["coin_free"].ToString());
		
		if(LHUtil.IsiPhone())
		{
			coin += System.Convert.ToInt32(((Hashtable)_data)["coin_ios"].ToString());
		}
		else if (LHUtil.IsAndroid() || LHUtil.IsEditor())
		{
			coin += System.Convert.ToInt32(((Hashtable)_data)["coin_android"].ToString());
		}
		else
		{
			coin += System.Convert.ToInt32(((Hashtable)_data)["coin_amazon"].ToString());
		}
		
		UserData.coin = coin;
		
		UserData.Save();
	}
}
