/*
 * Shows one tutorial page picked by number. It loads the page texture from Resources, places a new
 * copy of the prefab under NewturorialManager and sets up a bobbing hand pointer. Each call adds
 * another image, and none are removed here.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 新しく実装されるステージで必要なチュートリアルを管理するクラス
/// </summary>
[System.Serializable]
public class NewTutorialManager : MonoBehaviour
{
	//----------------------------------------------
	// public 変数(GameObj)
	//----------------------------------------------
	/// <summary>
	/// チュートリアルの書かれたテクスチャー
	/// </summary>
	public Texture2D _tutorialText;

	/// <summary>
	/// チュートリアルが書かれているPrefab
	/// </summary>
	public PackedSpriteManager tutorialPrefab;

	/// <summary>
	/// 今あるオブジェクトのどのあたりにおくか
	/// </summary>
	public GameObject NewturorialManager;

	/// <summary>
	/// チュートリアルの案内をする手のアイコン
	/// </summary>
	public PackedSpriteManager Hand;

	//----------------------------------------------
	// public 関数
	//----------------------------------------------
	/// <summary>
	/// 新しいチュートリアルを作るとき
	/// </summary>
	/// <param name="status">Status.</param>
	public virtual void drawNewTutorial(int status)
	{
		// The number goes after a fixed 0 with no padding: 3 gives tutorial03, and 12 gives
		// tutorial012.
		string texturePass = "NewTutorial/tutorial0"+status;
		_tutorialText = (Texture2D)Resources.Load( texturePass, typeof(Texture2D) );

		PackedSpriteManager tutorialImage = (PackedSpriteManager)Instantiate( tutorialPrefab );
		tutorialImage.SetTexture(_tutorialText);
		tutorialImage.transform.parent = NewturorialManager.transform;
		tutorialImage.gameObject.transform.localPosition = new Vector3( 60, -32, -10 );
		tutorialImage.transform.Rotate(0.5f,0,0);

		// Only page 1 puts the hand at x 400; every other number uses x 230.
		if (status == 1)
		{
			Hand.gameObject.transform.localPosition = new Vector3( 400, -505, -101 );
		}
		else{
			// iTween then moves the hand back and forth between this y of -505 and -485, taking
			// 0.5 seconds each way.
			Hand.gameObject.transform.localPosition = new Vector3( 230, -505, -101 );
		}

		//----------------------------------------------
		//	なぜだか知らんけどY座標が自動でズレる不具合がおきてまうので生やしとく
		iTween.MoveTo(Hand.gameObject,new Hashtable { {"y",-485},{"time",0.5f},{"loopType","pingPong"},{"EaseType","linear"},{"delay",0}});

	}
}
