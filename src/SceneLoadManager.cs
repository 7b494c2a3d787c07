/*
 * Runs a scene change as a chain of coroutines: record the target in SceneManager, lock UI input,
 * fade out, load the main scene asynchronously, load all sub-scenes, then fade in and unlock
 * input. _loadStatus stays off WAITING from the start of the fade-out until the sub-scenes finish,
 * and while it is off, new ChangeScene requests are dropped. Callers can yield on
 * WaitForFinishLoading, which polls that status each frame. GetInstance finds and caches the
 * scene's single instance.
 */
using UnityEngine;
using System.Collections;

public class SceneLoadManager : MonoBehaviour
{
	/// <summary>
	/// Supplies fadeOut before loading and fadeIn after.
	/// </summary>
	public LoadingEffectManager loadingEffect;
	
	private static SceneLoadManager Instance;
	/// <summary>
	/// LOADING_START covers the fade-out and the main scene load; LOADING_SCENE covers the
	/// sub-scene loads.
	/// </summary>
	private enum SCENE_STAGE {
		INITIALIZE,
		WAITING,

		LOADING_START,
		LOADING_SCENE,
	}
	private SCENE_STAGE _loadStatus = SCENE_STAGE.WAITING;
	
	private AsyncLoadManager _asyncLoadManager;
	
	public void Awake()
	{
		_asyncLoadManager = AsyncLoadManager.GetInstance();
	}
	
	/// <summary>
	/// Turns false as soon as sub-scenes finish, while the fade-in may still be running.
	/// </summary>
	public bool IsLoading() { return _loadStatus != SCENE_STAGE.WAITING;}

	#region WaitForFinish
	/// <summary>
	/// Ends on the first check when no load is running; otherwise it yields one frame per poll.
	/// </summary>
	public IEnumerator WaitForFinishLoading()
	{
		while(true)
		{
			if(_loadStatus == SCENE_STAGE.WAITING)
				break;
			yield return 0;
		}
	}
	#endregion
	
	#region ChangeScene
	public IEnumerator ChangeScene(string next_scene)
	{
		// The default fade board color is black.
		yield return StartCoroutine(ChangeScene(next_scene, Color.black));
	}
	
	public IEnumerator ChangeScene(string next_scene, Color boardColor)
	{
		yield return StartCoroutine(ChangeScene(next_scene, boardColor, null));
	}

	/// <summary>
	/// Records the target scene and its sub-scenes in SceneManager before the fade begins; a
	/// request made while another load is running is dropped without touching them.
	/// </summary>
	public IEnumerator ChangeScene(string next_scene, Color boardColor, string[] sub_names)
	{
		if(_loadStatus != SCENE_STAGE.WAITING)
			yield break;
		// Shifts the current scene to previous and clears registered sub-objects before any
		// loading starts.
		SceneManager.ChangeScene(next_scene, sub_names);
		yield return StartCoroutine(ChangeScene(boardColor));
	}
	
	public IEnumerator ChangeScene(Color boardColor)
	{
		// Aborts when no target scene has been recorded in SceneManager.
		if(_loadStatus != SCENE_STAGE.WAITING || SceneManager.curr_scene == null)
			yield break;
		UIManager.instance.LockInput();
		_loadStatus = SCENE_STAGE.LOADING_START;

		// Resets the async loader before this load's sub-scenes are requested.
		_asyncLoadManager.Initialize();
		// cross fade wait
		yield return StartCoroutine(loadingEffect.fadeOut(boardColor));
		// Started without a yield, so this coroutine ends after the fade-out while loading
		// continues; callers use WaitForFinishLoading to wait for the rest.
		StartCoroutine(_loadMainScene());
	}
	
	IEnumerator _loadMainScene()
	{
		AsyncOperation async = Application.LoadLevelAsync(SceneManager.curr_scene);
		yield return async;
		UIManager.instance.LockInput();
		_loadStatus = SCENE_STAGE.LOADING_SCENE;
		StartCoroutine(_loadSubScenes());
	}
	
	IEnumerator _loadSubScenes()
	{
		if(SceneManager.curr_subs != null)
		{
			for(int i=0; i<SceneManager.curr_subs.Length; i++)
			{
				// All sub-scene loads are started first, so they run at the same time; the next
				// loop only waits on each in turn.
				StartCoroutine(_asyncLoadManager.AsyncLoadScene(SceneManager.curr_subs[i]));
			}
			
			for(int i=0; i<SceneManager.curr_subs.Length; i++)
			{
				yield return StartCoroutine(_asyncLoadManager.WaitForFinishLoading(SceneManager.curr_subs[i]));
			}
		}
		// Status returns to WAITING before the fade-in, so a new ChangeScene can begin while
		// fading in.
		_loadStatus = SCENE_STAGE.WAITING;
		StartCoroutine(_finishChangeScene());
	}

	IEnumerator _finishChangeScene()
	{
		yield return StartCoroutine(loadingEffect.fadeIn());
		UIManager.instance.UnlockInput();
	}
	#endregion
	

	
	public static SceneLoadManager GetInstance() 
	{
		// Uses Unity's object truth test, so a destroyed cached instance triggers a fresh search;
		// returns null when none exists.
		if (Instance)
		{
			return Instance;
		}
		
		SceneLoadManager instance = (SceneLoadManager)FindObjectOfType(typeof(SceneLoadManager));
		if (instance != null)
		{
			Instance = instance;
		}
		
		return Instance;
	}
}
