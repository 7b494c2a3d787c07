using UnityEngine;

/// <summary>
/// 心の受取情報を管理するクラス
/// </summary>
[System.Serializable]
public class UnLockManager : MonoBehaviour
{
	//----------------------------------------------
	// public 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// 返送するオブジェクト
	/// </summary>
	public GameObject _targetObject;

	/// <summary>
	/// どのキャラか判別する文字列
	/// </summary>
	public PackedSpriteManager[] _UnitName;

	/// <summary>
	/// キャラのアイコン
	/// </summary>
	public PackedSpriteManager _CharaIcon;

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public UIButton _btnClose;

	/// <summary>
	/// 文章を取得する用のテキスト
	/// </summary>
	public SpriteText _spriteText;

	//----------------------------------------------
	// public 変数(自動)
	//----------------------------------------------
	/// <summary>
	/// unlockが取得したときに訳が発生したオブジェクト
	/// </summary>
	public GameObject unlockObject;

	/// <summary>
	/// 線のsprite
	/// </summary>
	public PackedSpriteManager charaLine;


	/// <summary>
	/// 「○○が解放されました」という文字
	/// </summary>
	public SpriteText unitText;

	//----------------------------------------------
	// private 変数
	//----------------------------------------------
	/// <summary>
	/// ユニット名の座標
	/// </summary>
	private Vector3[] _arrUnitNamePos =
	{
		new Vector3(406, -416, -35),
		new Vector3(389, -416, -35),
		new Vector3(361, -416, -35),
		new Vector3(406, -416, -35),
		new Vector3(384, -416, -35),
		new Vector3(349, -416, -35),
	};

	/// <summary>
	/// 心の獲得演出を表示するオブジェクト
	/// </summary>
	private GameObject unLockInfo;

	//----------------------------------------------
	// public 関数
	//----------------------------------------------

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start()
	{
		_btnClose.SetValueChangedDelegate( obj => _pushBtnClose() );

		this.gameObject.SetActive(false);
	}


	/// <summary>
	/// Shows the select unlock.
	/// </summary>
	/// <param name="selectIndex">どのキャラが開放されるか判別</param>
	public virtual void Show(int selectIndex)
	{
		this.gameObject.SetActive(true);

		//----------------------------------------------
		//	ガワの生成
		PackedSpriteManager unitname = (PackedSpriteManager)Instantiate( _UnitName[selectIndex], Vector3.zero, Quaternion.identity );
		unitname.name = "UnitName";
		unLockInfo = unitname.gameObject;
		unitname.transform.parent = unlockObject.transform;
		unitname.transform.localPosition = _arrUnitNamePos[selectIndex];

		// The line sprite animation frame follows the same index as the unit.
		charaLine.SetAnim(0, selectIndex);

		// The unlock text comes from the UNIT master row with the same index.
		UnitMaster unitMaster = (UnitMaster)DataBase.GetMasterData( DataBase.MasterNames.UNIT, selectIndex );
		unitText.Text = unitMaster.text;
	}

	//----------------------------------------------
	// private 関数
	//----------------------------------------------
	/// <summary>
	/// 戻るボタンを押したとき
	/// </summary>
	void _pushBtnClose()
	{
		// The close notice is sent to _targetObject after hiding, so the receiver sees this dialog
		// already inactive.
		DestroyObject( unLockInfo );
		this.gameObject.SetActive(false);
		_targetObject.SendMessage("CloseHeartInfo");

	}

}
