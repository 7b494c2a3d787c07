/*
 * Keeps static scene bookkeeping: current and previous scene names with their sub-scene names,
 * plus a table of GameObjects registered under sub-scene names. ChangeScene moves current to
 * previous and resets the table, so it must run before objects are registered.
 */
using UnityEngine;
using System.Collections;

public class SceneManager
{
	public static string 		prev_scene { get; set; }

	public static string[]		prev_subs { get; set; }

	public static string		curr_scene { get; set; }

	public static string[]		curr_subs { get; set; }

	public static GameObject	curr_object { get; set; }

	public static Hashtable		sub_objects { get; set; }
	
	public static void ChangeScene(string inSceneName, string[] inSubNames)
	{
		prev_scene = curr_scene;
		prev_subs = curr_subs;
		curr_scene = inSceneName;
		curr_subs = inSubNames;
		curr_object = null;
		sub_objects = new Hashtable();
	}
	
	public static void RegistSubObject(string inSubName, GameObject inSubObject)
	{
		// Hashtable returns null for a missing key, so only names already holding an object are
		// rejected; the first registration wins.
		if(sub_objects[inSubName] != null)
		{
			Debug.LogWarning("Object registed...");
			return;
		}
		sub_objects.Add(inSubName, inSubObject);
	}
	
	public static GameObject GetSubObject(string inSubName)
	{
		// A missing name yields null with a warning rather than an exception.
		GameObject obj = (GameObject)sub_objects[inSubName];
		if(obj == null)
		{
			Debug.LogWarning("Not Found Sub object");
		}
		return obj;
	}
}
