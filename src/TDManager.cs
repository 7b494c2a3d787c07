/*
 * Runs one tower-defense stage scene. Start locks input and launches InitStage, which waits for
 * database loading, builds the map and characters from the selected stage master, sets cost and
 * life, plays the intro and tutorial, then enables touch. Update calls MainLoop once the wait
 * counter reaches zero; MainLoop advances characters and effects and checks for game over or stage
 * clear. Either outcome stops the UI, loads a result scene and passes this manager to that scene's
 * controller through SetParent. goNextStage and goCurrStage leave the stage: they close the
 * curtain, reset shared UserData through endTDScene and change scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static Param;

[Serializable]
public class TDManager : MonoBehaviour
{
	public MapManager mapManager;
	public CharaManager charaManager;
	public GameObject cameraObjects;
	public TDUIManager uiManager;
    public TouchManager touchManager;
    public GameObject backGroundCamera;

    public float waitForResult;
    public float waitForGameOver;
    public Color backColor;
    public EveryplayGameAds gameAds;

	AnimeManager _anim;
	StageMaster _stageMaster;
	EffectManager _effectManager;
	/// <summary>
	/// Frame counter that skips MainLoop while positive; each Update lowers it by
	/// TimeManager.FrameRate and clamps it at zero.
	/// </summary>
	int _waitForUpdateTime = 0;
	/// <summary>
	/// Set when _stageClear starts; MainLoop then skips the outcome checks so the clear sequence is
	/// not started again.
	/// </summary>
	bool _isStageClear = false;
    /// <summary>
    /// Only stored and returned, through SetRecFlag and GetRecFlag.
    /// </summary>
    bool _isRecGame = false;


	public virtual void Start()
	{
		_anim = AnimeManager.GetInstance();
		_effectManager = EffectManager.GetInstance();
        touchManager.SetTouchFlag(false);

        // Input stays locked until InitStage has finished its one-second intro wait.
        UIManager.instance.LockInput();
        TapPointManager.GetInstance().IsEffect(false);

		StartCoroutine_Auto(InitStage());
	}


	public virtual void Update()
	{
		if (_waitForUpdateTime <= 0)
		{
			MainLoop();
		}

		// Example: starting at 5 with FrameRate 2 gives 3, then 1, then Max(-1, 0) = 0, so
		// MainLoop runs on the next Update.
		_waitForUpdateTime = Mathf.Max(_waitForUpdateTime - TimeManager.FrameRate, 0);
	}


    public virtual IEnumerator InitStage()
    {
        EffectManager.GetInstance().RemoveAll();
        // frameProgress restarts at zero so the recorded clear time covers only this stage; time
        // scale OFF keeps the stage frozen until StartGame sets MID.
        TimeManager.frameProgress = 0;
        TimeManager.SetTimeScale(TimeManager.TimeScale.OFF);


        // 指定の位置だと最初のもたつきが見える気がするので、最初は画面外へ
        Vector3 hiddenUiPosition = uiManager.transform.localPosition;
        hiddenUiPosition.z = -1000;
        uiManager.transform.localPosition = hiddenUiPosition;

        // データベースロード完了を待つ
		GameManager.GetInstance().backGround.SetColor(backColor);
        // The stage master lookups below need the database to have finished loading.
        yield return StartCoroutine_Auto(GameManager.GetInstance().WaitingForFinishLoading());


        DataBase.ResetEmemyData();

        // ステージデータの取得
        _stageMaster = DataBase.GetMasterData(DataBase.MasterNames.STAGE, UserData.selectStageMainId) as StageMaster;
        _stageMaster.selectSubId = UserData.selectStageSubId;
        _stageMaster.waveId = 0;

        // The map must be built before charaManager.init, which receives mapManager.
        yield return StartCoroutine_Auto(mapManager.init(_stageMaster));

        // On failure the assert popup is awaited, and setup then continues.
        if (!charaManager.init(mapManager, _stageMaster))
        {
            yield return StartCoroutine_Auto(PopupManager.GetInstance().Assert("CHARA DATA IS FAILED!!"));
        }

        // カーテンを開く
        StartCoroutine_Auto(CurtainManager.GetInstance().openCurtain());

        // ウェーブとか見た目の設定
        uiManager.updateWaveNumSprite(_stageMaster.waveId + 1, _stageMaster.waveNum);
        uiManager.setWaveEnemys(_stageMaster.getWaveEnemyIds);
        
        if(ItemManager.IsUsedItem(Items.COST))
        {
            // The COST item scales the initial cost and truncates the result, e.g. initCost 7 with
            // an effect value of 1.5 gives 10.5, stored as 10.
            UserData.cost = (int)((float)_stageMaster.initCost * ItemManager.GetItemEffectValue(Items.COST));
        }
        else
        {
            UserData.cost = _stageMaster.initCost; //コスト
        }
        UserData.life = _stageMaster.limitNum; //ライフ
        uiManager.setLimitNum(_stageMaster.limitNum);

        // 前座のカメラワークみたいなもの
        Vector3 uiPosition = uiManager.transform.localPosition;
        // Moves the UI from its hidden depth of -1000 to its play depth of -400.
        uiPosition.z = -400;
        uiManager.transform.localPosition = uiPosition;

        // The BGM sequence runs alongside setup and is not awaited.
        StartCoroutine_Auto(_playBgm());

        Vector3 cameraPosition = backGroundCamera.transform.localPosition;
        cameraPosition.z = 0;
        backGroundCamera.transform.localPosition = cameraPosition;

        yield return new WaitForSeconds(1f);

        UIManager.instance.UnlockInput();
        // The tutorial must finish before _cb_startGame enables touch.
        yield return StartCoroutine_Auto(_showTutorialManagerTwo());
        _cb_startGame();
    }

    IEnumerator _showTutorialManagerTwo()
    {
        // A tutorial value of "-1" means the stage has no tutorial.
        if (_stageMaster.tutorial == "-1") yield break;
        TutorialManagerTwo.GetInstance().drawTutorial(_stageMaster.tutorial);

        while (TutorialManagerTwo.GetInstance().IsLoop)
        {
            yield return null;
        }
    }

    IEnumerator _playBgm()
    {
        // Each known bgm name plays a non-looping intro, waits a fixed time, then switches to a
        // looping track; any other name plays nothing.
        if (_stageMaster.bgm == "mainbgm")
        {
            SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.BOSS_BACK_1, false);
            yield return new WaitForSeconds(3.5f);
            SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.BOSS_1, true);
        }
        else if (_stageMaster.bgm == "bgm_2")
        {
            SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.BOSS_BACK_2, false);
            yield return new WaitForSeconds(1.85f);
            SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.BOSS_2, true);
        }
    }

    protected virtual void _cb_startGame()
    {
        touchManager.SetTouchFlag(true);
        UIManager.instance.pointerType = UIManager.POINTER_TYPE.BULLET;
    }
    
	public virtual void StartGame()
	{
        TimeManager.SetTimeScale(TimeManager.TimeScale.MID);
	}

	public virtual void MainLoop()
	{
		// A frame rate of zero, as with time scale OFF, means paused, so nothing advances.
		if (TimeManager.FrameRate == 0) return;
        MainLoop(TimeManager.FrameRate);
	}

	public virtual void MainLoop(int frame)
	{
		charaManager.update(frame);
		_effectManager.update(frame);

		if (!_isStageClear)
		{
			// ゲームオーバー判定
			if (charaManager.isGameOver)
			{
				uiManager.UIStopWork();
				StartCoroutine_Auto(_gameOver());
			}
			else if (charaManager.isStageClear)
			{
				uiManager.UIStopWork();
				StartCoroutine_Auto(_stageClear());
			}
            else
            {
                // frameProgress grows only while neither outcome has happened; _stageClear stores
                // it as the clear time.
                TimeManager.frameProgress += frame;
            }
		}
	}


	IEnumerator _stageClear()
	{
		// Set before the first yield so the next MainLoop cannot start a second clear sequence.
		_isStageClear = true;
		UIManager.instance.LockInput();
		UserData.clearTime = TimeManager.frameProgress;

		// The game keeps running at MID for waitForResult seconds before it is frozen.
		TimeManager.SetTimeScale(TimeManager.TimeScale.MID);
		yield return new WaitForSeconds(waitForResult);

        Everyplay.SharedInstance.StopRecording();

        TimeManager.SetTimeScale(TimeManager.TimeScale.OFF);
        touchManager.SetTouchFlag(false);
		UIManager.instance.pointerType = UIManager.POINTER_TYPE.NORMAL;
		EffectManager.GetInstance().RemoveAll();
		TapPointManager.GetInstance().IsEffect(true);
        //新Result読み込み
        StartCoroutine_Auto(AsyncLoadManager.GetInstance().AsyncLoadScene("ResultTwo"));
        // Polls every frame until the loaded result scene contains ResultController, then hands it
        // this manager.
        while(GameObject.Find("ResultController") == null)
        {
            yield return null;

        }
        (GameObject.Find("ResultController").GetComponent(typeof(ResultTwoManager)) as ResultTwoManager).SetParent(this);

    }


	public virtual IEnumerator goNextStage(int status)
	{
        //クリアしたステージの記録
        int currentstage = UserData.GetStageRealCount(UserData.selectStageMainId, UserData.selectStageSubId);

		//カーテンが閉じるまで待つ
		yield return StartCoroutine_Auto(CurtainManager.GetInstance().closeCurtain());

		// 各種設定
		endTDScene();


		// In every branch, status 0 leads to GameMap and any other status leads to Exchange;
		// isMainStageCleared and isEnding are reset to false when they are set.
		if(UserData.OpenStage(_stageMaster.unlockStageId, true))
		{
			int userStage = GetStageRealCount(UserData.openMainStage, getStageData(UserData.openMainStage).openSubId);
			FlurryRecordManager.GetInstance().Record (FlurryPoint.CLEAR_STAGE, new int[] { userStage });
            int stage = getStageData(UserData.openMainStage).openSubId;
            // Fires only when the stage just cleared had real count 1 and the newly opened sub
            // stage is 2.
            if (currentstage == 1 && stage == 2) FoxRec();
            if (UserData.isMainStageCleared)
            {
                UserData.isMainStageCleared = false;
                if(status == 0)
                {
                    StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("GameMap"));

                }
                else
                {
                    StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("Exchange"));

                }

            }
            else if(status == 0)
            {
                StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("GameMap"));

            }
            else 
            {
                StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("Exchange"));
            }
		}
		else
		{
			int userStage = GetStageRealCount(UserData.openMainStage, getStageData(UserData.openMainStage).openSubId);
			FlurryRecordManager.GetInstance().Record (FlurryPoint.CLEAR_STAGE, new int[] { userStage });

			if(status == 0)
            {
                if (UserData.isEnding)
                {
                    UserData.isEnding = false;
                    StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("GameMap")); 
                    
                }
                else
                {
                    StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("GameMap"));
                }
            }
                
            else
            {
                StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("Exchange"));
            }
		}
	}

    void FoxRec()
    {
        if (LHUtil.IsProduct())
        {
            FoxPlugin.sendLtv(1638);
        }
    }

    StageData getStageData(int mainStage)
    {
        return DataBase.GetSaveData(DataBase.SaveNames.STAGE, mainStage) as StageData;
    }

    int GetStageRealCount(int stageMainId, int stageSubId)
    {
        // The sub-stage key is main id × 100 + sub id, e.g. main 3 and sub 5 give 305.
        var master = DataBase.GetMasterData(DataBase.MasterNames.SUBSTAGE, stageMainId*100+stageSubId) as StageSubMaster;
        return master.realStageCount;
    }


	IEnumerator _gameOver()
	{
        // Unlike a clear, game over stops recording and freezes time before waiting
        // waitForGameOver seconds.
        Everyplay.SharedInstance.StopRecording();

        touchManager.SetTouchFlag(false);
		UIManager.instance.pointerType = UIManager.POINTER_TYPE.NORMAL;
		UIManager.instance.LockInput();

		TimeManager.SetTimeScale(TimeManager.TimeScale.OFF);
		yield return new WaitForSeconds(waitForGameOver);

        //新リザルト読み込み

        StartCoroutine_Auto(AsyncLoadManager.GetInstance().AsyncLoadScene("GameOver"));
        while (GameObject.Find("GameOverController") == null)
        {
            yield return null;
        }
        (GameObject.Find("GameOverController").GetComponent(typeof(GameOverManager)) as GameOverManager).SetParent(this);

	}


	public virtual IEnumerator goCurrStage()
	{
		yield return StartCoroutine_Auto(CurtainManager.GetInstance().closeCurtain());
		// Nothing is unlocked or recorded here; after cleanup the scene returns to GameMap.
		endTDScene();
		StartCoroutine_Auto(SceneLoadManager.GetInstance().ChangeScene("GameMap"));
	}


	/// <summary>
	/// Used by both exit paths; restores the white background and the tap effects that this scene
	/// changed.
	/// </summary>
	public virtual void endTDScene()
	{
		EffectManager.GetInstance().RemoveAll();
		resetParams();
		GameManager.GetInstance().backGround.SetColor(Color.white);
		TapPointManager.GetInstance().IsEffect(true);

		mapManager.drawMap.releaseBg();
	}


	public virtual void resetParams()
	{
		// Cleared so the next stage starts from a fresh score and cost.
		UserData.score = 0; //スコア
		UserData.cost = 0; //コスト
	}

	/// <summary>
	/// レコードフラグを設定する
	/// </summary>
	/// <param name="isEnabled"> レコードを許可するとき、値はtrue </param>
	public virtual void SetRecFlag(bool isEnabled)
	{
		_isRecGame = isEnabled;
	}

	public virtual bool GetRecFlag()
	{
		return _isRecGame;
	}

}
