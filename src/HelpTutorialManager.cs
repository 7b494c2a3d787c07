using UnityEngine;

/// <summary>
/// ヘルプのチュートリアルを総括するクラス
/// </summary>
[System.Serializable]
public class HelpTutorialManager : MonoBehaviour
{
	//----------------------------------------------
	// public 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// チュートリアルの書かれたテクスチャー
	/// </summary>
	public Texture2D _tutorialText;

	/// <summary>
	/// チュートリアルが書かれているPrefab
	/// </summary>
	public PackedSpriteManager tutorialPrefab;

	/// <summary>
	/// やめるボタン
	/// </summary>
	public UIButton BtnClose;

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public UIButton BtnBack;

	/// <summary>
	/// 進むボタン
	/// </summary>
	public UIButton BtnNext;

	/// <summary>
	/// マネージャーをいれておく場所
	/// </summary>
	public GameObject turorialManager;

	//----------------------------------------------
	// private 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// ファイルの末尾を決めている変数
	/// </summary>
	private string status = "01";
	/// <summary>
	/// Current page, from 1; status holds the same value as two digits.
	/// </summary>
	private int index = 1;

	/// <summary>
	/// チュートリアル画像が書かれているPrefab
	/// </summary>
	private PackedSpriteManager tutorialImg;

	/// <summary>
	/// 本体
	/// </summary>
	private GameObject _targetObject;


	//----------------------------------------------
	// public 関数
	//----------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start()
	{
		// One image is made once and reused; each page only swaps its texture.
		tutorialImg = (PackedSpriteManager)Instantiate( tutorialPrefab );

		_createBtn();

		drawHelp();
	}

	/// <summary>
	/// Sends the info.
	/// </summary>
	/// <param name="target">GameMenuからだけm</param>
	public virtual void SendInformation( GameObject target )
	{
		// Must be called before any button press, since all close paths send to this object.
		_targetObject = target;
	}


	/// <summary>
	/// チュートリアルの表示
	/// </summary>
	void drawHelp()
	{
		//----------------------------------------------
		//	ロードしてくる場所決定 Resources/Tutorial/tutorial01~ みたいな感じ
		string texturePass = "Tutorial/tutorial"+status;
		// Page 3, for example, loads "Tutorial/tutorial03".
		_tutorialText = (Texture2D)Resources.Load( texturePass, typeof(Texture2D) );

		//----------------------------------------------
		//	チュートリアルをロードしてくる
		tutorialImg.SetTexture(_tutorialText);
		tutorialImg.transform.parent = turorialManager.transform;
		tutorialImg.gameObject.transform.localPosition = new Vector3( 79, -59, -10 );
		// The image takes the manager's layer so the same camera renders it.
		tutorialImg.gameObject.layer = turorialManager.gameObject.layer;
	}

	/// <summary>
	/// ボタンの生成
	/// </summary>
	void _createBtn()
	{
		BtnClose.SetValueChangedDelegate( obj => _pushBtnClose() );
		BtnBack.SetValueChangedDelegate( obj => _pushBtnBack() );
		BtnNext.SetValueChangedDelegate( obj => _pushBtnNext() );
	}

	/// <summary>
	/// すすむボタンを押したとき
	/// </summary>
	void _pushBtnNext()
	{
		//----------------------------------------------
		//	つみあげるのがあれなので2けたでやってみる
		index++;
		// D2 pads to two digits: 9 gives "09", 10 gives "10".
		status = string.Format("{0:D2}", index);

		// Pressing next past page 10 closes the help instead of drawing a page.
		if (index > 10)
		{
			_targetObject.SendMessage("_pushBtnClose");
		}
		else
		{
			drawHelp();
		}
	}

	void _pushBtnBack()
	{

		// Back on the first page closes the help instead of paging.
		if (index == 1)
		{
			_targetObject.SendMessage("_pushBtnClose");
		}
		else if (index > 1)
		{
			index--;
			status = string.Format("{0:D2}", index);
			drawHelp();
		}

	}

	/// <summary>
	/// やめるボタンを押したとき
	/// </summary>
	void _pushBtnClose()
	{
		_targetObject.SendMessage("_pushBtnClose");
	}
}
