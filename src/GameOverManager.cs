/*
 * Plays the game-over sequence as a coroutine, then waits for one press of the next button to hand
 * control back to the TDManager. Start waits for GameManager to finish loading, starts the
 * game-over BGM and fades blackBoard from clear to grayColor. It then plays telopAnim and
 * charaAnim, fades in frame, waits for charaAnim to stop, fades in grave and hand, hooks btnNext
 * and unlocks input. SetParent must be called before the press, or the press does nothing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameOverManager : MonoBehaviour
{
	/// <summary>
	/// Filled only after GameManager finishes loading, so no fade can run before that wait.
	/// </summary>
	private AnimeManager _anim;

	//------------------------------------------------------------
	// 組み込み / Scene内配置
	//------------------------------------------------------------

	public PackedSpriteManager blackBoard;
	public Animation telopAnim;
	public Animation charaAnim;

	public PackedSpriteManager frame;
	public PackedSpriteManager grave;
	public PackedSpriteManager hand;
	public UIButton btnNext;

	//------------------------------------------------------------
	// 組み込み / Inspector設定値
	//------------------------------------------------------------
	public Color grayColor;
	public float fadeInTime;

	private TDManager _tdManager;
	private bool _isPushed;

	//------------------------------------------------------------
	// 初期化
	//------------------------------------------------------------
	public virtual IEnumerator Start()
	{
		//------------------------------------------------------------
		// GameManagerの初期化を待たないとマネージャーを取れない
		//------------------------------------------------------------
		yield return StartCoroutine( GameManager.GetInstance().WaitingForFinishLoading() );

		//------------------------------------------------------------
		// 初期化
		//------------------------------------------------------------
		_anim = AnimeManager.GetInstance();
		
		//------------------------------------------------------------
		// BGM開始
		//------------------------------------------------------------
		SoundManager.GetInstance().playBgm( SoundManager.BGM_ID.GAMEOVER, false );
		
		//------------------------------------------------------------
		// 黒背景をGrayに
		//------------------------------------------------------------
		yield return StartCoroutine( _anim.ColorChange( blackBoard, fadeInTime, Color.clear, grayColor ) );

		// 物語をスタート
		telopAnim.Play();
		// Both animations start in the same frame, but only charaAnim's end is waited for;
		// telopAnim may still be running when the later fades begin.
		charaAnim.Play();

		//------------------------------------------------------------
		// フレームをフェードイン
		//------------------------------------------------------------
		StartCoroutine(_anim.FadeIn(frame, fadeInTime));

		// 女のアニメが終わるのをまつ
		while( charaAnim.isPlaying ) yield return null;

		// These fades are started without a yield, so they run alongside each other while Start
		// goes on to enable the button.
		StartCoroutine(_anim.FadeIn(grave, fadeInTime));
		StartCoroutine(_anim.FadeIn(hand, fadeInTime));
		
		btnNext.SetValueChangedDelegate( obj => _pushBtnNext() );

		// ボタン有効化
		UIManager.instance.UnlockInput();
	}

	//------------------------------------------------------------
	// 親TDManagerの設定
	//------------------------------------------------------------
	public virtual void SetParent( TDManager inTDManager )
	{
		_tdManager = inTDManager;
	}
	
	//------------------------------------------------------------
	// Sprite 組み込みボタン
	//------------------------------------------------------------
	
	/**
	 *	@brief	次へ進むボタン
	 */
	private void _pushBtnNext()
	{
		// Keeps repeated presses from starting goCurrStage more than once; nothing shown here ever
		// clears the flag.
		if( _isPushed ) return;
		_isPushed = true;

		// TDManagerに戻って進めてもらおう
		_returnTDManager();
	}

	//------------------------------------------------------------
	/// メインに戻る
	private void _returnTDManager()
	{
		// With no parent set, the press does nothing, yet _isPushed stays true, so later presses
		// are ignored too.
		if( _tdManager != null ) StartCoroutine(_tdManager.goCurrStage());
	}

}
