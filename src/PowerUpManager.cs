/*
 * Controls the power-up scene. When the loaded level is "PowerUp", Start locks input, plays the
 * loop BGM and waits for GameManager loading to finish before hooking up the back button and
 * unlocking input. Pressing back locks input again, disables the button and changes to the
 * "GameMap" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerUpManager : MonoBehaviour {
	 public UIButton BtnBack_;
	    			   static string SCENENAME_THIS	= "PowerUp";
	    			   static string SCENENAME_BACK	= "GameMap";
	 
	 public SpriteText PreText_GP_;
	 	public GameObject Parent_;	 	
	
	public void	Start ()
	{
		if (Application.loadedLevelName == SCENENAME_THIS) {
			UIManager.instance.LockInput();
			SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.CATCH_LOOP, true);
					
			StartCoroutine(_play());
		}	
	}
	
	IEnumerator _play()
	{
		yield return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());

		BtnBack_.SetValueChangedDelegate(delegate { _pushBtnBack(); });
		
		UIManager.instance.UnlockInput();
	}
	
	protected void	_pushBtnBack ()
	{
		UIManager.instance.LockInput();
		_changeTopScene();
	}
		
	private void	_changeTopScene ()
	{
		BtnBack_.controlIsEnabled = false;		
		StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(SCENENAME_BACK));
	}
	
}
