/*
 * Runs the exchange scene: on start it saves user data, locks input and plays the title music,
 * then a coroutine waits for loading, opens the curtain, wires the back button and unlocks input;
 * pressing back locks input again and loads the map scene.
 */
using UnityEngine;
using System;

[Serializable]
public class Exchange : MonoBehaviour
{
	[System.NonSerialized]
	static string SCENENAME_THIS = "Exchange";
	[System.NonSerialized]
	static string SCENENAME_BACK = "GameMap";

	public UIButton BtnBack;
	public GameObject Parent_;

	public virtual void Start()
	{
		// Nothing happens unless the loaded scene is this one.
		if(Application.loadedLevelName == SCENENAME_THIS){
			UserData.Save();

			UIManager.instance.LockInput();
			SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.Title, true);
			StartCoroutine(_play(true));
		}
	}
	
	System.Collections.IEnumerator _play(bool isOpenCurtain){
	
		// Keeps waiting until the game manager reports loading finished.
		while(!GameManager.GetInstance().isFinishLoading()){yield return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());} 
	
		if(isOpenCurtain){
			yield return StartCoroutine(CurtainManager.GetInstance().openCurtain());
		}

		_createBtns();
		BtnBack.SetValueChangedDelegate(obj => _pushBtnBack());

		// Input stays locked from Start until the curtain is open and the button is wired.
		UIManager.instance.UnlockInput();

		yield return 0;
	}

	public virtual void _createBtns(){
		BtnBack.SetValueChangedDelegate(obj => _pushBtnBack());
	}

	public virtual void _pushBtnBack(){
		UIManager.instance.LockInput();
		BtnBack.controlIsEnabled = false;
		StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(SCENENAME_BACK));
	}

	public virtual void Main()
	{

	}
}
