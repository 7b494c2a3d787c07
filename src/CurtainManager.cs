/*
 * Builds a two-part loading curtain when the object wakes and plays its open and close animations
 * as coroutines. Both halves come from one prefab, and the left container is mirrored. Closing
 * locks UI input first; opening unlocks it once the animation ends and the halves are hidden. Both
 * coroutines wait until the curtain has been built.
 */
using UnityEngine;
using System.Collections;

public class CurtainManager : MonoBehaviour {

	private static CurtainManager	Instance;

	public PackedSpriteManager		curtainBase;
	public PackedSpriteManager		loadingCheer;
	public PackedSpriteManager		loadingStringSprite;

	public Vector3	loadingLeftPos;
	public Vector3	loadingRightPos;

	public Vector3	curtainPos;
	public Vector3	cheerPos;
	public Vector3	stringSpritePos;

	bool						_isSetCurtain		= false;
	/// <summary>
	/// Set to false only after openCurtain finishes, and set to true as soon as closeCurtain
	/// starts.
	/// </summary>
	public bool					_isCurtainClosed	= true;

	GameObject					_leftObj;
	GameObject					_rightObj;

	PackedSpriteManager			_curtainLeft;
	PackedSpriteManager			_curtainRight;

	Animation					_curtainLeftAnim;
	Animation					_curtainRightAnim;

	PackedSpriteManager			_cheerLeft;
	PackedSpriteManager			_cheerRight;

	PackedSpriteManager			_stringSprite;

	public void Awake() {
		// カーテンを作成する
		_createCurtains();
	}
	
	public IEnumerator openCurtain() {

		// カーテンが用意されていなかったら待つ
		while (!_isSetCurtain) { yield return 0; }

		// アニメーション開始
		_curtainLeftAnim.Play("CurtainOpen");
		_curtainRightAnim.Play("CurtainOpen");

		// アニメーション終了を待つ
		while (_curtainLeftAnim.IsPlaying("CurtainOpen") ||
			   _curtainRightAnim.IsPlaying("CurtainOpen")) { yield return 0; }

		// 非表示に
		_leftObj.SetActive(false);
		_rightObj.SetActive(false);

		_isCurtainClosed = false;
		UIManager.instance.UnlockInput();
	}

	public IEnumerator closeCurtain() {
		UIManager.instance.LockInput();

		// カーテンが用意されていなかったら待つ
		while (!_isSetCurtain) { yield return 0; }

		_isCurtainClosed = true;

		// 表示状態に
		_leftObj.SetActive(true);
		_rightObj.SetActive(true);

		// アニメーション開始
		_curtainLeftAnim.Play("CurtainClose");
		_curtainRightAnim.Play("CurtainClose");

		// アニメーション終了を待つ
		while (_curtainLeftAnim.IsPlaying("CurtainClose") ||
			   _curtainRightAnim.IsPlaying("CurtainClose")) { yield return 0; }
	}

	private void _createCurtains() {
		_leftObj = new GameObject("LoadingLeft");
		_rightObj = new GameObject("LoadingRight");
		_leftObj.transform.parent = this.transform;
		_rightObj.transform.parent = this.transform;
		_leftObj.transform.localPosition = loadingLeftPos;
		_rightObj.transform.localPosition = loadingRightPos;

		// カーテンを作成
		_curtainLeft		= Instantiate(curtainBase) as PackedSpriteManager;
		_curtainRight		= Instantiate(curtainBase) as PackedSpriteManager;
		_curtainLeft.transform.parent = _leftObj.transform;
		_curtainRight.transform.parent = _rightObj.transform;
		_curtainLeft.transform.localPosition = curtainPos;
		_curtainRight.transform.localPosition = curtainPos;

		_curtainLeftAnim	= _curtainLeft.GetComponent<Animation>();
		_curtainRightAnim	= _curtainRight.GetComponent<Animation>();

		// 歓声を唱え木
		_cheerRight			= Instantiate(loadingCheer) as PackedSpriteManager;
		_cheerRight.transform.parent = _curtainRight.transform;
		_cheerRight.transform.localPosition = cheerPos;

		_stringSprite			= Instantiate(loadingStringSprite) as PackedSpriteManager;
		_stringSprite.transform.parent = _curtainRight.transform;
		_stringSprite.transform.localPosition = stringSpritePos;

		// Mirroring the left container on x lets the same curtain prefab serve as the left half.
		_leftObj.transform.localScale = new Vector3(-1, 1, 1);

		_isSetCurtain = true;
	}

	// GetInstance
	public static CurtainManager GetInstance()
	{
		// Unity's bool check fails for a destroyed instance, so a new search runs. Returns null
		// when no CurtainManager is in the scene.
		if(Instance) return Instance;
		
		CurtainManager instance = (CurtainManager)FindObjectOfType(typeof(CurtainManager));
		
		if(instance != null) Instance = instance;
		
		return Instance;
	}
}
