/*
 * Asks the server for scores of friends on the selected stage, sending the stage and the local
 * friend list, then returns each friend's record paired with its uuid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwGetScoreSort : NwBase
{
	public NwGetScoreSort()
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
			_command = NwDefine.CMD_GET_SCORESORT;
			
			// Clears the base-class form on each pass, before CreatePostData builds the request
			// again.
			_form = null;
			
			// 通信データの作成
			CreatePostData();

			// Unlike most commands here, these values are read from UserData on every pass, so a
			// repeated request sends current data.
			AddPostData( "stage_unlock"		, UserData.GetSelectStageId());
			AddPostData( "friendssamestage"	, UserData.GetFriendsSameStage());
			
			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
	}
	
	public List<KeyValuePair<string, FaceBookData>> getFriendsFBInfoSameStage()
	{
		

		var list = ((Hashtable)_data)["friendsscoresort_array"] as ArrayList;
		List<KeyValuePair<string, FaceBookData>> outList = new List<KeyValuePair<string, FaceBookData>>();
		
		foreach(Hashtable info in list)
		{
			LHDebug.Log( info["user_id"].ToString());
			FaceBookData data 			= new FaceBookData();
			data.UUID 					= info["uuid"].ToString();
			data.UserID 				= info["user_id"].ToString();
			data.FBID 					= info["facebook_id"].ToString();
			data.Stage_Unlock			= info["stage_unlock"].ToString();
			data.CurrentStage			= info["currentstage"].ToString();
			data.CurrentStageScore		= info["currentstagescore"].ToString();

			// Keyed by the record's uuid so callers can find a friend by it; since a list is
			// built, not a dictionary, duplicate uuids stay as separate pairs.
			outList.Add(new KeyValuePair<string, FaceBookData>( data.UUID, data));
		}
		
		return outList;
	}
}
