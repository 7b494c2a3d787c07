/*
 * Drives an options screen with four panels: the main settings panel, a push-notification toggle,
 * an inquiry form and a transfer-code entry. Start hooks the buttons other than BtnClose to
 * handlers, then shows only the settings panel. Handlers switch panels with SetActive, and the
 * back handlers return to the settings panel and re-check whether the transfer-code button should
 * appear. The inquiry and transfer-code fields are fetched and cleared only when their panel
 * opens, so the send handlers depend on that panel having been opened first. Network work (mail,
 * code lookup, push setting) runs as coroutines through NetDataManager and is checked afterwards
 * with NwBase.IsSuccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

[Serializable]
public class Option : MonoBehaviour
{
	public UIButton	BtnInquiry;
	public UIButton	BtnNotification;
	public UIButton	BtnPresent;
	public UIButton	BtnOn;
	public UIButton	BtnOff;
	public UIButton	BtnBack; //back of inquiry & notification
	public UIButton	BtnInBack; //inback of inquiry
	public UIButton	BtnPrBack; //back of presentcode
	public UIButton	BtnTransmission;
	public UIButton	BtnSend;
	public UIButton	BtnClose;
	
	public GameObject	Notification;
	public GameObject	OptionSetting;
	
	public Message MessageBase;
	public GameObject Inquiry;
	
	public GameObject Present;
	
	public GameObject gTextFieldAdress;
	public GameObject gTextFieldMessage;
	public GameObject gTextFieldPresentCode;
	/// <summary>
	/// Each cached field is assigned only when its panel opens, in _pushBtnPresent or
	/// _pushBtnInquiry.
	/// </summary>
	private UITextField	tfAdress;
	private UITextField	tfMessage;
	private UITextField	tfPresentCode;
	
	/// <summary>
	/// Unity runs this as a coroutine, but every step comes before the yield break, so the starting
	/// layout is in place on the first frame.
	/// </summary>
	public IEnumerator Start()
	{
		_setButton();
		
		Inquiry.SetActive(false);
		Notification.SetActive(false);
		OptionSetting.SetActive(true);
		Present.SetActive(false);
		BtnClose.gameObject.SetActive(true);
		
		SetIsPresentShow();
		
		yield break;
	}
	
	private void _setButton()
	{
		BtnInquiry.SetValueChangedDelegate(delegate { _pushBtnInquiry(); });
		BtnNotification.SetValueChangedDelegate(delegate { _pushBtnNotification(); });
		BtnPresent.SetValueChangedDelegate(delegate { _pushBtnPresent(); });
		BtnOn.SetValueChangedDelegate(delegate { _pushBtnOn(); });
		BtnBack.SetValueChangedDelegate(delegate { _pushBtnBack(); });
		BtnInBack.SetValueChangedDelegate(delegate { _pushBtnInBack(); });
		// The transfer-code panel reuses the shared back handler, which also hides Present.
		// BtnInBack has its own handler because the inquiry panel hides BtnClose and that button
		// must be shown again.
		BtnPrBack.SetValueChangedDelegate(delegate { _pushBtnBack(); });
		BtnTransmission.SetValueChangedDelegate(delegate { _pushBtnTransmission(); });
		BtnOff.SetValueChangedDelegate(delegate { _pushBtnOff(); });
		BtnSend.SetValueChangedDelegate(delegate { _pushBtnSend(); });
	}
	
	// 引継ぎコード入力画面へ
	private void _pushBtnPresent()
	{
		tfPresentCode = gTextFieldPresentCode.GetComponent("UITextField") as UITextField;
		tfPresentCode.Text = string.Empty;	
		
		Present.SetActive(true);
		OptionSetting.SetActive(false);
	}
	
	// プッシュ通知画面へ
	private void _pushBtnNotification()
	{
		Notification.SetActive(true);
		OptionSetting.SetActive(false);
		
		// The visible button shows the current state. With notifications on, BtnOn is shown, and
		// pressing it turns them off (see _pushBtnOn).
		if (!UserData.pushNotify) {
			BtnOn.gameObject.SetActive(false);
			BtnOff.gameObject.SetActive(true);
		} else {
			BtnOn.gameObject.SetActive(true);
			BtnOff.gameObject.SetActive(false);
		}
	}
	
	// お問い合わせ画面へ
	private void _pushBtnInquiry()
	{
		tfAdress = gTextFieldAdress.GetComponent("UITextField") as UITextField;
		tfAdress.Text = string.Empty;
		
		tfMessage = gTextFieldMessage.GetComponent("UITextField") as UITextField;
		tfMessage.Text = string.Empty;
		
		Inquiry.SetActive(true);
		BtnClose.gameObject.SetActive(false);
		OptionSetting.SetActive(false);
	}
	
	// プッシュ通知on押したとき
	private void _pushBtnOn()
	{
		BtnOn.gameObject.SetActive(false);
		BtnOff.gameObject.SetActive(true);
		// Passes false: pressing the shown On button switches notifications off and swaps in the
		// Off button.
		_pushProcess(false);
	}
	
	// プッシュ通知off押したとき
	private void _pushBtnOff()
	{
		BtnOn.gameObject.SetActive(true);
		BtnOff.gameObject.SetActive(false);
		_pushProcess(true);
	}
	
	// 引継ぎコード送信ボタン押したとき
	private void _pushBtnSend()
	{
		var presentcode = tfPresentCode.Text;
		
		// Only entries of exactly 16 or 19 characters are sent. For example, a 17-character or
		// empty entry shows the alert and makes no request.
		if (presentcode.Length != 16 && presentcode.Length != 19 ) {
			// 入力枠数が足りない
			StartCoroutine(PopupManager.GetInstance().Alert(string.Empty, Param.PresentStatus.ONLY_FRAME));
		}
		else
			// 入力枠の数が足りてるもので引き継ぎ
			StartCoroutine(this.UpdateMagzine(presentcode));
	}
	
	private IEnumerator UpdateMagzine(string presentcode)
	{
			// 引継ぎ情報をサーバに問い合わせ
			yield return StartCoroutine(NetDataManager.Instance.UpdateMagzine(presentcode));
		
			// The status popup appears only after a successful request; on failure this coroutine
			// shows nothing.
			if (NwBase.IsSuccess) {
				StartCoroutine(PopupManager.GetInstance().Alert(string.Empty, NetDataManager.Instance._magzineStatus));
			}
	}
	
	protected void _pushReceive()
	{
		NoahUnity.Noah.Instance.SetGUID(UserData.userId);
	}
	
	// 戻るボタン押したとき
	private void _pushBtnBack()
	{
		Notification.SetActive(false);
		Inquiry.SetActive(false);
		OptionSetting.SetActive(true);
		
		SetIsPresentShow();
		Present.SetActive(false);
	}
	
	// 戻るボタン押したとき
	private IEnumerator _pushBtnInBack()
	{
		Notification.SetActive(false);
		Inquiry.SetActive(false);
		OptionSetting.SetActive(true);
		
		SetIsPresentShow();
		Present.SetActive(false);
		BtnClose.gameObject.SetActive(true);
		
		// There is no yield in this method, so its body runs as soon as it is called, whether from
		// the button delegate or through StartCoroutine. The empty enumerator only lets it be
		// started as a coroutine.
		return new object[0].GetEnumerator();
	}
	
	// 引き継ぎボタンの表示切替
	private void SetIsPresentShow()
	{
		// Only a flag of exactly 1 shows the transfer-code button; any other value hides it.
		if (NetDataManager.Instance._magzineFlg == 1)
			BtnPresent.gameObject.SetActive(true);
		else
			BtnPresent.gameObject.SetActive(false);
	}
	
	// 送信ボタン押したとき
	private void _pushBtnTransmission()
	{
		// This branch is taken whenever the trimmed message is empty, whatever the address holds.
		// The next branch is reached only with a message present, and an empty address also fails
		// the pattern there.
		if (tfAdress.Text.TrimEnd() == string.Empty && tfMessage.Text.TrimEnd() == string.Empty 
			|| tfMessage.Text.TrimEnd() == string.Empty)
		{
			// Each branch spawns a popup from MessageBase at z -50 and passes the name of this
			// class's reply method, ReceiveSendError or ReceiveSend, as the last argument.
			var message = Instantiate( MessageBase
			                          ,new Vector3(0.0f, 0.0f, -50.0f)
			                          ,Quaternion.identity 
			                          ) as Message;
			message.ShowText(gameObject, Param.MailCheckStatus.NONE_TITLE_MESSAGE, 
			                 "ReceiveSendError" );
		}
		else if (!ValidateMailAdress(tfAdress.Text.TrimEnd()) || tfAdress.Text.TrimEnd() == string.Empty)
		{
			var message = Instantiate( MessageBase
			                          ,new Vector3(0.0f, 0.0f, -50.0f)
			                          ,Quaternion.identity 
			                          ) as Message;
			message.ShowText(gameObject, Param.MailCheckStatus.MAIL_ADDRESS_ERROR, 
			                 "ReceiveSendError");
		}
		else
		{
			var message = Instantiate( MessageBase
			                          ,new Vector3(0.0f, 0.0f, -50.0f)
			                          ,Quaternion.identity 
			                          ) as Message;
			message.ShowText(gameObject, Param.MailCheckStatus.SEND_MESSAGE, "ReceiveSend");
		}
	}
	
	protected void ReceiveSendError()
	{
		tfAdress.controlIsEnabled = true;
		tfMessage.controlIsEnabled = true;
	}
	
	bool ValidateMailAdress(String inMailAdress) 
	{
		var pat = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
		return Regex.IsMatch(inMailAdress, pat);
	}
	
	protected IEnumerator ReceiveSend(bool instatus)
	{
		const bool _OK = true;
		
		var mailAddress = string.Empty;
		var mailMessage = string.Empty;
		mailAddress = tfAdress.Text;
		mailMessage = tfMessage.Text;
			
		// A true status means the popup was confirmed: asterisks in the message become the
		// full-width ＊ and the mail is sent. Otherwise the fields are re-enabled and nothing is
		// sent.
		if (instatus == _OK) {
			mailMessage = mailMessage.Replace("*", "＊");
			_sendmail(mailAddress, mailMessage);
		} else {
			tfAdress.controlIsEnabled = true;
			tfMessage.controlIsEnabled = true;
		}
		
		return new object[0].GetEnumerator();
	}
		
	private void _sendmail(string inMailAddress, string inMailMessage)
	{
		StartCoroutine(_DoSendMail(inMailAddress, inMailMessage));
	}
	
	private IEnumerator _DoSendMail(string inMailAddress, string inMailMessage)
	{
		// Without a connection nothing is sent and the inquiry panel stays open. After a
		// successful send, the panel is closed through _pushBtnInBack.
		if (NetDataManager.IsInternetOK()){
			yield return StartCoroutine(NetDataManager.Instance.SendMail(inMailAddress, inMailMessage));
			if (NwBase.IsSuccess)
				StartCoroutine(_pushBtnInBack());
		}
	}
	
	private void _pushProcess(bool isNotify)
	{		
		// The choice is saved locally first, so it persists even when the server update is skipped
		// for lack of a connection.
		UserData.pushNotify = isNotify;
		UserData.Save();
		StartCoroutine(_updatePushNotify());
	}
	
	private IEnumerator _updatePushNotify()
	{
		if (NetDataManager.IsInternetOK())
			yield return StartCoroutine(NetDataManager.Instance.UpdatePushNotify());
	}
}
