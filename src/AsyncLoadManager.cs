/*
 * Loads Unity scenes additively in the background and tracks each one by scene name.
 * AsyncLoadManager keeps a table from scene name to an AsyncLoadData component added to a child
 * "AsyncLoader" object, and that component runs the load and moves from WAITING to LOADING to
 * COMPLETED. Callers start AsyncLoadScene and then WaitForFinishLoading. WaitForFinishLoading
 * waits for completion and for a root object named after the scene, then reparents it under
 * SceneManager.curr_object, registers it and renames it with a leading underscore. InitLoadScene
 * resets a tracked entry to WAITING so that it can load again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AsyncLoadData : MonoBehaviour
{
	/// <summary>
	/// Handle that Unity returns for the running additive load; the coroutine yields on it until
	/// the scene has loaded.
	/// </summary>
	private AsyncOperation _async		= null;

	public ASYNC_STAGE _status			= ASYNC_STAGE.WAITING;
	//ロードが終了しているか

	public string sceneName;
	//ロードするシーン名

    public enum ASYNC_STAGE {
        WAITING,
        LOADING,
        COMPLETED
    };

	public bool isFinished(){
		return _status == ASYNC_STAGE.COMPLETED;
	}

	public void init(string scene_name){
		_async = null;
		_status = ASYNC_STAGE.WAITING;
		sceneName = scene_name;
	}

    public IEnumerator load() {
		// A call made during loading or after completion does nothing, so each entry loads at most
		// once until init sets it back to WAITING.
		if(_status != ASYNC_STAGE.WAITING) yield break;

		_status = ASYNC_STAGE.LOADING;
		_async = Application.LoadLevelAdditiveAsync(sceneName);
        yield return _async;

		_status = ASYNC_STAGE.COMPLETED;
    }
}

/// <summary>
/// 非同期シーンのロードを管理する
/// </summary>
public class AsyncLoadManager : MonoBehaviour
{
	private Hashtable _asyncDatas;
	private GameObject _asyncLoader;

	public void Initialize()
	{
		_asyncDatas = new Hashtable ();
		_asyncLoader = new GameObject ("AsyncLoader");
		_asyncLoader.transform.parent = transform;
	}

	public IEnumerator AsyncLoadScene(string scene_name){
		while (_asyncDatas == null) {
			Initialize();
		}

		// A name that is already in the table returns at once, even if that load is still running;
		// WaitForFinishLoading is what waits for it.
		if (_asyncDatas.ContainsKey (scene_name)) yield break;

		AsyncLoadData asyncData = _asyncLoader.AddComponent<AsyncLoadData>();
		asyncData.init(scene_name);

		_asyncDatas.Add (scene_name, asyncData);

		yield return StartCoroutine(asyncData.load());
	}

	public IEnumerator WaitForFinishLoading(string scene_name) {
		if(!_asyncDatas.ContainsKey(scene_name)) {
			Debug.LogWarning(string.Format("-- Scene is not loaded:{0} --", scene_name));
			yield break;
		}

		while(!(_asyncDatas[scene_name] as AsyncLoadData).isFinished()) {
			yield return 0;
		}

		// The loaded scene is found by a root object that has the scene's name. After the rename
		// below, Find with that name no longer matches the object.
		while(GameObject.Find(scene_name) == null) {
			yield return 0;
		}

		GameObject go = GameObject.Find(scene_name);
		go.transform.parent = SceneManager.curr_object.transform;
		SceneManager.RegistSubObject(go.name, go);
		go.name = string.Format("_{0}", go.name);
	}

	public void InitLoadScene(string scene_name){
		if(!_asyncDatas.ContainsKey(scene_name)) {
			Debug.LogWarning(string.Format("-- Scene is not loaded:{0} --", scene_name));
			return;
		}
		(_asyncDatas[scene_name] as AsyncLoadData).init(scene_name);
	}

	static AsyncLoadManager Instance;

	public static AsyncLoadManager GetInstance()
	{
		if (Instance)
			return Instance;

		AsyncLoadManager com = (AsyncLoadManager)FindObjectOfType(typeof(AsyncLoadManager));
		if (com != null) Instance = com;

		return Instance;
    }
}
