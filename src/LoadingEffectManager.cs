using UnityEngine;
using System.Collections;

/// <summary>
/// The cover of a scene change. SceneLoadManager runs fadeOut before the level load, which brings
/// a full-screen board of the given colour up over fadeTime, and fadeIn once every sub-scene is
/// loaded, which takes it away again. The board is built in Awake as a child of this object, and
/// the object is kept across scene loads so the board survives the load it covers.
/// </summary>
public class LoadingEffectManager : MonoBehaviour
{
	public float fadeTime = 0.3f;
	// The middle of the 960x640 window, whose origin is its upper left corner.
	public Vector3 boardPos = new Vector3(480f, -320f, 0f);

	PackedSpriteManager _board;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_createBoard();
	}

	// ボードを表示する
	public IEnumerator fadeOut(Color boardColor)
	{
		_board.gameObject.SetActive(true);

		// The board keeps the colour's RGB and only its alpha rises, up to the colour's own alpha.
		Color startColor = boardColor;
		startColor.a = 0f;
		yield return StartCoroutine(AnimeManager.GetInstance().ColorChange(_board, fadeTime, startColor, boardColor));
	}

	// ボードを消す
	public IEnumerator fadeIn()
	{
		Color endColor = _board.color;
		endColor.a = 0f;
		yield return StartCoroutine(AnimeManager.GetInstance().ColorChange(_board, fadeTime, _board.color, endColor));

		// Hidden once clear, so it holds no space on the screen between loads.
		_board.gameObject.SetActive(false);
	}

	private void _createBoard()
	{
		GameObject go = new GameObject("LoadingBoard");
		go.transform.parent = this.transform;
		go.transform.localPosition = boardPos;

		_board = go.AddComponent<PackedSpriteManager>();
		_board.SetSize(Config.WINDOW_SIZE_WIDTH, Config.WINDOW_SIZE_HEIGHT);
		_board.SetColor(Color.clear);

		go.SetActive(false);
	}
}
