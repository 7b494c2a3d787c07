using UnityEngine;
using System.Collections;

/// <summary>
/// The start. Sits on the boot object with the shared managers, which it keeps across scene loads:
/// reads every master table, loads the saved player or registers a new one, creates the network
/// managers, then changes to the title. It also owns the full-screen background board.
/// </summary>
public class GameManager : MonoBehaviour
{
	public PackedSpriteManager backGround;
	public NwManager nwManager;
	public string firstSceneName = "TopTwo";

	private static GameManager Instance;
	private bool _isFinishLoading = false;

	public static GameManager GetInstance()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		DataBase.ResetDataBase();
		DataBase.ResetSaveDatas();
		gameObject.AddComponent<LoadLocalMasterManager>().Load();

		// A missing or broken save starts a new player.
		if(!new UserData().Load())
		{
			UserData.Init();
			// A new player starts with the first unit in display order, the one the exchange
			// never offers.
			UserData.partyIndexes = new int[] { UserData.GetOrderUnit(Param.UnitId)[0] };
			UserData.Register();
		}
		NwManager.CreateInstance(nwManager);
		FlurryManager.Initialize();
		// From here network failures are shown to the player (NwBase's error popups).
		PopupManager.GetInstance().isShowError = true;

		_isFinishLoading = true;
		yield return StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(firstSceneName));
	}

	/// <summary>
	/// True once the boot is done and no scene or sub-scene is loading.
	/// </summary>
	public bool isFinishLoading()
	{
		return _isFinishLoading && !SceneLoadManager.GetInstance().IsLoading();
	}

	public IEnumerator WaitingForFinishLoading()
	{
		while(!isFinishLoading())
		{
			yield return 0;
		}
	}
}
