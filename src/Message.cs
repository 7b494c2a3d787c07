using UnityEngine;

/// <summary>
/// メッセージを行うクラス
/// </summary>
[System.Serializable]
public class Message : MonoBehaviour
{
	//----------------------------------------------
	// public 変数(GameObj)
	//----------------------------------------------
	public GameObject po;

	/// <summary>
	/// YesNOのprefab
	/// </summary>
	public UIButton BtnNo;
	
	/// <summary>
	/// YesNO用Button
	/// </summary>
	public UIButton BtnYes;
	
	/// <summary>
	/// 閉じるボタン用
	/// </summary>
	public UIButton BtnClose;
	
	/// <summary>
	/// 確認画面でのBackボタン
	/// </summary>
	public UIButton BtnBack;

	/// <summary>
	/// テキスト情報
	/// </summary>
	public SpriteText MessageText;

	/// <summary>
	/// 添付メール確認時のback画面
	/// </summary>
	public GameObject Back;

	/// <summary>
	/// 添付メール確認時の送信画面
	/// </summary>
	public GameObject Send;

	//----------------------------------------------
	// private 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// 戻り先のオブジェクト
	/// </summary>
	private GameObject _ParentObj;

	/// <summary>
	/// 戻す関数
	/// </summary>
	private string _MessageFunc;

	//----------------------------------------------
	// public 関数
	//----------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start()
	{
		setBtn();
	}
	
	/// <summary>
	/// Sets the button.
	/// </summary>
	void setBtn()
	{
		BtnClose.SetValueChangedDelegate( obj => _pushBtnReturn() );
		BtnNo.SetValueChangedDelegate( obj => PushButtonNo() );
		BtnYes.SetValueChangedDelegate( obj => _pushBtnYes() );
		BtnBack.SetValueChangedDelegate( obj => PushButtonNo() );
	}


	/// <summary>
	/// Shows the text.
	/// </summary>
	/// <param name="inParentObj">呼び出し先のオブジェクト</param>
	/// <param name="state">表示する情報</param>
	/// <param name="inMessageFunc">センド先で呼び出す関数</param>
	public virtual void ShowText( GameObject inParentObj, Param.MailCheckStatus state, string inMessageFunc )
	{
		//仕組みがアレなので２つ生成して受け入れ先で調整することに

		SpriteText message = (SpriteText)Instantiate(MessageText);
		// Both lines share style and layer, so each renders with this dialog.
		message.color = Color.black;
		message.SetCharacterSize(39);
		message.transform.parent = po.transform;

		message.gameObject.layer = this.gameObject.layer;

		SpriteText message1 = (SpriteText)Instantiate(MessageText);
		message1.color = Color.black;
		message1.SetCharacterSize(39);
		message1.transform.parent = po.transform;

		message1.gameObject.layer = this.gameObject.layer;

		//エラーの種類で文字を変える
		if (state == Param.MailCheckStatus.NO_ERROR)
		{
			// Each status sets two lines and picks the Send or Back panel, so only one of them
			// shows.
			message.text = "输入想发送的内容。\0\0\0\0\0\0\0";
			message.transform.localPosition = new Vector3( 290, -223, -80 );
			
			message1.text = "确认吗？。\0\0\0\0";
			message1.transform.localPosition = new Vector3( 394, -255, -80 );
			
			Send.SetActive(true);
			Back.SetActive(false);

		}
		else if (state == Param.MailCheckStatus.ERROR_EMPTY)
		{
			message.text = "咨询内容为空白。\0\0\0\0\0\0";
			message.transform.localPosition = new Vector3( 323, -223, -80 );

			message1.text = "请输入。\0\0\0\0\0";
			message1.transform.localPosition = new Vector3( 352, -255, -80 );

			Send.SetActive(false);
			Back.SetActive(true);

		}
		else if (state == Param.MailCheckStatus.ERROR_MAIL)
		{
			message.text = "邮件地址不正确。\0\0\0\0\0";
			message.transform.localPosition = new Vector3( 331, -223, -80 );
			
			message1.text = "请确认。\0\0\0\0";
			message1.transform.localPosition = new Vector3( 394, -255, -80 );

			Send.SetActive(false);
			Back.SetActive(true);
		}

		// Kept for the Yes/No replies; ShowText must run before those buttons are pressed.
		_ParentObj = inParentObj;
		_MessageFunc = inMessageFunc;
		
	}

	//----------------------------------------------
	// private 関数
	//----------------------------------------------

	/// <summary>
	/// Pushs the button return.
	/// </summary>
	void _pushBtnReturn()
	{
		// Close destroys the dialog without replying to the parent.
		Destroy(po);
	}

	/// <summary>
	/// メール送信時の「はい」
	/// </summary>
	void _pushBtnYes()
	{
		// Yes replies true, and No/Back reply false, to the method named in ShowText, then the
		// dialog is destroyed.
		_ParentObj.SendMessage( _MessageFunc, true );
		Destroy(po);
	}

	/// <summary>
	/// 添付メールの送信ボタンで確認で表示させているメッセージを閉じる
	/// </summary>
	public virtual void Hide()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// メール送信時の「いいえ」
	/// </summary>
	void PushButtonNo()
	{
		_ParentObj.SendMessage( _MessageFunc, false );
		Destroy(po);
	}
	
}
