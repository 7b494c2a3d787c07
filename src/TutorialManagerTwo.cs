/*
 * Shows a tutorial image loaded from Resources/Tutorial by name in a sprite under a shared parent
 * object, and wires the OK button to hide and destroy it. IsLoop stays true from drawTutorial
 * until OK is pressed, so a caller can wait on it. GetInstance lazily finds and caches the one
 * instance in the scene.
 */
using UnityEngine;

/// <summary>
/// チュートリアルの画像を、共通の描画で表示させるもの
/// </summary>
public class TutorialManagerTwo : MonoBehaviour {
	
	private static TutorialManagerTwo Instance;
	
	public Texture2D _tutorialTex;
	
	public PackedSpriteManager tutorialPrefab;

	public UIButton BtnOk;

	public GameObject turorialManager;		// 画像を管理する親オブジェクト
	public bool IsLoop = true;				// チュートリアル中はTitleが見えなくなるのでそれを防ぐためのフラグ

	private PackedSpriteManager _tutorialSprite;	// The shown image; the OK button destroys it.

	public TutorialManagerTwo()
	{
	}
	
	public void drawTutorial(string inImageName)
	{
		IsLoop = true;
		// Resources.Load reads this path relative to a Resources folder.
		string fileName = string.Format("Tutorial/{0}", inImageName);
		PackedSpriteManager sp = (PackedSpriteManager)Instantiate(tutorialPrefab);
		_tutorialSprite = sp;
		
		// If the texture is missing, only a warning is logged and the sprite keeps the prefab's
		// texture.
		_tutorialTex  = (Texture2D)Resources.Load(fileName, typeof(Texture2D));
		sp.transform.localScale	= new Vector2(1f,1f);
		if(_tutorialTex != null)
		{
			sp.SetTexture(_tutorialTex);
		}
		else
		{
			// 該当画像が無かったら、適当な文字列でリリース
			LHDebug.LogWarning("imgTutorial base not found...");
		}

		// []PopUpManagerのようにする
		turorialManager.gameObject.transform.localPosition = new Vector3(0, 0, -300);
		// The sprite shares the OK button's layer so the same camera renders both.
		sp.transform.parent = turorialManager.transform;

		// []画像で考えると Width-168 Height-182
		sp.gameObject.transform.localPosition = new Vector3( 79, -59, -10);

		// []layer変更(GameObject.FindWithTag("UICamera").layer)と同一の値にしておく
		sp.gameObject.layer = BtnOk.gameObject.layer;

		// []Ok ボタンを有効化する処理だが引数はとりあえず使用しないのでおいておく
		BtnOk.SetValueChangedDelegate(_pushBtnOk);


	}

	void _pushBtnOk(IUIObject obj)
	{
		// []OKボタンを押した時の処理を書いておく
		turorialManager.transform.localPosition = new Vector3(0, 0, -1000);
		Destroy(_tutorialSprite.gameObject);

		// []ループを外す
		IsLoop = false;

	}
	
	public static TutorialManagerTwo GetInstance()
	{
		// Returns the cached instance, or searches the scene; the result is null if no instance
		// exists.
		if(Instance)
		{
			return Instance;
		}
		TutorialManagerTwo tutorialManagerTwo = (TutorialManagerTwo) FindObjectOfType(typeof(TutorialManagerTwo));
		if(tutorialManagerTwo != null)
		{
			Instance = tutorialManagerTwo;
		}
		
		return Instance;
	}
	
	
}
