// The title (TopTwoManager): start offline, or signed in with the account synced to the server;
// the map's back button and a second sign-in.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : GameMapTest
{
	[Fact]
	public void WithoutAnAccountTheTitleGoesToTheMapOffline()
	{
		OpenMap();
		// With no account the login id is empty, connecting is not allowed, and the server
		// receives nothing.
		Assert.Equal("", UserData.FaceBookIDLogin);
		Assert.False(NetDataManager.IsCanConnectServer());
		Assert.Empty(session.Server.Received);
		Assert.Null(Find("FriendFrame(Clone)"));
	}

	[Fact]
	public void SigningInRegistersThePlayerShowsFriendsOnTheirStagesAndSignsInAgainFromTheTitle() => SignedIn(() =>
	{
		OpenMap(() =>
		{
			// Friends are added before the map opens; a StageUnlock of 103 puts Ann on main stage
			// 1, sub 3.
			session.Server.AddUser("device-ann", "1002").StageUnlock = 103;
			session.Server.AddUser("device-bob", "1003");
		});
		// The first sign-in registers through /login/new; a second one from the title goes through
		// /login/old, as the five requests after the first five show.
		Assert.Equal(new[] { "/login/token", "/login/new", "/update/refreshpush", "/update/userdata", "/get/friendingame" }, session.Server.Received);
		GameServer.User me = session.Server.FindUser("1001");
		Assert.Equal(UserData.userId, me.Uuid);
		Assert.Equal("1001", UserData.FaceBookID);
		Assert.True(UserData.IsLoginSucceed);
		Assert.Equal(new[] { "1002", "1003" }, UserData.FriendListData.Select(f => f.FBID));
		// Ann is on stage 3 (locked for Me), Bob on stage 1 beside Me.
		Assert.Equal(new[] { "StageLock_3", "FriendFrame(Clone)", "FriendIcon(Clone)" }, Children("Stage_3"));
		Assert.Contains("FriendFrame(Clone)", Children("Stage_1"));
		Assert.Equal(new[] { "UserFrame(Clone)", "UserIcon(Clone)" }, Children("UserStage"));
		// The friend icon's texture must load within 10 frames.
		Assert.True(Until(() => Find("FriendIcon(Clone)").GetComponent<SimpleSprite>().texture != null, 10));

		Tap("btnBack");
		Ready("TopTwo");
		Tap("btnStart");
		Ready("GameMap");
		Assert.Equal(new[] { "/login/token", "/login/old", "/update/refreshpush", "/update/userdata", "/get/friendingame" }, session.Server.Received.Skip(5));
	});

	[Fact]
	public void SigningInOnANewDeviceRestoresWhatTheFirstOneUploaded() => SignedIn(() =>
	{
		// A separate server is started and its Url passed in GAME_SERVER_URL, so the second device
		// talks to the same server; finally stops it and clears the setting.
		GameServer.Server server = GameServer.Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		try
		{
			// Past the tutorial (the step the tutorial would save; before it the upload says stage
			// 1-1), stage 1-3 open after 3 and 2 stars, a second unit, 80 coins.
			OpenMap(() =>
			{
				UserData.tutorialProgress = 1;
				Stage(1).openSubId = 3;
				Stage(1).getRank[0] = 3;
				Stage(1).getRank[1] = 2;
				UserData.AddUnit(1);
				UserData.coin = 80;
			});
			// The upload sets StageUnlock to 103, main stage 1 sub 3, as the three opened
			// sub-stages.
			Assert.Equal(103, server.FindUser("1001").StageUnlock);

			// A fresh prefs directory makes the restart behave as a new device: stage 1 is back at
			// sub 1 until sign-in restores it.
			Environment.SetEnvironmentVariable("GAME_PREFS_DIR", prefsDir + "-new");
			Restart();
			string newDevice = UserData.userId;
			Assert.Equal(1, Stage(1).openSubId);
			Ready("TopTwo");
			Tap("btnStart");
			Ready("GameMap");
			Assert.Equal(newDevice, server.FindUser("1001").Uuid);
			Assert.Equal(3, Stage(1).openSubId);
			Assert.Equal(new[] { 3, 2 }, Stage(1).getRank.Take(2));
			Assert.Contains(1, UserData.partyIndexes);
			Assert.Equal(80, UserData.coin);
			Assert.NotNull(Find("Stage_3/StageFlash"));
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			if (System.IO.Directory.Exists(prefsDir + "-new")) System.IO.Directory.Delete(prefsDir + "-new", true);
		}
	});

	[Fact]
	public void AMainStageOpenOnlyOnTheServerIsRestoredAndKeptForTheNextRun() => SignedIn(() =>
	{
		// Player 1001 starts on the server with StageUnlock 201, and the map then opens up to main
		// stage 2.
		Environment.SetEnvironmentVariable("GAME_SERVER_PLAYERS", "1001:201");
		OpenMap();
		Assert.Equal(2, UserData.openMainStage);

		Restart();
		// After a restart the stage list holds 1 and 2, so the restored stage was saved locally.
		Assert.Equal(new[] { 1, 2 }, UserData.stageIndexes);
		Assert.NotNull(Stage(2));
	});

	[Fact]
	public void AnotherAccountsDataReplacesThisDevicesOnlyIfThePlayerAgrees() => SignedIn(() =>
	{
		// This device was last signed in with another account; Me has played up to stage 1-5 on
		// another phone.
		Environment.SetEnvironmentVariable("GAME_SERVER_PLAYERS", "1001:105");
		Boot();
		// The saved FaceBookID differs from the account signing in, which brings up the replace
		// prompt.
		UserData.FaceBookID = "1009";
		Stage(1).openSubId = 4;
		Ready("TopTwo");
		Tap("btnStart");
		Assert.True(Until(() => Find("PopupBig(Clone)/ButtonNo") != null && !UIManager.instance.IsLocked));
		// Declining keeps the local data, leaves FaceBookIDLogin empty, and sends nothing to the
		// server.
		Tap("PopupBig(Clone)/ButtonNo");
		Ready("GameMap");
		Assert.Equal(4, Stage(1).openSubId);
		Assert.Equal("", UserData.FaceBookIDLogin);
		Assert.Equal("1009", UserData.FaceBookID);
		Assert.Empty(session.Server.Received);

		Tap("btnBack");
		Ready("TopTwo");
		Tap("btnStart");
		Assert.True(Until(() => Find("PopupBig(Clone)/ButtonYes") != null && !UIManager.instance.IsLocked));
		Tap("PopupBig(Clone)/ButtonYes");
		Ready("GameMap");
		// Agreeing goes through /login/restore and /get/restore instead of /update/userdata; 105
		// restores sub 5, three stars on the four earlier stages, and a party of unit 0 only.
		Assert.Equal(new[] { "/login/token", "/login/restore", "/update/refreshpush", "/get/restore", "/get/friendingame" }, session.Server.Received);
		Assert.Equal("1001", UserData.FaceBookID);
		Assert.Equal(5, Stage(1).openSubId);
		Assert.Equal(new[] { 3, 3, 3, 3, 0 }, Stage(1).getRank.Take(5));
		Assert.Equal(new[] { 0 }, UserData.partyIndexes);
		Assert.NotNull(Find("Stage_5/StageFlash"));
	});
}
