using UnityEngine;
using System.Collections;

/// <summary>
/// Shared UI tweens. Each method returns a coroutine that the caller starts with its own
/// StartCoroutine, so nothing here needs a scene object: a tween runs as long as its caller does,
/// advances by game time every frame, and ends exactly on the target value. A time of 0 sets the
/// end value at once.
/// </summary>
public class AnimeManager
{
	private static AnimeManager Instance;

	// GetInstance
	public static AnimeManager GetInstance()
	{
		if(Instance == null) Instance = new AnimeManager();

		return Instance;
	}

	#region 移動
	/// <summary>
	/// Moves localPosition by inDelta. Each frame adds only the part not yet added, so several
	/// moves on one transform add up, and passing -inDelta later undoes this one.
	/// </summary>
	public IEnumerator DiffMove(Transform inTrans, float inTime, Vector3 inDelta)
	{
		Vector3 moved = Vector3.zero;
		return _play(inTime, delegate(float rate) {
			if(inTrans == null) return;
			Vector3 next = (rate < 1f) ? inDelta * rate : inDelta;
			inTrans.localPosition += next - moved;
			moved = next;
		});
	}

	public IEnumerator SimpleMove(Transform inTrans, float inTime, Vector3 inFrom, Vector3 inTo)
	{
		return _play(inTime, delegate(float rate) {
			inTrans.localPosition = (rate < 1f) ? Vector3.Lerp(inFrom, inTo, rate) : inTo;
		});
	}
	#endregion

	#region フェード
	// Covers PackedSpriteManager and UIButton too.
	public IEnumerator FadeIn(SpriteRoot inSprite, float inTime)
	{
		return _fade(new SpriteRoot[] { inSprite }, new SpriteText[0], inTime, 0f, 1f);
	}

	public IEnumerator FadeOut(SpriteRoot inSprite, float inTime)
	{
		return _fade(new SpriteRoot[] { inSprite }, new SpriteText[0], inTime, 1f, 0f);
	}

	public IEnumerator FadeIn(SpriteText inText, float inTime)
	{
		return _fade(new SpriteRoot[0], new SpriteText[] { inText }, inTime, 0f, 1f);
	}

	public IEnumerator FadeOut(SpriteText inText, float inTime)
	{
		return _fade(new SpriteRoot[0], new SpriteText[] { inText }, inTime, 1f, 0f);
	}

	/// <summary>
	/// Fades every active sprite and text on the object and under it, found when the fade starts.
	/// </summary>
	public IEnumerator FadeIn(GameObject inObject, float inTime)
	{
		return _fade(_getAll<SpriteRoot>(inObject), _getAll<SpriteText>(inObject), inTime, 0f, 1f);
	}

	public IEnumerator FadeOut(GameObject inObject, float inTime)
	{
		return _fade(_getAll<SpriteRoot>(inObject), _getAll<SpriteText>(inObject), inTime, 1f, 0f);
	}
	#endregion

	#region 拡大・サイズ・色
	public IEnumerator ScaleChange(GameObject inObject, float inTime, Vector3 inFrom, Vector3 inTo)
	{
		return ScaleChange(new GameObject[] { inObject }, inTime, inFrom, inTo);
	}

	public IEnumerator ScaleChange(GameObject[] inObjects, float inTime, Vector3 inFrom, Vector3 inTo)
	{
		return _play(inTime, delegate(float rate) {
			Vector3 scale = (rate < 1f) ? Vector3.Lerp(inFrom, inTo, rate) : inTo;
			foreach(GameObject go in inObjects) {
				if(go != null) go.transform.localScale = scale;
			}
		});
	}

	public IEnumerator SizeChange(SpriteRoot inSprite, float inTime, Vector2 inFrom, Vector2 inTo)
	{
		return _play(inTime, delegate(float rate) {
			Vector2 size = (rate < 1f) ? inFrom + (inTo - inFrom) * rate : inTo;
			inSprite.SetSize(size.x, size.y);
		});
	}

	public IEnumerator ColorChange(SpriteRoot inSprite, float inTime, Color inFrom, Color inTo)
	{
		return _play(inTime, delegate(float rate) {
			inSprite.SetColor((rate < 1f) ? Color.Lerp(inFrom, inTo, rate) : inTo);
		});
	}
	#endregion

	#region 非Public メソッド
	/// <summary>
	/// Calls inStep with the progress 0..1: 0 at once, then once a frame, and exactly 1 on the last
	/// frame. DiffMove, ScaleChange and the fades' sprites skip objects destroyed meanwhile (a
	/// popup or a scene can go while its tween runs).
	/// </summary>
	private IEnumerator _play(float inTime, TweenValueDelegate inStep)
	{
		float elapsed = 0f;
		// The small margin keeps float sums such as 3 x (1/30) from costing one more frame.
		while(elapsed < inTime - 0.0001f) {
			inStep(elapsed / inTime);
			yield return null;
			elapsed += Time.deltaTime;
		}
		inStep(1f);
	}

	// Only the alpha changes; each colour keeps its RGB.
	private IEnumerator _fade(SpriteRoot[] inSprites, SpriteText[] inTexts, float inTime, float inFrom, float inTo)
	{
		return _play(inTime, delegate(float rate) {
			float alpha = (rate < 1f) ? inFrom + (inTo - inFrom) * rate : inTo;
			foreach(SpriteRoot sprite in inSprites) {
				if(sprite == null) continue;
				Color c = sprite.color;
				c.a = alpha;
				sprite.SetColor(c);
			}
			foreach(SpriteText text in inTexts) {
				Color c = text.color;
				c.a = alpha;
				text.SetColor(c);
			}
		});
	}

	private T[] _getAll<T>(GameObject inObject) where T : Component
	{
		if(inObject == null) return new T[0];

		Component[] coms = inObject.GetComponentsInChildren(typeof(T));
		T[] all = new T[coms.Length];
		for(int i = 0; i < coms.Length; i++) all[i] = coms[i] as T;
		return all;
	}
	#endregion
}
