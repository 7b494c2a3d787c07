/*
 * Represents one character on the field, either a placed unit or a walking or flying enemy, and
 * keeps its meshes, atlases, position and animation progress. The constructor reads the AnimMaster
 * for the unit, builds meshes and picks an atlas from the CharaManager. setMapPos then places the
 * character on a tile, sets its facing and attaches its meshes. After that, updateMove and
 * updateAnim run every frame, and setAnim runs on each state change. Enemies move tile by tile
 * along the route MapManager gives: a guide point moves between tile centres and the sprite
 * follows it, and reaching the goal tile changes the state to GOAL.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//*******************************
// フィールド上のユニット管理クラス
//*******************************
[System.Serializable]
public class CharaFieldData {
	
	//******
	// メッシュ類
	//******
	public LHMeshChild2D charaMesh;
	/// <summary>
	/// For units the two gauge meshes show the timebar, and for enemies they show the HP gauge.
	/// floorMesh and keepOutMesh are only built for units, and shadowMesh only for enemies, so the
	/// other type leaves them null.
	/// </summary>
	public LHMeshChild2D wakuGaugeMesh;
	public LHMeshChild2D gaugeMesh;
	public LHMeshChild2D shadowMesh;
	public LHMeshChild2D floorMesh;
	public LHMeshChild2D keepOutMesh;

	/// <summary>
	/// Sets the facing that setMapPos gives the character when it is first placed.
	/// </summary>
	public bool isLeftDirection = true;
	
	//******
	// キャラシート
	//******
	public LHSpriteAtlas charaAtlas;
	public LHSpriteAtlas sellAtlas;
	public LHSpriteAtlas deadAtlas;
	public LHSpriteAtlas gaugeAtlas;
	public LHSpriteAtlas shadowAtlas;
	public LHSpriteAtlas floorAtlas;
	public LHSpriteAtlas keepOutAtlas;
	/// <summary>
	/// Holds the atlas charaMesh is currently attached to, so that _changeAtlas can skip moving the
	/// mesh when the atlas does not change.
	/// </summary>
	private LHSpriteAtlas _currAtlas;
	/// <summary>
	/// In these formats {0} is charaName and {1} is the level, so "dog" at level 2 gives
	/// "dog_lv2_wait_0001".
	/// </summary>
	private string _defaultUnitFormat = "{0}_lv{1}_wait_0001";
	private string _defaultEnemyFormat = "{0}_walk_0001";
	private string _waitFormat = "{0}_lv{1}_wait";
	private string _walkFormat = "{0}_walk";
	private string _atkFormat = "{0}_lv{1}_atk";
	private string _sellFormat = "{0}_lv{1}_sell";
	private string _deadFormat = "{0}_fear";
	private string _shadowName = "chara_shadow";
	private string _enemyHpGauge = "enemy_hp_gauge";
	private string _enemyHpWaku = "enemy_hp_waku";
	private string _timebarGauge = "timebar_gauge";
	private string _timebarWaku = "timebar_waku";
	private string _keepOut = "keep_out";

	/// <summary>
	/// Sets the length of the sell fade in frames, as used by updateSellAnim.
	/// </summary>
	private float _sellTotalFrame = 90f;
	private float _shadowHeight = -26f;
	private float _keepOutHeight = -10f;
	private Color _damageColor = new Color(1f, 0.5f, 0.5f, 0f);
	private float _floorAlpha = 0.6f;

	/// <summary>
	/// Sets how many frames in the GOAL state pass before the character is released.
	/// </summary>
	private int _goalFrame = 5;
	private bool _isGoal = false;

	// 座標
	private Vector3 _guidePos;
	private Vector3 _currPos;

	// データ
	private string _animFormat = string.Empty;
	private string _charaName = string.Empty;

	// 他クラス
	private MapManager _mapManager { get; set; }
	public UnitData unitData { get; set; }

	/// <summary>
	/// Divides the current speed by the base speed, so move 30 against baseMove 60 gives 0.5.
	/// </summary>
	public float privateWalkScale { get { return ((float)unitData.move / (float)unitData.baseMove); } }
	public float privateAtkScale { get { return ((float)unitData.aspd / (float)unitData.baseAspd); } }

	// アニメーション進行度
	private int _atkProgress { get; set; }
	private int _atkAfterProgress { get; set; }
	private int _sellProgress { get; set; }
	private int _deadProgress { get; set; }
	private int _goalProgress { get; set; }
	
	/// <summary>
	/// During damage the tint flashes on each damageProgress that is a multiple of 3, and the
	/// flashing ends once the count passes 9.
	/// </summary>
	private int _damageOneFrame = 3;
	private int _damageFrame = 9;
	public int damageProgress { get; set; }

	// 座標進行度
	private int _moveProgress { get; set; }
	private bool _isLeftDir { get; set; }
	public int currDist { get; set; }
	public Vector2 currMapPos { get; set; }
	public Vector2 nextMapPos { get; set; }
	private bool _isTargetMove;
	private bool _isTargetGoal;
	private bool _isSlantMove;
	/// <summary>
	/// A diagonal tile step needs 1.4 times as much progress as a straight one.
	/// </summary>
	private float _slantMoveRate = 1.4f;

	private string charaName
	{
		get {
			// Lowercases animName once and caches the result.
			if(_charaName == string.Empty)
			{
				_charaName = animName.ToLower();
			}
			return _charaName;
		}
	}

	// 色
	public Color unitColor
	{
		get {return _unitColor;}
		set {
			// The setter also writes the colour to charaMesh, so charaMesh has to exist before
			// this property is set.
			_unitColor = value;
			charaMesh.color = _unitColor;
		}
	}
	private Color _unitColor { get; set; }

	private int _moveAnimProgress { get; set; }

	// キャラ設定
	public CharaFieldData(UnitData inUnitData, MapManager inMapManager, CharaManager inCharaManager) {

		unitData = inUnitData;
		// The AnimMaster has to be loaded first, because charaName and charaSize below read from
		// it.
		_animMaster = (AnimMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_ANIM, unitData.animId);

		_mapManager = inMapManager;
		_charaManager = inCharaManager;

		// ******
		// render sprite
		// ******
		string format = string.Empty;
		if(unitData.charaType == Param.CharaType.UNIT) {
			format = string.Format(_defaultUnitFormat, charaName, unitData.level);
		}
		else {
			format = string.Format(_defaultEnemyFormat, charaName);
		}
		charaMesh = new LHMeshChild2D(format, Vector3.zero, charaSize);
		charaMesh.pivot = LHMeshChild2D.PivotPoint.UNDER_CENTER;
		// The sprite starts fully transparent.
		unitColor = Color.clear;
		if(unitData.charaType == Param.CharaType.UNIT) {
			// The unit's atlas is chosen from its lowercased animation name.
			_currAtlas = _charaManager.fieldAtlas[getAtlasType()];
			// Pads the unit type to three digits, so type 5 gives "floor_005".
			floorMesh = new LHMeshChild2D(string.Format("floor_{0:D3}", unitData.unitType), Vector3.zero, new Vector2(70f, 70f));
			floorMesh.color = new Color(1f, 1f, 1f, _floorAlpha);

			wakuGaugeMesh = new LHMeshChild2D(_timebarWaku, Vector3.zero, new Vector2(25f, 4f));
			gaugeMesh = new LHMeshChild2D(_timebarGauge, Vector3.zero, new Vector2(25f, 4f));
			keepOutMesh = new LHMeshChild2D(_keepOut, Vector3.zero, new Vector2(32f, 32f));
		}
		else {
			// Walking and flying enemies each take their own atlas.
			switch(unitData.moveType)
			{
			case Param.MoveType.WALK:
				_currAtlas = _charaManager.fieldAtlas[(int)CharaManager.AtlasType.ENEMY];
				break;
			case Param.MoveType.FLY:
				_currAtlas = _charaManager.fieldAtlas[(int)CharaManager.AtlasType.ENEMY_FLY];
				break;
			}
			shadowMesh = new LHMeshChild2D(_shadowName, Vector3.zero, new Vector2(19.5f, 5f));

			wakuGaugeMesh = new LHMeshChild2D(_enemyHpWaku, Vector3.zero, new Vector2(25f, 4f));
			gaugeMesh = new LHMeshChild2D(_enemyHpGauge, Vector3.zero, new Vector2(25f, 4f));

			// _isTargetMove starts true, so the first _updateTargetPos call moves the guide point
			// straight away instead of waiting.
			_isTargetGoal = false;
			_isTargetMove = true;
		}
	}

	public AnimMaster animMaster { get { return _animMaster; } }

	/// <summary>
	/// When the character faces right, the x part of the sprite offset is mirrored.
	/// </summary>
	public Vector3 charaDiffSpritePos { get { return spritePos + (_isLeftDir ? diffSpritePos : new Vector3(-diffSpritePos.x, diffSpritePos.y)); } }
	public Vector3 targetPos { get { return _currPos + new Vector3(targetDiffPos.x, targetDiffPos.y); } }
	public Vector3 barPos { get { return _currPos + new Vector3(barDiffPos.x, barDiffPos.y); } }
	public Vector2 collisionPos { get { return new Vector2(_currPos.x, _currPos.y) + diffCollisionPos; } }

	private CharaManager _charaManager { get; set; }

	private AnimMaster _animMaster { get; set; }

	public string animName { get { return animMaster.animName; } }
	public Vector2 charaSize { get { return new Vector2(animMaster.charaSize.x, animMaster.charaSize.y); } }

	public Vector3 spritePos { get { return new Vector3(animMaster.spritePos.x, animMaster.spritePos.y, 0f); } }
	public Vector3 diffSpritePos { get { return new Vector3(animMaster.diffPos.x, animMaster.diffPos.y, 0f); } }
	public Vector2 diffCollisionPos { get { return animMaster.collisionPos; } }
	public Vector2 targetDiffPos { get { return animMaster.targetPos; } }
	public Vector2 barDiffPos { get { return animMaster.barPos; } }

	public int floorId { get { return animMaster.floorId; } }
	public float objScale { get { return animMaster.objScale; } }
	public bool moveFlag { get { return animMaster.moveFlag; } }
	public Vector3 moveDistance { get { return new Vector3(animMaster.moveDistance.x, animMaster.moveDistance.y, 0f); } }
	public int moveFrame { get { return animMaster.moveFrame; } }

	public int getAtlasType() { return getAtlasType(charaName); }

	/// <summary>
	/// アトラスの識別IDを取得する
	/// </summary>
	/// <returns>The atlas type.</returns>
	/// <param name="inCharaName">In chara name.</param>
	public int getAtlasType(string inCharaName) {
		// Any name not listed here falls back to the plain UNIT atlas.
		CharaManager.AtlasType type = CharaManager.AtlasType.UNIT;
		switch(inCharaName)
		{
		case "zombie":
			type = CharaManager.AtlasType.UNIT_ZOMBIE;
			break;
		case "bat":
			type = CharaManager.AtlasType.UNIT_BAT;
			break;
		case "piano":
			type = CharaManager.AtlasType.UNIT_PIANO;
			break;
		case "dog":
			type = CharaManager.AtlasType.UNIT_DOG;
			break;
		case "grave":
			type = CharaManager.AtlasType.UNIT_GRAVE;
			break;
		case "cheer":
			type = CharaManager.AtlasType.UNIT_CHEER;
			break;
		}
		return (int)type;
	}

	// 座標更新
	public void updateMove() {
		if(!unitData.isSetField) {
			return;
		}
		if(unitData.charaState != Param.CharaState.WALK && unitData.charaState != Param.CharaState.DAMAGE) {
			return;
		}

		// Returning here keeps move at 1 or more, which keeps the division by move in _updatePos
		// away from zero.
		if(unitData.move < 1) {
			return;
		}

		// With move 20 on a diagonal the threshold is 28, so once _moveProgress reaches 28 it
		// drops by 28 and the character advances one tile.
		float slant = (_isSlantMove) ? _slantMoveRate : 1f;
		float currMove = unitData.move * slant;

		if(_moveProgress >= currMove) {
			_moveProgress -= (int)currMove;
			_updateMoveAction();
		}

		_updatePos();
	}

	/// <summary>
	/// If the next tile is the goal, only _isTargetGoal is set. Otherwise the tiles shift forward,
	/// the map supplies the following tile, the floor direction of the new current tile decides
	/// whether the step is diagonal, and currDist is refreshed, using sky distance for fliers.
	/// </summary>
	public void _updateMoveAction() {
		// 次のマスがゴールだったら処理を切る
		if(_mapManager.isGoal(nextMapPos)) {
			_isTargetGoal = true;
			return;
		}

		currMapPos = nextMapPos;
		nextMapPos = _mapManager.getNextPos(nextMapPos, unitData.moveType == Param.MoveType.FLY);
		MapManager.FloorDir dir = _mapManager.getFloorDir(currMapPos, (unitData.moveType == Param.MoveType.FLY));
		switch(dir)
		{
		case MapManager.FloorDir.TOP:
		case MapManager.FloorDir.RIGHT:
		case MapManager.FloorDir.UNDER:
		case MapManager.FloorDir.LEFT:
			_isSlantMove = false;
			break;
		case MapManager.FloorDir.TOP_RIGHT:
		case MapManager.FloorDir.UNDER_RIGHT:
		case MapManager.FloorDir.UNDER_LEFT:
		case MapManager.FloorDir.TOP_LEFT:
			_isSlantMove = true;
			break;
		}

		if(unitData.moveType == Param.MoveType.FLY) {
			currDist = _mapManager.mapMaster.getHexData(currMapPos).skyDist;
		}
		else {
			currDist = _mapManager.mapMaster.getHexData(currMapPos).currDist;
		}

		// Clearing this flag makes _updateTargetPos hold the guide point until the sprite is close
		// to it.
		_isTargetMove = false;
	}

	// アニメーション
	public void updateAnim(int frame) {
		// After the goal action has run, no animation updates take place.
		if(!unitData.isSetField || _isGoal) {
			return;
		}
		switch(unitData.charaState)
		{
		case Param.CharaState.DAMAGE:
			updateDamageAnim(frame);
			break;
		case Param.CharaState.ATK_WAIT:
		case Param.CharaState.ATK_ECHO:
			updateAtkAnim(frame);
			break;
		case Param.CharaState.SELL:
			updateSellAnim(frame);
			break;
		case Param.CharaState.DEFEATED:
			updateDefeatAnim(frame);
			break;
		case Param.CharaState.GOAL:
			_goalAction(frame);
			break;
		}
	}

	/// <summary>
	/// Picks a sprite format for the new state. DAMAGE reuses the walk animation and resets only
	/// damageProgress. ATK_WAIT plays once and keeps its progress counters. SELL and DEFEATED also
	/// switch atlas. GOAL only spawns smoke.
	/// </summary>
	public void setAnim(int inLevel, Param.CharaState inState) {
		string format = string.Empty;
		bool isLoopFlag = true;
		switch(inState)
		{
		case Param.CharaState.WAIT:
		case Param.CharaState.ATK_ECHO:
			format = _waitFormat;
			resetProgress();
			break;
		case Param.CharaState.WALK:
			resetProgress();
			format = _walkFormat;
			break;
		case Param.CharaState.DAMAGE:
			format = _walkFormat;
			damageProgress = 0;
			break;
		case Param.CharaState.ATK_WAIT:
			format = _atkFormat;
			isLoopFlag = false;
			break;
		case Param.CharaState.SELL:
			_changeAtlas(CharaManager.AtlasType.UNIT_SELL);
			format = _sellFormat;
			setSellObjects();
			resetProgress();
			break;
		case Param.CharaState.DEFEATED:
			_changeAtlas(CharaManager.AtlasType.ENEMY_DEAD);
			format = _deadFormat;
			gaugeMesh.remove();
			resetProgress();
			isLoopFlag = false;
			break;
		case Param.CharaState.GOAL:
			EffectManager.GetInstance().Set("Smoke", this, this, 0f);
			break;
		}
		// An empty format, as in GOAL, leaves the current animation playing.
		if(!string.IsNullOrEmpty(format)) {
			_animFormat = format;
			charaMesh.setAnim(string.Format(format, charaName, inLevel), isLoopFlag, false);
		}
	}

	public void levelupAnim(int inLevel) {
		charaMesh.updateAnim(string.Format(_animFormat, charaName, inLevel));
	}

	public void updateAtkAnim(int frame) {
		_updateMoveAnimAction(frame);
		// The attack counter stops at the animation length, but the bobbing motion keeps going.
		if(_atkProgress > charaMesh.animTotalFrame) {
			return;
		}
		_atkProgress += frame;
	}

	public void updateDamageAnim(int frame) {
		Color currColor;
		// The check runs before the increment. With frame 1, progress 0, 3, 6 and 9 show the
		// damage colour, and at 10 the unit colour comes back and the state returns to WALK.
		if(damageProgress % _damageOneFrame == 0) {
			currColor = _damageColor;
		}
		else {
			currColor = unitColor;
		}
		charaMesh.color = currColor;
		_updateMoveAnimAction(frame);
		if(damageProgress > _damageFrame) {
			charaMesh.color = unitColor;
			unitData.charaState = Param.CharaState.WALK;
			return;
		}
		damageProgress += frame;
	}

	public void updateSellAnim(int frame) {
		_sellProgress += frame;
		// The gauge drains from 1 to 0 over 90 frames. Alpha stays at 1 for the first 45 frames,
		// is 0.5 at 67.5 and reaches 0 at 90. sold() is called once the progress passes 90.
		gaugeMesh.progress = 1f - (_sellProgress / _sellTotalFrame);
		float alpha = Mathf.Min(2f - ((float)_sellProgress / _sellTotalFrame * 2f), 1f);
		charaMesh.color = new Color(1f, 1f, 1f, alpha);
		keepOutMesh.color = charaMesh.color;
		floorMesh.color = new Color(1f, 1f, 1f, alpha * _floorAlpha);
		if(_sellProgress > _sellTotalFrame) {
			unitData.sold();
		}
	}

	public void updateDefeatAnim(int frame) {
		_deadProgress += frame;
		// The same rule is applied to the death animation length: the sprite is opaque for the
		// first half, then fades, and dead() is called after the last frame.
		charaMesh.color = new Color(1f, 1f, 1f, Mathf.Min(2f - ((float)_deadProgress / (float)charaMesh.animTotalFrame * 2f), 1f));
		if(_deadProgress > charaMesh.animTotalFrame) {
			unitData.dead();
		}
	}

	/// <summary>
	/// Detaches charaMesh and attaches it to the new atlas. Nothing happens if the mesh is already
	/// there.
	/// </summary>
	private void _changeAtlas(CharaManager.AtlasType inAtlasType) {
		if(_currAtlas == _charaManager.fieldAtlas[(int)inAtlasType]) {
			return;
		}
		charaMesh.remove();
		_currAtlas = _charaManager.fieldAtlas[(int)inAtlasType];
		_currAtlas.setChild(charaMesh);
	}

	// set
	public void setMapPos(Vector2 inMapPos) {
		setMapPos(inMapPos, 0f);
	}

	// まとめると現座標と移動先座標。座標はピクセルスケール
	public void setMapPos(Vector2 inMapPos, float inDepth) {

		currMapPos = inMapPos;
		_guidePos = _mapManager.getTransPos(inMapPos);
		_currPos = _guidePos;
		if(unitData.charaType == Param.CharaType.ENEMY) {
			nextMapPos = _mapManager.getNextPos(currMapPos, unitData.moveType == Param.MoveType.FLY);
			_isSlantMove = false;
			if(unitData.moveType == Param.MoveType.FLY) {
				currDist = _mapManager.mapMaster.getHexData(currMapPos).skyDist;
			}
			else {
				currDist = _mapManager.mapMaster.getHexData(currMapPos).currDist;
			}
		}

		setChara(isLeftDirection);
		fadeIn();
	}

	/// <summary>
	/// Only enemies use this. Setting _moveProgress to move with a straight step means the next
	/// updateMove reaches its threshold at once and calls _updateMoveAction.
	/// </summary>
	public void setTargetPos(Vector2 inMapPos) {
		if(unitData.charaType != Param.CharaType.ENEMY) {
			return;
		}
		_guidePos = _mapManager.getTransPos(inMapPos);
		nextMapPos = inMapPos;
		_isSlantMove = false;
		_moveProgress = unitData.move;
		if(unitData.moveType == Param.MoveType.FLY) {
			currDist = _mapManager.mapMaster.getHexData(inMapPos).skyDist;
		}
		else {
			currDist = _mapManager.mapMaster.getHexData(inMapPos).currDist;
		}
	}

	// ******
	// 実際にキャラの座標を更新するメソッド
	// ******
	private void _updatePos() {
		if(!_isTargetGoal) {
			_updateTargetPos();
		}
		else if(_guidePos == _currPos) {
			unitData.setState(Param.CharaState.GOAL);
			return;
		}

		// 目標座標へのベクトルを作る
		Vector2 diffVector2 = _getDiffVector2(_currPos, _guidePos);
		Vector2 currVector2 = diffVector2.normalized * (_mapManager.blockSize.x / unitData.move); 
		// 1フレームで移動する予定の距離が、目標角度までの距離より大きかったら目標角度をセットする
		if(diffVector2.sqrMagnitude < currVector2.sqrMagnitude) {
			currVector2 = diffVector2;
		}
		_currPos += new Vector3(currVector2.x, currVector2.y, 0);
		// Moving toward negative x faces the character left, and a zero step faces it right.
		setChara(currVector2.x < 0);
	}

	// 目標座標を更新するメソッド
	private void _updateTargetPos() {
		// まだ次の座標に行かない
		if(!_isTargetMove && _getDiffVector2(_currPos, _guidePos).sqrMagnitude > (_mapManager.blockSize.x * _mapManager.blockSize.x / 4f)) {
			return;
		}
		// キャラ座標を動かすフラグ
		_isTargetMove = true;

		// Each call adds 2 to _moveProgress and puts the guide point at that fraction of the way
		// between tile centres. With move 20 and progress 10 the rate is 0.5, so the guide sits
		// halfway. The same counter triggers the tile advance in updateMove.
		int moveDiff = 2;
		_moveProgress += moveDiff;

		Vector3 nextPos = _mapManager.getTransPos(nextMapPos);
		Vector3 currPos = _mapManager.getTransPos(currMapPos);
		float slant = (_isSlantMove) ? _slantMoveRate : 1f;
		float currMove = unitData.move * slant;
		float rate = _moveProgress > (int)currMove ? 1f : _moveProgress / currMove;
		_guidePos = currPos + ((nextPos - currPos) * rate);
	}

	private Vector2 _getDiffVector2(Vector3 inFirstPos, Vector3 inSecondPos) {
		return new Vector2(inSecondPos.x - inFirstPos.x, inSecondPos.y - inFirstPos.y);
	}

	// キャラチップの設定
	public void setChara(bool isLeft) {
		// A negative x scale flips the sprite. Depth is y/10 − x/1000, so position (100, 50) gives
		// 4.9.
		charaMesh.scale = new Vector3(objScale * (isLeft ? 1 : -1), objScale);
		_isLeftDir = isLeft;
		float depth = (_currPos.y / 10) - (_currPos.x / 1000);
		charaMesh.position = _currPos + charaDiffSpritePos + new Vector3(0, 0, depth);

		if(unitData.charaType == Param.CharaType.UNIT) {
			// The floor mesh is offset one block right and one block down from the character.
			floorMesh.position = _currPos + new Vector3(_mapManager.blockSize.x, -_mapManager.blockSize.y);
		}
		else {
			wakuGaugeMesh.position = barPos + new Vector3(0, 0, depth);
			gaugeMesh.position = barPos + new Vector3(0, 0, depth);
			// The shadow sits at 0.96 × −26, which is −24.96, below the position.
			shadowMesh.position = _currPos + new Vector3(spritePos.x, _shadowHeight * 0.96f);
		}
	}

	/// <summary>
	/// Called when a unit is sold. It moves the timebar and keep-out meshes to the unit and
	/// attaches them.
	/// </summary>
	public void setSellObjects() {
		wakuGaugeMesh.position = barPos;
		gaugeMesh.position = barPos;
		keepOutMesh.position = _currPos + new Vector3(spritePos.x, _keepOutHeight);

		_charaManager.fieldAtlas[(int)CharaManager.AtlasType.BAR].setChild(gaugeMesh);
		_charaManager.fieldAtlas[(int)CharaManager.AtlasType.BAR].setChild(wakuGaugeMesh);
		_charaManager.fieldAtlas[(int)CharaManager.AtlasType.KEEPOUT].setChild(keepOutMesh);
	}

	/// <summary>
	/// The progress wraps at moveFrame, so rad runs from 0 to 2π. That makes rate equal to
	/// sin(rad)/2, and the factor rate + 0.5 swings between 0 and 1, moving the sprite between its
	/// base offset and base + moveDistance. The current z is kept.
	/// </summary>
	public void _updateMoveAnimAction(int frame) {
		if(!moveFlag) {
			return;
		}
		_moveAnimProgress += frame;
		if(_moveAnimProgress > moveFrame) {
			_moveAnimProgress = _moveAnimProgress - moveFrame;
		}
		float rad = (Mathf.PI / moveFrame) * _moveAnimProgress * 2;
		float rate = (rad < 90 || 270 < rad) ? Mathf.Sin(rad) / 2 : 1 - (Mathf.Sin(rad) / 2);
		Vector3 diffPos = charaDiffSpritePos + moveDistance;
		Vector3 pos = charaDiffSpritePos + ((diffPos - charaDiffSpritePos) * (rate + 0.5f));
		charaMesh.position = new Vector3(pos.x, pos.y, charaMesh.position.z);
	}

	public void resetColor()
	{
		// Sets the colour to transparent black, which also clears the mesh colour.
		unitColor = new Color(0, 0, 0, 0);
	}

	/// <summary>
	/// damageProgress and _moveProgress are not reset here.
	/// </summary>
	public void resetProgress()
	{
		_atkProgress = 0;
		_atkAfterProgress = 0;
		_sellProgress = 0;
		_deadProgress = 0;
		_goalProgress = 0;
	}

	/// <summary>
	/// Once more than _goalFrame frames have passed, the meshes are removed, the pick sound plays
	/// and _isGoal stops any further updateAnim work.
	/// </summary>
	private void _goalAction(int frame)
	{
		_goalProgress += frame;
		if(_goalProgress > _goalFrame)
		{
			dealloc();
			SoundManager.GetInstance().playSe(SoundManager.SE_ID.PICK);
			_isGoal = true;
		}
	}

	// ******
	// キャラの表示
	// ******
	public void fadeIn() {
		// Units attach their floor and trigger the appear effect. Enemies attach their gauge,
		// gauge frame and shadow.
		_currAtlas.setChild(charaMesh);

		if(unitData.charaType == Param.CharaType.UNIT) {
			_charaManager.fieldAtlas[(int)CharaManager.AtlasType.FLOOR].setChild(floorMesh);

			_charaManager.appearUnitEffect(this);
		}
		else {
			_charaManager.fieldAtlas[(int)CharaManager.AtlasType.BAR].setChild(gaugeMesh);
			_charaManager.fieldAtlas[(int)CharaManager.AtlasType.BAR].setChild(wakuGaugeMesh);
			_charaManager.fieldAtlas[(int)CharaManager.AtlasType.SHADOW].setChild(shadowMesh);
		}
	}

	// ******
	// キャラ非表示 
	// ******
	public void fadeOut() {
		// Detaches every mesh this character owns, chosen by character type.
		charaMesh.remove();
		if(unitData.charaType == Param.CharaType.UNIT) {
			floorMesh.remove();
			keepOutMesh.remove();
		}
		else {
			shadowMesh.remove();
		}
		wakuGaugeMesh.remove();
		gaugeMesh.remove();
	}

	// ******
	// キャラ解放
	// ******
	public void dealloc() {
		// Removes the same meshes as fadeOut. _goalAction calls it when an enemy reaches the goal.
		charaMesh.remove();
		if(unitData.charaType == Param.CharaType.UNIT) {
			floorMesh.remove();
			keepOutMesh.remove();
		}
		else {
			shadowMesh.remove();
		}
		wakuGaugeMesh.remove();
		gaugeMesh.remove();
	}
}
