/*
 * Runs the game's server traffic as Unity coroutines. Each public method takes a request component
 * from the GameObject that carries NwManager, sets its inputs, waits on its download() and, when
 * the shared static NwBase.IsSuccess is true, copies the results into UserData, FaceBookData or
 * item state. A connect step stores a token and hash that each login request reuses. The Process*
 * chains run login, push registration, data sync and the friend fetch in that order. The flags
 * _hasConnect, _hasLogin and _isReLogin decide whether a connect or a no-Facebook login runs again
 * before a user-triggered request.
 */
using System;
using System.IO;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class NetDataManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Awake must run before any coroutine. Every request looks up its component
	/// on this object by type name.
	/// </summary>
	static GameObject nwManager;

	public static NetDataManager Instance;

	/// <summary>
	/// Copied from a successful connect response and stays 0 until one succeeds.
	/// </summary>
	public int 	  _magzineFlg = 0;
	public Param.PresentStatus _magzineStatus;

	public NETWORK_STATUS errorCode;
	/// <summary>
	/// Set true only after DoLoginNoFacebook has sent a login request. SendMail, UpdateUseItem and
	/// UpdatePushNotify then let that login's NwBase.IsSuccess result gate their own request.
	/// </summary>
	bool _isReLogin = false;
	bool _hasLogin = false;
	/// <summary>
	/// When true, _resHash and _resToken hold values from a successful connect.
	/// </summary>
	bool _hasConnect = false;
	string _resHash = string.Empty;
	string _resToken = string.Empty;
	
	public void Awake()
	{
		Instance = this;
		// Throws if this GameObject has no NwManager component.
		nwManager = this.gameObject.GetComponent<NwManager>().gameObject;		
	}

	public void DebugSetFaceBookID()
	{
		// Gives a fixed login ID and clears the stored ID, so HasLocalFBID returns false and
		// IsFaceBookLogin passes its empty check.
		UserData.FaceBookIDLogin = "PL0000000000001";
		UserData.FaceBookID = string.Empty;
	}

	public static bool IsCanConnectServer()
	{
		bool isCan = IsInternetOK();
		// When offline the Facebook check is skipped and false is returned.
		if(isCan) isCan = IsFaceBookLogin();
		return isCan;
	}
	
	public static bool IsInternetOK()
	{ 
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}
	
	public static bool IsFaceBookLogin()
	{ 
		if(string.IsNullOrEmpty(UserData.FaceBookIDLogin)) return false;
		// With the debug flag on, any non-empty login ID counts as logged in and
		// FacebookController is never asked.
		if(NwDefine.IS_DEBUG_VIRTUAL_FACEBOOK) return true;

		return FacebookController.IsLogin();
	}
	
	public bool HasLocalFBID()
	{
		return !string.IsNullOrEmpty(UserData.FaceBookID);
	}		
	
	/// <summary>
	/// Each step runs only if the one before left NwBase.IsSuccess true. For example, if DoLoginNew
	/// fails, PushNotify, DoUpdate and getFriendsInGame are skipped and the caller sees false.
	/// </summary>
	public IEnumerator ProcessNew()
	{
		yield return StartCoroutine(DoLoginNew());
		if(NwBase.IsSuccess) yield return StartCoroutine(PushNotify());
		if(NwBase.IsSuccess) yield return StartCoroutine(DoUpdate());
		if(NwBase.IsSuccess) yield return StartCoroutine(getFriendsInGame());
		LHDebug.Log("--  NetDataManager ProcessNew() <<<<<<<<<<<<  NwBase.IsSuccess=" + NwBase.IsSuccess);
	}
	
	public IEnumerator ProcessOld()
	{
		yield return StartCoroutine(DoLoginOld());
		if(NwBase.IsSuccess) yield return StartCoroutine(PushNotify());
		if(NwBase.IsSuccess) yield return StartCoroutine(DoUpdate());
		if(NwBase.IsSuccess) yield return StartCoroutine(getFriendsInGame());
		LHDebug.Log("--  NetDataManager ProcessOld() <<<<<<<<<<<<  NwBase.IsSuccess=" + NwBase.IsSuccess);
	}
	
	/// <summary>
	/// Uses the restore login and DoRestore, which overwrites local data without checking for
	/// server edits.
	/// </summary>
	public IEnumerator ProcessRestore()
	{
		yield return StartCoroutine(DoLoginRestore());
		if(NwBase.IsSuccess) yield return StartCoroutine(PushNotify());
		if(NwBase.IsSuccess) yield return StartCoroutine(DoRestore());
		if(NwBase.IsSuccess) yield return StartCoroutine(getFriendsInGame());
	}
	
	public IEnumerator DoLoginConnect()
	{	
		var nwConnect = (NwConnect) nwManager.GetComponent("NwConnect");
		yield return StartCoroutine(nwConnect.download());
		// The token, hash and flag change only on success. A failed connect keeps the earlier
		// values.
		if(NwBase.IsSuccess){
			_resToken = nwConnect.ResToken;
			_resHash = nwConnect.ResHash;
			_magzineFlg = nwConnect.MagzineFlg;
			_hasConnect = true;
		}
	}	
	
	public IEnumerator DoLoginNew()
	{ 
		// Reconnects when no connect has succeeded yet or when a login already succeeded, so a
		// second ProcessNew after a successful one gets a fresh token and hash.
		if(_hasLogin || _hasConnect == false)
			yield return StartCoroutine(DoLoginConnect());
		
		if(NwBase.IsSuccess){
			var nwLogin = (NwLogin) nwManager.GetComponent("NwLogin");
			nwLogin.ResHash = _resHash;
			nwLogin.ResToken = _resToken;
			nwLogin.CommandType = NwDefine.CMD_LOGIN_NEW;
			yield return StartCoroutine(nwLogin.download());
			
			// The login ID becomes the stored ID and is saved whatever the download returned.
			// _hasLogin then records that result.
			UserData.FaceBookID = UserData.FaceBookIDLogin;
			UserData.Save();			
			
			_hasLogin = NwBase.IsSuccess; 
		}
	}

	public IEnumerator DoLoginOld()
	{
		if(_hasLogin || _hasConnect == false){
			yield return StartCoroutine(DoLoginConnect());
		}
		
		// Same steps as DoLoginNew with CMD_LOGIN_OLD, leaving early instead of nesting.
		if(!NwBase.IsSuccess) yield break;
		var nwLogin = (NwLogin) nwManager.GetComponent("NwLogin");
		nwLogin.ResHash = _resHash;
		nwLogin.ResToken = _resToken;
		nwLogin.CommandType = NwDefine.CMD_LOGIN_OLD;
		
		yield return StartCoroutine(nwLogin.download());
		
		UserData.FaceBookID = UserData.FaceBookIDLogin;
		UserData.Save();			
		
		_hasLogin = NwBase.IsSuccess;
	}
	
	public IEnumerator DoLoginRestore()
	{
		if(_hasLogin || _hasConnect == false)
			yield return StartCoroutine(DoLoginConnect());
		if(NwBase.IsSuccess){
			var nwLogin = (NwLogin) nwManager.GetComponent("NwLogin");
			nwLogin.ResHash = _resHash;
			nwLogin.ResToken = _resToken;
			nwLogin.CommandType = NwDefine.CMD_LOGIN_RESTORE;
			
			yield return StartCoroutine(nwLogin.download());
			
			UserData.FaceBookID = UserData.FaceBookIDLogin;
			UserData.Save();			

			_hasLogin = NwBase.IsSuccess; 
		}		
	}
	public IEnumerator DoLoginNoFacebook()
	{
		// Passes 1, so push registration follows the login.
		yield return StartCoroutine(DoLoginNoFacebook(1));
	}
	
	public IEnumerator DoLoginNoFacebook(int inPushNotify)
	{
		// Connects only when no connect has succeeded and logs in only when not logged in. If
		// already logged in, _isReLogin ends false and nothing is sent.
		if(!_hasConnect) yield return StartCoroutine(DoLoginConnect());
		_isReLogin = false;
		if(NwBase.IsSuccess && !_hasLogin){
			var nwLogin = (NwLogin) nwManager.GetComponent("NwLogin");
			nwLogin.ResHash = _resHash;
			nwLogin.ResToken = _resToken;
			nwLogin.CommandType = NwDefine.CMD_LOGIN_NOFBID;
			yield return StartCoroutine(nwLogin.download());
			_hasLogin = NwBase.IsSuccess;
			_isReLogin = true;
			// Runs whatever the login result. UpdatePushNotify passes 0 because it sends the push
			// request itself right after.
			if(inPushNotify == 1) yield return StartCoroutine(PushNotify());
		}
	}
	
	public IEnumerator DoUpdate()
	{
		var nwUpdateData = (NwUpdateData) nwManager.GetComponent("NwUpdateData");
		yield return StartCoroutine(nwUpdateData.download());
		
		if(NwBase.IsSuccess){ 
			FaceBookData.PresentFriendID = nwUpdateData.getPresentFriendID();
			// Grade, stage, unit and push data are overwritten only when the server reports edits.
			// Coins are updated on every successful download.
			if(nwUpdateData.IsEdit()){ 
				UserData.Update(nwUpdateData.getgradeUnit);
				UserData.SetStageDatas(nwUpdateData.getStageUnlock(), nwUpdateData.getStarNum(), nwUpdateData.get_stage(), nwUpdateData.get_score());
				nwUpdateData.SetUnitDatas();
				UserData.SetUnitDatas(nwUpdateData.getgradeUnit, nwUpdateData.getgradeLevel);
				UserData.pushNotify = nwUpdateData.get_push_flag();
			}
			nwUpdateData.UpdateCoin();
		}
	}

	public IEnumerator DoRestore()
	{
		var nwRestore = (NwRestoreData) nwManager.GetComponent("NwRestoreData");
		yield return StartCoroutine(nwRestore.download());
		
		if(NwBase.IsSuccess){ 
			FaceBookData.PresentFriendID = nwRestore.getPresentFriendID();
			// Refresh is applied without any edit check, and no coin update follows.
			UserData.Refresh(nwRestore.getgradeUnit);
			UserData.SetStageDatas(nwRestore.getStageUnlock(), nwRestore.getStarNum(), nwRestore.get_stage(), nwRestore.get_score());
			nwRestore.SetUnitDatas();
			UserData.SetUnitDatas(nwRestore.getgradeUnit, nwRestore.getgradeLevel);
			UserData.pushNotify = nwRestore.get_push_flag();
		}
	}
	
	public IEnumerator RefreshScore(string inCurrentStage, string inNewScore)
	{ 
		// Create and Release bracket every path. When not logged in to Facebook, or the last
		// request failed, only the indicator shows and hides.
		IndicatorManager.Instance.Create();
		if(IsFaceBookLogin() && NwBase.IsSuccess){
			var nwUpdateScore = (NwUpdateScore) nwManager.GetComponent("NwUpdateScore");
			nwUpdateScore.CurrentStage = inCurrentStage;
			nwUpdateScore.NewScore = inNewScore;
			yield return StartCoroutine(nwUpdateScore.download());
		}
		IndicatorManager.Instance.Release();
	}
	
	public IEnumerator SendMail(string inAddress, string inMessage)
	{
		IndicatorManager.Instance.Create();
		if(!IsFaceBookLogin())	yield return StartCoroutine(DoLoginNoFacebook());
		// This reduces to !_isReLogin || NwBase.IsSuccess, so the request goes unless the
		// no-Facebook login just sent a request and it failed. When Facebook login holds,
		// _isReLogin keeps its value from an earlier call.
		if(!_isReLogin || (NwBase.IsSuccess && _isReLogin)){ 
			var nwUpdateInquiry = (NwUpdateInquiry) nwManager.GetComponent("NwUpdateInquiry");		
			nwUpdateInquiry.mail_Address = inAddress;
			nwUpdateInquiry.mail_Message = inMessage;
			yield return StartCoroutine(nwUpdateInquiry.download());
		}
		IndicatorManager.Instance.Release();
	}
	
	public IEnumerator UpdateUseItem(Param.Items inItemType)
	{ 
		IndicatorManager.Instance.Create();
		if(!IsFaceBookLogin())	yield return StartCoroutine(DoLoginNoFacebook());
		if(!_isReLogin || (NwBase.IsSuccess && _isReLogin)){ 
			var nwUpdateItem = (NwUpdateItem) nwManager.GetComponent("NwUpdateItem");
			nwUpdateItem.itemType = (int) inItemType;
			yield return StartCoroutine(nwUpdateItem.download());
			// Coins, the item count and the save happen only after a successful item request.
			if(NwBase.IsSuccess){ 
				nwUpdateItem.UpdateCoin();
				ItemManager.AddExchangeItemNum((int) inItemType, nwUpdateItem.get_dbValue(), nwUpdateItem.get_dbNum());
				UserData.Save();
			}
		}
		IndicatorManager.Instance.Release();
	}

	public IEnumerator PushNotify()
	{
		// Without a push token no request is sent, and NwBase.IsSuccess keeps whatever the
		// previous step set.
		if(!string.IsNullOrEmpty(UserData.pushToken)){ 
			var nwUpdatePush = (NwUpdatePush) nwManager.GetComponent("NwUpdatePush");
			nwUpdatePush.ids = UserData.pushToken;
			yield return StartCoroutine(nwUpdatePush.download());
		}
	}
	
	public IEnumerator UpdatePushNotify()
	{ 
		IndicatorManager.Instance.Create(); 
		if(!IsFaceBookLogin())	yield return StartCoroutine(DoLoginNoFacebook(0)); 
		if(!_isReLogin || (NwBase.IsSuccess && _isReLogin)) yield return StartCoroutine(PushNotify());
		IndicatorManager.Instance.Release();
	}

	public IEnumerator UpdateMagzine(string magzinecode)
	{
		IndicatorManager.Instance.Create();
		if(!IsFaceBookLogin())	yield return StartCoroutine(DoLoginNoFacebook());
		// Gates on NwBase.IsSuccess directly rather than _isReLogin, so a failure left by any
		// earlier request also blocks this one.
		if(NwBase.IsSuccess){ 
			var nwUpdateMagzine = (NwUpdateMagzine) nwManager.GetComponent("NwUpdateMagzine");
			nwUpdateMagzine.magzineCode = magzinecode;
			yield return StartCoroutine(nwUpdateMagzine.download());
			// The status is read after the download, and coins are updated only for NO_USED.
			_magzineStatus = (Param.PresentStatus)nwUpdateMagzine.get_userstate();
			if(_magzineStatus == Param.PresentStatus.NO_USED) nwUpdateMagzine.UpdateCoin();
		}
		IndicatorManager.Instance.Release();
	}
	
	public IEnumerator getFriendsInGame()
	{ 
		var nwGetFriendsInGame = (NwGetFriendsInGame) nwManager.GetComponent("NwGetFriendsInGame");
		yield return StartCoroutine(nwGetFriendsInGame.download());
		
		if(NwBase.IsSuccess){
			FaceBookData[] friendsFBInfo = nwGetFriendsInGame.getFriendsFBInfo();
			// On success the whole friend list is replaced.
			UserData.FriendListData = friendsFBInfo;
		}
	}
	
	public IEnumerator GetCoin()
	{ 
		IndicatorManager.Instance.Create();
		if(!IsFaceBookLogin())	yield return StartCoroutine(DoLoginNoFacebook());
		if(NwBase.IsSuccess){ 
			var nwGetCoin = (NwGetCoin) nwManager.GetComponent("NwGetCoin");
			yield return StartCoroutine(nwGetCoin.download());
			if(NwBase.IsSuccess) nwGetCoin.UpdateCoin();
		}
		IndicatorManager.Instance.Release();
	}
	
	public IEnumerator HeartSend(string FriendIds)
	{
		// Performs no login check, shows no indicator and handles no result here.
		var nwHeartSend = (NwSendHeart) nwManager.GetComponent("NwSendHeart");
		nwHeartSend.AcceptFaceBookIds = FriendIds;
		yield return StartCoroutine(nwHeartSend.download());
	}
	
	public IEnumerator HeartAccept()
	{
		var nwHeartAccept = (NwAcceptHeart) nwManager.GetComponent("NwAcceptHeart");
		yield return StartCoroutine(nwHeartAccept.download());
	}
	
	public IEnumerator GetMagzineFlg()
	{ 
		IndicatorManager.Instance.Create();
		// The magazine flag comes from the connect response. If already connected, only the
		// indicator flashes.
		if(!_hasConnect)	yield return StartCoroutine(DoLoginConnect());
		IndicatorManager.Instance.Release();
	}
	
	public IEnumerator ScoreSort()
	{		 
		var nwGetScoreSort = (NwGetScoreSort) nwManager.GetComponent("NwGetScoreSort");
		yield return StartCoroutine(nwGetScoreSort.download());
		
		if(NwBase.IsSuccess){
			// Friends on the same stage are passed for sorting only after a successful request.
			FacebookController.SortScore(nwGetScoreSort.getFriendsFBInfoSameStage());
		}
	}
}
