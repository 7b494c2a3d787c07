/*
 * Fetches the player's coin counts from the server; UpdateCoin then adds the free coins to the
 * running platform's count, stores the total in UserData and saves it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwGetCoin : NwBase
{

	public NwGetCoin()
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
			_command = NwDefine.CMD_GET_COIN;
			
			// 通信データの作成
			CreatePostData();

			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
		


	}

	/// <summary>
	/// Reads _data, so it belongs after download has finished with a response.
	/// </summary>
	public void UpdateCoin()
	{
		// iPhone adds coin_ios, Android and the editor add coin_android, any other platform
		// coin_amazon; e.g. coin_free 10 plus coin_ios 5 on iPhone stores 15.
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
