/*
 * Keeps per-user fields plus two static properties shared by all callers: a map from user ID to
 * name, and the friend IDs a present was last sent to. GetFaceBookName looks names up in that map.
 */
using System.Collections.Generic;
/**
 * FaceBook情報データ　クラス
 */
public class FaceBookData
{
	public string UserID;
	public string UUID;
	public string FBID;
	public string Stage_Unlock;
	public string CurrentStage;
	public string CurrentStageScore;
	public int SortIndex;

	public FaceBookData()
	{
	
	}
	//facebookFriendInfo　(facebookFriendInfo[ユーザID]＝＞フェースブック名前)
	public static Dictionary<string, string> FaceBookFriendInfo
	{
		get;
		set;
	}

	//プレゼントの相手ID(最後プレゼント送った相手を参照する。)
	public static string[] PresentFriendID
	{
		get ;
		set ;
	}

	/// <summary>
	/// Returns string.Empty when the map is unset, empty or lacks the key; otherwise returns the
	/// stored name.
	/// </summary>
	public static string GetFaceBookName(string facebookid)
	{
		if (FaceBookFriendInfo != null && FaceBookFriendInfo.Count > 0)
		{
			if (FaceBookFriendInfo.ContainsKey(facebookid))
			{
				return FaceBookFriendInfo[facebookid];
			}
			return string.Empty;
		}
		return string.Empty;
	}
}
