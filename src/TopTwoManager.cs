using UnityEngine;
using System.Collections;

/// <summary>
/// The title. Start signs in to Facebook when the network is there; FacebookController answers
/// with FbLoginSuccess / FbLoginFail, then LoginAfterProcess (or LoginSucceed without network
/// sync). The account sync is chosen by the saved and the signed-in Facebook ids: a new login, the
/// same account again, or another account, whose data replaces this device's only if the player
/// agrees. Without sign-in or network the game goes on to the map offline.
/// </summary>
public class TopTwoManager : MonoBehaviour
{
	public FacebookController facebookController;
	public UIButton btnStart;

	IEnumerator Start()
	{
		UIManager.instance.LockInput();
		yield return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());
		SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.Title, true);
		if(CurtainManager.GetInstance()._isCurtainClosed)
		{
			yield return StartCoroutine(CurtainManager.GetInstance().openCurtain());
		}
		btnStart.SetValueChangedDelegate(obj => _pushBtnStart());
		UIManager.instance.UnlockInput();
	}

	private void _pushBtnStart()
	{
		if(!NetDataManager.IsInternetOK())
		{
			_goGameMap();
			return;
		}
		IndicatorManager.Instance.Create();
		// Login does nothing while a session is open, so a signed-in player goes straight on.
		if(FacebookController.IsBinding())
			FbLoginSuccess();
		else
			facebookController.Login();
	}

	void FbLoginSuccess()
	{
		facebookController.GetUserID();
	}

	void FbLoginFail()
	{
		IndicatorManager.Instance.Release();
		UserData.FaceBookIDLogin = string.Empty;
		_goGameMap();
	}

	void LoginAfterProcess()
	{
		Param.LoginAfterProcess process = Param.LoginAfterProcess.NORMAL;
		if(NetDataManager.Instance.HasLocalFBID())
		{
			process = UserData.FaceBookID == UserData.FaceBookIDLogin
				? Param.LoginAfterProcess.FACEBOOKID_SAME : Param.LoginAfterProcess.FACEBOOKID_NOSAME;
		}
		StartCoroutine(_loginAfterProcess(process));
	}

	private IEnumerator _loginAfterProcess(Param.LoginAfterProcess process)
	{
		if(process == Param.LoginAfterProcess.FACEBOOKID_NOSAME)
		{
			IndicatorManager.Instance.Release();
			bool? isDelete = null;
			PopupManager.GetInstance().SetBig("这台设备的数据将被替换。\n确定要读取该账号的数据吗？", delegate(bool isYes) { isDelete = isYes; }, true);
			while(isDelete == null) yield return 0;
			process = isDelete.Value ? Param.LoginAfterProcess.DELDATA_DEL_YES : Param.LoginAfterProcess.DELDATA_DEL_NO;
			IndicatorManager.Instance.Create();
		}

		switch(process)
		{
		case Param.LoginAfterProcess.NORMAL:
			yield return StartCoroutine(NetDataManager.Instance.ProcessNew());
			break;
		case Param.LoginAfterProcess.FACEBOOKID_SAME:
			yield return StartCoroutine(NetDataManager.Instance.ProcessOld());
			break;
		case Param.LoginAfterProcess.DELDATA_DEL_YES:
			yield return StartCoroutine(NetDataManager.Instance.ProcessRestore());
			break;
		case Param.LoginAfterProcess.DELDATA_DEL_NO:
			// The other account is not used: this device's data stays and the game goes on offline.
			UserData.FaceBookIDLogin = string.Empty;
			break;
		}
		IndicatorManager.Instance.Release();

		if(process != Param.LoginAfterProcess.DELDATA_DEL_NO && NwBase.IsSuccess)
			LoginSucceed();
		else
			_goGameMap();
	}

	void LoginSucceed()
	{
		IndicatorManager.Instance.Release();
		UserData.IsLoginSucceed = true;
		_goGameMap();
	}

	private void _goGameMap()
	{
		StartCoroutine(SceneLoadManager.GetInstance().ChangeScene("GameMap"));
	}
}
