using UnityEngine;
using System.Collections;

/// <summary>
/// The frame timeline of a FRAME_ANIM effect, set in the inspector on EffectData.frameEffect and
/// cloned per play. After waitFrame frames it spawns effectNum sprites createNum times,
/// createInterval frames apart, each playing animName once on the effectPrefabs atlas; the
/// position moves over moveFrame frames. It ends when every spawn is done and its last sprite has
/// finished; with isLoop the sprites repeat and it runs until the effect is removed.
/// </summary>
[System.Serializable]
public class FrameEffect
{
	public string animName				= "";								//スプライトのアニメ名
	public Vector2 size					= new Vector2(64f, 64f);			//スプライトのサイズ
	public EffectManager.EffectPrefab effectPrefabs = EffectManager.EffectPrefab.FRONT;	//表示するアトラス

	public int waitFrame				= 0;								//開始までのフレーム
	public int effectNum				= 1;								//一度に生成する数
	public int createNum				= 1;								//生成の回数
	public int createInterval			= 0;								//生成の間隔(フレーム)
	public int moveFrame				= 0;								//移動にかかるフレーム
	public bool isLoop					= false;							//繰り返す？

	private int _waitProgress			= 0;
	private int _frameProgress			= 0;
	private int _createdNum				= 0;
	private int _spriteNum				= 0;

	public int moveProgress				{get; private set;}
	public bool isEffect				{get; private set;}

	public FrameEffect() {
		isEffect = true;
	}

	/// <summary>
	/// A copy of the settings with the progress of a fresh play.
	/// </summary>
	public FrameEffect Clone() {
		FrameEffect fe = MemberwiseClone() as FrameEffect;
		fe._waitProgress = 0;
		fe._frameProgress = 0;
		fe._createdNum = 0;
		fe._spriteNum = 0;
		fe.moveProgress = 0;
		fe.isEffect = true;
		return fe;
	}

	// 移動の進行度 0 ~ 1 (no move time: already there)
	public float getMoveProgress {
		get {
			if(moveFrame <= 0) return 1f;
			return Mathf.Clamp01((float)moveProgress / (float)moveFrame);
		}
	}

	// 移動の残りフレーム
	public int getMoveRemainFrame {
		get {
			return Mathf.Max(moveFrame - moveProgress, 0);
		}
	}

	/// <summary>
	/// True once waitFrame frames have passed; a wait of 0 starts on the first call.
	/// </summary>
	public bool isWaitForStart(int frame) {
		if(_waitProgress >= waitFrame) return true;

		_waitProgress += frame;
		return false;
	}

	/// <summary>
	/// Whether the next spawn is due, at frame createInterval x spawns so far; each true counts as
	/// that spawn. An update spawns once at most, so spawns that fell behind (a step of many frames,
	/// or an interval of 0) follow one per update.
	/// </summary>
	public bool isCreate(int frame) {
		if(_createdNum >= createNum) return false;
		if(_frameProgress < _createdNum * createInterval) return false;

		_createdNum++;
		return true;
	}

	/// <summary>
	/// Advances the timeline after the sprites of this update have moved.
	/// </summary>
	public void updateFrame(int frame) {
		_frameProgress += frame;
		moveProgress += frame;

		if(isLoop) return;
		if(_createdNum >= createNum && _spriteNum <= 0) {
			isEffect = false;
		}
	}

	// FrameEffectData から呼ばれる
	public void addSprite() {
		_spriteNum++;
	}

	public void endSprite() {
		_spriteNum--;
	}
}
