/*
 * Restores server-side progress: download sends the push registration id, and the getters then
 * read the push setting, unlocked stage, stage and score lists, stars, coins, unit grades and
 * heart sender IDs from the response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwRestoreData : NwBase
{	
	/// <summary>
	/// Both lists are filled by SetUnitDatas and stay null until it runs.
	/// </summary>
	public List<int> getgradeLevel;
	public List<int> getgradeUnit;
	
	public NwRestoreData()
	{
	}
	
	public IEnumerator download()
	{
		// A null or empty push token is sent as an empty string; it is read once, before the
		// offline check, and reused on each pass.
		var localRegID			= string.IsNullOrEmpty(UserData.pushToken) ? string.Empty : UserData.pushToken;

		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}
		
		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_GET_RESTORE;
			
			// 通信データの作成
			CreatePostData();
			AddPostData( "regid"		, localRegID);
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
	
	public bool get_push_flag()
	{
		// True only when the value's text is exactly "1"; any other text, such as "0" or "true",
		// gives false.
		return ((Hashtable)_data)["push_flag"].ToString() == "1";
	}
	
	public int getStageUnlock()
	{
		return int.Parse(((Hashtable)_data)["stage_unlock"].ToString());
	}

	public string get_stage()
	{
		return ((Hashtable)_data)["stagelist"].ToString();
	}
	
	public string get_score()
	{
		return ((Hashtable)_data)["scorelist"].ToString();
	}

	public string getStarNum()
	{
		// Every "A" is removed from the text, so "A3A" gives "3".
		return ((Hashtable)_data)["star_num"].ToString().Replace("A", string.Empty);
	}

	public void UpdateCoin()
	{
		// coin_free plus the running platform's count, chosen as in the other coin updates; e.g.
		// 10 and 5 give 15, which is stored and saved.
		int coin = System.Convert.ToInt32(((Hashtable)_data)["coin_free"].ToString());
		if( LHUtil.IsiPhone() )
		{
			coin += System.Convert.ToInt32(((Hashtable)_data)["coin_ios"].ToString());
		}
		else if ( LHUtil.IsAndroid() || LHUtil.IsEditor() )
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
	
	public void SetUnitDatas()
	{
		var array = (ArrayList)((Hashtable)_data)["grade_array"];
		getgradeLevel = new List<int>();
		getgradeUnit  = new List<int>();
		// Both lists grow in step, so index i in each comes from the same grade_array entry; each
		// call starts with fresh lists.
		foreach(Hashtable info in array)
		{
			getgradeUnit.Add(int.Parse(info["unit_id"].ToString()));
			getgradeLevel.Add(int.Parse(info["grade"].ToString()));
		}
	}
	
	public string[] getPresentFriendID()
	{
		var list = (ArrayList)((Hashtable)_data)["heartall_array"];
		// The result matches heartall_array in length and order.
		var ids = new string[list.Count];
		for (int i=0; i<list.Count; i++) {
			var item = list[i] as Hashtable;
			ids[i] = item["facebook_id"].ToString();
		}
		return ids;
	}
	
}
