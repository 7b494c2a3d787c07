/*
 * Lists up to five friends who sent hearts, each with a balloon, a profile picture and a name
 * line. The player can close the panel or open a Facebook request dialog addressed to those
 * friends. Start wires the buttons and hides the panel. Show builds the rows under a new HeartInfo
 * container and then reveals the panel. Closing, or a request result without an error code,
 * destroys the container, hides the panel and tells _targetObject through SendMessage. Closing
 * sends "SendHeartInfo" and success sends "SendHeartDialog", so the receiver can tell the two
 * apart.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// ハートをプレゼントするマネージャー
/// </summary>
[System.Serializable]
public class PresentManager : MonoBehaviour
{
	//----------------------------------------------
	// public 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// ハートが書かれたPrefabを登録
	/// </summary>
	public PackedSpriteManager _HeartBallonInfo;

	/// <summary>
	/// ユーザーのアイコンが書かれたPrefabを登録
	/// </summary>
	public SimpleSprite _UserIcon;

	//----------------------------------------------
	// public 変数(組み込み)
	//----------------------------------------------
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public UIButton _btnClose;

	/// <summary>
	/// 送信ボタン
	/// </summary>
	public UIButton _btnSend;

	/// <summary>
	/// メッセージを送信するオブジェクト
	/// </summary>
	public GameObject _targetObject;

	/// <summary>
	/// テキストをロードしてくる場所
	/// </summary>
	public SpriteText _spriteText;

	//----------------------------------------------
	// private 変数
	//----------------------------------------------
	/// <summary>
	/// 各情報の表示座標
	/// </summary>
	private Vector3[] _arrHeartInfoPos =
	{
		new Vector3(266, -52, -5),
		new Vector3(193, -141, -5),
		new Vector3(266, -230, -5),
		new Vector3(193, -318, -5),
		new Vector3(266, -407, -5),
	};

	/// <summary>
	/// ユーザーアイコンの座標
	/// </summary>
	private Vector3[] _arrUserIconPos =
	{
		new Vector3(194, -74, -5),
		new Vector3(702, -163, -5),
		new Vector3(194, -252, -5),
		new Vector3(702, -340, -5),
		new Vector3(194, -429, -5),
	};

	/// <summary>
	/// テキストの座標
	/// </summary>
	private Vector3[] _arrTextPos =
	{
		new Vector3(520, -77, -10),
		new Vector3(450, -166, -10),
		new Vector3(520, -255, -10),
		new Vector3(450, -343, -10),
		new Vector3(520, -432, -10),
	};

	/// <summary>
	/// プレゼント数を人数によって表示する
	/// </summary>
	private int presentCount = 5;
	/// <summary>
	/// FBPresent達を置いておくオブジェクト
	/// </summary>
	private GameObject heartInfo;

	//----------------------------------------------
	// public 関数
	//----------------------------------------------

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start()
	{
		_btnClose.SetValueChangedDelegate( obj => _pushBtnClose() );
		_btnSend.SetValueChangedDelegate( obj => _pushBtnSend() );

		//みえなくしておく
		this.gameObject.SetActive(false);
	}


	/// <summary>
	/// すきなフレンドランキング表示
	/// </summary>
	public virtual void Show()
	{

		// Every row is parented here, so destroying this one object removes the whole list at
		// once.
		heartInfo = new GameObject();
		heartInfo.transform.parent = transform;
		heartInfo.transform.localPosition = Vector3.zero;
		heartInfo.name = "HeartInfo";

		// One balloon, icon and name is built per friend, up to presentCount (five, the size of the
		// position arrays); further friends are not listed.
		for ( int loop = 0; loop < FaceBookData.PresentFriendID.Length && loop < presentCount; loop++ )
		{
			//----------------------------------------------
			//	ガワの生成
			PackedSpriteManager heartInfoBalloon = (PackedSpriteManager)Instantiate( _HeartBallonInfo, Vector3.zero, Quaternion.identity );
			heartInfoBalloon.name = string.Format( "HeartBallonInfo_{0}", loop );
			heartInfoBalloon.transform.parent		= heartInfo.transform;
			heartInfoBalloon.transform.localPosition = _arrHeartInfoPos[loop];

			// Odd rows (1 and 3) get an upper-right anchor and a changed rotation. This matches
			// the position arrays, where odd rows put the icon at x 702 instead of 194 and the
			// text at x 450 instead of 520.
			if (loop % 2 == 1)
			{
				heartInfoBalloon.anchor = SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT;
				Quaternion rotation = heartInfoBalloon.transform.localRotation;
				rotation.y = 180;
				heartInfoBalloon.transform.localRotation = rotation;
			}

			//----------------------------------------------
			//	アイコンの生成
			SimpleSprite icon = (SimpleSprite)Instantiate( _UserIcon, Vector3.zero, Quaternion.identity );
			icon.name = string.Format( "UserIcon_{0}", loop );
			icon.transform.parent = heartInfo.transform;
			icon.SetUVs( new Rect( 0, 0, 1, 1 ) );
			// The picture is requested by the friend's ID and assigned to the icon through
			// FacebookController.
			FacebookController.SetPic( FaceBookData.PresentFriendID[loop], icon, FacebookController.PICTYPE.STANDARD );
			icon.transform.localPosition = _arrUserIconPos[loop];

			//----------------------------------------------
			//	テキスト
			SpriteText userName = (SpriteText)Instantiate(_spriteText);
			string tempName = FaceBookData.GetFaceBookName( FaceBookData.PresentFriendID[loop] );
			// Names are cut to their first six characters, so ABCDEFGH is shown as ABCDEF.
			if (tempName.Length > 6) tempName = tempName.Substring(0,6);
			userName.Text = tempName + "送给你一些心。\0\0\0\0\0\0\0";
			userName.name = string.Format( "UserText_{0}", loop );
			userName.transform.parent = heartInfo.transform;
			userName.SetCharacterSize(35);
			userName.Color = Color.black;
			userName.transform.localPosition = _arrTextPos[loop];
		}
		// The panel is shown only after all rows exist; with no friends it still opens, showing an
		// empty container.
		this.gameObject.SetActive(true);
	}

	//----------------------------------------------
	// private 関数
	//----------------------------------------------
	/// <summary>
	/// 閉じるボタンを押したとき
	/// </summary>
	void _pushBtnClose()
	{
		DestroyObject( heartInfo );
		this.gameObject.SetActive(false);
		_targetObject.SendMessage("SendHeartInfo");
	}

	/// <summary>
	/// 送信するボタンを押したとき
	/// </summary>
	void _pushBtnSend()
	{
		ShowFaceBookDialog();
	}

	/// <summary>
	///  FBFriend達に送信する。
	/// </summary>
	void ShowFaceBookDialog()
	{
		// GetFBID joins every ID in PresentFriendID, not only the five rows shown, so the request
		// can reach friends who were not listed.
		string id = GetFBID();
		FacebookController.RequestDialog( id );
	}

	/// <summary>
	/// FBリクエスト後のコールバック
	/// </summary>
	protected virtual IEnumerator SendHeart( string url )
	{
		//----------------------------------------------
		//	成功していたのならば
		if ( url.IndexOf( "error_code" ) == -1 )
		{
			// Success is judged only by the absence of "error_code" in the returned string. Any
			// other result counts as success, and a failure leaves the panel open with no
			// notification.
			DestroyObject( heartInfo );
			this.gameObject.SetActive(false);
			_targetObject.SendMessage("SendHeartDialog");
		}
		// As an iterator, this body runs only when the returned enumerator is stepped, for example
		// by StartCoroutine.
		yield break;
	}

	/// <summary>
	/// FBIDを,で区切って取得
	/// </summary>
	/// <returns>The GetFBID.</returns>
	string GetFBID()
	{
		string id = string.Empty;
		string sub = string.Empty;
		for( int loop = 0; loop < FaceBookData.PresentFriendID.Length; loop++ )
		{
			// The first ID gets no separator, so IDs a, b and c become "a,b,c". An empty list
			// returns an empty string.
			if (loop == 0)
			{
				sub = string.Empty;
			}
			else
			{
				sub = ",";
			}
			id = id + sub + FaceBookData.PresentFriendID[loop];
		}

		return id;
	}

}
