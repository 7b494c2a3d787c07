/*
 * Runs the battle field for one stage: it builds the unit and enemy records, moves them through
 * fixed-step updates and spawns enemies wave by wave. init must be called first; it sizes the
 * per-wave arrays, clones the sprite atlases and prepares wave 0's enemies. Each update(frame)
 * runs the position, calc and appear steps once per frame, then animates once with the frame
 * count. Placed units are kept in _units, and enemies are kept in _enemys under the key waveId *
 * 100 + index. Selling, levelling up and cost pop-ups go through here, and boxCellData is kept in
 * step with each unit's range.
 */
using UnityEngine;
using System.Collections;

public class CharaManager : MonoBehaviour {
	
	public enum AtlasType
	{
		UNIT = 0,
		UNIT_SELL,
		ENEMY,
		ENEMY_FLY,
		ENEMY_DEAD,
		BAR,
		SHADOW,
		FLOOR,
		KEEPOUT,
		UNIT_ZOMBIE,
		UNIT_BAT,
		UNIT_DOG,
		UNIT_PIANO,
		UNIT_GRAVE,
		UNIT_CHEER,
	};

	public enum EnemyState
	{
		WAIT = 0,
		PREPARE_APPEAR,
		APPEAR_ENEMY,
		WAVE_FINISHED,
	};

	/// <summary>
	/// Orders enemies by currDist, smallest first, using integer subtraction: 5 and 12 give -7, so
	/// the enemy at 5 comes first.
	/// </summary>
	public class distSortClass : System.Collections.IComparer
	{
		int System.Collections.IComparer.Compare(object x, object y)
		{
			UnitData a = (UnitData)x;
			UnitData b = (UnitData)y;
			return a.charaField.currDist - b.charaField.currDist;
		} // end of System.Collections.IComparer.Compare()
	};

	AnimeManager	_anim;

	bool			isStop = false;

	public GameObject		charaFieldObject;

	public LHSpriteAtlas[]	atlasDatas;
	public LHSpriteAtlas[]	fieldAtlas{get;set;}
	LHSpriteAtlas			_uiAtlas{get;set;}

	public GameObject		uiManagerObject;

	System.Collections.ArrayList				_units{get;set;}		// ユニット

	System.Collections.Generic.Dictionary<int, UnitData>	_enemys{get;set;}		// 敵
	
	public			System.Collections.ArrayList			sortEnemys{get;set;}	// 敵

	public CharaFieldData	charaFieldData;

	public PackedSpriteManager	levelupEffect;

	int				_lastEnemyId{get;set;}	// 敵作成番号
	int				_lastUnitId{get;set;}	// ユニット作成番号
	int				_releaseUnitId{get;set;}
	
	public int		charaTotalNum{get;set;}	// 現在の総数-サプライズ時のみ加算

	public BoxCellManager	boxCellData{get;set;}
	public MapManager		mapManager{get;set;}	// マップ情報を格納したマネージャ
	StageMaster				_stageMaster{get;set;}	// ステージデータ

	public SpriteText		baseText;

	public PackedSpriteManager[]		dropItems;

	public float					unitAppearTime			= 0.2f;	// ユニット配備時間

	public bool		isStart{get;set;}
	public bool		isWaveFast{get;set;}	// 次のウェーブを早送り

	/// <summary>
	/// One entry per wave, indexed like _waveDatas; the other per-wave arrays below use the same
	/// index.
	/// </summary>
	EnemyState[]	_enemyStates{get;set;}

	WaveMaster[]	_waveDatas{get;set;}
	/// <summary>
	/// Frames waited so far while a wave is in PREPARE_APPEAR.
	/// </summary>
	int[]			_waveWaitProgress{get;set;}
	/// <summary>
	/// Frames counted toward the next enemy spawn. The leftover carries over after each spawn.
	/// </summary>
	int[]			_enemyAppearProgress{get;set;}

	int				_enemyWaveTotalNum{get;set;}

	int[]			_enemyAppearMaxNums{get;set;}
	int[]			_enemyAppearNums{get;set;}
	int				_enemyAppearTotalNum{get;set;}
	public int		enemyDestroyNum{get;set;}
	/// <summary>
	/// Running total passed to addLimitNum; the game is over once it reaches the stage's limitNum.
	/// </summary>
	int				_limitOverNum{get;set;}

	bool			_isWaveClear{get;set;}

	float			_dropItemRandomValue		= 45.0f;
	
	/// <summary>
	/// Fraction of the remaining wave cost paid as a bonus when a wave is started before its timer
	/// runs out.
	/// </summary>
	float			_fastCostRate				= 0.5f;

	/// <summary>
	/// Digit sprite arrays still animating, kept so OnDestroy can remove them.
	/// </summary>
	System.Collections.ArrayList				_getCostChild		= new System.Collections.ArrayList();

	public Vector3	getCostViewPos;
	public float	getCostTime;
	public float	getCostSpace;
	public float	getCostUpHeight;

	public Vector3	bonusCostPos;

	/// <summary>
	/// True once waveId + 1 reaches waveNum, meaning the last wave has started and no further wave
	/// can be prepared.
	/// </summary>
	public bool isWaveAppeared {
		get {
			if (_stageMaster == null) {
				return false;
			}
			return _stageMaster.waveNum <= _stageMaster.waveId + 1;
		}
	}

	public bool isStageClear {
		get {
			// Needs both the last wave finished spawning and kills at least equal to every enemy
			// created so far.
			return (_isWaveClear && enemyDestroyNum >= _enemyWaveTotalNum);
		}
	}

	public bool isGameOver{get;set;}

	public System.Collections.ArrayList editorUnits {
		get {
			return _units;
		}
	}

	public System.Collections.Generic.Dictionary<int ,UnitData> editorEnemys {
		get {
			return _enemys;
		}
	}

	public StageMaster editorStage {
		get {
			return _stageMaster;
		}
	}

	/**
	 * 初期化
	 * @param inMapManager マップマネージャ
	 * @oaram inStageMaster ステージのデータ
	 * @return 初期化できたか
	 */
	public bool init(MapManager inMapManager, StageMaster inStageMaster) {
		// Returns false only when the stage has no wave data; the fields set before that check
		// stay assigned.
		mapManager = inMapManager;
		_stageMaster = inStageMaster;
		_anim = AnimeManager.GetInstance();
		boxCellData = new BoxCellManager(mapManager.cameraStartPos, mapManager.blockSize, mapManager.blockNum);

		_units = new System.Collections.ArrayList();
		_enemys = new System.Collections.Generic.Dictionary<int, UnitData>();
		_lastEnemyId = 0;
		_lastUnitId = 0;
		_releaseUnitId = -1;
		charaTotalNum = 0;
		isStart = false;
		isWaveFast = false;
		isGameOver = false;
		_isWaveClear = false;
		_enemyWaveTotalNum = 0;
		_limitOverNum = 0;

		_waveDatas = _stageMaster.waveDatas;
		if (_waveDatas == null) {
			return false;
		}

		// All per-wave arrays have waveNum entries, and each wave's spawn cap comes from its
		// appearNum.
		_enemyStates = new EnemyState[_stageMaster.waveNum];
		_enemyAppearNums = new int[_stageMaster.waveNum];
		_enemyAppearMaxNums = new int[_stageMaster.waveNum];
		_waveWaitProgress = new int[_stageMaster.waveNum];
		_enemyAppearProgress = new int[_stageMaster.waveNum];
		
		for (int i = 0; i < _stageMaster.waveNum; i++) {
			_enemyStates[i] = EnemyState.WAIT;
			_enemyAppearMaxNums[i] = _waveDatas[i].appearNum;
			_enemyAppearNums[i] = 0;
			_waveWaitProgress[i] = 0;
			_enemyAppearProgress[i] = 0;
		}

		// Wave 0 starts spawning at once. With more waves, wave 1 begins its countdown and the UI
		// gets its waveFrame as the time limit.
		if (_stageMaster.waveNum == 1) {
			// 1wave
			_enemyStates[0] = EnemyState.APPEAR_ENEMY;
		} else {
			_enemyStates[0] = EnemyState.APPEAR_ENEMY;
			_enemyStates[1] = EnemyState.PREPARE_APPEAR;
			uiManagerObject.SendMessage("setTimeLimit", _waveDatas[1].waveFrame);
		}

		// Each prefab atlas is cloned under charaFieldObject, and the index order follows
		// AtlasType.
		fieldAtlas = new LHSpriteAtlas[atlasDatas.Length];
		for (int i = 0; i < atlasDatas.Length;++i) {
			fieldAtlas[i] = Instantiate(atlasDatas[i]) as LHSpriteAtlas;
			fieldAtlas[i].transform.parent = charaFieldObject.transform;
			fieldAtlas[i].isEnabled = true;
		}

		// Only wave 0's enemy records exist now; later waves are created in _waveProgressAction
		// when they start.
		createEnemy(0);

		return true;
	}

	public void createEnemy(int inWaveId) {
		_enemyWaveTotalNum += _enemyAppearMaxNums[inWaveId];
		for (int i = 0; i < _enemyAppearMaxNums[inWaveId];++i) {
			setEnemy(i, inWaveId);
		}
	}
	
	/**
	 * 更新
	 * @return
	 */
	public void update(int frame) {
		// Movement, calculation and spawning run in fixed steps, so a large frame count gives the
		// same result as several calls of one frame each.
		for(int i = 0;i < frame;++i){
			// 座標計算
			_updatePos();
			
			// 計算
			_updateCalc();
			
			// 出現
			_updateAppear();
		}

		// アニメーション
		_updateAnim(frame);

		foreach (LHSpriteAtlas atlas in fieldAtlas) {
			atlas.onUpdate(frame);
		}

		// 売却されたユニットを削除
		if (_releaseUnitId != -1) {
			_units.Remove(getUnit(_releaseUnitId));
			_releaseUnitId = -1;
		}
	}
	
	/**
	 * 更新-小フレームも更新
	 */
	void _updatePos() {
		// 座標更新
		foreach (UnitData enemy in _enemys.Values) {
			// Enemies that have not appeared yet have no field data and are skipped.
			if (enemy.charaField == null) {
				continue;
			}
			enemy.charaField.updateMove();
		}
	}

	/**
	 * 計算
	 */
	void _updateCalc() {
		// 敵のソート
		_enemySort();

		// ユニット計算
		foreach (UnitData unit in _units) {
			unit.updateUnitCalc();
		}

		// エネミー計算
		foreach (UnitData enemy in sortEnemys) {
			enemy.updateEnemyCalc();
		}

		// 範囲を超えることがあれば調整する
		boxCellData.removeExtraRanges();
	}

	/**
	 * アニメーション
	 */
	void _updateAnim(int frame) {
		// フレーム毎のアニメーション(見た目)
		foreach (UnitData unit in _units) 
		{
			if (unit.charaField == null) {
				continue;
			}
			unit.charaField.updateAnim(frame);
		}

		// フレーム毎のアニメーション(見た目)
		foreach (UnitData enemy in _enemys.Values) 
		{
			if (enemy.charaField == null) {
				continue;
			}
			enemy.charaField.updateAnim(frame);
		}
	}

	/**
	 * ユニット出現計算
	 */
	void _updateAppear() {
		for (int i = 0; i < _stageMaster.waveNum; ++i) {
			switch (_enemyStates[i]) {
				case EnemyState.PREPARE_APPEAR:
					// The post-increment compares the old count, so the wave starts on the tick
					// the count first exceeds waveFrame. Example: with waveFrame 600, the start
					// happens when the old value is 601. isWaveFast skips the wait entirely.
					if (isWaveFast || _waveWaitProgress[i]++ > _waveDatas[i].waveFrame) {
						_waveProgressAction();
						
						_enemyStates[i] = EnemyState.APPEAR_ENEMY;
						if (_stageMaster.waveNum > i + 1) {
							_enemyStates[i + 1] = EnemyState.PREPARE_APPEAR;
							uiManagerObject.SendMessage("setTimeLimit", _waveDatas[i+1].waveFrame);
						} else {
							uiManagerObject.SendMessage("setTimeLimit", -1);
						}

						isWaveFast = false;
						
						// Only one wave transition happens per tick; the remaining waves are
						// checked on the next step.
						return;
					}
					break;

				case EnemyState.APPEAR_ENEMY:
					// When the spawn count reaches the cap, the wave is finished; if it is the
					// last wave, the stage can now be cleared.
					if (_enemyAppearMaxNums[i] <= _enemyAppearNums[i]) {
						// 終了
						_enemyStates[i] = EnemyState.WAVE_FINISHED;
						isStop = true;
						if (_stageMaster.waveNum <= i + 1) {
							_isWaveClear = true;
						}
						return;
					}
					// Spawns one enemy when the counter passes appearFrame, then subtracts
					// appearFrame so the overshoot counts toward the next spawn. Example:
					// appearFrame 30 spawns when the old value is 31 and leaves 2.
					if (_enemyAppearProgress[i]++ > _waveDatas[i].appearFrame) {
						// Looks up the enemy record by the wave index times 100 plus the number
						// already spawned in that wave.
						int tempIndex = i * 100 + _enemyAppearNums[i];
						createFieldChara(_enemys[tempIndex]);
						_enemys[tempIndex].charaManager = this;
						// Enemies enter at the map start point chosen by the wave's startId.
						_enemys[tempIndex].charaField.setMapPos(mapManager.mapMaster.startPos[_waveDatas[i].startId]);
						_enemys[tempIndex].setState(Param.CharaState.WALK);
						
						_enemyAppearTotalNum++;
						_enemyAppearProgress[i] -= _waveDatas[i].appearFrame;

						_enemyAppearNums[i]++;
					}

					break;
			}
		}
	}
	
	/**
	 * 直接参照防止
	 */
	public UnitData getUnit(int inUnitId) {
		foreach (UnitData unit in _units) {
			if (unit.unitId == inUnitId) {
				return unit;
			}
		}
		return null;
	}
	
	/**
	 * ユニット配備
	 * @param inUniqueId ユニットのid
	 * @param inMapPos 配置位置
	 * @return 配置したユニットのUnitData
	 */
	public UnitData setUnit(int inUniqueId, Vector2 inMapPos) {
		// ユニット情報作成
		UnitData unitdata = new UnitData(_lastUnitId++, 
											 DataBase.GetMonsterData(inUniqueId), 
											 Param.CharaType.UNIT, this);

		// Field data must exist before the buff effect and setMapPos below use it; creating it
		// also raises charaTotalNum.
		createFieldChara(unitdata);

		if (ItemManager.IsUsedItem(Param.Items.ATTACK)) {
			EffectManager.GetInstance().Set("BuffAttackUp", unitdata.charaField, unitdata.charaField, 0.0f);
		}

		// マップ情報から座標を得る
		// 配置位置から向きとポイントを決める
		unitdata.charaField.setMapPos(inMapPos);

		unitdata.charaField.unitData.setState(Param.CharaState.WAIT);

		_units.Add(unitdata);

		// 用意
		boxCellData.setBoxes(unitdata.charaField.collisionPos, unitdata.range, unitdata.unitId);
		
		return unitdata;
	}

	public void appearUnitEffect(CharaFieldData inFieldData) {
		StartCoroutine(_appearUnitEffect(inFieldData));
	}

	/// <summary>
	/// Fades the unit's mesh from white to black with alpha 0 over unitAppearTime, then restores
	/// unitColor. Example: with 0.2 s at time 0.05, value is 0.75.
	/// </summary>
	IEnumerator _appearUnitEffect(CharaFieldData inFieldData) {
		float value;
		float time = 0.0f;
		while (time < unitAppearTime) {
			value = (unitAppearTime - time) / unitAppearTime;
			Color effectColor = new Color(value, value, value, 0.0f);
			inFieldData.charaMesh.color = effectColor;

			fieldAtlas[inFieldData.getAtlasType()].onUpdate(0);
			yield return 0;
			time += Time.deltaTime;
			// Stops early if the mesh was removed while the fade was running.
			if (inFieldData.charaMesh == null) {
				yield break;
			}
		}
		inFieldData.charaMesh.color = inFieldData.unitColor;
		fieldAtlas[inFieldData.getAtlasType()].onUpdate(0);
	}

	public void levelupUnit(UnitData inUnitData) {
		// The old range is removed before LevelUp and registered again afterwards, so the grid
		// matches the new range.
		boxCellData.removeBoxes(inUnitData.unitId);
		inUnitData.LevelUp();
		SoundManager.GetInstance().playSe(SoundManager.SE_ID.LEVELUP);
		boxCellData.setBoxes(inUnitData.charaField.collisionPos, inUnitData.range, inUnitData.unitId);
	}

	public void sellUnit(UnitData inUnitData) {
		// After the game starts, selling goes through the SELL state; before it, the unit is sold
		// immediately.
		if (isStart) {
			inUnitData.setState(Param.CharaState.SELL);
		} else {
			inUnitData.sold();
		}
		SoundManager.GetInstance().playSe(SoundManager.SE_ID.SELL);
		// Refreshes both the unit's own atlas and the sell atlas, so the change shows at once.
		fieldAtlas[AtlasIndex(inUnitData.masterId)].onUpdate(0);
		fieldAtlas[(int)AtlasType.UNIT_SELL].onUpdate(0);

		boxCellData.removeBoxes(inUnitData.unitId);

		charaTotalNum--;
	}

	public void releaseUnit(UnitData inUnitData) {
		UserData.cost += inUnitData.GetSellCost();
		mapManager.releaseUnitData(inUnitData.charaField.currMapPos);
		// The unit itself is removed from _units at the end of the current update.
		_releaseUnitId = inUnitData.unitId;
	}

	/**
	 * エネミーセット
	 */
	public void setEnemy(int index, int inWaveId) {
		// Enemy ids come from a separate counter from unit ids. The enemy master row is masterId %
		// 100.
		UnitData unitdata = new UnitData(_lastEnemyId++, 
											 DataBase.GetEnemyData(_waveDatas[inWaveId].masterId % 100), 
											 Param.CharaType.ENEMY,
											 _waveDatas[inWaveId].level, this);

		if (ItemManager.IsUsedItem(Param.Items.COST)) {
			// The item multiplier is truncated to int before multiplying: with an effect of 2.0, a
			// getCost of 10 becomes 20.
			unitdata.getCost 	= _waveDatas[inWaveId].getCost * (int)ItemManager.GetItemEffectValue(Param.Items.COST);
		} else {
			unitdata.getCost 	= _waveDatas[inWaveId].getCost;
		}
		unitdata.getScore	= _waveDatas[inWaveId].getPoint;
		unitdata.dropRateA	= _waveDatas[inWaveId].dropItemRateA;
		unitdata.dropRateB	= _waveDatas[inWaveId].dropItemRateB;
		unitdata.dropRateC	= _waveDatas[inWaveId].dropItemRateC;
		// The key is waveId * 100 + index; Dictionary.Add throws if the same key is added twice.
		_enemys.Add(_waveDatas[inWaveId].waveId * 100 + index, unitdata);
	}

	/**
	 * 壊されていない敵のListを返す
	 */
	public System.Collections.ArrayList getExistEnemy() {
		System.Collections.ArrayList enemyList = new System.Collections.ArrayList();
		foreach (UnitData enemy in _enemys.Values) {
			// Excludes dead enemies and those still in STOCK.
			if (!enemy.isDead && enemy.charaState != Param.CharaState.STOCK) {
				enemyList.Add(enemy);
			}
		}
		return enemyList;
	}

	public void _enemySort() {
		sortEnemys = getExistEnemy();
		sortEnemys.Sort(new distSortClass());
	}

	/**
	 * CharaFieldDataのインスタンスを作成
	 */
	public void createFieldChara(UnitData inUnitData) {

		CharaFieldData fieldData = new CharaFieldData(inUnitData, mapManager, this);
		inUnitData.charaField = fieldData;
		charaTotalNum++;
	}
	
	/// <summary>
	/// Example: with limitNum 10, after 3 has been added, life is 7; at 10 or more, isGameOver is
	/// set.
	/// </summary>
	public void addLimitNum(int inLimitNum) {
		_limitOverNum += inLimitNum;
		if (_limitOverNum >= _stageMaster.limitNum) {
			isGameOver = true;
		}
		UserData.life = _stageMaster.limitNum - _limitOverNum;
		uiManagerObject.SendMessage("setLimitNum", UserData.life);
	}

	public void activeLevelupEffect(CharaFieldData inFieldData) {
		PackedSpriteManager levelup = Instantiate(levelupEffect) as PackedSpriteManager;
		levelup.transform.parent = charaFieldObject.transform;
		// Each effect is a fresh clone, destroyed by cb_levelupFinished when its animation
		// completes.
		levelup.transform.position = inFieldData.targetPos;
		
		levelup.PlayAnim(0);
		levelup.SetAnimCompleteDelegate(cb_levelupFinished);
	}
	
	void cb_levelupFinished(SpriteBase inSprite) {
		Destroy(inSprite.gameObject);
	}
	
	/**
	 * ウェーブ時間で経過時間*分の金額を得る
	 * @oaram なし
	 * @return なし
	 */
	void _waveProgressAction() {
		// 経過時間*分の金額を得る
		int	tempProgressCount = _waveDatas[_stageMaster.waveId + 1].waveFrame - _waveWaitProgress[_stageMaster.waveId + 1];
		if (tempProgressCount > 0) {
			int viewCostValue = (int)(_getWaveTotalCost() * ((float)tempProgressCount / _waveDatas[_stageMaster.waveId + 1].waveFrame) * _fastCostRate);
			UserData.cost += viewCostValue;
			// Shows the bonus on _uiAtlas using the "bonus" layout instead of the plain digits.
			StartCoroutine(_viewGetCost(viewCostValue, bonusCostPos, false));
		}
		
		// On the last wave, waveId is not advanced and no new enemies are created.
		if (isWaveAppeared) {
			return;
		}
		
		_stageMaster.waveId++;
		uiManagerObject.SendMessage("updateWaveNumSprite", _stageMaster.waveId + 1);
		uiManagerObject.SendMessage("updateWaveEnemy");
		
		// 次ウェーブの敵キャラを用意
		createEnemy(_stageMaster.waveId);
	}

	/**
	 * ウェーブの合計コストを返す
	 * @oaram なし
	 * @return 合計コスト
	 */
	int _getWaveTotalCost() {
		// Appear count times per-enemy cost from the stage's waveData.
		return _stageMaster.waveData.appearNum * _stageMaster.waveData.getCost;
	}

	public void pushWave(LHSpriteAtlas atlas) {
		// Stores the atlas used by the bonus display and asks _updateAppear to start the next wave
		// on its next step.
		_uiAtlas = atlas;
		isWaveFast = true;
	}

	public void actionDropItem(int inDropId, Vector3 inDropPos) {
		StartCoroutine(_actionDropItem(inDropId, inDropPos));
	}

	public IEnumerator _actionDropItem(int inDropId, Vector3 inDropPos) {
		GameObject item = new GameObject(string.Format("DropItem_{0}",inDropId));
		item.transform.parent = uiManagerObject.transform;
		item.transform.localPosition = inDropPos;
		PackedSpriteManager dropObject = Instantiate(dropItems[inDropId]) as PackedSpriteManager;
		dropObject.transform.parent = item.transform;

		// Moves the drop by a random offset within plus or minus _dropItemRandomValue on x and y
		// over 0.5 s. It then waits 1 s, fades out over 0.3 s and destroys the container with its
		// sprite.
		yield return StartCoroutine(_anim.DiffMove(item.transform, 0.5f, new Vector3(Random.Range(-_dropItemRandomValue, _dropItemRandomValue), Random.Range(-_dropItemRandomValue, _dropItemRandomValue), 0.0f)));
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(_anim.FadeOut(dropObject, 0.3f));
		Destroy(item);
		yield break;
	}

	public void viewGetCost(int inCost, Vector3 inCenterPos) {
		StartCoroutine(_viewGetCost(inCost, inCenterPos + getCostViewPos));
	}

	IEnumerator _viewGetCost(int inCost, Vector3 inCenterPos, bool isDestroy = true) {
		Vector2 size = new Vector2 (15.0f, 17.5f);
		float costTime = getCostTime;
		// One sprite per decimal digit; with isDestroy false, an extra "bonus" sprite is added.
		int digit = inCost.ToString().Length;
		string baseSpriteName = "cost_num_{0}";

		LHMeshChild2D[] childs;
		if (isDestroy) {
			childs = new LHMeshChild2D[digit];
			for (int i = 0; i < digit;++i) {
				// Picks each digit by float division and modulo. Example: 305 with three digits
				// gives 3.05, 30.5 and 305, which become 3, 0 and 5.
				string spriteName = string.Format(baseSpriteName, (int)((inCost / (Mathf.Pow(10.0f, digit -i - 1))) % 10.0f));
				// The x offset is (i - digit + 1) / 2 * getCostSpace: for three digits that is -1,
				// -0.5 and 0 spaces, so the last digit sits at the center.
				childs[i] = new LHMeshChild2D (spriteName, inCenterPos + new Vector3((i - digit + 1) / 2.0f * getCostSpace, 0.0f, 0.0f), size);
				EffectManager.GetInstance().frontEffectAtlas.setChild(childs[i]);
			}
		} else {
			size *= 2.0f;
			Vector2 bonusSize = new Vector2(94.0f, 25.0f);
			childs = new LHMeshChild2D[digit + 1];
			for (int i = 0; i < digit;++i) {
				string spriteName = string.Format(baseSpriteName, (int)((inCost / (Mathf.Pow(10.0f, digit -i - 1))) % 10.0f));
				// Bonus digits are drawn at double size and start to the right of the "bonus"
				// label, at 0.7 of its width.
				childs[i] = new LHMeshChild2D (spriteName, inCenterPos + new Vector3(bonusSize.x * 0.7f + i * getCostSpace, 0.0f, 0.0f), size);
				_uiAtlas.setChild(childs[i]);
			}
			childs[digit] = new LHMeshChild2D ("bonus", inCenterPos, bonusSize);
			_uiAtlas.setChild(childs[digit]);
		}
		_getCostChild.Add(childs);

		float time = costTime;
		// Over getCostTime, each sprite rises by getCostUpHeight while its alpha falls from 1 to
		// 0, then it is removed.
		while (time > 0.0f) {
			for (int i = 0; i < childs.Length; ++i) {
				childs[i].position = new Vector3(childs[i].position.x ,inCenterPos.y + getCostUpHeight * (1.0f -time / costTime), childs[i].position.z);
				childs[i].color = new Color(1.0f, 1.0f, 1.0f, time / costTime);
			}
			time -= Time.deltaTime;
			yield return 0;
		}
		for (int i = 0; i < childs.Length; ++i) {
			childs[i].remove();
		}
		_getCostChild.Remove(childs);
	}

	public void OnDestroy() {
		// Removes any cost sprites whose coroutine had not finished, then redraws the effect
		// atlas.
		foreach (LHMeshChild2D[] childs in _getCostChild) {
			foreach (LHMeshChild2D child in childs) {
				child.remove();
			}
		}
		EffectManager.GetInstance().frontEffectAtlas.onUpdate(0);
	}

	// 万が一enumを追加、移動した場合処理が壊れる
	public int AtlasIndex(int inMasterId) {
		AtlasType type = AtlasType.UNIT;

		// Master ids 0 to 5 map to their unit atlases; any other id falls back to UNIT.
		switch (inMasterId) {
			case 0:
				type = AtlasType.UNIT_ZOMBIE;
				break;
			case 1:
				type = AtlasType.UNIT_BAT;
				break;
			case 5:
				type = AtlasType.UNIT_PIANO;
				break;
			case 4:
				type = AtlasType.UNIT_DOG;
				break;
			case 2:
				type = AtlasType.UNIT_GRAVE;
				break;
			case 3:
				type = AtlasType.UNIT_CHEER;
				break;
		}

		return (int)type;
	}
}
