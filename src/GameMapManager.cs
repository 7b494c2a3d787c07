/*
 * Runs the stage-selection map screen. It builds the stage markers of one map at a time under a
 * container object, shows where the player and friends are, counts down play-ticket (heart)
 * recovery, and sends header-button presses to scene changes, dialogs and tutorials. Awake creates
 * the UI atlas and text sprites, then recomputes tickets from the time elapsed. Start unlocks the
 * next stage after a fresh clear, picks the open map, builds it, and starts the _play intro, which
 * unlocks input at its end. The build, camera and navigation methods share mapIndex, userStage and
 * listContainer, and every map switch destroys listContainer and builds it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


[System.Serializable]
public class GameMapManager : MonoBehaviour {
	/// <summary>
	/// Moved by menuMoveDistance over menuMoveTime during the _play intro.
	/// </summary>
	public GameObject menuButton;
	public Vector3 menuMoveDistance;
	public float menuMoveTime;
	public GameObject Ballon;
	public GameObject btnHeart;
	public GameObject btnGp;
	public GameObject btnStock;

	public UIButton btnBack;
	public UIButton btnPowerUp;
	public UIButton btnOption;
	public UIButton btnHelp;
	public UIButton btnTicket;
	public UIButton btnCoin;

	public PresentManager presentManager;
	public UnLockManager unLockManager;

	public LHSpriteAtlas uiAtlas;
	LHSpriteAtlas _uiAtlas;
	public GameMapAtlasData ticketDatas;

	public GameObject _GameMapUI;
	public PackedSprite _BackGround01;
	public PackedSprite _BackGround02;
	public GameObject _Bg;
	public UIButton _StageOn;
	public UIButton _StageClear;
	public PackedSprite _StageLock;
	public PackedSprite _StageNumber;
	public UIButton _BtnNext;
	public UIButton _BtnPrevious;
	public PackedSprite _UserFrame;
	public PackedSprite _FriendFrame;
	public SimpleSprite _UserIcon;
	public SimpleSprite _FriendIcon;
	public PackedSprite _StarBallon; 
	public PackedSprite _Star;
	/// <summary>
	/// Ticket cap; both the recovery timer and present acceptance clamp the count to it.
	/// </summary>
	public int _MaxHeartNum;
	public PackedSprite _DeadEnd;
	public GameObject _Option;
	private GameObject option;
	/// <summary>
	/// Set while an option, help, present, unlock or tutorial dialog is open; drag ignores input
	/// while it is true.
	/// </summary>
	private bool isShowDiaolog;
	/// <summary>
	/// Ticket count shown on screen; kept equal to UserData.heartNum and used to pick the
	/// playticket_N sprite.
	/// </summary>
	private int heartNo = 1;
	private AnimeManager _anim;
	private GameObject[] sacledata;
	public GameObject cameraObjects;
	public Camera backGroundCamera;
	public SpriteText mapText;
	private SpriteText gpText;
	private SpriteText ticketTime;
	private SpriteText ticketStock;
	public TouchManager touchManager;

	private StageData _userStageData;
	private int userStage;
	private int mapIndex;
	/// <summary>
	/// Root of everything _createStages builds; destroying it clears the whole map before a
	/// rebuild.
	/// </summary>
	private GameObject listContainer;
	private bool isLoginFaceBook;
	private bool isStart = false;
	public PackedSpriteManager blinkStage;
	
	/// <summary>
	/// Holds the user's frame and icon; SetBaseCaremra reads its x, and _play slides it between
	/// stage spots.
	/// </summary>
	private GameObject UserStage;

	/// <summary>
	/// True only while the icon slide in _play runs, so Update re-centres the camera on the moving
	/// icon every frame.
	/// </summary>
	private bool isIconMove = false;

	/// <summary>
	/// Seconds left until the next ticket; zero means no countdown is running.
	/// </summary>
	public float myTimer;
	public string min;
	public string sec;

	/// <summary>
	/// Spot for the next-map button or the dead-end sign, indexed by mapIndex-1, so only maps 1 and
	/// 2 have an entry.
	/// </summary>
	private Vector3[] _arrNextPos = new Vector3[2] { 
		new Vector3(1785, -433, -5),
		new Vector3(1792, -441, -5),
	};

	/// <summary>
	/// Local position of each stage marker, indexed by the stage's real count minus one, so real
	/// counts must stay within 1..50.
	/// </summary>
	private Vector3[] _arrMapPos = new Vector3[50] { 
		new Vector3(  20, -399, -2),
		new Vector3(  21, -247, -2),
		new Vector3( 166, -142, -2),
		new Vector3( 273,  -13, -2),
		new Vector3( 368, -140, -2),
		new Vector3( 419, -276, -2),
		new Vector3( 453, -414, -2),
		new Vector3( 607, -316, -2),
		new Vector3( 574, -175, -2),
		new Vector3( 511,  -24, -2),
		new Vector3( 752,  -92, -2),
		new Vector3( 770, -228, -2),
		new Vector3( 749, -416, -2),
		new Vector3( 960, -274, -2),
		new Vector3( 974, -414, -2),
		new Vector3(1181, -408, -2),
		new Vector3(1218, -263, -2),
		new Vector3(1080, -147, -2),
		new Vector3(1184,  -12, -2),
		new Vector3(1326, -125, -2),
		new Vector3(1473,  -21, -2),
		new Vector3(1512, -210, -2),
		new Vector3(1706, -106, -2),
		new Vector3(1718, -264, -2),
		new Vector3(1551, -369, -2),
		new Vector3(  17, -305, -2),
		new Vector3( 167, -417, -2),
		new Vector3( 219, -271, -2),
		new Vector3(  78, -171, -2),
		new Vector3( 226,   -6, -2),
		new Vector3( 290, -134, -2),
		new Vector3( 424, -268, -2),
		new Vector3( 385, -414, -2),
		new Vector3( 585, -409, -2),
		new Vector3( 742, -339, -2),
		new Vector3( 621, -213, -2),
		new Vector3( 751,  -75, -2),
		new Vector3( 823, -211, -2),
		new Vector3( 890, -419, -2),
		new Vector3(1035, -356, -2),
		new Vector3(1015, -228, -2),
		new Vector3( 943,  -84, -2),
		new Vector3(1077,   -1, -2),
		new Vector3(1156, -130, -2),
		new Vector3(1268,   -1, -2),
		new Vector3(1408,  -59, -2),
		new Vector3(1549, -123, -2),
		new Vector3(1726,  -54, -2),
		new Vector3(1688, -187, -2),
		new Vector3(1725, -341, -2)
	};

	public HelpTutorialManager HelpTutorialManager;
	private HelpTutorialManager helpTutorialManager;
	public NewTutorialManager NewTutorialManager;
	private NewTutorialManager newTutorialManager;
	/// <summary>
	/// 1 while a NewTutorialManager overlay is on screen; _pushBtnBack reads it to close the
	/// overlay instead of leaving the scene.
	/// </summary>
	private int TutorialIndex =  0;
	public void Awake()
	{
		// Outside product builds, the recovery period keeps the field default of one minute.
		if (LHUtil.IsProduct ()) {
			_ReCoverTime = Param.ReCoverTime;
		}
		// GameMapUIをアタッチ
		_createChilds();
		_createText();
		// Runs after both creators because it writes ticketDatas.child.spriteName and, at the cap,
		// ticketTime.Text.
		GetCurrentHeart ();
	}

	public void Start()
	{
		if (NetDataManager.IsCanConnectServer ()) {
			FacebookBinding.enableFrictionlessRequests ();
		}
		_anim = AnimeManager.GetInstance();
		// Input stays locked until _play finishes, so the map can't be tapped during the intro.
		UIManager.instance.LockInput();
		UIManager.instance.uiCameras[1].camera = backGroundCamera;
		SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.MAP, true);

		// クリアしたステージの次を開放
		if (UserData.clearMainStageID > 0) {
			// If the cleared stage no longer resolves in master data, the access throws and the
			// pending clear is dropped by zeroing clearMainStageID.
			try {
				StageMaster clearStageData = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.StageMain, UserData.clearMainStageID);
				clearStageData.selectSubId = UserData.clearMainStageSubID;
				UserData.OpenStage(clearStageData.unlockStageId, true);
				UserData.isEnding = false;
			} catch (Exception) {
				UserData.clearMainStageID = 0;
			}
		}

		// Global number of the furthest open stage, from the open map and its open sub id; it
		// indexes _arrMapPos and splits markers into cleared, current and locked.
		userStage = UserData.GetStageRealCount(UserData.openMainStage, getStageData(UserData.openMainStage).openSubId);
		mapIndex = UserData.openMainStage;
		_createStages();
		StartCoroutine(_play());
	}

	int _ReCoverTime = 1;

	/// <summary>
	/// Recovery period in seconds: the default of 1 minute gives 60.
	/// </summary>
	public int ReCoverTimeMinuteToSec()
	{
		return _ReCoverTime * 60;
	}

	// ゲームに戻って来た時、現在のハートを取得して計算
	void GetCurrentHeart()
	{
		myTimer = ReCoverTimeMinuteToSec ();
		heartNo = UserData.heartNum;

		// 123 / 60 = 2
		if (UserData.heartNum < _MaxHeartNum) {
			long diffSec = (long)UserData.DiffTime ();
			if (diffSec / ReCoverTimeMinuteToSec() > 0) {
				heartNo = (int)(UserData.heartNum + diffSec / ReCoverTimeMinuteToSec()) ;
				// Reaching the cap drops the leftover time: heartTime becomes now and the
				// countdown stops at zero.
				if (heartNo >= _MaxHeartNum) {
					heartNo = _MaxHeartNum;
					UserData.heartTime = UserData.GetCurrentTime ();
					myTimer = 0;
					// 上限は０秒で固定だったので足す
					ticketTime.Text = "00" + ":" + "00";
				} else {
					// いまあるタイマー分を足して、余りを算出
					myTimer = ReCoverTimeMinuteToSec() - (diffSec % ReCoverTimeMinuteToSec());
					UserData.heartTime = UserData.AddTime((int)(diffSec/ReCoverTimeMinuteToSec()*ReCoverTimeMinuteToSec()));
				}
			} else {
				// Less than one period passed, so no ticket is added and heartTime is unchanged;
				// if diffSec is 0, the full period set at the top remains.
				if (diffSec % ReCoverTimeMinuteToSec() > 0) {
					// 余りだけをタイマーに防入
					myTimer = ReCoverTimeMinuteToSec() - (diffSec % ReCoverTimeMinuteToSec());
				}
			}
			UserData.heartNum = heartNo;
		} else {
			// Already at or above the cap, so no countdown runs.
			myTimer = 0;
		}

		// The sprite name carries the count; 4 tickets select playticket_4.
		ticketDatas.child.spriteName = string.Format("playticket_{0}" , heartNo);
		UserData.Save ();
	}


	protected void OnApplicationPause (bool inPause)
	{
		// On resume only; time spent in the background is credited through the same elapsed-time
		// path used at startup.
		if (!inPause) {
			GetCurrentHeart ();
		}
	}

	// マップ番号からマップデータに紐づくステージ数を返却
	private int GetStageNum(int stageMainId)
	{
		// Number of sub-stages in the given map; it bounds the marker loop in _createStages.
		StageMaster stageMasterData = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.StageMain, stageMainId);
		return stageMasterData.stageNum;

	}

	public void Update()
	{
		// At the cap, the clock is pinned to 00:00 every frame and no countdown runs.
		if(heartNo >= _MaxHeartNum) {
			ticketTime.Text = "00" + ":" + "00";
		} else {

			// チケットの時間を表示
			if (myTimer > 0) {
				myTimer -= Time.deltaTime;
				// Convert.ToInt32 rounds to nearest, so 125.4 s shows 02:05 and any value under
				// 0.5 shows 00:00; each part is padded to two digits.
				if(Convert.ToInt32( myTimer ) / 60 < 10) {
					min = "0" + (Convert.ToInt32( myTimer ) / 60).ToString();
				} else {
					min = (Convert.ToInt32( myTimer ) / 60).ToString();
				}
				if(Convert.ToInt32( myTimer ) % 60 < 10) {
					sec = "0" + (Convert.ToInt32( myTimer ) % 60).ToString();
				} else {
					sec = (Convert.ToInt32( myTimer ) % 60).ToString();
				}
				ticketTime.Text =  min + ":" + sec ;
			}
			
			// ひとつのみの繰り上がりしか行わない作り
			if (myTimer <= 0) {
				// Pre-increments heartNo so the sprite shows the new count. The timer restarts for
				// a full period while the count is within the cap, and once the cap is reached,
				// the check at the top stops the clock on the next frame.
				ticketDatas.child.spriteName = string.Format("playticket_{0}", ++heartNo);
				if (heartNo <= _MaxHeartNum) {
					myTimer = _ReCoverTime*60;
				}
				UserData.heartNum = heartNo;
				// Reset to now so a later GetCurrentHeart measures from this credit.
				UserData.heartTime = UserData.GetCurrentTime();
				UserData.Save ();
			}
		}

		if(isIconMove){
			SetBaseCaremra();
		}
	}
	
	/// <summary>
	/// Loads a map's saved progress and also caches it in _userStageData.
	/// </summary>
	private StageData getStageData(int mainStage)
	{
		_userStageData = (StageData)DataBase.GetSaveData(DataBase.SaveNames.Stage, mainStage);
		return _userStageData;
	}



	/// <summary>
	/// Builds the map for mapIndex under a new listContainer: background, navigation, the user icon
	/// holder, one marker per sub-stage and up to five friend frames per stage. Callers destroy the
	/// previous container first.
	/// </summary>
	private void _createStages()
	{
		listContainer = new GameObject();
		listContainer.name = "Container";
		listContainer.transform.parent = _Bg.transform;
		listContainer.transform.localPosition = new Vector3(0, 0, 0);

		//背景生成
		PackedSpriteManager bgManager = null;

		// Only maps 1 and 2 get a background; map 2 also gets a button back to map 1.
		if(mapIndex == 1){
			bgManager = (PackedSpriteManager)Instantiate(_BackGround01, Vector3.zero, Quaternion.identity);
			bgManager.transform.parent = listContainer.transform;
			bgManager.transform.localPosition = new Vector3(0, 0, 0);
			bgManager.gameObject.layer = _Bg.layer;
		}else if(mapIndex == 2){
			UIButton btnPreviousMap = (UIButton)Instantiate(_BtnPrevious, Vector3.zero, Quaternion.identity);
			btnPreviousMap.transform.parent = listContainer.transform;
			btnPreviousMap.transform.localPosition = new Vector3(12 , -442, -5);
			btnPreviousMap.SetValueChangedDelegate(obj => DelegatePrevious());
			btnPreviousMap.gameObject.layer = _Bg.layer;
			bgManager = (PackedSpriteManager)Instantiate(_BackGround02, Vector3.zero, Quaternion.identity);
			bgManager.transform.parent = listContainer.transform;
			bgManager.transform.localPosition = new Vector3(0, 0, 0);
			bgManager.gameObject.layer = _Bg.layer;
		}

		// No master entry for mapIndex+1 marks the last map, and a dead-end sign takes the next
		// button's spot.
		StageMaster nextStageData = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.StageMain, mapIndex + 1);
		if(nextStageData == null){
			PackedSpriteManager deadEndManager = (PackedSpriteManager)Instantiate(_DeadEnd, Vector3.zero, Quaternion.identity);
			deadEndManager.transform.parent = listContainer.transform;
			deadEndManager.transform.localPosition = _arrNextPos[mapIndex-1];
			deadEndManager.gameObject.layer = _Bg.layer;
		}else{
			UIButton btnNextMap = (UIButton)Instantiate(_BtnNext, Vector3.zero, Quaternion.identity);
			btnNextMap.transform.parent = listContainer.transform;
			btnNextMap.transform.localPosition = _arrNextPos[mapIndex-1];
			btnNextMap.SetValueChangedDelegate(obj => DelegateNext());
			btnNextMap.gameObject.layer = _Bg.layer;
		}


		int stageStart = 1;

		
		int stageEnd = GetStageNum(mapIndex); 

		UserStage = new GameObject();
		UserStage.name = "UserStage";
		UserStage.transform.parent = listContainer.transform;
		

		// When the player has advanced past OldUserStage and the open stage is not the first of
		// its map, the icon starts on the previous stage's spot and _play slides it forward;
		// otherwise it sits on the open stage.
		if(UserData.OldUserStage < userStage && userStage != UserData.GetStageRealCount(UserData.openMainStage , 1)){
			UserStage.transform.localPosition = _arrMapPos[userStage-2];
		}else{
			UserStage.transform.localPosition = _arrMapPos[userStage-1];
		}

		

		// The user's frame and icon appear only on the map that holds the open stage.
		if(UserData.openMainStage == mapIndex){
			CreateUserIcon();
		}

		// Placed after UserStage is positioned, because the camera reads that position.
		SetBaseCaremra();



		for (int i=stageStart; i<=stageEnd; i++) {

			// i is the sub-stage within this map; stageRealCount is its global number, used for
			// the position, the lock test and the digits shown.
			int stageRealCount = UserData.GetStageRealCount(mapIndex , i);

			GameObject stagePos = new GameObject();
			stagePos.name = string.Format("Stage_{0}", i);
			stagePos.transform.parent = listContainer.transform;
			stagePos.transform.localPosition = _arrMapPos[stageRealCount-1];

			// Stages up to userStage get a button; later ones get a lock sprite and no handler.
			if( stageRealCount <= userStage ) {

				// A stage counts as cleared if it lies before userStage, or is userStage right
				// after a clear (clearMainStageID > 0); otherwise it is the current stage and
				// blinks.
				UIButton stageManager = null;

				// enabled
				if( stageRealCount < userStage || (stageRealCount==userStage && UserData.clearMainStageID>0 )) {
					//背景
					PackedSpriteManager starBallon = (PackedSpriteManager)Instantiate(_StarBallon, Vector3.zero, Quaternion.identity);
					starBallon.transform.parent = stagePos.transform;
					starBallon.transform.localPosition = new Vector3(55,-1,-5);
					starBallon.gameObject.layer = _Bg.layer;

					// ランクしたがってスターをたてる
					int rank = getStageData(mapIndex).getRank[i-1];
					// One star per saved rank point, 23 units apart; rank 3 places stars at x 63,
					// 86 and 109.
					for(int j=0;j<rank;j++){
					PackedSpriteManager newStar = (PackedSpriteManager)Instantiate(_Star , Vector3.zero, Quaternion.identity);
						newStar.transform.parent = stagePos.transform;
						newStar.transform.localPosition = new Vector3( 63+23*j,-7,-10);
						newStar.gameObject.layer = _Bg.layer;
					}

					stageManager = (UIButton)Instantiate(_StageClear, Vector3.zero, Quaternion.identity);
					stageManager.name = string.Format("StageOn_{0}", i);
					stageManager.transform.parent = stagePos.transform;
					stageManager.transform.localPosition = new Vector3(45 ,-30 , 0);
				}else{
                    stageManager = (UIButton)Instantiate(_StageOn, Vector3.zero, Quaternion.identity);
					stageManager.name = string.Format("StageOn_{0}", i);
					stageManager.transform.parent = stagePos.transform;
					stageManager.transform.localPosition = new Vector3(44 , -30 , 0);

					PackedSpriteManager stageFlash = (PackedSpriteManager)Instantiate(blinkStage, Vector3.zero, Quaternion.identity);
					stageFlash.name = string.Format("StageFlash");
					stageFlash.transform.parent = stagePos.transform;
					stageFlash.transform.localPosition = new Vector3(95 , -80 , -10);
                    stageFlash.gameObject.layer = _Bg.layer;

					// Keeps running until the flash sprite is destroyed with the container.
					StartCoroutine(_blinkStage(stageFlash));
				}

				// set
				stageManager.SetValueChangedDelegate(DelegateStage);
				// data holds the sub-stage index i, which DelegateStage parses back.
				stageManager.data = i;
				stageManager.gameObject.layer = _Bg.layer;

				PackedSpriteManager stageNumTens = null;
				PackedSpriteManager stageNum = null;
				PackedSpriteManager stageNumHundreds = null;
				// draw number
				if(stageRealCount < 10){
					stageNum = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNum.transform.parent = stagePos.transform;
					stageNum.transform.localPosition = new Vector3(83,-60,-5);
					stageNum.SetAnim(0, stageRealCount);
					stageNum.gameObject.layer = _Bg.layer;
				}else if(stageRealCount < 100){
					stageNum = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNum.transform.parent = stagePos.transform;
					stageNum.transform.localPosition = new Vector3(96,-60,-5);
					stageNum.SetAnim(0, stageRealCount%(10));
					stageNum.gameObject.layer = _Bg.layer;

					stageNumTens = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNumTens.transform.parent = stagePos.transform;
					stageNumTens.transform.localPosition = new Vector3(71,-60,-5);
					stageNumTens.SetAnim(0, (stageRealCount/(10))%10);
					stageNumTens.gameObject.layer = _Bg.layer;
				}else{
					stageNum = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNum.transform.parent = stagePos.transform;
					stageNum.transform.localPosition = new Vector3(108,-60,-5);
					stageNum.SetAnim(0, stageRealCount%(100));
					stageNum.gameObject.layer = _Bg.layer;

					stageNumTens = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNumTens.transform.parent = stagePos.transform;
					stageNumTens.transform.localPosition = new Vector3(83,-60,-5);
					stageNumTens.SetAnim(0, (stageRealCount/(10))%10);
					stageNumTens.gameObject.layer = _Bg.layer;

					stageNumHundreds = (PackedSpriteManager)Instantiate(_StageNumber , Vector3.zero, Quaternion.identity);
					stageNumHundreds.transform.parent = stagePos.transform;
					stageNumHundreds.transform.localPosition = new Vector3(58,-60,-5);
					stageNumHundreds.SetAnim(0, (stageRealCount)/(100));
					stageNumHundreds.gameObject.layer = _Bg.layer;
				}

			}else{
				PackedSpriteManager stageManager = (PackedSpriteManager)Instantiate(_StageLock, Vector3.zero, Quaternion.identity);
				stageManager.name = string.Format("StageLock_{0}", i);
				stageManager.transform.parent = stagePos.transform;
				stageManager.transform.localPosition = new Vector3(45 ,-30 , 0);
				stageManager.gameObject.layer = _Bg.layer;
			}
			//友だちアイコン表示
			if(UserData.FriendListData != null){
				// Allows at most five friend frames per stage (counts 0..4). Each later frame is
				// offset 4 units down-left at z -5, behind the first, and only the first shows a
				// profile picture.
				int friendFrameCount = 0;
				for(int j = 0; j < UserData.FriendListData.Length; j++){
					if(friendFrameCount > 4){
						break;
					}
					// The friend's unlock id becomes a map/sub pair and then a real count, which
					// is compared with this stage.
					int[] stageId = _splitStageId(UserData.FriendListData[j].Stage_Unlock);
					int stageNo = UserData.GetStageRealCount(stageId[0] , stageId[1]);

					if(stageRealCount == stageNo){
						PackedSpriteManager ffm = (PackedSpriteManager)Instantiate(_FriendFrame, Vector3.zero, Quaternion.identity);
						ffm.transform.parent = stagePos.transform;
						ffm.transform.localPosition = new Vector3(1-(4*friendFrameCount),-68-(4*friendFrameCount), -15);
						if(friendFrameCount>0)ffm.transform.localPosition = new Vector3(ffm.transform.localPosition.x, ffm.transform.localPosition.y, -5);
						ffm.gameObject.layer = _Bg.layer;
						
						//友達アイコン表示
						if(friendFrameCount == 0){
							SimpleSprite fi = (SimpleSprite)Instantiate(_FriendIcon, Vector3.zero, Quaternion.identity);
							fi.transform.parent = stagePos.transform;
							fi.transform.localPosition = new Vector3(5-(4*friendFrameCount),-72-(4*friendFrameCount),-10);
							fi.SetUVs (new Rect (0, 0, 1f, 1f));
							FacebookController.SetPic(UserData.FriendListData[j].FBID, fi, FacebookController.PICTYPE.LARGE);
							fi.gameObject.layer = _Bg.layer;
						}
						friendFrameCount ++;
					}
				}
			}
		}
	}


	/// <summary>
	/// The last two characters are the sub id and the rest the map id: "305" gives [3, 5] and
	/// "1203" gives [12, 3]. Input shorter than three characters throws.
	/// </summary>
	private int[] _splitStageId(string stageId){
		int[] stageIds = new int[2];
		stageIds[0] = Convert.ToInt32(stageId.Substring(0 , stageId.Length-2));
		stageIds[1] = Convert.ToInt32(stageId.Substring(stageId.Length-2 , 2));

		return stageIds;
	}

	//ユーザーのアイコンを配置
	private void CreateUserIcon(){
		PackedSpriteManager nfm = (PackedSpriteManager)Instantiate(_UserFrame, Vector3.zero, Quaternion.identity);
		nfm.transform.parent = UserStage.transform;
		nfm.transform.localPosition = new Vector3(133,-68, -15);
		nfm.gameObject.layer = _Bg.layer;

		SimpleSprite Icon = (SimpleSprite)Instantiate(_UserIcon, Vector3.zero, Quaternion.identity);
		Icon.transform.parent = UserStage.transform;
		Icon.transform.localPosition = new Vector3(137,-72,-10);
		Icon.gameObject.layer = _Bg.layer;
		Icon.SetUVs (new Rect (0, 0, 1f, 1f));

		LHDebug.Log ("------------UserData.FaceBookIDLogin:" + UserData.FaceBookIDLogin);
		if(!string.IsNullOrEmpty (UserData.FaceBookIDLogin)) {
			FacebookController.SetPic(UserData.FaceBookIDLogin, Icon, FacebookController.PICTYPE.LARGE);
		}
	}








	// カメラをセット
	private void SetBaseCaremra()
	{
		// On the user's own map, once the open stage's spot lies right of x 480, camera x follows
		// UserStage (even mid-slide) and is clamped. On other maps, or when the spot is at x 480
		// or less, camera x is fixed at 480. Only x changes here.
		if(UserData.openMainStage == mapIndex && !((_arrMapPos[userStage-1].x - 480) <= 0)){
			float posX1 = UserStage.transform.localPosition.x;
			Vector3 posCamera = cameraObjects.transform.localPosition;
			posCamera.x = posX1;
			cameraObjects.transform.localPosition = posCamera;
			cameraObjects.transform.localPosition = getSafetyPos (cameraObjects.transform.localPosition);
		}else{
			int initX = 480;
			Vector3 posCamera = cameraObjects.transform.localPosition;
			posCamera.x = initX;
			cameraObjects.transform.localPosition = posCamera;
		}
	}


	// 前のマップを取得
	private void DelegatePrevious()
	{
		// Only map 2 creates the button that calls this.
		mapIndex--;
		Destroy(listContainer);

		_createStages();
	}

	// 次のマップを取得
	private void DelegateNext()
	{
		// The button that calls this exists only when master data has an entry for mapIndex+1.
		mapIndex++;
		Destroy(listContainer);

		_createStages();
	}

	// ステージ番号
	private void DelegateStage(IUIObject inObj)
	{
		UIButton btn = (UIButton)inObj;
		// The sub-stage comes from the button; the map comes from mapIndex, so the choice follows
		// whichever map is on screen.
		int subStageId = int.Parse(btn.data.ToString());
		StageMaster stageMasterData = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.StageMain, mapIndex);
		stageMasterData.selectSubId = subStageId;

		UserData.selectStageMainId = mapIndex;
		UserData.selectStageSubId = subStageId;
		// No curtain for this change; the scene load is started, not awaited.
		StartCoroutine(_changeSelectScene("Challenge"));
	}

	/// <summary>
	/// Called at the end of _play. If the map's unlockUnitId is 0 or more and OpenUnit reports a
	/// new unit, the unlock dialog opens and the tutorials are skipped; otherwise the
	/// ticket-then-GP tutorial check runs.
	/// </summary>
	IEnumerator isUnLockUnit()
	{
		StageMaster stageMasterData = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.StageMain, mapIndex);
		stageMasterData.selectSubId = getStageData(UserData.openMainStage).openSubId;
		if(stageMasterData.unlockUnitId >= 0){
			if(UserData.OpenUnit(stageMasterData.unlockUnitId)){
				unLockManager.Show(UserData.lastOpenUnitId);
				isShowDiaolog = true;
			}else{
				_NewTicketTutorial();
			}
		}else{
			_NewTicketTutorial();
		}
		yield break;
	}

	private void _createChilds(){
		// 自身のゲームオブジェクトを取得して保管
		_uiAtlas = (LHSpriteAtlas)Instantiate(uiAtlas);
		_uiAtlas.transform.parent = _GameMapUI.transform;
		_uiAtlas.transform.localPosition = new Vector3(0 , 0 ,-1000);

		// mapAtlasDataを取得
		ticketDatas.CreateChild();

		_uiAtlas.setChild( ticketDatas.child );


		_uiAtlas.isEnabled = true;
	}

	/// <summary>
	/// Groups thousands, so 1234567 gives "1,234,567", with the separator following the current
	/// culture.
	/// </summary>
	private string CommaDelimited( int inValue )
	{
		return string.Format("{0:#,0}", inValue);
	}

	private void _createText()
	{
		// Three texts are cloned from mapText (GP total, ticket countdown and pending presents),
		// all held at z -1000 until _play brings them to z -20.
		gpText = (SpriteText)Instantiate( mapText );
		gpText.Text = CommaDelimited(UserData.gp);
		gpText.name = "gpText";
		gpText.transform.parent = _GameMapUI.transform;
		gpText.SetCharacterSize(37);
		gpText.transform.localPosition = new Vector3(882 , -20 ,-1000);

		ticketTime = (SpriteText)Instantiate( mapText );
		ticketTime.Text = "00:00";
		ticketTime.name = "ticketTime";
		ticketTime.SetCharacterSize(37);
		ticketTime.transform.parent = _GameMapUI.transform;
		ticketTime.transform.localPosition = new Vector3(158 , -20 ,-1000);

		ticketStock = (SpriteText)Instantiate( mapText );

		// Pending presents are counted only when the server is reachable; otherwise 0 is shown.
		if(NetDataManager.IsCanConnectServer () && FaceBookData.PresentFriendID != null) {
			ticketStock.Text = FaceBookData.PresentFriendID.Length.ToString ();
		} else {
			ticketStock.Text = "0";
		}
		ticketStock.name = "ticketStock";
		ticketStock.transform.parent = _GameMapUI.transform;
		ticketStock.SetCharacterSize(37);
		ticketStock.transform.localPosition = new Vector3(133 , -94 ,-1000);
	}


	



	/// <summary>
	/// Intro run once from Start; each step is awaited in order, and input unlocks only after the
	/// unlock/tutorial check.
	/// </summary>
	private IEnumerator _play()
	{
		//ボタンセット
		_setButton();

		//touch制御
		touchManager.SetTouchFlag (true);
		
		//カーテンを開く
		if(CurtainManager.GetInstance()._isCurtainClosed){
			yield return StartCoroutine(CurtainManager.GetInstance().openCurtain());
		}

		sacledata = new GameObject[3];
		sacledata[0] = btnHeart;
		sacledata[1] = btnGp;
		sacledata[2] = btnStock;
		// Heart, GP and stock buttons grow from zero to full size over 0.2 s.
		yield return StartCoroutine(_anim.ScaleChange(sacledata, 0.2f, new Vector3(0f,0f,0f), new Vector3(1f,1f,1f)));

		_uiAtlas.transform.localPosition = new Vector3(_uiAtlas.transform.localPosition.x, _uiAtlas.transform.localPosition.y, -10);
		gpText.transform.localPosition = new Vector3(gpText.transform.localPosition.x, gpText.transform.localPosition.y, -20);
		ticketTime.transform.localPosition = new Vector3(ticketTime.transform.localPosition.x, ticketTime.transform.localPosition.y, -20);
		ticketStock.transform.localPosition = new Vector3(ticketStock.transform.localPosition.x, ticketStock.transform.localPosition.y, -20);
		Ballon.transform.localPosition = new Vector3(Ballon.transform.localPosition.x, Ballon.transform.localPosition.y, -10);

		//action
		yield return StartCoroutine(_anim.DiffMove(menuButton.transform , menuMoveTime , menuMoveDistance));

		// mapIndex still equals openMainStage here, so this matches the test that placed
		// UserStage; recording OldUserStage afterwards makes the slide play only once per advance.
		if(UserData.OldUserStage < userStage && userStage != UserData.GetStageRealCount(mapIndex , 1)){
			isIconMove = true;
			yield return StartCoroutine(_anim.SimpleMove(UserStage.transform , 1 , _arrMapPos[userStage-2] , _arrMapPos[userStage-1]));
			UserData.OldUserStage = userStage;
			isIconMove = false;
		}
		yield return StartCoroutine (isUnLockUnit ());

		//touch制御
		UIManager.instance.UnlockInput();
	}


	private void _setButton()
	{ 
		btnBack.SetValueChangedDelegate(obj => _pushBtnBack());
		btnPowerUp.SetValueChangedDelegate(obj => _pushBtnPowerUp());
		btnOption.SetValueChangedDelegate(obj => _pushBtnOption());
		btnHelp.SetValueChangedDelegate(obj => _pushBtnHelp());
		btnTicket.SetValueChangedDelegate(obj => _pushBtnTicket());
		btnCoin.SetValueChangedDelegate(obj => _pushBtnCoin());

		// btnStock is a GameObject, so its UIButton component is looked up to attach the handler.
		UIButton stock = (UIButton)btnStock.gameObject.GetComponent ("UIButton");
		stock.SetValueChangedDelegate(obj => _pushBtnStock());
	}

	//強化ボタン
	private void _pushBtnPowerUp()
	{
		StartCoroutine(_changeSelectScene("PowerUp"));
	}


	//ヘルプ押下
	private void _pushBtnHelp()
	{
		// The overlay receives this GameObject; the public _pushBtnClose destroys the stored
		// instance.
		helpTutorialManager = (HelpTutorialManager)Instantiate(HelpTutorialManager, new Vector3(0 , 0 , -50), Quaternion.identity);
		helpTutorialManager.SendInformation(gameObject);
		isShowDiaolog = true;
	}

	public void _pushBtnClose()
	{
		Destroy(helpTutorialManager.gameObject);
		isShowDiaolog = false;
	}

	private void _pushBtnTicket()
	{
		StartCoroutine(_changeSelectScene("Exchange"));
	}

	private IEnumerator _changeSelectScene(string  Scene)
	{
		// Overload that skips the curtain.
		yield return StartCoroutine(_changeSelectScene(Scene , false));
	}

	private IEnumerator _changeSelectScene(string  Scene , Boolean isCurtain)
	{
		// With isCurtain set, the curtain closes fully first; the scene change is then started
		// without waiting.
		if(isCurtain){//カーテンを閉じる
			yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
		}

		// 下準備
		StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(Scene));
	}



	// コイン押下
	private void _pushBtnCoin()
	{
			// A loading indicator covers payment setup, and the callback releases it before
			// opening the coin scene or showing a failure popup; without internet, only a popup
			// appears.
			if(NetDataManager.IsInternetOK()){
				IndicatorManager.Instance.Create();
				PaymentManager.Instance.initPayment(delegate(bool isSuccess) {
					IndicatorManager.Instance.Release();
					if(isSuccess) {
						StartCoroutine(_changeSelectScene("Coin"));
					} else {
						PopupManager.GetInstance().SetText("硬币情报获取失败" , null);
					}
				});
			}else{
				PopupManager.GetInstance().SetText("尝试重新进行网络连接" , null);
			}
	}

	// オプション押下
	private void _pushBtnOption()
	{
		//★MagzineFlgの取得
		if (NetDataManager.IsInternetOK()) {
			// When online, the magazine flag is fetched before the option dialog opens; offline,
			// it opens at once.
			StartCoroutine (GetMagzineFlg ());
		} else {
			ShowOption ();
		}
	}

	IEnumerator GetMagzineFlg()
	{
		yield return StartCoroutine (NetDataManager.Instance.GetMagzineFlg ());
		ShowOption ();
	}

	void ShowOption()
	{
		// Login state is saved here so _push_btnReturn can rebuild the map if it changed.
		isLoginFaceBook = FacebookController.IsLogin();

		option = (GameObject)Instantiate(_Option, new Vector3(0 , 0 , -25), Quaternion.identity);

		// The option prefab must contain a child named BtnReturn with a UIButton.
		UIButton btnReturn = (UIButton)option.transform.Find("BtnReturn").gameObject.GetComponent ("UIButton");
		btnReturn.SetValueChangedDelegate(obj => _push_btnReturn());

		isShowDiaolog = true;

	}

	// オプション閉じる
	private void _push_btnReturn()
	{
		Destroy(option);
		isShowDiaolog = false;
		// A login change affects the user picture and friend frames, so the current map is
		// rebuilt.
		if (isLoginFaceBook != FacebookController.IsLogin()) {
			Destroy(listContainer);

			_createStages();
		}
	}

	// ストック押下
	private void _pushBtnStock()
	{
		// Accepting runs only with a server connection and at least one pending present.
		if (NetDataManager.IsCanConnectServer() && FaceBookData.PresentFriendID != null && FaceBookData.PresentFriendID.Length > 0) {
			StartCoroutine (AcceptHeart ());
		}
	}

	IEnumerator AcceptHeart ()
	{
		yield return StartCoroutine (NetDataManager.Instance.HeartAccept ());
		if(NwBase.IsSuccess) {
			// Each pending present adds one ticket, capped: 3 tickets plus 4 presents with a cap
			// of 5 gives 5, and hitting the cap resets heartTime to now.
			if (UserData.heartNum + FaceBookData.PresentFriendID.Length >= _MaxHeartNum) {
				UserData.heartNum = _MaxHeartNum;
				UserData.heartTime = UserData.GetCurrentTime();
			} else {
				UserData.heartNum += FaceBookData.PresentFriendID.Length;
			}
			heartNo = UserData.heartNum;
			ticketDatas.child.spriteName = string.Format ("playticket_{0}", heartNo);
			UserData.Save ();
			// Only the counter is cleared here; SendHeartInfo and SendHeartDialog clear
			// PresentFriendID.
			ticketStock.Text = "0";
			isShowDiaolog = true;
			presentManager.Show ();
		}
	}

	public void CloseHeartInfo()
	{
		// Closes the present dialog state, then runs the ticket-then-GP tutorial check.
		isShowDiaolog = false;

		_NewTicketTutorial();
	}

	public void SendHeartInfo()
	{
		isShowDiaolog = false;
		FaceBookData.PresentFriendID = null;
		ticketStock.Text = "0";
	}

	public IEnumerator SendHeartDialog()
	{
		// Sends the pending ids as one comma-joined string behind a loading indicator, then clears
		// them.
		isShowDiaolog = false;
		ticketStock.Text = "0";
		IndicatorManager.Instance.Create();
		yield return StartCoroutine (NetDataManager.Instance.HeartSend (GetFBID()));
		FaceBookData.PresentFriendID = null;
		IndicatorManager.Instance.Release();
	}

	private string GetFBID (){
		// Null gives an empty string; ["a","b"] gives "a,b".
		return (FaceBookData.PresentFriendID != null) ? System.String.Join (",", FaceBookData.PresentFriendID) : System.String.Empty;
	}

	// BACK押下
	private void _pushBtnBack()
	{
		// With a tutorial overlay open, Back closes it and checks for the GP tutorial; otherwise
		// it closes the curtain and goes to TopTwo.
		if(TutorialIndex == 1){
			Destroy(newTutorialManager.gameObject);
			TutorialIndex = 0;
			isShowDiaolog = false;
			_NewGpTutorial();
		}else{
			StartCoroutine(_changeSelectScene("TopTwo" , true));
		}
	}


	public void drag( Vector2 inDiffPos )
	{

		// Drags are ignored while any dialog is open.
		if(!isShowDiaolog){
			setCameraPos(inDiffPos);
		}
	}

	public void setCameraPos( Vector2 inDiffWindowPos )
	{
		// Also ignored while a popup is active.
		if(PopupManager.GetInstance().isActive){
			return;
		}
		// With diffRatio 1 the divisor is 1 + 0 * 2 = 1, so the drag is not scaled. The camera
		// moves against the drag, so x 600 dragged by +50 becomes 550 before clamping.
		float diffRatio = 1;
		Vector2 diffPos = inDiffWindowPos / (1 + ((1-diffRatio) * 2));

		cameraObjects.transform.localPosition = getSafetyPos( cameraObjects.transform.localPosition - (new Vector3(diffPos.x , diffPos.y) ) );
	}



	public Vector3 getSafetyPos(Vector3 inTransPos)
	{
		// x is clamped to 480..1440. The two y branches together give y = -320 for every input, so
		// the view never scrolls vertically.
		Vector2 safetyMinPos = new Vector2(480	, -320);

		if(!(inTransPos.x >= safetyMinPos.x )){
			inTransPos.x = safetyMinPos.x;
		}else if(!(inTransPos.x <= 1440)){
			inTransPos.x = 1440;
		}

		if(!(inTransPos.y <= safetyMinPos.y )){
			inTransPos.y = safetyMinPos.y;
		}else if(!(inTransPos.y >= (safetyMinPos.y))){
			inTransPos.y = safetyMinPos.y;
		}




		return inTransPos;
	}

	private void _NewGpTutorial()
	{
		//★１００超えたらチュートリアルフラグをたてる
		if(UserData.gp >= 100 && !UserData.gpTutorial){
			// Opens once, when GP reaches 100 and the flag is unset. Back and PowerUp move to z
			// -100 while the overlay sits at z -50, and the ticket button is set to z -5.
			newTutorialManager = (NewTutorialManager)Instantiate(NewTutorialManager, new Vector3(0 , 0 , -50), Quaternion.identity);
			newTutorialManager.drawNewTutorial(2);
			isShowDiaolog = true;
			btnPowerUp.gameObject.transform.localPosition = new Vector3(btnPowerUp.gameObject.transform.localPosition.x, btnPowerUp.gameObject.transform.localPosition.y, -100);
			btnBack.gameObject.transform.localPosition = new Vector3(btnBack.gameObject.transform.localPosition.x, btnBack.gameObject.transform.localPosition.y, -100);
			btnTicket.gameObject.transform.localPosition = new Vector3(btnTicket.gameObject.transform.localPosition.x, btnTicket.gameObject.transform.localPosition.y, -5);
			TutorialIndex = 1;
			UserData.gpTutorial = true;
		}
	}

	private void _NewTicketTutorial()
	{
		// Opens once, when there are at least four perfect tickets and the flag is unset, moving
		// Ticket and Back to z -100. If it does not open, the GP check runs instead, so each call
		// opens at most one tutorial.
		if(UserData.perfectTicketNum >= 4 && !UserData.ticketTutorial){
			newTutorialManager = (NewTutorialManager)Instantiate(NewTutorialManager, new Vector3(0 , 0 , -50), Quaternion.identity);
			newTutorialManager.drawNewTutorial(1);
			isShowDiaolog = true;
			btnTicket.gameObject.transform.localPosition = new Vector3(btnTicket.gameObject.transform.localPosition.x, btnTicket.gameObject.transform.localPosition.y, -100);
			btnBack.gameObject.transform.localPosition = new Vector3(btnBack.gameObject.transform.localPosition.x, btnBack.gameObject.transform.localPosition.y, -100);
			TutorialIndex = 1;
			UserData.ticketTutorial = true;
		}else{
			_NewGpTutorial();
		}

	}

	IEnumerator _blinkStage(PackedSpriteManager StageFlash){
		// Repeats forever: it fades in while a parallel scale grows from 0.9 to 1, fades out, then
		// shrinks back, each step taking 0.4 s. The null checks end the loop once the sprite is
		// destroyed, as when listContainer is rebuilt.
		for(;;){
			StartCoroutine(_anim.ScaleChange(StageFlash.gameObject , 0.4f , new Vector3(0.9f , 0.9f , 0.9f) , new Vector3(1 , 1 , 1)));
			yield return StartCoroutine(_anim.FadeIn(StageFlash ,0.4f));
			if(StageFlash == null){
				yield break;
			}

			yield return StartCoroutine(_anim.FadeOut(StageFlash ,0.4f));
			yield return StartCoroutine(_anim.ScaleChange(StageFlash.gameObject , 0.4f , new Vector3(1 , 1 , 1) , new Vector3(0.9f , 0.9f , 0.9f)));
			if(StageFlash == null){
				yield break;
			}
		}
	}
}
