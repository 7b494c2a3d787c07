using UnityEngine;
using System.Collections;

/// <summary>
/// The start. Sits on the boot object with the shared managers, which it keeps across scene loads:
/// reads every master table, loads the saved player or registers a new one, registers for push
/// notices, creates the network managers, then changes to the title. It also owns the full-screen
/// background board.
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
		// Push notices: the phone hands its device token once registered.
		NotificationServices.RegisterForRemoteNotificationTypes(RemoteNotificationType.Alert | RemoteNotificationType.Badge | RemoteNotificationType.Sound);
		StartCoroutine(_waitForDeviceToken());
		NwManager.CreateInstance(nwManager);
		FlurryManager.Initialize();
		// From here network failures are shown to the player (NwBase's error popups).
		PopupManager.GetInstance().isShowError = true;

		_isFinishLoading = true;
		yield return StartCoroutine(SceneLoadManager.GetInstance().ChangeScene(firstSceneName));
	}

	/// <summary>
	/// Keeps the device token, as hex text, for the push commands.
	/// </summary>
	IEnumerator _waitForDeviceToken()
	{
		while(NotificationServices.deviceToken == null)
		{
			yield return 0;
		}
		UserData.pushToken = System.BitConverter.ToString(NotificationServices.deviceToken).Replace("-", "");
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
