/*
 * Uploads local progress (local data, open stages, scores, push registration id), then offers
 * getters for the reply: push setting, edit flag, unlocked stage, stage and score lists, stars,
 * coins, unit grades and heart sender IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwUpdateData : NwBase
{
	public List<int> getgradeLevel;
	public List<int> getgradeUnit;

	public NwUpdateData()
	{
	}

	public IEnumerator download()
	{
		// These three are read once before the loop, so every pass sends the same values, while
		// GetLocalData is called again on each pass; a null push token becomes an empty string.
		var localOpenStage		= UserData.GetOpenStages();
		var localPlayScore		= UserData.GetPlayScore();
		var localRegID			= string.IsNullOrEmpty(UserData.pushToken) ? string.Empty : UserData.pushToken;

		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}

		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_UPDATE_DATA;

			// 通信データの作成
			CreatePostData();
			AddPostData( "localdata"		, UserData.GetLocalData());
			AddPostData( "stages"			, localOpenStage);
			AddPostData( "scores"			, localPlayScore);
			AddPostData( "regid"			, localRegID);
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}

	public bool get_push_flag()
	{
		return ((Hashtable)_data)["push_flag"].ToString() == "1";
	}
	
	public bool IsEdit()
	{
		// As with the push flag, only the text "1" counts as true.
		return ((Hashtable)_data)["isEdit"].ToString() == "1";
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
		// Strips every "A" from the text, e.g. "A12" gives "12".
		return ((Hashtable)_data)["star_num"].ToString().Replace("A", string.Empty);
	}

	public void UpdateCoin()
	{
		// coin_free plus one platform count: coin_ios on iPhone, coin_android on Android and the
		// editor, coin_amazon elsewhere; e.g. 20 and 3 store 23, then save.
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
		// Unit id and grade are added in step, so the same index in both lists comes from one
		// entry; every call replaces the lists.
		foreach(Hashtable info in array)
		{
			getgradeUnit.Add(int.Parse(info["unit_id"].ToString()));
			getgradeLevel.Add(int.Parse(info["grade"].ToString()));
		}
	}

	public string[] getPresentFriendID()
	{
		var list = (ArrayList)((Hashtable)_data)["heartall_array"];
		// One ID per heartall_array entry, in order; an empty list gives an empty array.
		var ids = new string[list.Count];
		for (int i=0; i<list.Count; i++) {
			var item = list[i] as Hashtable;
			ids[i] = item["facebook_id"].ToString();
		}
		return ids;
	}
}
