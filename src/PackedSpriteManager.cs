/*
 * Extends PackedSprite with helpers that show a chosen animation entry without letting it run:
 * SetAnim plays the pair and pauses it at once. It remembers the last pair it set and skips
 * repeated requests. PlayAnims steps through a list of ids on a coroutine, holding each for a
 * caller-given time. It also wraps color alpha and texture-plus-size changes.
 */
using UnityEngine;
using System.Collections;

public class PackedSpriteManager : PackedSprite
{
	/// <summary>
	/// Last pair passed to SetAnim; "-NONAME-" and -1 mean the key was not set. Each overload
	/// records its own key and resets the other.
	/// </summary>
	private string _currAnimName = "-NONAME-";
	private int _currAnimNameId = -1;
	private int _currAnimId = -1;

	public void SetAnim(int inAnimNameId, int inAnimId)
	{
		// Skips only when the last call used the id overload with the same pair, because the name
		// overload sets the stored id to -1.
		if(_currAnimNameId == inAnimNameId && _currAnimId == inAnimId) return;

		PlayAnim(inAnimNameId, inAnimId);
		PauseAnim(); // animation 再生開始から、アニメを止める方法
		// ---> 次の状態データから、止るフレームの状態へ突然切り替わる....
		_currAnimNameId = inAnimNameId;
		// Resetting the name key means a later name-based call with any name is not skipped by
		// mistake.
		_currAnimName = "-NONAME-";
		_currAnimId = inAnimId;
	}

	public void SetAnim(string inAnimName, int inAnimId)
	{
		// Keyed by name; each overload forgets the other's key, so changing between the two
		// overloads always plays the pair asked for.
		if(_currAnimName == inAnimName && _currAnimId == inAnimId) return;

		PlayAnim(inAnimName, inAnimId);
		PauseAnim();
		_currAnimName = inAnimName;
		_currAnimNameId = -1;
		_currAnimId = inAnimId;
	}

	// +---------------------------------------------+
	// | 複数アニメーション反映し、指定した時間間隔で実行
	// |PARAMS
	// |	AnimationId[] animIds,
	// |	float[] animTimes : アニメ後の時間計算はコード制御 (アニメ自体のタイム計算と不嚙み合い防ぎ）
	// +---------------------------------------------+
	public void PlayAnims(string inAnimName, int[] inAnimIds, float[] inAnimTimes)
	{
		// Each call starts an independent coroutine; earlier sequences keep running alongside it.
		StartCoroutine(_playAnims(inAnimName, inAnimIds, inAnimTimes));
	}

	IEnumerator _playAnims(string inAnimName, int[] inAnimIds, float[] inAnimTimes)
	{
		// Step count follows the times array and stops early when the ids run out. Example: 3 ids
		// with 5 times plays 3 steps, and the wait after the last step still runs.
		for(int i=0; i<inAnimTimes.Length; ++i)
		{
			if(i+1 > inAnimIds.Length) yield break;
			SetAnim(inAnimName, inAnimIds[i]);
			yield return new WaitForSeconds(inAnimTimes[i]);
		}
	}

	public void PlayAnims(int inAnimNameId, int[] inAnimIds, float[] inAnimTimes)
	{
		StartCoroutine(_playAnims(inAnimNameId, inAnimIds, inAnimTimes));
	}

	/// <summary>
	/// Same stepping as the name version, but through the id-keyed SetAnim.
	/// </summary>
	IEnumerator _playAnims(int inAnimNameId, int[] inAnimIds, float[] inAnimTimes)
	{
		for(int i=0; i<inAnimTimes.Length; ++i)
		{
			if(i+1 > inAnimIds.Length) yield break;
			SetAnim(inAnimNameId, inAnimIds[i]);
			yield return new WaitForSeconds(inAnimTimes[i]);
		}
	}

	public void SetAlpha(float inAlpha)
	{
		// Changes only the alpha and routes the color through SetColor rather than writing the
		// field directly.
		Color c = this.color;
		c.a = inAlpha;
		SetColor(c);
	}
	
	// UpackSpecialTexture
	public void SetTexture(Texture2D tex, float width, float height)
	{
		// The texture is set first and the size after it.
		SetTexture(tex);
		SetSize(width, height);
	}
}
