/*
 * Draws the map's visuals for a MapManager: background, door and stage images loaded from
 * Resources, a crystal with a particle effect, a selection board, and animated arrows that trace
 * each start position's route. Nearly every method reads the map manager, so the mapManager setter
 * must be assigned first. Arrow display runs as coroutines: createAllow builds a pool of sprites
 * for each start, then startActiveAllow keeps recomputing each route from the hex data and plays
 * arrows along all routes at once. Map rows grow downward, so every y offset is negated into local
 * space.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DrawMap : MonoBehaviour {
	
	public GameObject tipObject;
	public GameObject bgObject;
	public PackedSpriteManager crystal;
	private PackedSpriteManager _crystal;
	public GameObject limitParticle;
	public PackedSpriteManager selectBoard;
	private PackedSpriteManager _selectBoard;
	public PackedSpriteManager blankBoard;
	
	public PackedSpriteManager allow;
	public PackedSpriteManager backGroundPrefab;
	public PackedSpriteManager backGround_Stage_Prefab;	/// ステージ情報の詳細画像
	public PackedSpriteManager backGround_Door_Prefab;	/// 扉画像

	public int allowWaitFrame;
	public int allowFrame;
	public int allowFadeFrame;
	public int allowDeleteFrame;
	public int createAllowNum;

	public Vector3 limitParticlePos;
	
	public Texture2D _bgTex;
	public Texture2D _bgTex_Stage;
	public Texture2D _bgTex_Door;
	
	public Vector2 _blockImg_BasePos = new Vector2(288,-256);
	
	/// <summary>
	/// Arrow sprite pool keyed by start index; each array holds createAllowNum sprites that are
	/// reused in turn along the route.
	/// </summary>
	private Dictionary<int, PackedSpriteManager[]> _allowSprites {get; set;}
	/// <summary>
	/// For each start index, the route's directions keyed by step number 0, 1, 2 and so on.
	/// _calcAllowRoot rebuilds it every cycle.
	/// </summary>
	private Dictionary<int, Dictionary<int,MapManager.FloorDir>> _allowRootDirs {get; set;}
	private float[] _allowProgress {get; set;}
	/// <summary>
	/// Number of routes whose arrow run has finished in the current cycle. _drawAllowRoot waits
	/// until it reaches the start count.
	/// </summary>
	private int _endAllows {get; set;}
	
	private MapManager _mapManager {get; set;}
	public MapManager mapManager {
		set {_mapManager = value;}
	}
	public void drawBg() {
		string bgName          = string.Format("Stage/{0}", _mapManager.bgImgName);
		string bgBlockName     = string.Format("Stage/{0}", _mapManager.blockImgName);
        string bgDoorName      = string.Empty;
        
        // Only base01 and base02 have a door image. For any other background name, bgDoorName
        // stays empty.
        if(_mapManager.bgImgName == "base01") {
        	bgDoorName = string.Format("Stage/{0}", "door01");
        } else	if(_mapManager.bgImgName == "base02") {
        	bgDoorName = string.Format("Stage/{0}", "door02");
        }
        
		PackedSpriteManager prefab = Instantiate( backGroundPrefab ) as PackedSpriteManager;
        prefab.SetUVs(new Rect(0,0,1,1)) ;
		// The three textures are kept in fields so that releaseBg can unload them later.
		_bgTex = (Texture2D)Resources.Load( bgName, typeof(Texture2D));
        if( _bgTex != null ) {
			prefab.SetTexture(_bgTex);
		} else {
			LHDebug.LogWarning("Texture base not found...");
			PopupManager.GetInstance().Assert("ERROR");
		}
		// The z depths 400, 350 and 300 layer the background, door and stage images.
		prefab.gameObject.transform.localPosition = new Vector3(0, 0, 400);
		
		/// 扉
		PackedSpriteManager prefab_d = Instantiate( backGround_Door_Prefab ) as PackedSpriteManager;
        prefab_d.SetUVs(new Rect(0,0,1,1)) ;
		_bgTex_Door = (Texture2D)Resources.Load( bgDoorName, typeof(Texture2D));
        if( _bgTex_Door != null ) {
			prefab_d.SetTexture(_bgTex_Door);
		} else {
			LHDebug.LogWarning("Texture not door found...");
			PopupManager.GetInstance().Assert("ERROR");
		}
		prefab_d.gameObject.transform.localPosition = _getDoorPos();
		
		
		/// ステージ画像
		PackedSpriteManager prefab_s = Instantiate( backGround_Stage_Prefab ) as PackedSpriteManager;
        prefab_s.SetUVs(new Rect(0,0,1,1)) ;
		_bgTex_Stage = (Texture2D)Resources.Load( bgBlockName, typeof(Texture2D));
        if( _bgTex_Stage != null ) {
			prefab_s.SetTexture(_bgTex_Stage);
		} else {
			LHDebug.LogWarning("Texture stage not found...");
			PopupManager.GetInstance().Assert("ERROR");
		}
		
		prefab_s.gameObject.transform.localPosition = new Vector3(_blockImg_BasePos.x, _blockImg_BasePos.y , 300);
		

	}
	
	/// <summary>
	/// Unloads the background, door and stage textures.
	/// </summary>
	public void releaseBg() {
		// Call only after drawBg, which fills these three fields.
		Resources.UnloadAsset( _bgTex );
		Resources.UnloadAsset( _bgTex_Door );
		Resources.UnloadAsset( _bgTex_Stage );
	}
	
	public void drawCrystal(Vector2 inFullPos, Vector2 inBlockSize) {
		_crystal = Instantiate( crystal ) as PackedSpriteManager;
		_crystal.transform.parent = tipObject.transform;
		_crystal.transform.localPosition = new Vector3(inFullPos.x, inFullPos.y);
		
		// The particle is made a child of the crystal, so it follows the crystal at offset
		// limitParticlePos.
		GameObject part = Instantiate( limitParticle ) as GameObject;
		part.transform.parent = _crystal.transform;
    	part.transform.localPosition = limitParticlePos;
	}
	
	public void animationCrystal() {
		// Does nothing until drawCrystal has made the crystal. Stop before Play makes a running
		// animation start over.
		if(_crystal == null) {return;}
		
		_crystal.GetComponent<Animation>().Stop();
		_crystal.GetComponent<Animation>().Play();
	}
	
	public void setSelectBoard(Vector3 inFullPos, Color inColor) {
		// The board is created on the first call and then reused; deleteSelectBoard only hides it.
		if(_selectBoard == null) {createSelectBoard();}
		// Offsets the board one block right and one block down. With a 32x32 block, (64,-96,0)
		// becomes (96,-128,0).
		_selectBoard.transform.localPosition = inFullPos + new Vector3(_mapManager.blockSize.x, -_mapManager.blockSize.y);
		setSelectColor(inColor);
		_selectBoard.gameObject.SetActive(true);
	}
	
	public void setSelectColor(Color inColor) {
		// Requires setSelectBoard to have created the board first.
		_selectBoard.SetColor(inColor);
	}
	
	public void deleteSelectBoard() {
		if(_selectBoard != null) {
			_selectBoard.gameObject.SetActive(false);
		}
	}
	
	private void createSelectBoard() {
		_selectBoard = Instantiate( selectBoard ) as PackedSpriteManager;
		_selectBoard.transform.parent = tipObject.transform;
	}
	
	public void createAllow() {
		
		_allowSprites = new Dictionary<int, PackedSpriteManager[]>();
		// Start positions are looked up by keys 0 to Count-1, and the same keys index the pools.
		for(int i = 0; i < _mapManager.mapMaster.startPos.Count; i++) {
			PackedSpriteManager[] root = new PackedSpriteManager[createAllowNum];
			for(int j = 0; j < createAllowNum; j++) {
				root[j] = Instantiate( allow ) as PackedSpriteManager;
				root[j].transform.parent = tipObject.transform;
			}
			_allowSprites.Add(i,root);
		}
	}
	
	public IEnumerator startActiveAllow() {
		_endAllows = 0;
		yield return StartCoroutine(_waitForFrame(allowWaitFrame));
		
		_calcAllowRoot();
		
		// 矢印の更新
		yield return StartCoroutine(_drawAllowRoot());
		
		// Starts a new copy of itself instead of looping, so the cycle repeats until coroutines on
		// this object are stopped.
		StartCoroutine(startActiveAllow());
	}

	public void 	_calcAllowRoot() {
		_allowRootDirs = new Dictionary<int,Dictionary<int,MapManager.FloorDir>>();
		for(int i = 0; i < _mapManager.mapMaster.startPos.Count; i++) {
			Dictionary<int, MapManager.FloorDir> dicDirs = new Dictionary<int, MapManager.FloorDir>();
			int index = 0;
			Vector2 currPos = _mapManager.mapMaster.startPos[i];
			
			// Follows getNextPos from the start and records each tile's currDir. The tile with
			// currDist 0 ends the route, and its direction is recorded too.
			while(true) {
				dicDirs.Add(index++, _mapManager.mapMaster.getHexData(currPos).currDir);
				if(_mapManager.mapMaster.getHexData(currPos).currDist == 0) {break;}
				currPos = _mapManager.getNextPos(currPos, false);
			}
			
			_allowRootDirs.Add(i,dicDirs);
		}
	}
	
	public IEnumerator _drawAllowRoot() {
		int i = 0;
		while(i < _mapManager.mapMaster.startPos.Count) {
			// All routes animate in parallel; each _drawAllow increments _endAllows when it
			// finishes.
			StartCoroutine(_drawAllow(i));
			i++;
		}
		
		// Polls once per frame until every route has reported completion.
		while(_endAllows < _mapManager.mapMaster.startPos.Count) {
			yield return 0;
		}
	}
	
	public IEnumerator _drawAllow(int index) {
		// Adding half a block puts the first arrow at the centre of the start tile.
		Vector3 allowPos = _mapManager.getTransPos(_mapManager.mapMaster.startPos[index]) + _getBlockHalfPos();
		int allowIndex = 0;
		foreach(MapManager.FloorDir dir in _allowRootDirs[index].Values) {
			// Step n uses sprite n % createAllowNum. With 4 sprites, a 6-step route uses
			// 0,1,2,3,0,1, so an arrow's life of 2*allowFadeFrame+allowDeleteFrame frames should
			// fit within createAllowNum*allowFrame.
			StartCoroutine(_actionAllow(index, allowIndex%createAllowNum, allowPos, dir));
			yield return StartCoroutine(_waitForFrame(allowFrame));
			// Moves one block in the step's direction for the next arrow.
			allowPos += _getNextAllowPos(dir);
			allowIndex++;
		}
		_endAllows++;
	}
	
	public IEnumerator _actionAllow(int rootIndex, int allowId, Vector3 inAllowPos, MapManager.FloorDir inDir) {
		
		_allowSprites[rootIndex][allowId].gameObject.SetActive(true);
		_allowSprites[rootIndex][allowId].transform.localPosition = inAllowPos;
		
		// The rotation is reset to identity before Rotate turns it to the route direction.
		_allowSprites[rootIndex][allowId].transform.rotation = Quaternion.identity;
		_allowSprites[rootIndex][allowId].transform.Rotate(new Vector3(0f,0f,_getRotateFromDir(inDir)));
		
		// Even sprite ids are mirrored on x, so neighbouring arrows alternate.
		_allowSprites[rootIndex][allowId].transform.localScale = new Vector3((allowId %2 == 0) ? -1 : 1,1,1);
		
		// The arrow fades in over allowFadeFrame frames, holds for allowDeleteFrame, fades out,
		// and is then hidden.
		yield return StartCoroutine(_fadeColor(_allowSprites[rootIndex][allowId], allowFadeFrame, new Color(1,1,1,0), new Color(1,1,1,1)));
		yield return StartCoroutine(_waitForFrame(allowDeleteFrame));
		yield return StartCoroutine(_fadeColor(_allowSprites[rootIndex][allowId], allowFadeFrame, new Color(1,1,1,1), new Color(1,1,1,0)));
		if(_allowSprites[rootIndex][allowId] != null) {
			_allowSprites[rootIndex][allowId].gameObject.SetActive(false);
		}
	}
	
	public Vector3 _getBlockHalfPos() {
		return new Vector3(_mapManager.blockSize.x/2, -_mapManager.blockSize.y/2, 0);
	}
	
	public IEnumerator _waitForFrame(int inFrame) {
		int waitFrame = 0;
		// Yields exactly inFrame times: 3 waits three frames, and 0 or a negative value returns at
		// once.
		while(waitFrame++ < inFrame) {
			yield return 0;
		}
	}
	
	public IEnumerator _fadeColor(SpriteRoot inSprite, int inFrame, Color inStartColor, Color inEndColor) {
		int fadeFrame = 0;
		while(fadeFrame < inFrame) {
			// Linear blend: with inFrame 4, alpha goes 0, 0.25, 0.5 and 0.75, then the end colour
			// is set. With inFrame 0 the loop is skipped and the end colour is set directly.
			inSprite.SetColor(inStartColor + (  (inEndColor - inStartColor) * ((float)fadeFrame/inFrame)  ));
			yield return 0;
			fadeFrame++;
		}
		inSprite.SetColor(inEndColor);
	}
	
	public float _getRotateFromDir(MapManager.FloorDir inDir) {
		float retRotate = 0;
		// Z rotation in degrees. UNDER is 0, and each 45-degree step turns toward RIGHT, TOP and
		// LEFT. NONE shares LEFT's 270, and any other value gives 0.
		switch(inDir) {
			case MapManager.FloorDir.NONE:
				retRotate = 270;
				break;
			case MapManager.FloorDir.TOP:
				retRotate = 180;
				break;
			case MapManager.FloorDir.TOP_RIGHT:
				retRotate = 135;
				break;
			case MapManager.FloorDir.RIGHT:
				retRotate = 90;
				break;
			case MapManager.FloorDir.UNDER_RIGHT:
				retRotate = 45;
				break;
			case MapManager.FloorDir.UNDER:
				retRotate = 0;
				break;
			case MapManager.FloorDir.UNDER_LEFT:
				retRotate = 315;
				break;
			case MapManager.FloorDir.LEFT:
				retRotate = 270;
				break;
			case MapManager.FloorDir.TOP_LEFT:
				retRotate = 225;
				break;
		}
		return retRotate;
	}
	
	public Vector3 _getNextAllowPos(MapManager.FloorDir inDir) {
		Vector2 diffPos = _mapManager.getNextDiffPos(inDir);
		// Grid steps are scaled by block size, and y is negated because map rows grow downward.
		return new Vector3(diffPos.x * _mapManager.blockSize.x, -diffPos.y * _mapManager.blockSize.y);
	}
	
	public Vector3 _getDoorPos() {
		// Uses the start at key 0. The start (2,3) gives (173+64, -(157+96), 350) = (237, -253,
		// 350).
		return new Vector3(173 +( 32 *  _mapManager.mapMaster.startPos[0].x),(157 + (32 *  _mapManager.mapMaster.startPos[0].y)) * -1,350);
	}
}
