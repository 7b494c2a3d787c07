using UnityEngine;
using System.Collections;

/// <summary>
/// Saves JSON records in PlayerPrefs under the keys that UserData.BackUpLocalData copies:
/// "{name}_{id}" holds the JSON and "{name}_{id}_dataOfHash" its hash, made with Config.HASH_SALT,
/// so an edited record is not loaded. Names in use: d_user and d_deck (id 0 only), d_monster (by
/// unit id), d_stage (by main stage id).
/// </summary>
public static class LocalSaveManager
{
	private const string HASH_KEY = "dataOfHash";

	public static void SaveData(string inName, string inJson, int inId)
	{
		PlayerPrefs.SetString(_getKey(inName, inId), inJson);
		PlayerPrefs.SetString(_getHashKey(inName, inId), _makeHash(inJson));
	}

	/// <summary>
	/// Null when nothing is saved or the hash does not match; the callers' parse then fails and
	/// they delete the record.
	/// </summary>
	public static string LoadData(string inName, int inId)
	{
		if(!IsExistData(inName, inId)) return null;

		string json = PlayerPrefs.GetString(_getKey(inName, inId));
		if(PlayerPrefs.GetString(_getHashKey(inName, inId)) != _makeHash(json)) {
			LHDebug.LogWarning("-- LocalSave hash mismatch -- " + _getKey(inName, inId));
			return null;
		}
		return json;
	}

	// The records kept under one id only (d_user, d_deck) are at id 0.
	public static void DeleteDatas(string inName)
	{
		DeleteDatas(inName, 0);
	}

	/// <summary>
	/// Empties both keys. BackUpLocalData writes missing keys back as "" too, so an empty value is
	/// what "no data" means here.
	/// </summary>
	public static void DeleteDatas(string inName, int inId)
	{
		PlayerPrefs.SetString(_getKey(inName, inId), "");
		PlayerPrefs.SetString(_getHashKey(inName, inId), "");
	}

	public static bool IsExistData(string inName, int inId)
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(_getKey(inName, inId)));
	}

	#region 非Public メソッド
	private static string _getKey(string inName, int inId)
	{
		return string.Format("{0}_{1}", inName, inId);
	}

	private static string _getHashKey(string inName, int inId)
	{
		return string.Format("{0}_{1}_{2}", inName, inId, HASH_KEY);
	}

	private static string _makeHash(string inJson)
	{
		return LHUtil.MakeHash(Config.HASH_SALT, inJson);
	}
	#endregion
}
