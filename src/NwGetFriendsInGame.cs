/*
 * Sends the locally known friend IDs to the server and turns the returned list of friends who play
 * the game into FaceBookData records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NwGetFriendsInGame : NwBase
{

	public NwGetFriendsInGame()
	{
	}

	public IEnumerator download()
	{
		// Read once, before the offline check, so every pass of the loop sends the same friend
		// list.
		var localFriendsFBID = UserData.GetFriendsFBID();


		if(!NwDefine.IsLoadFromNetwork)
		{
			_is_end = true;
			yield break;
		}


		while(true)
		{
			// 通信コマンドの設定
			_command = NwDefine.CMD_GET_FRIENDS;
			
			// 通信データの作成
			CreatePostData();
			AddPostData( "friendsfacebookid"		, localFriendsFBID);

			yield return StartCoroutine(exec());
			
			// 終了かチェック
			if(isEnd())	break;
		}
		
	}

	public FaceBookData[] getFriendsFBInfo()
	{
		var list = ((Hashtable)_data)["friendsingame_array"] as ArrayList;
		
		List<FaceBookData> outList = new List<FaceBookData>();
		// A missing or non-list friendsingame_array yields an empty array rather than null.
		if(list!=null)
		{
			// Each entry is cast to Hashtable, and every field is copied as text through ToString.
			foreach(Hashtable info in list)
			{
				FaceBookData data = new FaceBookData();
				data.UUID 					= info["uuid"].ToString();
				data.UserID 				= info["user_id"].ToString();
				data.FBID 					= info["facebook_id"].ToString();
				data.Stage_Unlock			= info["stage_unlock"].ToString();
				data.CurrentStage			= info["currentstage"].ToString();
				data.CurrentStageScore		= info["currentstagescore"].ToString();

				outList.Add(data);
			}
		}
		return outList.ToArray();
	}
}
