/*
 * MapManager holds the stage and map master data and converts between window touch positions,
 * "full" world positions and grid cells. It also drives the map camera. init must run first: it
 * builds MapData, searches roads, draws the background and crystals, sets the camera size and
 * starts _updateCamera, which eases the camera toward whatever target updateCameraPos sets. A tap
 * flows through tap, _tapAction and _selectAction, which check a 2x2 cell footprint against
 * mapMaster and the enemy routes, colour a selection board, and spawn either a placement icon or a
 * unit menu. setSelectUnit then places a unit, and _updateEnemyRoot retargets ground enemies whose
 * route the unit cut. The shared fields _selectObject, _isSelectPos and _isTouchPos block further
 * selections until one of the delete methods clears them.
 */
using UnityEngine;
using System.Collections;

public class MapManager : MonoBehaviour
{
	//----Public
	// 地形表示マネージャー
	public DrawMap drawMap;
	// キャラ管理マネージャー
	public CharaManager charaManager;
	// タッチ管理マネージャー
	public TouchManager touchManager;
	// カメラオブジェクト
	public GameObject cameraObjects;
	// カメラ移動にかかるフレーム数
	public int cameraMoveFrame;
	// 選択カラー
	public Color[] selectColor;
	// 選択アイコン
	public GameObject selectIcon;
	// 選択ユニットメニュー
	public GameObject unitMenu;
	// 配置領域表示
	public PackedSprite dispRange;
	// ボタン領域
	public Rect btnStopArea;
	/// <summary>
	/// These areas are in the same window coordinates that tap receives; tap ignores touches inside
	/// them, some only before or only after charaManager.isStart.
	/// </summary>
	public Rect btnStartArea;
	public Rect btnWaveArea;
	public Rect btnFastArea;
	public Rect btnBombArea;
	public Rect btnRecArea;
	// ドラッグスタートからドラッグとみなす距離
	public float minDragDistance;
	// 選択されている物 
	private GameObject _selectObject;
	/// <summary>
	/// The range sprite from appearDispRange; setting this to null ends _dispRangeRotatation on its
	/// next tick.
	/// </summary>
	private PackedSpriteManager _dispRange;

	// タッチポジション、ユニットポジションをフルポジションで
	Vector3 _selectObjectPos { get; set;}
	/// <summary>
	/// Base cell (top-left of a 2x2 footprint) chosen by the last tap; setSelectUnit places the
	/// unit here.
	/// </summary>
	Vector2 _touchMapPos { get; set;}
	Vector2 _touchStartPos { get; set; }
	/// <summary>
	/// _prevCameraPos and _targetCameraPos are the start and end points that _updateCamera
	/// interpolates between.
	/// </summary>
	Vector3 _prevCameraPos { get; set; }
	Vector3 _targetCameraPos { get; set; }
	// 移動状況
	int _cameraMoveProgress { get; set; }
	// カメラを動かしているか否か
	bool _isCameraMove { get; set; }
	// カメラの指定サイズに対する割合
	float _cameraSizeRate { get; set; }
	// 選択マップポジション
	Vector2 _selectMapPos { get; set; }
	// タッチしたか否か
	bool _isTouchPos { get; set; }
	// 選択アイコンが出現しているかどうか
	bool _isSelectPos { get; set; }

	// メニューやスイッチを選択した場合メニューを出現出来ないようにさせる
	public bool isStopMenu { get; set; }


	//---Master
	// ステージマスターデータ
	StageMaster _stageMaster { get; set; }
	// マップマスターデータ
	MapMaster _mapMaster { get; set; }

	//---Data
	// マップデータ
	MapData _mapData { get; set; }

	// ステージマスターデータ格納
	public StageMaster stageMaster {
		// These getters and all the map properties below read _mapMaster, so they are only usable
		// after init has assigned it.
		get { return _stageMaster; }
	}

	// マップマスターデータ格納
	public MapMaster mapMaster {
		get {return _mapMaster; }
	}

	// マップデータ格納
	public MapData mapData {
		get { return _mapData; }
	}

	// マップ背景IDを取得する
	public int bgImgID {
		// Returns the map master's masterId rather than a separate background field.
		get { return mapMaster.masterId; }
	}

	// マップ背景名を取得する
	public string bgImgName {
		get { return mapMaster.bgImgName; }
	}

	// マップブロックサイズを取得する
	public Vector2 blockSize {
		// World units per grid cell; every map-to-world conversion and clamp below scales by it.
		get { return mapMaster.blockSize; }
	}

	// マップ分割数を取得する
	public Vector2 blockNum {
		get { return mapMaster.blockNum; }
	}

	// マップカメラの最大視点サイズを取得する
	public float maxCameraSize {
		get { return mapMaster.maxCameraSize; }
	}

	// マップカメラの最小視点サイズを取得する
	public float minCameraSize {
		get { return mapMaster.minCameraSize; }
	}

	// マップカメラの初期視点サイズを取得する
	public float initCameraSize {
		get { return mapMaster.initCameraSize; }
	}
	// マップカメラの初期位置を取得する
	public Vector2 cameraStartPos {
		get { return mapMaster.cameraStartPos; }
	}

	// マップカメラのリミット位置を取得する
	public Vector2 limitPos {
		get { return mapMaster.limitPos; }
	}

	// マップ配置物画像名を取得する
	public string blockImgName {
		get { return mapMaster.blockImgName; }
	}
	
	/// <summary>
	/// Coroutine setup whose order matters: the map master is initialised before MapData reads it,
	/// and roads are searched before the start check and the hex refresh.
	/// </summary>
	public IEnumerator init(StageMaster inStageMaster)
	{
		_stageMaster = inStageMaster;
		_mapMaster = _stageMaster.mapMaster;
		
		// マップマスターに入っているデータを初期化
		mapMaster.init();
		
		// 画像データに渡す
		drawMap.mapManager = this;
		
		// MapData receives this manager, so it can read the map properties above.
		_mapData = new MapData(this);
		
		// ユニット配置がないとこで、道概要を探索しておく
		_mapData.searchRoad();
		// If the road search found no start, the assertion popup is shown and awaited, and setup
		// then continues anyway.
		if(_mapData.isSetStart() == false)
		{
			yield return StartCoroutine(PopupManager.GetInstance().Assert("MAP DATA IS FAILED!!"));
		}

		// マップ情報の更新
		mapMaster.setCurrHexData(true);
		
		// 背景データの描写
		drawMap.drawBg();
		
		// マップ配置物の描写
		_createCrystalImage();
		
		_isCameraMove = false;
		
		// Turns the initial size into a 0 to 1 rate, e.g. min 100, max 300, init 200 gives 0.5.
		setCameraSize((initCameraSize - minCameraSize) / (maxCameraSize - minCameraSize));
		
		_isSelectPos = false;
		
		isStopMenu = false;
		
		// 移動の矢印を有効化
		drawMap.createAllow();
		// Both coroutines here run for the lifetime of this component; _updateCamera never exits
		// its loop.
		StartCoroutine(drawMap.startActiveAllow());
		
		StartCoroutine(_updateCamera());
	}
	
	// 初期ユニット配置できるか判定
	public bool setInitUnits()
	{
		// Returns false if either array is missing or any unit's footprint cannot be placed. It
		// stops at the first failure, leaving units placed earlier in the loop in place.
		if(_stageMaster.initUnitIds == null || _stageMaster.initUnitPos == null)
		{
			return false;
		}
		// initUnitPos is a flat list of x,y pairs: unit i reads entries 2i and 2i+1, so unit 1
		// needs a length of at least 4. Entries with a negative id are skipped.
		for(int i = 0; i < _stageMaster.initUnitIds.Length; i++)
		{
			// 無効な設定はcontinue
			// セットしているユニット数＊２＋１が、和顔で入っている配置座標の配列より小さい
			// そもそもユニットがセットされない
			if(_stageMaster.initUnitIds[i] < 0 || _stageMaster.initUnitPos.Length < (i+1) * 2)
			{
				continue;
			}
			
			// 仮にノーマルサイズで見た時のタッチポジションを絶対位置で取得しておく
			Vector2 tempTouchMapPos = new Vector2((float)_stageMaster.initUnitPos[i * 2],
			                                      (float)_stageMaster.initUnitPos[i * 2 + 1]);
			Vector2[] appointPos = getAppointMapPos(tempTouchMapPos);
			
			if(mapMaster.isSetAppointUnit(appointPos) == false)
			{
				return false;
			}
			else
			{
				// Roads are searched again before the unit is placed, and the hex data is
				// refreshed after placement.
				_mapData.searchRoad();
				_setUnitData(_stageMaster.initUnitIds[i], tempTouchMapPos);
				mapMaster.setCurrHexData();
			}
		}
		return true;
	}
	
	// マップ配置物画像の描写
	void _createCrystalImage()
	{
		drawMap.drawCrystal(limitPos, blockSize);
	}
	
	// カメラ位置情報の更新(縦は-209~0)
	public void updateCameraPos(Vector2 inMapPos)
	{
		// Adds 1 to both axes so the camera aims at the centre of the 2x2 footprint rather than
		// its top-left cell; depth is -500.
		_prevCameraPos = cameraObjects.transform.localPosition;
		// 自分のポジションにカメラを移動させる
		// ここでいっている位置は左上の端の位置なので、手前に持ってくる
		// ユニットの座標に合わせるため分割数を補正しておく
		_targetCameraPos = getTransPos(new Vector2(inMapPos.x + 1, inMapPos.y + 1), -500);
		_cameraMoveProgress = 0;
		_isCameraMove = true;
	}
	
	// カメラ位置の更新
	public void setCameraPos(Vector2 inDiffWindowPos)
	{
		// 最大サイズ↔最小サイズに間隔が高いほど操作量が早い
		Vector2 fixedPos = inDiffWindowPos / (1.0f + (1.0f - _cameraSizeRate) * 2.0f);
		
		// The drag delta is divided by 1 + (1 - rate) * 2: at rate 1 it is divided by 1, at rate 0
		// by 3. Zoomed in, the camera therefore moves a third as far. The result is clamped to the
		// map by getSafetyPos.
		cameraObjects.transform.localPosition = getSafetyPos(cameraObjects.transform.localPosition - new Vector3(fixedPos.x, fixedPos.y));
		// Making the current position the target and clearing the move flag cancels any easing
		// move still in progress, so a drag is not overridden.
		_targetCameraPos = cameraObjects.transform.localPosition;
		_cameraMoveProgress = 0;
		_isCameraMove = false;
		
		if(_selectObject != null)
		{
			setSelectIconPos();
		}
	}
	
	// カメラ位置更新処理
	IEnumerator _updateCamera()
	{
		// Runs once per frame for the lifetime of the component.
		while(true)
		{
			if(_isCameraMove)
			{
				// Once the frame count is reached, the camera snaps to the target and stops moving
				// even if easing left it short.
				if(_cameraMoveProgress >= cameraMoveFrame)
				{
					cameraObjects.transform.localPosition = _targetCameraPos;
					// ピタリと合わさらなくても次フレームは動かさないようにしておく
					_isCameraMove = false;
				}
				else
				{
					// 最後にリミット値を用意することで確実に止まらせる（イージングをかけて徐々に止める）
					float progressRate = (1.0f - (float)_cameraMoveProgress / (float)cameraMoveFrame);
					// Cubic ease-out, progress = 1 - (1 - t)^3. For example, with cameraMoveFrame
					// 10 at step 5, t = 0.5 and progress = 0.875.
					float progress = 1.0f - (progressRate * progressRate * progressRate);
					cameraObjects.transform.localPosition = _prevCameraPos + ((_targetCameraPos - _prevCameraPos) * progress);
					_cameraMoveProgress ++;
				}
				
				if(_selectObject != null)
				{
					setSelectIconPos();
				}
			}
			yield return 0;
		}
	}

	// アイコンの位置を更新する
	void setSelectIconPos()
	{
		// The icon's world offset from the camera is turned into window pixels, then shifted by
		// the fixed offsets 480 and -280 to get its local position.
		Vector3 diffPosition = _selectObjectPos - cameraObjects.transform.localPosition;
		Vector2 fixedPos = getWindowPos(new Vector2(diffPosition.x, diffPosition.y));
		_selectObject.transform.localPosition = new Vector3(480f + fixedPos.x, -280f + fixedPos.y, 0);
	}
	
	// カメラサイズの更新
	public void updateCameraSize(float inDiffCameraRate)
	{
		// Pinch distance is scaled down by 200, e.g. +50 lowers the rate by 0.25. The rate is
		// clamped to 0 to 1, and a lower rate means a smaller orthographic size.
		float tempSizeRate = _cameraSizeRate - (inDiffCameraRate / 200.0f);
		
		if(tempSizeRate < 0.0f)
		{
			tempSizeRate = 0.0f;
		}
		else if(tempSizeRate > 1.0f)
		{
			tempSizeRate = 1.0f;
		}
		setCameraSize(tempSizeRate);
	}
	
	// カメラサイズの設定
	public void setCameraSize(float inCameraSizeRate)
	{
		_cameraSizeRate = inCameraSizeRate;
		
		// Every Camera under cameraObjects gets the same orthographic size, interpolated from min
		// to max by the rate.
		Component[] camera = cameraObjects.GetComponentsInChildren(typeof(Camera));
		foreach(Component c in camera)
		{
			((Camera)c).orthographicSize = minCameraSize + (_cameraSizeRate * (maxCameraSize - minCameraSize));
		}
		
		if(_selectObject != null)
		{
			setSelectIconPos();
		}
	}

	// カメラの位置と拡大率をセットする
	// インゲーム開始時にのみ利用する
	public void setCamera(Vector2 inMapPos, float inCameraRate)
	{
		// inMapPos goes to setCameraPos, which treats it as a window drag delta subtracted from
		// the current camera position, not as a grid cell.
		setCameraPos(inMapPos);
		setCameraSize(inCameraRate);
	}

	// 床かどうか
	public bool isFloor(Vector2 mapPos)
	{
		// A cell with no hex data, including one outside the map, counts as not a floor.
		if(_mapMaster.getHexData(mapPos) == null)
		{
			return false;
		}
		return true;
	}

	// 床の種類を取得する
	public FloorType getFloorType(Vector2 mapPos)
	{
		if (!isFloor(mapPos))
		{
			return FloorType.NONE;
		}
		return _mapMaster.getHexData(mapPos).floorType;
	}
	
	// ゴール地点かどうか
	public bool isGoal(Vector2 inMapPos)
	{
		// Compares against every value in the goalPos collection; an empty collection gives false.
		foreach(Vector2 tempMapPos in _mapMaster.goalPos.Values)
		{
			if(inMapPos == tempMapPos)
			{
				return true;
			}
		}
		return false;
	}
	
	// 次の座標を取得
	public Vector2 getNextPos(Vector2 inMapPos, bool isSky)
	{
		FloorDir tempDir;
		// Assumes the cell has hex data; sky units follow skyDir, while others follow the current
		// direction.
		if(isSky) { tempDir = _mapMaster.getHexData(inMapPos).skyDir; }
		else { tempDir = _mapMaster.getHexData(inMapPos).currDir; }
		return inMapPos + getNextDiffPos(tempDir);
	}

	// 次の座標が現座標から何移動するかを取得
	public Vector2 getNextDiffPos(FloorDir inDir)
	{
		Vector2 ret = new Vector2(0, 0);
		switch(inDir)
		{
		    // x offsets run opposite to the names: the RIGHT variants step x by -1 and the LEFT
		    // variants by +1. TOP steps y by +1. NONE keeps (0,0).
		    case FloorDir.TOP: ret = new Vector2(0,		1); break;
		    case FloorDir.RIGHT: ret = new Vector2(-1,	0); break;
		    case FloorDir.UNDER: ret = new Vector2(0,	-1); break;
		    case FloorDir.LEFT: ret = new Vector2(1,		0);	break;
		    case FloorDir.TOP_RIGHT: ret = new Vector2(-1,	1); break;
		    case FloorDir.UNDER_RIGHT: ret = new Vector2(-1,	-1); break;
		    case FloorDir.UNDER_LEFT: ret = new Vector2(1,	-1); break;
		    case FloorDir.TOP_LEFT: ret = new Vector2(1,		1); break;
		}
		return ret;

	}
	// 床の方向(初期化と現在の方向で分ける)を取得
	public FloorDir getFloorDir(Vector2 inMapPos, bool isSky)
	{
		if(isSky)
		{
			return _mapMaster.getHexData(inMapPos).skyDir;
		}
		return _mapMaster.getHexData(inMapPos).currDir;
	}

	// マップポジションからトランスポジションに変換する
	public Vector3 getTransPos(Vector2 inMapPos)
	{
		return getTransPos(inMapPos, 0);
	}

	// マップポジションから深度付きトランスポジションに変換する
	public Vector3 getTransPos(Vector2 inMapPos, float inDepth)
	{
		// Cells grow right in x and downward in y from cameraStartPos. For example, blockSize
		// (64,64) and start (0,0) map cell (2,3) to (128,-192).
		return new Vector3(inMapPos.x * blockSize.x + cameraStartPos.x,
		                   inMapPos.y * -blockSize.y + cameraStartPos.y,
		                   inDepth);
	}
	
	// トランスポジションのy値からマップポジションのy座標を取得する
	public int getMapHeight(float transHeight)
	{
		// Negates and truncates toward zero, e.g. -192 with a block height of 64 gives row 3.
		return (int)(transHeight * -1 / blockSize.y);
	}
	
	/// <summary>
	/// Clamps x to [start.x, start.x + size.x * num.x] and y to [start.y - size.y * num.y,
	/// start.y], so the camera cannot leave the map rectangle.
	/// </summary>
	public Vector3 getSafetyPos(Vector3 inTransPos)
	{
		if(inTransPos.x < cameraStartPos.x)
		{
			inTransPos.x = cameraStartPos.x;
		}
		else if(cameraStartPos.x + blockSize.x * blockNum.x < inTransPos.x)
		{
			inTransPos.x = cameraStartPos.x + blockSize.x * blockNum.x;
		}
		
		if(inTransPos.y > cameraStartPos.y)
		{
			inTransPos.y = cameraStartPos.y;
		}
		else if(cameraStartPos.y - blockSize.y * blockNum.y > inTransPos.y)
		{
			inTransPos.y = cameraStartPos.y - blockSize.y * blockNum.y;
		}
		return inTransPos;
	}

	public void touch(Vector2 inTouchPos)
	{
		// The touch start is stored so drag can tell whether the gesture began on the fast button.
		_touchStartPos = inTouchPos;
	}

	// タッチ時のアクション
	// インゲーム中常に動作する
	public void tap(Vector2 inTouchPos)
	{
		// deleteIcons sets isStopMenu, and every tap is then ignored until something clears it.
		if(isStopMenu)
		{
			return;
		}
		// ボタンの範囲で選択していたら無視する
		if(btnStopArea.Contains(inTouchPos)) { return; }
		if(!charaManager.isStart && btnStartArea.Contains(inTouchPos)) { return; }
		if(!charaManager.isStart && btnRecArea.Contains(inTouchPos)) { return; }
		if(btnWaveArea.Contains(inTouchPos)) { return; }
		if(charaManager.isStart && btnFastArea.Contains(inTouchPos)) { return; }
		if(charaManager.isStart && btnBombArea.Contains(inTouchPos)) { return; }
		
		_tapAction(inTouchPos);
	}
	
	void _tapAction(Vector2 inTouchPos)
	{
		// 選択しているポジションがあったら無視する
		if(_isSelectPos)
		{
			return;
		}
		// 選択したフラグを立てる
		_isTouchPos = true;
		
		// Subtracts the window centre (width/2, -height/2), giving a pixel offset from the middle
		// of the screen that getFullTransPos scales into world units.
		Vector2 touchAmountTransPos = inTouchPos - new Vector2(Config.WINDOW_SIZE_WIDTH / 2f, -Config.WINDOW_SIZE_HEIGHT / 2f);
		// フルポジションを取る
		Vector2 touchFullPos = getFullTransPos(touchAmountTransPos) + new Vector2(cameraObjects.transform.localPosition.x, cameraObjects.transform.localPosition.y);
		// マップポジションを取得する
		_touchMapPos = getUnitMapPos(getMapPosFromFullPos(touchFullPos), touchFullPos);
		
		// Stores the snapped cell in _touchMapPos before _selectAction reads it.
		StartCoroutine(_selectAction(_touchMapPos));
	}
	
	// クリック後の処理
	IEnumerator _selectAction(Vector2 inMapPos)
	{
		// selectColor needs at least four entries: 0 for a selectable unit, 1 for a sold unit or a
		// blocked footprint, 2 for a placement that breaks the start or an enemy route, 3 for a
		// valid placement.
		_selectMapPos = inMapPos;
		
		if(_selectObject == null)
		{
			// The camera only recentres when no icon or menu is open.
			updateCameraPos(_touchMapPos);
		}
		// Tapping a placed unit shows its menu unless it is being sold; either way no placement
		// check is made.
		if(mapMaster.getHexData(_touchMapPos).isUnit)
		{
			// 売却予定のユニットは操作できない
			if(mapMaster.getHexData(_touchMapPos).unitData.charaState != Param.CharaState.SELL)
			{
				drawMap.setSelectBoard(getTransPos(_touchMapPos), selectColor[0]);
				if(_selectObject == null)
				{
					_appearUnitMenu(getTransPos(new Vector2(_touchMapPos.x + 1, _touchMapPos.y + 1)), mapMaster.getHexData(_touchMapPos).unitData);
				}
				_isSelectPos = true;
			}
			else
			{
				drawMap.setSelectBoard(getTransPos(_touchMapPos), selectColor[1]);
			}
			yield break;
		}
		
		// The placement check covers the four cells of the 2x2 footprint whose base is the tapped
		// cell.
		Vector2[] appointMapPos = getAppointMapPos(_touchMapPos);
		if(mapMaster.isSetAppointUnit(appointMapPos) == false)
		{
			// 黒い四角で表示する 
			drawMap.setSelectBoard(getTransPos(_touchMapPos), selectColor[1]);
			yield break;
		}
		
		// Roads are searched again before the start and enemy route checks read the result.
		_mapData.searchRoad();
		if(_mapData.isSetStart() == false || isEnemyRoot() == false)
		{
			// 黒い四角で表示する
			drawMap.setSelectBoard(getTransPos(_touchMapPos), selectColor[2]);
			yield break;
		}
		// 範囲を示すエフェクトを表示する
		drawMap.setSelectBoard(getTransPos(_touchMapPos), selectColor[3]);
		if(_selectObject == null)
		{
			_appearIcons(getTransPos(new Vector2(_touchMapPos.x + 1, _touchMapPos.y + 1)));
		}
		_isSelectPos = true;
	}

	// 相対ウィンドウポジションからフルポジションにする
	public Vector2 getFullTransPos(Vector2 windowPos)
	{
		// World units per window pixel, equal to twice the current orthographic size over the
		// window height. For example, size 200 and height 640 give 0.625.
		float ratePos = ((minCameraSize + (maxCameraSize - minCameraSize) * _cameraSizeRate) * 2f / Config.WINDOW_SIZE_HEIGHT);
		return windowPos * ratePos;
	}

	// フルポジションから相対ウィンドウポジションにする
	public Vector2 getWindowPos(Vector2 inFullPos)
	{
		// Inverse of getFullTransPos at the same zoom rate.
		float ratePos = (minCameraSize + (maxCameraSize - minCameraSize) * _cameraSizeRate) * 2f / Config.WINDOW_SIZE_HEIGHT;
		return inFullPos / ratePos;
	}
	
	// フルポジションから生のマップポジションに変換する
	public Vector2 getMapPosFromFullPos(Vector2 inFullPos)
	{
		// The cast truncates toward zero, so points just left of or above the start map to cell 0
		// rather than -1.
		int x = (int)((inFullPos.x - cameraStartPos.x) / blockSize.x);
		int y = (int)((inFullPos.y - cameraStartPos.y) / -blockSize.y);
		
		return new Vector2(x, y);
	}
	
	// フルポジションから現状のマップポジションの3箇所を取得する
	public Vector2[] getNearlyMapPosFromFullPos(Vector2 inFullPos)
	{
		// 次に引っ付いていくべき座標を先に出しておく
		Vector2[] ret;
		
		// Returns four neighbour offsets, those on the nearer axis first, with the entries facing
		// the nearer edges negated. For example, with a 64 block, tempX 10 and tempY -20, the
		// nearer axis is x and the result is (-1,0),(0,-1),(0,1),(1,0).
		int tempX = (int)((inFullPos.x - cameraStartPos.x) % blockSize.x);
		int tempY = (int)((inFullPos.y - cameraStartPos.y) % -blockSize.y);
		// どちらがX軸かを計算
		bool isRight = (tempX < blockSize.x - tempX);
		bool isTop = -tempY < blockSize.y + tempY;
		int right, top;
		
		if((isRight ? tempX : blockSize.x - tempX) < (isTop ? -tempY : blockSize.y + tempY))
		{
			ret = new Vector2[]{new Vector2(1, 0),
				new Vector2(0, 1), 
				new Vector2(0, 1), 
				new Vector2(1, 0)};
			right = (isRight) ? 0 : 3;
			top = (isTop) ? 1 : 2;
		}
		else
		{
			ret = new Vector2[]{new Vector2(0, 1),
				new Vector2(1, 0), 
				new Vector2(1, 0), 
				new Vector2(0, 1)};
			right = (isRight) ? 1 : 2;
			top = (isTop) ? 0 : 3;
		}
		ret[right] *= -1;
		ret[top] *= -1;
		
		return ret;
	}
	
	// ユニット基準位置から計算したMapと、基準ポジションから取得できるマップポジションが異なる時、合わさっていく
	public Vector2 getUnitMapPos(Vector2 inMapPos, Vector2 inFullPos)
	{
		// 取得したマップポジションから、引っ付いていくべき画像の現配置
		Vector2 tempPos = getNearMapPos(inMapPos, inFullPos);
		// If the tapped cell has no hex data, the nearby base cell is used instead.
		HexMaster hex = mapMaster.getHexData(inMapPos);
		if(hex == null)
		{
			hex = mapMaster.getHexData(tempPos);
		}
		// 変数自体が変わったら
		if(hex.isUnit)
		{
			// Tapping any cell of an existing unit resolves to that unit's base cell.
			return hex.unitBasePos;
		}
		// そうでなかったらマップポジション自体が異なる＝逆方向に塗られるパターンなので、守らせる
		else
		{
			return getFitMapPos(inMapPos, tempPos);
		}
	}

	// 基準位置から近いマップポジションを取得する
	public Vector2 getNearMapPos(Vector2 inMapPos, Vector2 inFullPos)
	{
		// Moves one cell back on each axis when the point is in the left or upper half of its
		// cell, then clamps to 0 through blockNum - 2 so the 2x2 footprint stays on the map.
		Vector2 ret = inMapPos;
		
		float tempFullPosX = (inFullPos.x - cameraStartPos.x) % blockSize.x;
		float tempFullPosY = (inFullPos.y - cameraStartPos.y) % blockSize.y;
		// マップポジション基準に対して、1の値を足してマップポジションを補正する
		if(tempFullPosX <= blockSize.x / 2){ ret.x --; }
		// Offsets below the start are negative, so for example -20 with a block height of 64 is in
		// the upper half and steps y back.
		if(tempFullPosY >= -blockSize.y / 2){ ret.y --; }
		
		if(0 > ret.x) { ret.x = 0; }
		if(ret.x > blockNum.x - 2) { ret.x = blockNum.x - 2; }
		
		if(0 > ret.y) { ret.y = 0; }
		if(ret.y > blockNum.y - 2) { ret.y = blockNum.y - 2; }
		
		return ret;
	}

	// マップポジションに対応出来るものに合わさる
	public Vector2 getFitMapPos(Vector2 inMapPos, Vector2 inBasePos)
	{
		// Checks the footprint cells in this order: base, right, below, diagonal. The first one
		// holding a unit wins; otherwise the base cell is returned unchanged.
		if(mapMaster.getHexData(new Vector2(inBasePos.x, inBasePos.y)).isUnit)
		{
			return mapMaster.getHexData(new Vector2(inBasePos.x, inBasePos.y)).unitBasePos;
		}
		else if(mapMaster.getHexData(new Vector2(inBasePos.x + 1, inBasePos.y)).isUnit)
		{
			return mapMaster.getHexData(new Vector2(inBasePos.x + 1, inBasePos.y)).unitBasePos;
		}
		else if(mapMaster.getHexData(new Vector2(inBasePos.x , inBasePos.y + 1)).isUnit)
		{
			return mapMaster.getHexData(new Vector2(inBasePos.x, inBasePos.y + 1)).unitBasePos;
		}
		else if(mapMaster.getHexData(new Vector2(inBasePos.x + 1, inBasePos.y + 1)).isUnit)
		{
			return mapMaster.getHexData(new Vector2(inBasePos.x + 1, inBasePos.y + 1)).unitBasePos;
		}
		return inBasePos;
	}

	// 実際にセットされているマップポジションを取得する
	public Vector2[] getAppointMapPos(Vector2 inMapPos)
	{
		// Footprint order is base, below, right, diagonal; the base is the top-left cell.
		return new Vector2[]{new Vector2(inMapPos.x,		inMapPos.y), 
			new Vector2(inMapPos.x,		inMapPos.y + 1),
			new Vector2(inMapPos.x + 1,	inMapPos.y),
			new Vector2(inMapPos.x + 1,	inMapPos.y + 1)};
	}
	public void release()
	{
		// Releasing any touch returns time to normal speed, ending a hold on the fast button.
		TimeManager.SetNormalTime();
	}
	
	// ドラックした時の処理
	public void drag(Vector2 inDiffPos)
	{
		// カメラ移動とファーストモードのドラック
		if(btnFastArea.Contains(_touchStartPos))
		{
			// A drag that started on the fast button speeds up time instead of moving the camera.
			TimeManager.SetFastTime();
		}
		else
		{
			setCameraPos(inDiffPos);
		}
	}
	
	// ピンチ処理
	public void pinch(float inDiffDist)
	{
		updateCameraSize(inDiffDist);
	}
	
	// 下準備が終わった後のみ出てくるやつ
	void _appearIcons(Vector3 inFullPos)
	{
		// The prefab must have receivers named setMapManager and setFullPos. The icon is anchored
		// at the camera target, which is where _selectAction sent the camera.
		_selectObject = (GameObject)Instantiate(selectIcon);
		_selectObject.SendMessage("setMapManager", this);
		_selectObject.SendMessage("setFullPos", inFullPos);
		_selectObject.transform.parent = transform;
		
		_selectObjectPos = _targetCameraPos;
		setSelectIconPos();
	}
	
	// アイコンオブジェクトの削除
	public void deleteSelectIcon()
	{
		// Clears the board, the flags and the reference without destroying _selectObject or the
		// range sprite.
		drawMap.deleteSelectBoard();
		_isSelectPos = false;
		_isTouchPos = false;
		_selectObject = null;
	}
	
	// IDだけ相手に伝える？
	// 全て削除する
	public void deleteIcons()
	{
		// 選択範囲を削除しておく
		drawMap.deleteSelectBoard();
		
		if(_selectObject != null)
		{
			// Unlike deleteSelectIcon, this destroys both objects and then blocks further taps
			// through isStopMenu.
			Destroy(_selectObject);
		}
		
		if(_dispRange)
		{
			Destroy(_dispRange.gameObject);
		}
		
		_isSelectPos = false;
		_isTouchPos = false;
		_selectObject = null;
		_dispRange = null;
		
		// 一度メニュー選択した後に他のアイコンを呼ばれない様にしておく
		isStopMenu = true;
	}
	
	// ユニットを選択した時
	public void setSelectUnit(int inUnitId)
	{
		// Places the chosen unit at the last tapped base cell, then drops the reference without
		// destroying the icon.
		drawMap.setSelectColor(selectColor[0]);
		_setUnitData(inUnitId, _touchMapPos);
		_isSelectPos = false;
		_isTouchPos = false;
		_selectObject = null;
	}
	
	// ユニットを選択してデータを設定する
	void _setUnitData(int inUnitId, Vector2 inMapPos)
	{
		// The unit is created, its field atlas refreshed, and it is registered on the map before
		// enemy rerouting and the hex refresh.
		UnitData charaData = charaManager.setUnit(inUnitId, inMapPos);
		
		charaManager.fieldAtlas[charaManager.AtlasIndex(inUnitId)].onUpdate(0);
		
		// マップにセットされているユニットを登録する
		mapMaster.setAppointUnit(charaData);
		
		// 敵ルート上にショートカットが出来てしまった時の処理
		_updateEnemyRoot();
		
		// マップ情報を更新しておく
		mapMaster.setCurrHexData();
	}

	// ユニットメニューを出すのと、自カメラを指定位置に持ってこさせる
	void _appearUnitMenu(Vector3 inFullPos, UnitData inUnitData)
	{
		// Same spawning as _appearIcons but from the unitMenu prefab, which must accept
		// setMapManager and setUnitData.
		_selectObject = (GameObject)Instantiate(unitMenu);
		_selectObject.SendMessage("setMapManager", this);
		_selectObject.SendMessage("setUnitData", inUnitData);
		_selectObject.transform.parent = transform;
		_selectObjectPos = _targetCameraPos;
		setSelectIconPos();
		// メニュー表示と一緒に配置範囲も表示しておく
		appearDispRange(inUnitData.range, inUnitData.charaField.collisionPos);
	}
	
	// 配置範囲の表示
	public void appearDispRange(float inRadius, Vector2 inRangePos)
	{
		// The sprite is placed at z 5 and sized to twice the radius, so its width matches the
		// range diameter.
		_dispRange = (PackedSpriteManager)Instantiate(dispRange);
		_dispRange.transform.position = new Vector3(inRangePos.x, inRangePos.y, 5);
		_dispRange.SetSize(inRadius * 2, inRadius * 2);
		
		// 回転も動かす
		StartCoroutine(_dispRangeRotatation());
	}
	
	// 配置範囲の削除
	public void releaseDispRange()
	{
		if(_dispRange != null)
		{
			Destroy(_dispRange.gameObject);
		}
		_dispRange = null;
	}

	// 回転処理
	IEnumerator _dispRangeRotatation()
	{
		// Rotates about 100 degrees per second in 0.05 second steps. The null check after each
		// wait ends the loop once releaseDispRange or deleteIcons has cleared _dispRange.
		float time = 0;
		// 処理を止めさせる時、destroyメソッドを呼ぶ
		while(true)
		{
			_dispRange.transform.localRotation = Quaternion.Euler(0, 0, time * 100);
			yield return new WaitForSeconds (0.05f);
			if(_dispRange == null)
			{
				yield break;
			}
			time += 0.05f;
		}
	}
	
	// ボードの描写を止める
	public void deleteUnitIcon()
	{
		// Destroys the range sprite but leaves _selectObject alive; only the reference is dropped.
		drawMap.deleteSelectBoard();
		_isSelectPos = false;
		_isTouchPos = false;
		_selectObject = null;
		if(_dispRange)
		{
			Destroy(_dispRange.gameObject);
		}
	}
	
	// 敵ルートが繋がっているかどうか
	public bool isEnemyRoot()
	{
		// Returns true with no enemies. Flying enemies are skipped, and any ground enemy whose
		// current cell has no next route step makes the result false.
		ArrayList enemies = charaManager.getExistEnemy();
		
		if(enemies.Count <= 0)
		{
			return true;
		}
		
		foreach(UnitData enemy in enemies)
		{
			if(enemy.moveType == Param.MoveType.FLY) { continue; }
			
			Vector3 charaFulltPos = enemy.charaField.charaMesh.position;
			Vector2 currMapPos = getMapPosFromFullPos(charaFulltPos);
			if(mapMaster.isNextEnemyRoot(currMapPos) == false)
			{
				return false;
			}
		}
		return true;
	}
	
	// 敵ルート上にユニットの配置が配置され、ショートカットできる部分がある場合接続するようにする
	void _updateEnemyRoot()
	{
		ArrayList enemies = charaManager.getExistEnemy();
		
		// 死んでいくのも見えるので、存在している敵データが1つもなかったら終わる
		if(enemies.Count <= 0)
		{
			return;
		}
		
		foreach(UnitData enemy in enemies)
		{
			if(enemy.moveType == Param.MoveType.FLY) { continue; }
			
			Vector3 charaFullPos = enemy.charaField.charaMesh.position;
			Vector2 currMapPos = getMapPosFromFullPos(charaFullPos);
			// 現在位置と先の位置が通らない場合かつ、ユニット配置されている時通常ルートになるかを探索する
			if(mapMaster.isNextEnemyRootAndExisted(currMapPos) == false || mapMaster.isNextEnemyRootAndExisted(enemy.charaField.nextMapPos) == false)
			{
				// 何かがあって敵ルートが切れていた場合、敵用ルートにショートカットがないか探索を行う
				// マップポジション側で切れてるのかも無視する
				Vector2[] checkMapPos = getNearlyMapPosFromFullPos(charaFullPos);
				foreach(Vector2 tempMapPos in checkMapPos)
				{
					if(_checkEnemyRoot(enemy, currMapPos + tempMapPos))
					{
						break;
					}
				}
			}
			else { continue; }
		}
	}
	
	bool _checkEnemyRoot(UnitData inEnemyData, Vector2 inMapPos)
	{
		// 敵ルート上にないかどうか
		if(mapMaster.isNextEnemyRootAndExisted(inMapPos) == false)
		{
			return false;
		}
		// 敵が向かう先を変更する
		inEnemyData.charaField.setTargetPos(inMapPos);
		return true;
	}
	
	// 選択ユニットをキャンセルする時
	public void releaseUnitData(Vector2 inMapPos)
	{
		// The footprint is freed and roads are searched again before the hex refresh and enemy
		// rerouting, so both see the opened cells.
		mapMaster.releaseUnitData(getAppointMapPos(inMapPos));
		mapMaster.resetAppointUnit();
		_mapData.searchRoad();
		// マップ情報を更新しておく
		mapMaster.setCurrHexData();

		// 敵ルートに消したユニットは含まれていたら影響がある
		_updateEnemyRoot();
		
		// インゲーム中(開始押した後)に範囲を開放したら、範囲内が有効化しているか再確認させる
		if(charaManager.isStart && _isTouchPos)
		{
			// After the start has been pressed, a pending tap selection is rechecked at the same
			// cell, since the freed cells may change the result.
			StartCoroutine(_selectAction(_selectMapPos));
		}
	}
	
	// マップの距離を確認する
	public void showMapDistance()
	{
		// Debug dump logging one row per map y, with each cell's currDist padded to three digits.
		// Negative values -1, -2 and -3 print as three-letter markers; showNextMapDistance does
		// the same for nextDist.
		string str = string.Empty;
		for(int y = 0; y < blockNum.y; y++)
		{
			for(int x = 0; x < blockNum.x; x++)
			{
				str += " ";
				Vector2 pos = new Vector2(x, y);
	
				// 水色：岩、灰色：水
				if(_mapMaster.getHexData(pos).currDist == -1)
				{
					str += "xxx";
				}
				else if(_mapMaster.getHexData(pos).currDist == -2)
				{
					str += "nnn";
				}
				else if(_mapMaster.getHexData(pos).currDist == -3)
				{
					str += "uuu";
				}
				else
				{
					str += string.Format("{0:D3}", _mapMaster.getHexData(pos).currDist);
				}
			}
			str += "\n";
		}
		Debug.Log(str);
	}
	
	// マップの距離を確認する
	// 緑の箇所にたどり着けないと動かない
	public void showNextMapDistance()
	{
		string str = string.Empty;
		for(int y = 0; y < blockNum.y; y++)
		{
			for(int x = 0; x < blockNum.x; x++)
			{
				str += " ";
				Vector2 pos = new Vector2(x, y);
	
				// 水色：岩、灰色：水
				if(_mapMaster.getHexData(pos).nextDist == -1)
				{
					str += "xxx";
				}
				else if(_mapMaster.getHexData(pos).nextDist == -2)
				{
					str += "nnn";
				}
				else if(_mapMaster.getHexData(pos).nextDist == -3)
				{
					str += "uuu";
				}
				else
				{
					str += string.Format("{0:D3}", _mapMaster.getHexData(pos).nextDist);
				}
			}
			str += "\n";
		}
		Debug.Log(str);
	}
	
	// ボムの使用
	public IEnumerator UseBomb()
	{
		// Calls BombKill on every enemy that currently exists.
		ArrayList existEnemys = charaManager.getExistEnemy();
		if(existEnemys.Count <= 0)
		{
			yield return null;
		}
		foreach(UnitData enemy in existEnemys)
		{
			enemy.BombKill();
		}
	}

	// 床の方向
	// 全部上・右・下・左
	public enum FloorDir
	{
		/// <summary>
		/// Offsets for each direction come from getNextDiffPos.
		/// </summary>
		NONE,
		TOP, RIGHT, UNDER, LEFT,
		TOP_RIGHT, UNDER_RIGHT, UNDER_LEFT, TOP_LEFT
	}

	// 床の種類
	public enum FloorType
	{
		/// <summary>
		/// NONE is also what getFloorType returns for cells with no hex data.
		/// </summary>
		NONE = 0,
		KEEP_OUT,
		ONLY_ENEMY, EVERYONE, ONLY_UNIT,
		START, GOAL
	}

}
