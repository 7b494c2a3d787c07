/*
 * Holds one instance of each network command as a component on a single persistent object and
 * hands them out by type.
 */
using UnityEngine;
using System.Collections.Generic;

public class NwManager : MonoBehaviour
{
	Dictionary<System.Type, Component> nwCmds;

	public static NwManager Instance
	{
		get;
		private set;
	}
	
	static List<System.Type> apis = new List<System.Type> {
		typeof(NwConnect)
	,	typeof(NwLogin)
	,	typeof(NwRestoreData)
	,	typeof(NwUpdateData)
	,	typeof(NwUpdateScore)
	,	typeof(NwGetFriendsInGame)
	,	typeof(NwGetScoreSort)
	,	typeof(NwSendHeart)
	,	typeof(NwUpdateItem)
	,	typeof(NwAcceptHeart)
	,	typeof(NwPayment)
	,	typeof(NwUpdateInquiry)
	,	typeof(NwUpdatePush)
	,	typeof(NwGetCoin)
	,	typeof(NwUpdateMagzine)
	};

	/// <summary>
	/// Runs on the clone made by CreateInstance and adds one component per listed type;
	/// Dictionary.Add throws if a type is listed twice.
	/// </summary>
	void Awake()
	{
		nwCmds = new Dictionary<System.Type, Component>();
		foreach (var api in apis) {
			nwCmds.Add(api, gameObject.AddComponent(api));
		}
	}
	
	/// <summary>
	/// Only the first call clones the given prefab; later calls leave Instance unchanged, and
	/// DontDestroyOnLoad keeps the clone across scene loads.
	/// </summary>
	public static void CreateInstance(NwManager instance)
	{
		if(Instance == null)
		{
			Instance 		= GameObject.Instantiate(instance) as NwManager;
			Instance.name 	= typeof(NwManager).ToString();
			
			GameObject.DontDestroyOnLoad(Instance);
		}
	}
	
	public T GetCmd<T>() where T : NwBase
	{
		// The dictionary indexer throws KeyNotFoundException for a type missing from apis.
		return (T)nwCmds[typeof(T)];
	}
}
