// Stand-in for the Everyplay game-recording SDK's legacy instance API (Everyplay.SharedInstance)
// and the EveryplayGameAds component type. Nothing is recorded: the SDK object keeps the
// recording state (recording, paused, metadata) and logs each action on one line; recording is
// reported supported, and ReadyForRecording is raised once, on the first frame after the SDK
// object is made. The event's delegate takes no argument, as TDUIManager.OnReadyForRecording.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Everyplay : MonoBehaviour
{
	public delegate void ReadyForRecordingDelegate();

	public event ReadyForRecordingDelegate ReadyForRecording;

	static Everyplay shared;
	int madeInFrame;
	bool announced, recording, paused;
	Dictionary<string, object> metadata = new Dictionary<string, object>();

	/// <summary>The SDK object, made on first use on an object kept across scenes.</summary>
	public static Everyplay SharedInstance
	{
		get
		{
			if (shared == null)
			{
				GameObject go = new GameObject("Everyplay");
				DontDestroyOnLoad(go);
				shared = go.AddComponent<Everyplay>();
				shared.madeInFrame = Engine.FrameCount;
			}
			return shared;
		}
	}

	void Update()
	{
		if (announced || Engine.FrameCount <= madeInFrame) return;
		announced = true;
		if (ReadyForRecording != null) ReadyForRecording();
	}

	public bool IsRecordingSupported() { return true; }
	public bool IsPaused() { return paused; }

	public void StartRecording()
	{
		recording = true;
		paused = false;
		Debug.Log("[Everyplay] StartRecording");
	}

	public void StopRecording()
	{
		recording = false;
		paused = false;
		Debug.Log("[Everyplay] StopRecording");
	}

	public void PauseRecording()
	{
		paused = recording;
		Debug.Log("[Everyplay] PauseRecording");
	}

	public void ResumeRecording()
	{
		paused = false;
		Debug.Log("[Everyplay] ResumeRecording");
	}

	public void SetMetadata(Dictionary<string, object> values)
	{
		foreach (KeyValuePair<string, object> v in values) metadata[v.Key] = v.Value;
		Debug.Log("[Everyplay] SetMetadata " + string.Join(", ", metadata.Select(v => v.Key + "=" + v.Value)));
	}

	public void ShowSharingModal() { Debug.Log("[Everyplay] ShowSharingModal"); }
}

/// <summary>Everyplay's ad component; the game only holds one in a field (TDManager.gameAds).</summary>
public class EveryplayGameAds : MonoBehaviour { }
