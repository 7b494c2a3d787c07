/*
 * Reports use of the item in itemType to the server, then reads back the coin count and the item's
 * id, number and value from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdateItem : NwBase
{
	public int itemType;

	public NwUpdateItem()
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
			_command = NwDefine.CMD_UPDATE_USEITEM;
			
			// 通信データの作成
			CreatePostData();
			AddPostData( "itemtype"			, itemType);
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}

	public void UpdateCoin()
	{
		// Stores the coin count from dbcoin without calling UserData.Save.
		UserData.coin = System.Convert.ToInt32(((Hashtable)_data)["dbcoin"].ToString());
	}
	
	public float get_dbValue()
	{
		// Convert.ToSingle parses the text with the current culture, so the decimal separator it
		// expects depends on the device settings.
		return System.Convert.ToSingle(((Hashtable)_data)["dbvalue"].ToString());
	}
	
	public int get_dbID()
	{
		return System.Convert.ToInt32(((Hashtable)_data)["dbid"].ToString());
	}
	
	public int get_dbNum()
	{
		return System.Convert.ToInt32(((Hashtable)_data)["dbnum"].ToString());
	}
}
