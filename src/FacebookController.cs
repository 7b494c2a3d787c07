/*
 * Wraps the Prime31 Facebook plugin for login, friend lookup, request dialogs, profile images and
 * a ranking of friends' scores. OnEnable initialises the plugin once per process through a static
 * flag and subscribes to session, login-failure and dialog events, which OnDisable removes;
 * results reach _targetObject through SendMessage. GetUserID fetches the user's own profile and
 * then chains into GetFriend. GetFriend stores friend ids and names in UserData and FaceBookData,
 * then sends LoginAfterProcess or LoginSucceed depending on NwDefine.IsLoadFromNetwork. SortScore
 * ranks entries by stage score and keeps the top sortMax entries plus the current user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Static, so the plugin's init runs once even when this component is enabled again or created
    /// anew.
    /// </summary>
    public static bool IsFacebookInit;
    public GameObject _targetObject;

    /// <summary>
    /// Caps how many scores SortScore keeps; the user's own entry may take the last slot.
    /// </summary>
    [SerializeField]
    public static int sortMax = 5;

    public enum PICTYPE
    {
        MAP,
        CHALLENGE,
        NONE,
        /// <summary>
        /// LARGE, MALL and STANDARD are aliases with the same values as MAP, CHALLENGE and NONE, so
        /// they compare equal.
        /// </summary>
        LARGE = MAP,
        MALL = CHALLENGE,
        STANDARD = NONE
    }

    /// <summary>
    /// 起動時
    /// </summary>
    void OnEnable()
    {
        // 初期化（最初のアプリ起動時のみのFB初期化)
        if (!IsFacebookInit)
        {
            Initialize();
            IsFacebookInit = true;
        }

        // デリゲート
        FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
        FacebookManager.loginFailedEvent += loginFailedEvent;

        FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedEvent;
    }

    void OnDisable()
    {
        FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
        FacebookManager.loginFailedEvent -= loginFailedEvent;

        FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedEvent;
    }

    private void Initialize()
    {
        FacebookBinding.init();
    }

    /// <summary>
    /// Facebookログイン ※フロントのログインボタンから呼ばれること想定
    /// </summary>
    public void Login()
    {
        // A non-empty access token counts as already logged in, so the login dialog is shown only
        // when there is no token.
        if (!IsBinding())
        {
            // ユーザーの公開プロフィール、email（許可をもらっているかは後で確認する）
            // ユーザーのデフォルトパーミッションは、 public_profile（ユーザーの公開プロフィール) / user_friends（アプリを使っているユーザーの友達のみ）
            string[] permissions = { "email"};
            FacebookBinding.loginWithReadPermissions(permissions);
        }
    }

    /// <summary>
    /// Facebookログアウト
    /// </summary>
    public void Logout()
    {
        // アプリからログアウトします、Webブラウザーのログアウトまではしない
        FacebookBinding.logout();
    }

    /// <summary>
    /// nullだったらログインしていない状態
    /// 現在FBでログインしているかどうかを判断する
    /// </summary>
    /// <returns></returns>
    public static bool IsBinding()
    {
        LHDebug.Log(string.Format("FacebookBinding.getAccessToken:<{0}>", FacebookBinding.getAccessToken()));
        return !string.IsNullOrEmpty(FacebookBinding.getAccessToken()); 
    }

    public static bool IsLogin()
    {
		bool isLogin = false;
		// Unlike IsBinding, this asks the plugin whether the session is valid instead of checking
		// for a token.
		isLogin = FacebookBinding.isSessionValid();
		return isLogin;
    }

    //ユーザIDをゲット
    public void GetUserID()
    {
        Facebook.instance.graphRequest("me", HTTPVerb.GET, (error, obj) =>
        {
            // An error or an empty reply sends FbLoginFail and ends the chain before the friend
            // request.
            if (error != null || obj == null)
            {
                _targetObject.SendMessage("FbLoginFail");
                return;
            }

            Dictionary<string, object> logingJson = obj as Dictionary<string, object>;
            // The reply is read for its name and id keys; the name is passed on to GetFriend so
            // the user appears in the name table too.
            var userName = logingJson["name"].ToString();

            UserData.FaceBookIDLogin = logingJson["id"].ToString();
            LHDebug.Log("---------------------UserLoginSuccess:" + UserData.FaceBookIDLogin);
            Utils.logObject(logingJson);

            GetFriend(UserData.FaceBookIDLogin,userName);
        });
    }

    //Friendのidにより、Friendの名前も取得する
    private void GetFriend(string userid, string username)
    {
        //友達のid
        Facebook.instance.graphRequest("me/friends", HTTPVerb.GET, (error, obj) =>
        {
            if (error != null || obj == null)
            {
                _targetObject.SendMessage("FbLoginFail");
                return;
            }

            var dict = obj as IDictionary;
            var data = (IList)dict["data"];

            List<string> friendIdList = new List<string>();
            Dictionary<string, string> nameDic = new Dictionary<string, string>();
            // The user's own id goes in first, so the name table covers the user as well as each
            // friend.
            nameDic.Add(userid, username);
            foreach (IDictionary friend in data)
            {
                friendIdList.Add(friend["id"].ToString());
                nameDic.Add(friend["id"].ToString(), friend["name"].ToString());
                LHDebug.Log("---------------------Find Friend:" + friend["name"].ToString());
            }
            
			UserData.FriendIDList = friendIdList.ToArray();
            FaceBookData.FaceBookFriendInfo = nameDic;

            // The follow-up message depends on whether data is loaded from the network.
            if (NwDefine.IsLoadFromNetwork)
            {
                _targetObject.SendMessage("LoginAfterProcess");
            }
            else
            {
                _targetObject.SendMessage("LoginSucceed");
            }
        });
    }

    //リクエストダイアログー
    public static void RequestDialog(string fbIds)
    {
        // fbIds fills the to parameter of the apprequests dialog; completion comes back through
        // dialogCompletedEvent as SendHeart with the returned URL.
        var options = new Dictionary<string, string>
        {
            { "to", fbIds },
            { "message", "ハートをどうぞ！これで新ステージにチャレンジだ！" }
        };
        FacebookBinding.showDialog("apprequests", options);
    }

    //FB画像表示
    public static void SetPic(string fbId, SimpleSprite sprite, PICTYPE type)
    {
        Facebook.instance.fetchProfileImageForUserId(fbId, (tex) =>
        {
            if (tex != null)
            {
                // Images are set to 50 by 50, or 66 for CHALLENGE and its alias MALL, with UVs
                // covering the whole texture; a null texture leaves the sprite unchanged.
                int size = 50;
                if (type == PICTYPE.CHALLENGE)
                    size = 66;

                sprite.SetTexture(tex);
                sprite.SetSize(size, size);
                sprite.SetUVs(new Rect(0, 0, 1, 1));
                return;
            }
        });
    }

	//ソートコメント
	public static void SortScore(List<KeyValuePair<string, FaceBookData>> sorted)
	{

		//ハイスコア順でソート
		sorted.Sort(delegate(KeyValuePair<string, FaceBookData> v1, KeyValuePair<string, FaceBookData> v2){
			// Descending by parsed score, since v2 minus v1 puts 900 before 300; each score must
			// parse as an integer, or Parse throws.
			return Int32.Parse(v2.Value.CurrentStageScore) - Int32.Parse(v1.Value.CurrentStageScore);});
		
		
		List<FaceBookData> top5Friend = new List<FaceBookData>();//友達のクリアしたトップ5

		bool findMe = false;

		for(int i = 0; i < sorted.Count; i++)
		{
			//マイランキング記録
			sorted[i].Value.SortIndex = i+1;

			// Each visited entry gets its 1-based rank before the user check, so the third-highest
			// score gets 3.
			if(sorted[i].Key == UserData.userId)
			{
				// The user always ends up in the list: inside the top sortMax the entry is added
				// in order, and otherwise it replaces the last slot, so rank 8 with a sortMax of 5
				// overwrites the fifth entry.
				if(i < sortMax)
					top5Friend.Add(sorted[i].Value);
				else
					top5Friend[sortMax-1] = sorted[i].Value;

				findMe = true;
				continue;
			}

			if(i < sortMax)
				top5Friend.Add(sorted[i].Value);

			//一応終了条件（速くするため）
			if(i > sortMax && findMe)
			{
				// The loop stops once it is past sortMax and the user has been found, so later
				// entries get no SortIndex in this pass.
				break;
			}
		}

		UserData.FriendListScoreSort = top5Friend.ToArray();
	}


	//Dictionaryを値でソートする関数
	private static List<KeyValuePair<string, FaceBookData>> SortByValue(Dictionary<string, FaceBookData> dict)
	{
		// Dictionaryの要素をListに投げ込む
		List<KeyValuePair<string, FaceBookData>> list
			= new List<KeyValuePair<string, FaceBookData>>(dict);
		
		//ハイスコア順でソート
		try{
			// Uses the same descending order as SortScore; if parsing fails, the failure is logged
			// and the list is returned in whatever order the sort left it.
			list.Sort(delegate(KeyValuePair<string, FaceBookData> v1, KeyValuePair<string, FaceBookData> v2){
				return Int32.Parse(v2.Value.CurrentStageScore) - Int32.Parse(v1.Value.CurrentStageScore);});
		}catch {
			LHDebug.Log("FailedSorted...");
		}
		
		return list;
	}
	
	#region FB

	// ログイン失敗
	void loginFailedEvent(P31Error error)
    {
        LHDebug.Log("Facebook login failed: " + error.ToString());
        // A login failure from the plugin reaches the target as FbLoginFail, the same message the
        // graph request failures send.
        _targetObject.SendMessage("FbLoginFail");
    }

    // ログイン成功
    void sessionOpenedEvent()
    {
        LHDebug.Log("Successfully logged in to Facebook");
        // Reported to the target as FbLoginSuccess; user and friend data are fetched separately
        // through GetUserID.
        _targetObject.SendMessage("FbLoginSuccess");
    }

	// 招待ダイアログUIから　ログインボーナス用
    void dialogCompletedEvent(string url)
    {
        LHDebug.Log("Successfully dialogCompleted");
		_targetObject.SendMessage("SendHeart",url);
    }

	#endregion

}
