// Stand-in for the Prime31 plugins' AbstractManager, the MonoBehaviour base of their event
// managers (and of the game's GoogleIABManager). On a device a manager object receives the native
// plugin's messages and raises its events on the main thread; here it is where the stand-in
// plugins queue their answers, to be run on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
		readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		/// <summary>The one live manager of type T, made (on an object kept across scenes) when missing.</summary>
		internal static T Shared<T>() where T : AbstractManager
		{
			T manager = (T)FindObjectOfType(typeof(T));
			if (manager == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				manager = go.AddComponent<T>();
			}
			return manager;
		}

		/// <summary>Runs the action in an Update of a frame after this one.</summary>
		internal void Later(Action action)
		{
			pending.Add(new KeyValuePair<int, Action>(Engine.FrameCount, action));
		}

		void Update()
		{
			int now = Engine.FrameCount;
			List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < now);
			pending.RemoveAll(p => p.Key < now);
			foreach (KeyValuePair<int, Action> d in due)
			{
				try { d.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
