/*
 * Runs visual effects. EffectManager builds a table from effect name to template out of its
 * serialized EffectData list, and instantiates its sprite atlases under an "Effects" root that is
 * kept across scene loads. Set clones a template by name, initialises the copy with two character
 * fields and a rotation, and stores it under a new integer id. Each update call advances every
 * running effect by a frame count, then removes the ids queued through AddRemoveList, then updates
 * the atlases. Each EffectData first waits for its start and plays its sound effect, then moves
 * according to its MoveType; frame animations also spawn sprite meshes, which dealloc frees.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EffectData
{
	public enum EffectType {
		FRAME_ANIM,
		ANIMATION,
		PARTICLE,
		LENZ_FLARE
	};

	public enum MoveType {
		STOP_SELF,			//自身に移動
		STOP_TARGET,		//目標物に移動
		MOVE_SIMPLE,		//単純に移動（エフェクトの始点が自分、目標値が target)
		MOVE_ACCEL,			//加速度をつけて移動 
		MOVE_HOMING_SELF,	//ある時間まで単純移動、そこから自身に向かって移動
		MOVE_HOMING_TARGET, //ある時間まで単純移動、そこから目標物に向かって移動
		HOMING_SELF,		//自身に向かう
		HOMING_TARGET,		//目標に向かう	
		TURN_AROUND,			//ふわふわ移動
		SIN_CURVE			//sinに従って移動
	};

	/// <summary>
	/// Id given by EffectManager.Set; it is the key used when this effect queues itself for
	/// removal.
	/// </summary>
	public int effectId						{get;set;}

	public string effectName;
	public MoveType moveType				= MoveType.STOP_SELF;
	public EffectType effectType			= EffectType.FRAME_ANIM;

	public FrameEffect frameEffect;
	/// <summary>
	/// Sound effect id; a negative value plays no sound.
	/// </summary>
	public int seId							= -1;

	public Vector3 initPos					= Vector3.zero;				//基本初期位置
	public Vector3 diffPos					= Vector3.zero;				//生成ごとのずれ
	public Vector3 diffRandPos				= Vector3.zero;				//生成ごとのずれ(乱数)
	/// <summary>
	/// Scales the path from start to target in MOVE_SIMPLE and TURN_AROUND; for example, 0.5 stops
	/// the effect halfway.
	/// </summary>
	public float distanceRate				= 1.0f;						//移動距離の割合

	public bool isRotate					= false;					//回転させる？
	public bool isReverse					= false;					//反転する必要がある？

	/// <summary>
	/// Amplitude of each wave for SIN_CURVE; it must be set when that move type runs, because
	/// _updateSinMove reads its Length.
	/// </summary>
	public float[] sinWavePower				= null;
	public int[] sinWaveHalfRotateNum		= null;

	/// <summary>
	/// Start delay for types other than FRAME_ANIM. It is counted down in place on the clone by
	/// Time.deltaTime times the frame count.
	/// </summary>
	public float waitForEffectTime			= 0.0f;
	public float effectTime					= 0.0f;
	public float fadeInTime					= 0.0f;
	public float fadeOutTime				= 0.0f;

	private ArrayList _frameEffectDatas		{get;set;}

	private Vector3 _basePos				{get;set;}
	private Vector3 _targetPos				{get;set;}
	private Vector3 _currPos				{get;set;}
	private Vector3 _diffPos				{get;set;}
	
	private CharaFieldData _selfField		{get;set;}
	private CharaFieldData _targetField		{get;set;}

	private float _rotate					{get;set;}

	/// <summary>
	/// Elapsed time for PARTICLE effects; the effect ends once this reaches effectTime.
	/// </summary>
	private float _effectTimeProgress		= 0.0f;
	private int _fadeInProgress				= 0;
	private int _fadeOutProgress			= 0;

	/// <summary>
	/// Stays false until the start wait ends; until then, update does nothing else.
	/// </summary>
	private bool _waitFinished				= false;

	public EffectManager effectManager		{get;set;}
	public bool isEffect					{get;set;}

	public EffectData()	{}
	
	/// <summary>
	/// MemberwiseClone shares reference fields with the template, so InitializeObject gives the
	/// copy its own frameEffect and drops the shared list. init must run before update, because
	/// init creates the list.
	/// </summary>
	public EffectData Clone() {
		return (MemberwiseClone() as EffectData).InitializeObject();
	}
	
	public EffectData InitializeObject() {
		_frameEffectDatas = null;
		frameEffect = frameEffect.Clone();
		return this;
	}
	
	public void init(EffectManager inEffectManager, int inEffectId, CharaFieldData inSelfField, CharaFieldData inTargetField, float inRotate) {
		effectManager = inEffectManager;
		_frameEffectDatas = new ArrayList();
		effectId = inEffectId;

		_selfField = inSelfField;
		_targetField = inTargetField;
		
		// The target position is captured once here. STOP_TARGET and the simple, turn-around and
		// sine paths use this snapshot, while the homing modes read the live field.
		_targetPos = inTargetField.targetPos;

		_rotate = inRotate;

		// With isReverse set and a rotation of 180, an initPos of (2,1,0) becomes (-2,1,0) before
		// it is added to the self position.
		_basePos = inSelfField.targetPos + (!_isReverse()? initPos : new Vector3(-initPos.x, initPos.y, initPos.z));
		_currPos = _basePos;
		_diffPos = diffPos;

		isEffect = true;
	}

	public void update(int frame) {
		if(!isEffect) return;

		// The wait step runs first on every update; the update for the effect type runs only after
		// the wait has finished.
		_updateWaitingForAnim(frame);
		if(!_waitFinished) return;

		switch(effectType) {
		case EffectType.FRAME_ANIM :
			_updateFrameAnim(frame);
			break;
		case EffectType.ANIMATION :
			_updateAnimation(frame);
			break;
		case EffectType.PARTICLE :
			_updateParticleAnim(frame);
			break;
		case EffectType.LENZ_FLARE :
			_updateLensAnim(frame);
			break;
		}
	}

	/// <summary>
	/// Returns 0 unless isRotate is set. Angles strictly between 90 and 270 gain 180, so 120 gives
	/// 300, while 45 and 270 pass through unchanged.
	/// </summary>
	private float _getRotateValue() {
		float output = 0.0f;

		if(isRotate) {
			if(90.0f < _rotate && _rotate < 270.0f) {
				output = 180.0f + _rotate;
			}
			else {
				output = _rotate;
			}
		}

		return output;
	}

	/// <summary>
	/// Mirroring applies only when isReverse is set and the rotation is strictly between 90 and
	/// 270.
	/// </summary>
	private bool _isReverse() {
		if(!isReverse) return false;

		return 90.0f < _rotate && _rotate < 270.0f;
	}

	private void _updateWaitingForAnim(int frame) {
		if(_waitFinished) return;

		if(effectType == EffectData.EffectType.FRAME_ANIM) {
			// Frame animations take their start from frameEffect. Other types count
			// waitForEffectTime down and start once it drops below zero, so a delay of exactly 0
			// still waits one update, and a frame count of 0 never lowers it.
			if(frameEffect.isWaitForStart(frame)) {
				_playEffectSe();
				_waitFinished = true;
			}
		}
		else {
			if(waitForEffectTime < 0.0f) {
				_playEffectSe();
				_waitFinished = true;
			} else {
				waitForEffectTime -= Time.deltaTime * frame;
			}
		}
	}

	////////////////////////////////////////////////////
	//	フレーム系のアニメーション
	//////////////////////
	void _playEffectSe() {
		if(seId < 0) return;
		
		SoundManager.GetInstance().playSe((SoundManager.SE_ID)seId);
	}
	
	//////////////////////////
	//	フレームアニメーション
	private void _updateFrameAnim(int frame) {
		// When frameEffect reports that it has ended, the whole effect is queued rather than
		// removed here, because EffectManager.update is enumerating its dictionary at that moment.
		if(frameEffect.isEffect) {
			_updateFramePos();
			_createFrameSprite(frame);

			foreach(FrameEffectData data in _frameEffectDatas) {
				// A finished sprite releases its mesh once and keeps the null, so later frames
				// skip the removal; the entry itself stays in the list.
				if(data.isEffect) {
					data.update(frame, _currPos);
				} else {
					if(data.effectMesh != null) {
						data.effectMesh.remove();
					}
					data.effectMesh = null;
				}
			}
			
			frameEffect.updateFrame(frame);
		}
		else {
			effectManager.AddRemoveList(effectId);
		}
	}
	
	//フレームの場合
	private void _createFrameSprite(int frame) {
		// Spawns sprites only on frames that frameEffect marks for creation, effectNum sprites
		// each time.
		if(!frameEffect.isCreate(frame)) return;
		
		int effectNum = frameEffect.effectNum;
		
		for(int i = 0; i < effectNum; i++) {
			FrameEffectData data = new FrameEffectData(frameEffect, _selfField, _targetField);
			effectManager.setChildEffect(frameEffect.effectPrefabs, data.effectMesh);
			
			data.effectMesh.rotate = _getRotateValue();	
			if(_isReverse()) {
				data.effectMesh.scale = new Vector3(-1, 1, 1);
				// The mirrored offset is written into _diffPos, so it also applies to later
				// spawns.
				_diffPos = new Vector3(-diffPos.x, diffPos.y, diffPos.z);
			}
			
			// Each sprite gets the shared offset plus a random jitter in x and y of up to half of
			// diffRandPos either way; a diffRandPos.x of 4 spreads x from -2 to +2.
			data.setData(_currPos, _diffPos + new Vector3((Random.value - 0.5f) * diffRandPos.x, 
			                                              (Random.value - 0.5f) * diffRandPos.y, 
			                                              0.0f));
			_frameEffectDatas.Add(data);
		}
	}
	
	
	//////////////////////////
	//	位置を計算する
	private void _updateFramePos() {
		switch(moveType) {
		case MoveType.STOP_SELF :
			_currPos = _basePos;
			break;
		case MoveType.STOP_TARGET :
			_currPos = _targetPos;
			break;
		case MoveType.MOVE_SIMPLE :
			_updateSimpleMove(frameEffect.getMoveProgress);
			break;
		case MoveType.MOVE_ACCEL:
			break;
		case MoveType.MOVE_HOMING_SELF:
			_updateFrameSelfHomingMove();
			break;
		case MoveType.MOVE_HOMING_TARGET:
			_updateFrameTargetHomingMove();
			break;
		case MoveType.HOMING_SELF:
			_updateFrameSelfHoming();
			break;
		case MoveType.HOMING_TARGET:
			_updateFrameTargetHoming();
			break;
		case MoveType.TURN_AROUND:
			_updateFrameTurnAround(frameEffect.getMoveProgress);
			break;
		case MoveType.SIN_CURVE:
			_updateSinMove(frameEffect.getMoveProgress);
			break;
		}
	}
	
	//単純移動
	private void _updateSimpleMove(float inProgress) {
		// Linear path: progress 0.5 with a distanceRate of 1 puts the effect midway between start
		// and target.
		_currPos = _basePos + (_targetPos - _basePos) * inProgress * distanceRate;
	}
	
	//単純移動して、目的地に向かって移動
	private void _updateFrameTargetHomingMove() {
		// If the target unit has left the field, the effect queues itself for removal and stops
		// moving; the other homing paths do the same for their unit.
		if(!_targetField.unitData.isSetField) {
			effectManager.AddRemoveList(effectId);
			return;
		}
		
		// Each frame covers 1/remaining of the gap to the live target. With 4 frames left it moves
		// a quarter of the way, and at 1 frame left it lands on the target; once no frames remain
		// it follows the target directly.
		if(frameEffect.getMoveRemainFrame > 0) {
			_currPos = _currPos + (_targetField.targetPos - _currPos) / frameEffect.getMoveRemainFrame;
		} else {
			_updateFrameTargetHoming();
		}
		
	}	
	
	//単純移動して、自分に向かって移動
	private void _updateFrameSelfHomingMove() {
		if(!_selfField.unitData.isSetField) {
			effectManager.AddRemoveList(effectId);
			return;
		}
		
		// Before any movement progress, the effect is placed at the target snapshot, so it travels
		// from the target back toward self.
		if(frameEffect.moveProgress <= 0) {
			_currPos = _targetPos;
		}
		
		
		if(frameEffect.getMoveRemainFrame > 0) {
			_currPos = _currPos + (_selfField.targetPos - _currPos) / frameEffect.getMoveRemainFrame;
		} else {
			_updateFrameSelfHoming();
		}
	}	
	
	//自動追尾（自分）
	private void _updateFrameSelfHoming() {
		if(!_selfField.unitData.isSetField) {
			effectManager.AddRemoveList(effectId);
			return;
		}
		_currPos = _selfField.targetPos;
	}
	
	//自動追尾（敵）
	private void _updateFrameTargetHoming() {
		if(!_targetField.unitData.isSetField) {
			effectManager.AddRemoveList(effectId);
			return;
		}
		_currPos = _targetField.targetPos;
	}	

	//ふわふわ移動
	private void _updateFrameTurnAround(float inProgress) {
		if(!_targetField.unitData.isSetField) {
			effectManager.AddRemoveList(effectId);
			return;
		}
		
		const float PI = Mathf.PI;
		
		// Progress from 0 to 1 maps to 0 to pi, so the sine rises to 1 at progress 0.5 and falls
		// back to 0: the effect goes out toward the target and returns to its start.
		float rad = PI * inProgress;
		
		_currPos = _basePos + (_targetPos - _basePos) * Mathf.Sin(rad) * distanceRate;
	}

	//sin
	private void _updateSinMove(float inProgress) {
		Vector3 point = _basePos + (_targetPos - _basePos) * inProgress;

		// The waves are summed: a single wave with power 2 and a half-turn count of 1 adds 2 at
		// progress 0.5 and 0 at both ends.
		float sinPower = 0.0f;
		for(int i = 0; i < sinWavePower.Length; i++){
			const float PI = Mathf.PI;
			// Each entry adds a wave of its own half turn count; sinWaveHalfRotateNum must be at
			// least as long as sinWavePower.
			float rad = PI * sinWaveHalfRotateNum[i] * inProgress;

			sinPower += sinWavePower[i] * Mathf.Sin(rad);
		}

		//y軸移動の場合
		if(_rotate > 45.0f && _rotate < 135.0f
		   || _rotate > 225.0f && _rotate < 315.0f) {
			// Rotations between 45 and 135 or between 225 and 315 degrees push the wave along x;
			// all other angles, including exactly 45, push it along y.
			point.x = point.x + sinPower;
		}else {	
			point.y = point.y + sinPower;
		}

		_currPos = point;
	}


	//////////////////////////
	//	アニメーション
	//////////////////////
	private IEnumerator _updateAnimation(int frame) {
		yield return 0;
	}

	//////////////////////////
	//	パーティクルアニメーション
	//////////////////////
	private void _updateParticleAnim(int frame) {
		// A particle effect runs for effectTime, counted as deltaTime times the frame count, and
		// is then queued for removal; an effectTime of 0 ends it on its first active update.
		if(_effectTimeProgress < effectTime) {
			_updateTimePos();
			_effectTimeProgress += Time.deltaTime * frame;
		} else {
			effectManager.AddRemoveList(effectId);
		}
	}

	//////////////////////////
	//	レンズフレア
	//////////////////////
	private IEnumerator _updateLensAnim(int frame) {
		yield return 0;
	}

	/////////////////////
	//	位置を計算(時間)
	private void _updateTimePos() {
		// For time-driven types, only the STOP cases, MOVE_SIMPLE and SIN_CURVE change the
		// position; the other cases leave it where it is.
		switch(moveType) {
		case MoveType.STOP_SELF :
			_currPos = _basePos;
			break;
		case MoveType.STOP_TARGET :
			_currPos = _targetPos;
			break;
		case MoveType.MOVE_SIMPLE :
			_updateSimpleMove(_effectTimeProgress / effectTime);
			break;	
		case MoveType.MOVE_ACCEL:
			break;
		case MoveType.MOVE_HOMING_SELF:
			break;
		case MoveType.MOVE_HOMING_TARGET:
			break;
		case MoveType.HOMING_SELF:
			break;
		case MoveType.HOMING_TARGET:
			break;
		case MoveType.TURN_AROUND:
			break;
		case MoveType.SIN_CURVE:
			_updateSinMove(_effectTimeProgress / effectTime);
			break;
		}
	}

	/// <summary>
	/// Removes every mesh still held by spawned sprites; EffectManager.Remove calls this before
	/// dropping the effect.
	/// </summary>
	public void dealloc() {
		foreach(FrameEffectData data in _frameEffectDatas) {
			if(data.effectMesh != null) data.effectMesh.remove();
		}
	}
}

public class EffectManager : MonoBehaviour {	

	public enum EffectPrefab {FRONT, FRONT_ADDITIVE, BACK, BACK_ADDITIVE};

	//prefab挿入用
	public LHSpriteAtlas[]	effectAtlas;
	public EffectData[]	effects;

	/// <summary>
	/// Templates keyed by effectName; a duplicate name in effects makes Dictionary.Add throw in
	/// Start.
	/// </summary>
	private Dictionary<string, EffectData>	_effects = new Dictionary<string, EffectData>();	
	/// <summary>
	/// Running clones, keyed by the id that Set returned.
	/// </summary>
	private Dictionary<int, EffectData> _effectingDatas = new Dictionary<int, EffectData>();
	
	/// <summary>
	/// Ids queued during an update are removed after the loop, because the dictionary cannot change
	/// while it is being enumerated.
	/// </summary>
	private ArrayList _removeEffectIds = new ArrayList();

	private Transform _effectObject			= null;
	private LHSpriteAtlas[] _effectAtlas	= null;
	/// <summary>
	/// Id counter; it starts at 0 and advances on every Set call.
	/// </summary>
	private int _lastEffectId				{get;set;}

	public LHSpriteAtlas frontEffectAtlas	{
		get {
			return _effectAtlas[(int)EffectPrefab.FRONT];
		}
	}
	
	//エフェクトリソースの呼び出し
	public void Start() {
		GameObject go = GameObject.Find("Effects");
		if(go == null) {
			go = new GameObject("Effects");
			DontDestroyOnLoad(go);
		}
		
		_effectObject = go.transform;

		// Each atlas prefab is instantiated once, at the same index as its EffectPrefab value,
		// which both setChildEffect and frontEffectAtlas rely on.
		_effectAtlas = new LHSpriteAtlas[effectAtlas.Length];
		for(int i = 0; i < effectAtlas.Length; i++) {
			_effectAtlas[i] = (Instantiate(effectAtlas[i]) as LHSpriteAtlas);
			_effectAtlas[i].transform.parent = _effectObject;

			_effectAtlas[i].isEnabled = true;
		}
		
		//エフェクトデータの用意　（Stringで紐づけておいて、検索できるように)
		foreach(EffectData data in effects) {
			_effects.Add(data.effectName, data);
		}
	}
	
	//フレーム毎の処理
	public void update(int inFrame) {
		foreach(EffectData data in _effectingDatas.Values) {
			if(data == null) {
				AddRemoveList(data.effectId);
				continue;
			}
			
			data.update(inFrame);
		}

		// Remove skips ids that are already gone, so an id queued twice is removed only once.
		foreach(int id in _removeEffectIds) {
			Remove(id);
		}

		_removeEffectIds.Clear();
		
		foreach(LHSpriteAtlas sprite in _effectAtlas) {
			sprite.onUpdate(inFrame);
		}
	}
	
	//エフェクトを設定
	public int Set(string inEffectName, 
	               CharaFieldData inSelfField, CharaFieldData inTargetField,
	               float inRotate){
		
		// The id is taken before the name lookup, so a failed call still advances the counter and
		// returns -1.
		int effectId = _lastEffectId++;
		
		if(!_effects.ContainsKey(inEffectName)){
			PopupManager.GetInstance().Assert(inEffectName);
			return -1;
		}
		
		EffectData effectData = _effects[inEffectName].Clone();
		effectData.init(this, effectId, 
		                inSelfField, inTargetField, inRotate);
				
		_effectingDatas.Add(effectId, effectData);		
		
		return effectId;
	}

	public void AddRemoveList(int inEffectId) {
		_removeEffectIds.Add(inEffectId);
	}

	public void Remove(int inEffectId) {
		if(!_effectingDatas.ContainsKey(inEffectId)) return;

		_effectingDatas[inEffectId].dealloc();
		_effectingDatas.Remove(inEffectId);
	}
	
	/// <summary>
	/// Queues every effect and runs update with a frame count of 0 so the batch is removed at once,
	/// then destroys the effect atlases under the effects root (the tap sparkles there stay).
	/// </summary>
	public void RemoveAll() {
		// When no effect is running, nothing happens, and the atlases are not destroyed either.
		if(_effectingDatas.Count <= 0) return;
		
		foreach(EffectData data in _effectingDatas.Values) {
			AddRemoveList(data.effectId);
		}
		update (0);

		if(_effectObject == null)	return;

		foreach(Component com in _effectObject.GetComponentsInChildren(typeof(LHSpriteAtlas))) {
			Destroy(com.gameObject);
		}
	}

	//エフェクトの子供を手動で登録する
	public void setChildEffect(EffectPrefab inPrefab, LHMeshChild2D inChild) {
		// inPrefab picks the atlas by index, so the atlas array needs an entry for each
		// EffectPrefab value used.
		_effectAtlas[(int)inPrefab].setChild(inChild);
	}

	//////////////////////////////////////////////////
	//	Singleton
	////////////////////////
	static EffectManager Instance;
	
	/// <summary>
	/// Caches the first EffectManager found in the scene; returns null while none exists.
	/// </summary>
	public static EffectManager GetInstance() {
		if (Instance) return Instance;
		
		EffectManager com = (EffectManager)FindObjectOfType(typeof (EffectManager));
		if (com != null) Instance = com;
		
		return Instance;
	}
}
