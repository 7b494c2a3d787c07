/*
 * Builds and updates the in-battle interface. Start hides the dialog and overlays, copies the
 * sprite atlas and registers every digit sprite, and waits for GameManager to finish loading. It
 * then creates the item icons, wires the buttons and starts the blink over the start button. Each
 * LateUpdate redraws the cost, countdown and score digits by swapping sprite names, and hides
 * leading digits by moving them to (-1000, 1000). Other managers push state in through
 * setTimeLimit, setLimitNum, updateWaveNumSprite and setWaveEnemys/updateWaveEnemy, and the last
 * of these scrolls a row of upcoming-enemy icons. Button handlers run the pause menu, the
 * retry/quit confirmation dialog, the bomb and the recording toggle, mostly through AnimeManager
 * coroutines, and they share the flags isStopGame, _isPushStartButton and Gamestatus.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class TDUIManager : MonoBehaviour
{
    /// <summary>
    /// Animation helper fetched in Start only after loading finishes; every handler that animates
    /// depends on it, which is why the buttons are wired after it is set.
    /// </summary>
    AnimeManager _anim;

    public TDManager tdManager;

    /// <summary>
    /// Scene loaded when the retry confirmation is accepted.
    /// </summary>
    public string retrySceneName;

    /// <summary>
    /// Scene loaded when the quit confirmation is accepted.
    /// </summary>
    public string endGameSceneName;

    //UIスプライトアトラスデータ
    public LHSpriteAtlas uiAtlas;

    /// <summary>
    /// Runtime copy of uiAtlas made in _createChilds; every frame and digit sprite is registered on
    /// this copy, and it is also handed to charaManager.pushWave.
    /// </summary>
    LHSpriteAtlas _uiAtlas;

    /// <summary>
    /// Indices 1 to 4 are rewritten every frame as tens of seconds, seconds and two digits taken
    /// from the leftover frames.
    /// </summary>
    public TDUIAtlasData[] timeSpriteDatas; //制限時間スプライトセットプロパティ
    /// <summary>
    /// Indices 2 and 3 hold the tens and ones of the value given to setLimitNum.
    /// </summary>
    public TDUIAtlasData[] limitSpriteDatas; //制限キャラスプライトセットプロパティ
    /// <summary>
    /// Indices 1 to 5 hold the cost from ten-thousands down to ones.
    /// </summary>
    public TDUIAtlasData[] costSpriteDatas; //コストスプライトセットプロパティ
    /// <summary>
    /// Indices 2 to 7 hold the six score digits; every entry is raised 100 units when the start
    /// button is pressed.
    /// </summary>
    public TDUIAtlasData[] scoreSpriteDatas;    //スコアスプライトセットプロパティ
    /// <summary>
    /// Indices 2 and 3 show the current wave, and indices 4 and 5 show the wave count.
    /// </summary>
    public TDUIAtlasData[] waveSpriteDatas; //ウェーブスプライトセットプロパティ
    /// <summary>
    /// Registered in _createChilds before any digit set.
    /// </summary>
    public TDUIAtlasData frameSpriteData;   //フレームスプライトセットプロパティ

    //UIボタン
    public UIButton btnStart;   //ウェーブ開始ボタン
    public UIButton btnFast;    //早く出現ボタン

    /// <summary>
    /// Parent of the attack-item icons made in _createItems.
    /// </summary>
    public GameObject UIItem;    //アイテム所持数ボタン親
    /// <summary>
    /// Template cloned once for each attack item in use.
    /// </summary>
    public PackedSprite Item_;  //アイテム数所持数ボタン

    public UIButton btnStop;    //一時停止ボタン
    public GameObject stopMenu; //メニュー本体
    public PackedSpriteManager stopMenuFrame;   //メニューのフレーム
    public UIButton btnRestart; //リスタートボタン
    public UIButton btnRetry;   //リトライボタン
    public UIButton btnReturn;  //リターンボタン
    public UIButton btnSE;  //SEボタン
    public UIButton btnBGM; //BGMボタン
    public UIButton btnSE_Off;  //SEオフボタン
    public UIButton btnBGM_Off; //BGMオフボタン

    //レックオブジェクト
    public GameObject recObjects;
    public UIButton btnRecOn;  //REC ON
    public UIButton btnRecOff; //REC OFF

    //ボタン類サイズ設定
    public Vector2 btnStopSize;			//ストップボタンサイズ
    /// <summary>
    /// btnStopSize and btnRestartSize are the two end sizes that btnRestart animates between when
    /// the pause menu opens and closes.
    /// </summary>
    public Vector2 btnRestartSize;		//リスタートボタンサイズ

    //各種所要時間設定値
    public float btnStartDeleteTime;	//ゲームスタートボタンが消えるまでにかかる時間
    /// <summary>
    /// btnAppearTime is the length of each slide, and btnAppearSpaceTime is the gap between one
    /// button group starting and the next.
    /// </summary>
    public float btnAppearTime;			//ストップメニューが出現するまでかかる時間
    public float btnAppearSpaceTime;	//ストップメニューが出現する間隔の時間

    /// <summary>
    /// Set while the pause menu is open; _startAnimation waits on it before play begins.
    /// </summary>
    public bool isStopGame;

    //ウェーブ開始まで待機する時間(フレーム単位)
    public int nextTimeWaitFrame;

    //ボタンを被ったとき点滅するやつのスプライトアニメーション
    public PackedSpriteManager blinkStart;

    //Startの点滅スプライトが点滅する時間
    public float blinkTime;

    //Startスプライトの変位式
    //スタートのスプライトそのもの
    public PackedSpriteManager startSprite;
    //スタートの文字のフェードインが開始して終了するまでの時間
    public float startFadeInTime;
    //文字が止まっている時間
    public float startWaitTime;
    //文字がフェードアウトして消えるまでの時間
    public float startFadeOutTime;

    //次に出現するウェーブの敵表示システム
    public Transform nextWaveObject;    //次に出現する敵キャラのオブジェクト
    /// <summary>
    /// Score currently drawn; it only rises, easing toward UserData.score in updateScoreSprites.
    /// </summary>
    int _currScore; //今出てるスコア
    /// <summary>
    /// Absolute frame at which the countdown reaches zero, set by setTimeLimit.
    /// </summary>
    int _nextTimeLimit; //出現時間の制限
	/// <summary>
	/// Absolute frame after which the next-wave button may unlock. It is set to -1 once used, so it
	/// fires only once per setTimeLimit call, and its starting value of 0 keeps it from firing
	/// before the first call.
	/// </summary>
	int _nextTimeWaitFrame; //オブジェクト出現待機時間
	/// <summary>
	/// True while the timer has unlocked the next-wave button and it has not yet been pressed or
	/// relocked by a wave appearing.
	/// </summary>
	bool _isNextTimeEnabled;    //可能な時間かどうか

    public UIButton btnNextWave;    //次のウェーブボタン
    public PackedSpriteManager nextWaveEnemy;   //次のウェーブに表示する敵設定
    public Vector2[] nextWaveEnemySizes;    //次のウェーブに出る敵の表示サイズ
    public Vector3 nextWaveOriginPos;   //出現座標
    /// <summary>
    /// Number of upcoming-wave icons shown in addition to the one at the front.
    /// </summary>
    public int maxWaveDisp; //現在のウェーブを除く最大表示数
    public float nextWaveDistWidth; //1キャラ当たりの幅
    public float nextWaveSpaceTime; //壱キャラの移動時間

    /// <summary>
    /// Index into _waveEnemyIds of the icon at the front of the row; advanced by updateWaveEnemy.
    /// </summary>
    int _currWaveId;    //現在のウェーブ番号
    /// <summary>
    /// One slot per wave; slots are filled as icons scroll into view, and their objects are
    /// destroyed as they scroll out.
    /// </summary>
    PackedSpriteManager[] _nextWaveEnemys;  //次のウェーブの敵
    int[] _waveEnemyIds;    //表示するウェーブの敵

	/// <summary>
	/// Makes sure the start sequence runs only once; it also tells the pause handlers whether the
	/// recording controls are still in their pre-start position.
	/// </summary>
	bool _isPushStartButton;	//何かしらのボタンが押された

	public GameObject particleBomb;	//爆弾パーティクル
	/// <summary>
	/// Live instance of particleBomb, destroyed 1.5 seconds after a bomb is used.
	/// </summary>
	GameObject _particleBomb;		//パーティクル

	public UIButton btnBomb;
	public SpriteText txtBombNum_; //爆弾所持数
	SpriteText _TxtBombNum; //爆弾所持数


	//ボタン移動量
	Vector3 _DiffMove_Go = new Vector3(130, 0, 0);
	/// <summary>
	/// _DiffMove_Go and _DiffMove_Back are equal and opposite, so each slide-out of a pause-menu
	/// button is undone by the matching slide-back.
	/// </summary>
	Vector3 _DiffMove_Back = new Vector3(-130, 0, 0);

	//ゲーム確認ダイアログ
	public GameObject _GameDialog;	//オブジェクト
	public UIButton buttonNo;
	public UIButton buttonYes;
	public SpriteText GameText; //ゲーム内テキスト
	/// <summary>
	/// 1 while the retry dialog is open and 2 while the quit dialog is open; read by the Yes and No
	/// handlers.
	/// </summary>
	int Gamestatus; //ダイアログ用
	/// <summary>
	/// Single text instance cloned from GameText in Start and shared by both dialogs; its text and
	/// parent are reset each time a dialog opens.
	/// </summary>
	SpriteText gameText;    //ゲーム内テキスト

    /// <summary>
    /// Sets the recording controls straight away instead of waiting for ReadyForRecording to be
    /// raised.
    /// </summary>
    public virtual void Awake()
    {
        OnReadyForRecording();
    }

	// Use this for initialization
	public virtual IEnumerator Start ()
    {
		// The dialog, the start banner and the pause menu are hidden before anything else runs.
		_GameDialog.gameObject.SetActive (false);

		//スタートを非表示に
        startSprite.gameObject.SetActive(false);
		stopMenu.SetActive(false);

		//ダイアログ用テキストを作る
		gameText = (SpriteText)Instantiate (GameText);
		_currScore = 0;

        // The atlas sprites are registered before the load wait; items, buttons and animations are
        // set up only after it.
        _createChilds();

        //ロードを待つ
        yield return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());

        //アイテム作る！
		_createItems();
        // Must run before _setBtn and _blinkStart, because both lead to _anim being used.
        _anim = AnimeManager.GetInstance();

        isStopGame = false;
        _setBtn();

        // Runs until _deleteBtnStart destroys blinkStart.
        StartCoroutine(_blinkStart());
    }

    /// <summary>
    /// アイテムを作る
    /// </summary>
	void _createItems()
	{
		// ItemManager.UseItem runs first; the loop below only reads item state.
		ItemManager.UseItem ();
		int ItemNum = 0;

		// Walks every item id: attack items get an icon, bomb items set up the bomb button, and
		// all other ids are ignored.
		for(int i = 0; i < (int)Param.Items.MAX; i++)
		{
			if(i == (int)Param.Items.Item_Up_Atk1 || i == (int)Param.Items.Item_Up_Atk2)
			{
				if (ItemManager.IsUsedItem ((Param.Items)i) == true) {
					PackedSpriteManager item = (PackedSpriteManager)Instantiate (Item_,Vector3.zero,Quaternion.identity);
					item.name = string.Format ("Item_{0}", i);
					item.transform.parent = UIItem.transform;
					// Icons line up from x 542, 75 units apart in the order they are created, so
					// the first is at 542 and the second at 617.
					item.transform.localPosition = new Vector3 (542.0f+75.0f*ItemNum, -603.0f, 0.0f);
					item.SetAnim (0, i);
					ItemNum++;
				}
			}
			else if(i == (int)Param.Items.Bomb_1 || i == (int)Param.Items.Bomb_2)
			{
				// The bomb button appears when a bomb item is in use or the player still owns
				// bombs.
				if (ItemManager.IsUsedItem ((Param.Items)i) == true || UserData.bombNum > 0) {
					btnBomb.transform.parent = transform;
					btnBomb.transform.localPosition = new Vector3 (715, -591, 10);
					btnBomb.SetValueChangedDelegate(obj => _pushBtnBomb());
					// Stays disabled until _pushBtnStart enables it.
					btnBomb.controlIsEnabled = false;

					//爆弾所持数テキスト
					if (txtBombNum_.Text == string.Empty) {
						txtBombNum_.transform.parent = btnBomb.transform;
						txtBombNum_.transform.localPosition = new Vector3 (0, -16, -10);

					}
				}
			}
		}


	}

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the digits reflect values changed during
    /// that frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        _setNumbers();
    }

    //各種スプライトの画面登録
    void _createChilds()
    {
        // The work is done on a copy of the atlas, placed 200 units along z under this object.
        _uiAtlas = (LHSpriteAtlas)Instantiate(uiAtlas);
        _uiAtlas.transform.parent = this.transform;
        _uiAtlas.transform.localPosition = new Vector3(0, 0, 200);
        // CreateChild must run before each child is passed to setChild.
        frameSpriteData.CreateChild();
        _uiAtlas.setChild(frameSpriteData.child);
        this._addChilds(timeSpriteDatas);
        this._addChilds(limitSpriteDatas);
        this._addChilds(costSpriteDatas);
        this._addChilds(scoreSpriteDatas);
        this._addChilds(waveSpriteDatas);
        // The atlas is enabled only after every child has been registered.
        _uiAtlas.isEnabled = true;
    }

    //z順表示データの作成
    void _addChilds(TDUIAtlasData[] inSpriteDatas)
    {
        foreach (TDUIAtlasData spriteData in inSpriteDatas)
        {
            spriteData.CreateChild();
            _uiAtlas.setChild(spriteData.child);
        }
    }

    //現在のウェーブ番号の更新
    public virtual void updateWaveNumSprite(int waveId)
    {
        // The tens digit is moved off-screen below 10: waveId 7 hides index 2 and shows 7 at index
        // 3, while waveId 12 shows 1 and 2.
        waveSpriteDatas[2].child.position = (waveId / 10 < 1) ? new Vector3(-1000, 1000, 0) : waveSpriteDatas[2].position;
        waveSpriteDatas[2].child.spriteName = string.Format("wave_num_{0}", waveId / 10);
        waveSpriteDatas[3].child.spriteName = string.Format("wave_num_{0}", waveId % 10);
    }

    //ウェーブ番号のスプライト更新
    public virtual void updateWaveNumSprite(int waveId, int waveMaxNum)
    {
        waveSpriteDatas[2].child.position = (waveId / 10 < 1) ? new Vector3(-1000, 1000, 0) : waveSpriteDatas[2].position;
        // The wave count at indices 4 and 5 follows the same rule: a count of 15 shows 1 and 5,
        // and a count of 8 hides index 4.
        waveSpriteDatas[4].child.position = (waveMaxNum / 10 < 1) ? new Vector3(-1000, 1000, 0) : waveSpriteDatas[4].position;
        waveSpriteDatas[2].child.spriteName = string.Format("wave_num_{0}", waveId / 10);
        waveSpriteDatas[3].child.spriteName = string.Format("wave_num_{0}", waveId % 10);
        waveSpriteDatas[4].child.spriteName = string.Format("wave_num_{0}", waveMaxNum / 10);
        waveSpriteDatas[5].child.spriteName = string.Format("wave_num_{0}", waveMaxNum % 10);
    }

    //ボタンの初期設定
    void _setBtn()
    {
        // Each handler is wired through a lambda; Retry and Yes run as coroutines.
        btnStart.SetValueChangedDelegate(obj => _pushBtnStart());
        btnStop.SetValueChangedDelegate(obj => _pushBtnStop());
        btnRestart.SetValueChangedDelegate(obj => _pushBtnPlay());
        btnRetry.SetValueChangedDelegate(obj => StartCoroutine(_pushBtnRetry()));
        btnReturn.SetValueChangedDelegate(obj => _pushBtnEnd());
        btnBGM.SetValueChangedDelegate(obj => _pushBtnBGM());
        btnSE.SetValueChangedDelegate(obj => _pushBtnSE());
        btnBGM_Off.SetValueChangedDelegate(obj => _pushBtnBGM_Off());
        btnSE_Off.SetValueChangedDelegate(obj => _pushBtnSE_Off());
        btnNextWave.SetValueChangedDelegate(obj => _pushBtnNextWave());
        // The timer check in _setNumbers enables it later.
        btnNextWave.controlIsEnabled = false;
        buttonNo.SetValueChangedDelegate(obj => _pushBtnNo());
		buttonYes.SetValueChangedDelegate(obj => StartCoroutine(_pushBtnYes()));

        btnRecOn.SetValueChangedDelegate(obj => _pushBtnRecOn());
        btnRecOff.SetValueChangedDelegate(obj => _pushBtnRecOff());

        // During the bomb tutorial the label shows an infinity sign; otherwise a positive count is
        // formatted, and a count of zero leaves the label as it was.
        if (ItemManager.IsItemTutorial(Param.Items.Bomb_1)) //チュートリアル中なら
			txtBombNum_.Text = "∞"; //チュートリアル用は無限大
		else if (UserData.bombNum > 0 ) //通常なら
			updateBombNumSprite(UserData.bombNum);
    }

    public virtual void OnEnable()
    {
        // Paired with OnDisable, so the handler is attached only while this component is enabled.
        Everyplay.SharedInstance.ReadyForRecording += OnReadyForRecording;
    }

    public virtual void OnDisable()
    {
        Everyplay.SharedInstance.ReadyForRecording -= OnReadyForRecording;
    }

    /// <summary>
    /// When recording is supported, the recording group is shown with btnRecOn hidden; otherwise
    /// the whole group is hidden.
    /// </summary>
    public virtual void OnReadyForRecording()
    {
        if (Everyplay.SharedInstance.IsRecordingSupported())
        {
            recObjects.SetActive(true);
            //録画停止できないようにするためにボタンは弄れないようにする
            btnRecOn.gameObject.SetActive(false);
        }
        else {
            recObjects.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every frame from LateUpdate and also handles the timer that unlocks the next-wave
    /// button.
    /// </summary>
    void _setNumbers()
    {
        //コストの桁が増えたら表示
        costSpriteDatas[1].child.position = (UserData.cost < 10000) ?
                            new Vector3(-1000, 1000, 0) : costSpriteDatas[1].position;
        // Each higher digit is hidden below its threshold: a cost of 345 hides indices 1 and 2 and
        // shows 3, 4 and 5 at indices 3 to 5. Index 5 is never hidden, so a cost of zero shows 0.
        costSpriteDatas[2].child.position = (UserData.cost < 1000) ?
                            new Vector3(-1000, 1000, 0) : costSpriteDatas[2].position;
        costSpriteDatas[3].child.position = (UserData.cost < 100) ?
                            new Vector3(-1000, 1000, 0) : costSpriteDatas[3].position;
        costSpriteDatas[4].child.position = (UserData.cost < 10) ?
                            new Vector3(-1000, 1000, 0) : costSpriteDatas[4].position;

        //スプライトの差し替え
        costSpriteDatas[1].child.spriteName = string.Format("cost_num_{0}", UserData.cost / 10000);
        // Each digit is the cost divided by its place value and reduced modulo 10, except the top
        // digit, which is not reduced.
        costSpriteDatas[2].child.spriteName = string.Format("cost_num_{0}", (UserData.cost / 1000) % 10);
        costSpriteDatas[3].child.spriteName = string.Format("cost_num_{0}", (UserData.cost / 100) % 10);
        costSpriteDatas[4].child.spriteName = string.Format("cost_num_{0}", (UserData.cost / 10) % 10);
        costSpriteDatas[5].child.spriteName = string.Format("cost_num_{0}", UserData.cost % 10);

        //残り時間の算出と表示
        int leftFrame = Mathf.Max(0, _nextTimeLimit - TimeManager.frameProgress);
        // Time is counted in frames, and 30 frames make one second. The frames left are clamped
        // to 0, so the countdown stops at zero instead of going below it.
        int leftSec = leftFrame / 30;
        if (leftSec < 0)
            leftSec = 0;

        // The tens of seconds are taken modulo 6, so 75 seconds shows 1 and 5. With 1000 frames
        // left, the display shows 3 and 3 for the seconds; the 10 leftover frames are drawn as 10
        // / 5 = 2 and 20 % 10 = 0.
        timeSpriteDatas[1].child.spriteName = string.Format("time_num_{0}", leftSec / 10 % 6);
        timeSpriteDatas[2].child.spriteName = string.Format("time_num_{0}", leftSec % 10);
        timeSpriteDatas[3].child.spriteName
            = string.Format("time_num_{0}", (leftFrame % 30) / 5);
        timeSpriteDatas[4].child.spriteName
            = string.Format("time_num_{0}", ((leftFrame % 30) * 2) % 10);

        // The score eases toward its target each frame (see updateScoreSprites).
        updateScoreSprites();

        //次のウェーブに進めるのかまで待つ時間の処理
        if (tdManager.charaManager.isWaveAppeared)
        {
            // A wave on screen locks the next-wave button and clears the timer flag.
            btnNextWave.controlIsEnabled = false;
            _isNextTimeEnabled = false;
        }
        else if (!_isNextTimeEnabled
            && _nextTimeWaitFrame > 0
            && _nextTimeWaitFrame < TimeManager.frameProgress)
        {
            // Runs once when the wait frame set by setTimeLimit has passed and no wave is showing;
            // the -1 keeps it from running again until setTimeLimit is called again.
            btnNextWave.controlIsEnabled = true;
            _isNextTimeEnabled = true;
            _nextTimeWaitFrame = -1;
        }
    }

    /// <summary>
    /// Both values become absolute frame numbers: at frame 600, with inLimitFrame 1800 and
    /// nextTimeWaitFrame 90, the countdown ends at frame 2400 and the button may unlock after frame
    /// 690.
    /// </summary>
    public virtual void setTimeLimit(int inLimitFrame)
    {
        _nextTimeLimit = TimeManager.frameProgress + inLimitFrame;
        _nextTimeWaitFrame = TimeManager.frameProgress + nextTimeWaitFrame;
    }

    /// <summary>
    /// Shows two digits: 37 is drawn as 3 and 7.
    /// </summary>
    public virtual void setLimitNum(int inLimitNum)
    {
        limitSpriteDatas[2].child.spriteName 
            = string.Format("limit_num_{0}", inLimitNum / 10);
        limitSpriteDatas[3].child.spriteName 
            = string.Format("limit_num_{0}", inLimitNum % 10);
    }

    //スコアのスプライト更新処理
    public virtual void updateScoreSprites()
    {
        // Returns without redrawing unless the real score is ahead of the drawn one, so the
        // display never counts down.
        if (UserData.score <= this._currScore)
            return;

        // Closes a fifth of the gap per call, with a minimum step of 1: starting at 0 with a
        // target of 1000, it draws 200, 360, 488 and so on, finishing with steps of 1.
        this._currScore 
            += Mathf.Max((UserData.score - this._currScore) / 5, 1);
        // Draws six digits, from hundred-thousands down to ones, at indices 2 to 7.
        scoreSpriteDatas[2].child.spriteName 
            = string.Format("score_num_{0}", _currScore / 100000);
        scoreSpriteDatas[3].child.spriteName 
            = string.Format("score_num_{0}", _currScore / 10000 % 10);
        scoreSpriteDatas[4].child.spriteName 
            = string.Format("score_num_{0}", _currScore / 1000 % 10);
        scoreSpriteDatas[5].child.spriteName 
            = string.Format("score_num_{0}", _currScore / 100 % 10);
        scoreSpriteDatas[6].child.spriteName 
            = string.Format("score_num_{0}", _currScore / 10 % 10);
        scoreSpriteDatas[7].child.spriteName 
            = string.Format("score_num_{0}", _currScore % 10);
    }

    /// <summary>
    /// UIを使えないようにする
    /// </summary>
    public virtual void UIStopWork()
    {
        // Disables the game buttons, including bomb and next wave; the dialog and recording
        // buttons keep their current state.
        btnStart.controlIsEnabled = false;
        btnStop.controlIsEnabled = false;
        btnRestart.controlIsEnabled = false;
        btnRetry.controlIsEnabled = false;
        btnReturn.controlIsEnabled = false;
        btnBGM.controlIsEnabled = false;
        btnSE.controlIsEnabled = false;
        btnBGM_Off.controlIsEnabled = false;
        btnSE_Off.controlIsEnabled = false;
        btnNextWave.controlIsEnabled = false;
        btnBomb.controlIsEnabled = false;
    }

    //ボタンを被ったとき点滅するやつ
    IEnumerator _blinkStart()
    {
        // Alternates fade-in and fade-out forever; the check after each step ends the loop once
        // _deleteBtnStart destroys blinkStart, because a destroyed Unity object tests false.
        while (true)
        {
            yield return StartCoroutine(_anim.FadeIn(blinkStart, blinkTime));
            if ( ! blinkStart )
                break;

            yield return StartCoroutine(_anim.FadeOut(blinkStart, blinkTime));
            if( ! blinkStart )
                break;
        }
    }

    /// <summary>
    /// スタートボタンを押したら出てきて、ゲーム開始
    /// すべてのボタンを出現させる
	/// </summary>
    void _pushBtnStart()
    {
		// Stops a second press from restarting the sequence.
		if (_isPushStartButton)
			return;

		_isPushStartButton = true;

        foreach (TDUIAtlasData scoreData in scoreSpriteDatas)
        {
            // Moves every score digit up 100 units as play begins.
            float y = scoreData.child.position.y + 100;
            scoreData.child.position = new Vector3(scoreData.child.position.x, y, scoreData.child.position.z);
        }

        StartCoroutine(_deleteBtnStart());

		//押したら爆弾ボタンもできるようにする
		btnBomb.controlIsEnabled = true;

		//スタートする
		tdManager.charaManager.isStart = true;
		// Advances the upcoming-enemy row by one step at the start.
		updateWaveEnemy();
		StartCoroutine(_startAnimation());
    }

    //スタートボタンの消滅
    IEnumerator _deleteBtnStart()
    {
        // Destroying blinkStart is what stops _blinkStart.
        Destroy(blinkStart.gameObject);
        StartCoroutine(_anim.FadeOut(btnStart, btnStartDeleteTime));
        // Fades the start button and doubles its size over the same time, then hides it once the
        // scaling finishes.
        yield return StartCoroutine(_anim.ScaleChange(btnStart.gameObject,
                                            btnStartDeleteTime, Vector3.one, new Vector3(2, 2, 1)));
        btnStart.gameObject.SetActive(false);
    }

    //一時停止ボタンを押した時の処理
    void _pushBtnStop()
    {
		// Before the start, the recording controls slide up 150 units; _pushBtnPlay slides them
		// back down.
		if (!this._isPushStartButton)
			StartCoroutine(_anim.DiffMove(recObjects.gameObject.transform, 0.1f, new Vector3(0,150,0)));

        // Recording is paused only when the recording flag is set and recording is not already
        // paused.
        if (tdManager.GetRecFlag() && !Everyplay.SharedInstance.IsPaused()) {
            Everyplay.SharedInstance.PauseRecording();
        }

        isStopGame = true;

        tdManager.mapManager.deleteIcons();

        //スタート済みなら時間を止め、未スタートならスタートを押せないようにする
        if (tdManager.charaManager.isStart)
        {
            // After the start the clock stops; before it, the start button and its blink slide
            // back and are locked.
            TimeManager.SetTimeScale(TimeManager.TimeScale.Stop);
        }
        else
        {
            StartCoroutine(_anim.DiffMove(btnStart.transform, btnAppearTime, _DiffMove_Back));
            StartCoroutine(_anim.DiffMove(blinkStart.transform, btnAppearTime, _DiffMove_Back));
            btnStart.controlIsEnabled = false;
            blinkStart.gameObject.SetActive(false);
        }
		
        btnStop.controlIsEnabled = false;
        btnRestart.controlIsEnabled = true;

		// Bombs stay locked while the menu is open.
		btnBomb.controlIsEnabled = false;   //ボムは使わせないようにする

        StartCoroutine(_appearStopMenu());
    }

    //一時再生ボタンを押した時の処理
    void _pushBtnPlay()
    {
		if (!this._isPushStartButton)
			StartCoroutine(_anim.DiffMove(recObjects.gameObject.transform, 0.1f, new Vector3(0, -150, 0)));

        // Recording is resumed only when the flag is set and recording is currently paused.
        if (tdManager.GetRecFlag() && Everyplay.SharedInstance.IsPaused()) {
            Everyplay.SharedInstance.ResumeRecording();
        }

        isStopGame = false;
        tdManager.mapManager.isStopMenu = false;

        //現在のタイムスケールに戻す
        if (tdManager.charaManager.isStart)
        {
            // Restores the time scale that was active before it was set to Stop.
            TimeManager.ReturnPrevTimeScale();
        }
        else
        {
            // Reverses the slide-back done in _pushBtnStop and unlocks the start button.
            StartCoroutine(_anim.DiffMove(btnStart.transform, btnAppearTime, _DiffMove_Go));
            StartCoroutine(_anim.DiffMove(blinkStart.transform, btnAppearTime, _DiffMove_Go));
            btnStart.controlIsEnabled = true;
            blinkStart.gameObject.SetActive(true);
        }

        // btnStop unlocks at once, while the menu is still animating away. Outside the tutorial,
        // the bomb checks below leave the bomb button disabled when no bombs remain.
        btnStop.controlIsEnabled = true;
        
		//Chaptercheckはプレイヤーが止める前にボムを使ったのかどうか本当はプレイヤースクリプトからやるのがいいが、手抜きのためUIスクリプトからチェック
		// Before the start button is pressed the bomb stays locked, as it was before the stop.
		if (!tdManager.charaManager.isStart)
			btnBomb.controlIsEnabled = false;
		else if (ItemManager.IsItemTutorial(Param.Items.Bomb_1)) //チュートリアルが実行中なら
			btnBomb.controlIsEnabled = true;                    //チュートリアルはプレイヤーが止める前に使うとボタンが普通に反応しないので、最初にtrueにしておく
		else if (UserData.bombNum > 0 )
			btnBomb.controlIsEnabled = true;	//個数が０以下なら爆弾使用出来ない
        // The pause menu slides away in the reverse of its entrance order.
        StartCoroutine(_disappearStopMenu());
    }

    //ストップメニューを出現
    IEnumerator _appearStopMenu()
    {
        // Each on/off pair is set to match the current SoundManager setting before the buttons
        // slide in.
        stopMenu.SetActive(true);

        if(SoundManager.GetInstance().isBgmEnabled)
        {
            btnBGM_Off.gameObject.SetActive(false);
            btnBGM.gameObject.SetActive(true);
        }
        else
        {
            btnBGM_Off.gameObject.SetActive(true);
            btnBGM.gameObject.SetActive(false);
        }

        if (SoundManager.GetInstance().isSeEnabled)
        {
            btnSE.gameObject.SetActive(true);
            btnSE_Off.gameObject.SetActive(false);
        }
        else
        {
            btnSE.gameObject.SetActive(false);
            btnSE_Off.gameObject.SetActive(true);
        }

        // Input stays locked through the staggered entrance: Restart grows while Return slides
        // out, then Retry, then SE, then BGM, each btnAppearSpaceTime apart.
        UIManager.instance.LockInput();
        StartCoroutine(_anim.SizeChange(btnRestart, btnAppearTime, btnStopSize, btnRestartSize));
        StartCoroutine(_anim.DiffMove(btnReturn.transform, btnAppearTime, _DiffMove_Go));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnRetry.transform, btnAppearTime, _DiffMove_Go));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnSE.transform, btnAppearTime, _DiffMove_Go));
        StartCoroutine(_anim.DiffMove(btnSE_Off.transform, btnAppearTime, _DiffMove_Go));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnBGM.transform, btnAppearTime, _DiffMove_Go));
        StartCoroutine(_anim.DiffMove(btnBGM_Off.transform, btnAppearTime, _DiffMove_Go));
        // Input unlocks as soon as the BGM slides start, without waiting for them to finish.
        UIManager.instance.UnlockInput();
    }

    //ストップメニューを消す
    IEnumerator _disappearStopMenu()
    {
        // Restart is locked first, so it cannot be pressed again while the menu closes.
        btnRestart.controlIsEnabled = false;
        UIManager.instance.LockInput();
        // Buttons leave in the reverse of their entrance order: BGM, SE, Retry, then Return, while
        // Restart shrinks back to btnStopSize.
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnBGM_Off.transform, btnAppearTime, _DiffMove_Back));
        StartCoroutine(_anim.DiffMove(btnBGM.transform, btnAppearTime, _DiffMove_Back));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnSE_Off.transform, btnAppearTime, _DiffMove_Back));
        StartCoroutine(_anim.DiffMove(btnSE.transform, btnAppearTime, _DiffMove_Back));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnRetry.transform, btnAppearTime, _DiffMove_Back));
        yield return new WaitForSeconds(btnAppearSpaceTime);

        StartCoroutine(_anim.DiffMove(btnReturn.transform, btnAppearTime, _DiffMove_Back));
        // Waits for the shrink to finish before unlocking input and hiding the menu.
        yield return StartCoroutine(_anim.SizeChange(btnRestart, btnAppearTime, btnRestartSize, btnStopSize));
        UIManager.instance.UnlockInput();
        stopMenu.SetActive(false);
    }

    //リトライボタンを押したとき
    IEnumerator _pushBtnRetry()
    {
		btnRetry.controlIsEnabled = false;	//続けて押させないようにボタンは押させないようにする
		tdManager.touchManager.SetTouchFlag(false);	//本体のタッチも封鎖
		TapPointManager.GetInstance().IsEffect (true);	//タッチ座標でのエフェクト復活

		TimeManager.SetTimeScale (TimeManager.TimeScale.Stop);	//時間を止めておく

		_GameDialog.gameObject.SetActive (true);	//ダイアログをオンにして、テキストのインスタンスを作る
		gameText.name = "GameRetryText";
		gameText.text = "确认重试吗？\n※会丢失消耗过的道具"; 
		gameText.color = Color.black;
		gameText.transform.parent = _GameDialog.gameObject.transform;
		gameText.SetCharacterSize (37);
		gameText.transform.localPosition = new Vector3(480, -260, -20);

		// Marks the open dialog as the retry dialog for _pushBtnYes and _pushBtnNo.
		Gamestatus = 1;

		yield return null;
    }

	/// <summary>
	/// true starts the retry scene change; false undoes the locks set by _pushBtnRetry and stops
	/// recording if the recording flag is set.
	/// </summary>
	protected virtual void cb_retry (bool isFlag)
	{
		if (isFlag) {	//リトライ
            StartCoroutine(_changeTDScene());
        } else {	//キャンセル
            if (tdManager.GetRecFlag()) Everyplay.SharedInstance.StopRecording();
			btnRetry.controlIsEnabled = true;	//押させないようにさせていたボタンは再び押せるようにする
			tdManager.touchManager.SetTouchFlag (true);	//本体のタッチも復帰
			TapPointManager.GetInstance().IsEffect (false);	//タッチ座標でのエフェクト終了
		}
	}

    //リトライ用にシーンを切り替える
    IEnumerator _changeTDScene()
    {
        // The curtain closes fully before the battle is ended and the scene change begins.
        yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
        tdManager.endTDScene();
        StartCoroutine(SceneLoadManager.GetInstance()
                    .ChangeScene(retrySceneName, Color.white));
    }

	//リターンボタンを押したとき
    void _pushBtnEnd()
    {
		btnReturn.controlIsEnabled = false;//続けて押させないようにボタンは押させないようにする
		tdManager.touchManager.SetTouchFlag (false);	//本体のタッチも封鎖
		TapPointManager.GetInstance().IsEffect (true);	//タッチ座標でのエフェクト復活

		TimeManager.SetTimeScale (TimeManager.TimeScale.Stop);	//時間を止めておく

		_GameDialog.gameObject.SetActive (true);	//ダイアログをオンにして、テキストのインスタンスを作る
		gameText.name = "GameRetrueText";
		gameText.text = "确认结束游戏吗？\n※会丢失消耗过的道具"; 
		gameText.color = Color.black;
		gameText.transform.parent = _GameDialog.gameObject.transform;
		gameText.SetCharacterSize (37);
		gameText.transform.localPosition = new Vector3(480, -260, -20);
		// Marks the open dialog as the quit dialog.
		Gamestatus = 2;
    }
	//BGMボタンを押したとき
	void _pushBtnBGM()
	{
		// Pressing a sound button turns that sound off and swaps in its off-state twin; the _Off
		// buttons do the reverse.
		SoundManager.GetInstance ().isBgmEnabled = false;
		btnBGM_Off.gameObject.SetActive (true);
		btnBGM.gameObject.SetActive (false);

	}

	//BGMオフボタンを押したとき
	void _pushBtnBGM_Off()
	{
		SoundManager.GetInstance ().isBgmEnabled = true;
		btnBGM_Off.gameObject.SetActive (false);
		btnBGM.gameObject.SetActive (true);
	}

	//SEボタンを押したとき
	void _pushBtnSE()
	{
		SoundManager.GetInstance().isSeEnabled = false;
		btnSE.gameObject.SetActive (false);
		btnSE_Off.gameObject.SetActive (true);
	}

	//SEオフボタンを押したとき
	void _pushBtnSE_Off()
	{
		SoundManager.GetInstance().isSeEnabled = true;
		btnSE.gameObject.SetActive (true);
		btnSE_Off.gameObject.SetActive (false);
	}

	//ボム使用ボタンを押したとき
	void _pushBtnBomb()
	{
		StartCoroutine (_CallUseBomb());
	}

	/// <summary>
	/// 爆弾使用コール
	/// </summary>
	IEnumerator _CallUseBomb()
	{
		int NowNum = UserData.bombNum;
		int LastNum = 0;
		// Outside the tutorial, a count of zero ends the coroutine with no bomb used; inside the
		// tutorial the count is not checked.
		if (!ItemManager.IsItemTutorial (Param.Items.Bomb_1) && NowNum == 0)	//所持数が0かつ、
			yield break;	//使った時点で、爆弾ボタンは押させないようにする

		// Locked for the whole use, so a second press cannot start another bomb.
		btnBomb.controlIsEnabled = false;

		SoundManager.GetInstance ().playSe(SoundManager.SE_ID.BombUse);	//爆弾使用

		// Waits for the map to finish the bomb before the effect and the count update.
		yield return StartCoroutine (tdManager.mapManager.UseBomb ());

		if (particleBomb != null) {	//パーティクル読み出し
			_particleBomb = (GameObject)Instantiate (particleBomb);
			_particleBomb.name = ("bomb_effcet");
			// The particle effect is created only when a prefab is set, and it lasts 1.5 seconds.
			yield return new WaitForSeconds (1.5f);	//1.5秒待ったら爆弾削除
			Destroy (_particleBomb.gameObject);
		}

		if (!ItemManager.IsItemTutorial (Param.Items.Bomb_1)) {	//チュートリアル中じゃなければボムの個数
			// The new count comes from ItemManager after the use; the button unlocks again only
			// while bombs remain.
			LastNum = ItemManager.GetBombNumAfterUse ();
			updateBombNumSprite (LastNum);

			if (LastNum == 0)	//使って所持数が0になったらボタンは押させないようにする
				btnBomb.controlIsEnabled = false;
			else
				btnBomb.controlIsEnabled = true;
		} else
			btnBomb.controlIsEnabled = true;	//チュートリアルの場合はボタンは押せるようにする
	}

	/// <summary>
	/// 個数を描画
	/// </summary>
	public virtual void updateBombNumSprite(int bombNum)
	{
		// Formats with group separators, so 1234 shows as 1,234 under a culture that groups with
		// commas.
		txtBombNum_.Text = string.Format("{0:#,0}", bombNum);
	}

	//エンドゲームボタンを押したとき
	protected virtual void cb_gameEnd (bool isFlag)
	{
		// true closes the curtain and loads endGameSceneName; false mirrors the cancel path of
		// cb_retry, but for the Return button.
		if (isFlag) {
			StartCoroutine (_changeSelectScene ());
		} else {
			if (tdManager.GetRecFlag()) Everyplay.SharedInstance.StopRecording();
			btnReturn.controlIsEnabled = true;//押させないようにさせていたボタンは再び押せるようにする
			tdManager.touchManager.SetTouchFlag (true);	//本体のタッチも復帰
			TapPointManager.GetInstance().IsEffect (false);	//タッチ座標でのエフェクト終了
		}
	}
		
    //選択画面にもどる
    IEnumerator _changeSelectScene()
    {
        yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
        tdManager.endTDScene();
		StartCoroutine(SceneLoadManager.GetInstance()
					.ChangeScene(endGameSceneName, Color.white));
    }

    //戦闘開始時の演出
    IEnumerator _startAnimation()
    {
        // Recording starts with the banner when the recording flag is set.
        if (tdManager.GetRecFlag()) Everyplay.SharedInstance.StartRecording();

        startSprite.gameObject.SetActive(true);

        // Touch input is blocked for the whole banner sequence and restored only after StartGame.
        tdManager.touchManager.SetTouchFlag(false);

        // The fade-in lasts twice as long as the 30-unit rise running beside it; the banner then
        // drifts 5 more units during startWaitTime.
        StartCoroutine(_anim.FadeIn(startSprite, startFadeInTime * 2));
        StartCoroutine(_anim.DiffMove(recObjects.gameObject.transform, startFadeInTime, new Vector3(0,150,0)));

        yield return StartCoroutine(
            _anim.DiffMove(startSprite.transform, startFadeInTime, new Vector3(0, 30, 0)));
        yield return StartCoroutine(
            _anim.DiffMove(startSprite.transform, startWaitTime, new Vector3(0, 5, 0)));

        // The banner stretches to (1.5, 4) while its alpha drops to 0.15 in the first half of
        // startFadeOutTime and to 0 in the second half.
        StartCoroutine(_anim.ScaleChange(startSprite.gameObject,
                        startFadeOutTime, Vector3.one, new Vector3(1.5f, 4, 1)));
        
        yield return StartCoroutine(_anim.ColorChange(startSprite,
                        startFadeOutTime / 2, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0.15f)));
        yield return StartCoroutine(_anim.ColorChange(startSprite,
                        startFadeOutTime / 2, new Color(1, 1, 1, 0.15f), new Color(1, 1, 1, 0)));

        Destroy(startSprite.gameObject);

        // If the pause menu is open, play does not start until it is closed.
        while (isStopGame)
            yield return null;

        // Slides the fast button 200 units to the left.
        StartCoroutine(
            _anim.DiffMove(btnFast.transform,
                    btnStartDeleteTime, new Vector3(-200, 0, 0))
        );

        tdManager.StartGame();

        tdManager.touchManager.SetTouchFlag(true);
    }

    //表示用の敵を作る
    public virtual void setWaveEnemys(int[] inEnemyIds)
    {
        // Keeps the ids, makes one slot per wave and builds the first maxWaveDisp icons at
        // positions 0 upward; _createWaveEnemy skips positions beyond the number of ids.
        _waveEnemyIds = inEnemyIds;
        _nextWaveEnemys = new PackedSpriteManager[_waveEnemyIds.Length];

        for (int i = 0; i < maxWaveDisp; i++)
            this._createWaveEnemy(i, i);

        _currWaveId = 0;
    }

    //次のウェーブ敵を更新
    public virtual void updateWaveEnemy()
    {
        // With maxWaveDisp 3 and _currWaveId 0, wave 3 is built at position 3 and fades in, waves
        // 0 to 3 all slide one width to the right, and wave 0 fades out and is destroyed.
        this._insertWaveEnemy(_currWaveId + maxWaveDisp);
        for (int i = _currWaveId; i < _currWaveId + maxWaveDisp + 1; i++)
        {
            // Skips indices past the last wave, so the row shortens near the end.
            if(_waveEnemyIds.Length <= i)
                continue;

            StartCoroutine(_anim.DiffMove(_nextWaveEnemys[i].transform, 
                nextWaveSpaceTime, new Vector3(nextWaveDistWidth, 0, 0)));
        }
            StartCoroutine(this._deleteWaveEnemy(_currWaveId));

        _currWaveId++;
    }

    //次のウェーブ敵の削除
    IEnumerator _deleteWaveEnemy(int inWaveId)
    {
        yield return StartCoroutine(_anim.FadeOut(_nextWaveEnemys[inWaveId], nextWaveSpaceTime));
        Destroy(_nextWaveEnemys[inWaveId].gameObject);
    }

    //次のウェーブ敵の挿入
    void _insertWaveEnemy(int inWaveId)
    {
        if (_waveEnemyIds.Length <= inWaveId)
            return;

        this._createWaveEnemy(inWaveId, maxWaveDisp);
        StartCoroutine(_anim.FadeIn(_nextWaveEnemys[inWaveId], nextWaveSpaceTime));
    }

    //次のウェーブ敵の作成
    void _createWaveEnemy(int inWaveId, int inPosIndex)
    {
        if (_waveEnemyIds.Length <= inWaveId)
            return;

        _nextWaveEnemys[inWaveId] = (PackedSpriteManager)Instantiate(nextWaveEnemy);
        // Size and animation are looked up by enemy id, so nextWaveEnemySizes needs an entry for
        // every id used.
        _nextWaveEnemys[inWaveId].SetSize(
            nextWaveEnemySizes[_waveEnemyIds[inWaveId]].x,
            nextWaveEnemySizes[_waveEnemyIds[inWaveId]].y);
        _nextWaveEnemys[inWaveId].SetAnim(0, _waveEnemyIds[inWaveId]);
        _nextWaveEnemys[inWaveId].transform.parent = nextWaveObject;
        // The negative x scale mirrors the icon.
        _nextWaveEnemys[inWaveId].transform.localScale = new Vector3(-1, 1, 1);
        // Each position index moves the icon one width to the left of nextWaveOriginPos, and z
        // takes the wave index: position 2 with a width of 80 sits 160 units to the left.
        _nextWaveEnemys[inWaveId].transform.localPosition
            = nextWaveOriginPos + new Vector3(inPosIndex * -nextWaveDistWidth, 0, inWaveId);
    }

    //次のウェーブボタンが押された時
    void _pushBtnNextWave()
    {
        // Hands the atlas copy to charaManager, then locks the button until the timer unlocks it
        // again.
        tdManager.charaManager.pushWave(_uiAtlas);
        btnNextWave.controlIsEnabled = false;
        _isNextTimeEnabled = false;
    }

	//ゲーム確認ダイアログのNO
	void _pushBtnNo()
	{		
		// Closes the dialog and unlocks whichever button opened it, chosen by Gamestatus; any
		// value other than 1 is treated as the quit dialog.
		_GameDialog.gameObject.SetActive (false);
		if (Gamestatus == 1)
			btnRetry.controlIsEnabled = true;	//押させないようにさせていたボタンは再び押せるようにする
		else
			btnReturn.controlIsEnabled = true;	//押させないようにさせていたボタンは再び押せるようにする

		tdManager.touchManager.SetTouchFlag (true);	//本体のタッチも復帰
		TapPointManager.GetInstance().IsEffect (false);	//タッチ座標でのエフェクト終了
	}

	//ゲーム確認ダイアログのYES
	IEnumerator _pushBtnYes()
	{
		if (Gamestatus == 1)
			cb_retry (true);
		else
			cb_gameEnd (true);

		yield return null;
	}

    //録画ボタンのon
    void _pushBtnRecOn()
    {
        // btnRecOn clears the recording flag and swaps to btnRecOff; btnRecOff sets the flag and
        // swaps back.
        tdManager.SetRecFlag(false);
        btnRecOn.gameObject.SetActive(false);
        btnRecOff.gameObject.SetActive(true);
    }

    //録画ボタンのoff
    void _pushBtnRecOff()
    {
        tdManager.SetRecFlag(true);
        btnRecOn.gameObject.SetActive(true);
        btnRecOff.gameObject.SetActive(false);
    }
}
