// Each test starts the game as the host does, in a fresh engine with its own PlayerPrefs folder
// and its own server stand-in; tests run one at a time (the engine is static).
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected Session session;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_PREFS_DIR", prefsDir);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_PLAYERS", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_HEARTS", null);
		// A new process starts signed out of Facebook, with no friend list of an earlier run.
		FacebookBinding.logout();
		UserData.FriendListData = null;
		UserData.FriendListScoreSort = null;
	}

	/// <summary>Boots the game and runs frames until the boot has reached the title.</summary>
	protected void Boot()
	{
		session = Session.Start();
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "TopTwo" && GameManager.GetInstance().isFinishLoading()));
	}

	/// <summary>A second run of the game: the engine starts over, the saved files stay.</summary>
	protected void Restart()
	{
		session.Stop();
		Boot();
	}

	public void Dispose()
	{
		if (session != null) session.Stop();
		if (Directory.Exists(prefsDir)) Directory.Delete(prefsDir, true);
	}
}
