// The world map (GameMapManager): stages, tickets, unlock notice and tutorials, stage pick, pages
// and drag, gifts, help pages, options and the way back to the title.
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>From the title to the map as the player goes, signed in or not.</summary>
public abstract class GameMapTest : GameTest
{
	/// <summary>
	/// id:name pairs split by ';', the first being the signed-in player; one test appends more
	/// friends to it.
	/// </summary>
	protected const string Account = "1001:Me;1002:Ann;1003:Bob";

	/// <summary>Boots; before, what the test sets on the loaded player (or on the server); then the
	/// title's start button and the map, ready for input.</summary>
	protected void OpenMap(Action before = null)
	{
		Boot();
		// Runs between the load and the title, so the map is built from what it sets.
		if (before != null) before();
		Ready("TopTwo");
		Tap("btnStart");
		Ready("GameMap");
	}

	protected void Ready(string scene)
	{
		// Ready means the scene is loaded, the UI lock is released, no scene load is running, and
		// the scene's own button exists: btnStart on the title, btnBack elsewhere.
		Assert.True(Until(() => Application.loadedLevelName == scene && !UIManager.instance.IsLocked
			&& !SceneLoadManager.GetInstance().IsLoading() && Session.Control(scene == "TopTwo" ? "btnStart" : "btnBack") != null));
	}

	/// <summary>Frames until the condition holds.</summary>
	protected bool Until(Func<bool> condition, int max = 10000)
	{
		// Returns FramesUntil's result so callers can assert on it; max bounds the frames stepped.
		return session.FramesUntil(condition, max);
	}

	protected void Tap(string name) { Assert.Equal("tapped " + name, session.Tap(name)); }
	protected static GameObject Find(string path) { return GameObject.Find(path); }
	/// <summary>
	/// Trailing NUL characters, which some labels carry, are dropped before comparing.
	/// </summary>
	protected static string Text(string path) { return ((SpriteText)Find(path).GetComponent(typeof(SpriteText))).Text.TrimEnd('\0'); }
	protected static GameMapManager Map { get { return (GameMapManager)UnityEngine.Object.FindObjectOfType(typeof(GameMapManager)); } }
	/// <summary>
	/// The live save record of a main stage; tests change it inside OpenMap's before so the map is
	/// drawn from it.
	/// </summary>
	protected static StageData Stage(int main) { return (StageData)DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, main); }
	/// <summary>
	/// Names of the direct children in their order, which several assertions rely on.
	/// </summary>
	protected static string[] Children(string path) { return Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray(); }

	/// <summary>Signs in as Me with Ann and Bob as friends; the test's body; then signed out again,
	/// as a new run of the game would start.</summary>
	protected void SignedIn(Action body)
	{
		// Set before the body, so the boot inside it signs in with this account.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", Account);
		try { body(); }
		finally
		{
			// The sign-in and the static friend data outlive a test, so they are reset even when
			// the body fails, letting the next test start signed out.
			FacebookBinding.logout();
			UserData.FriendListData = null;
			FaceBookData.PresentFriendID = null;
			FaceBookData.FaceBookFriendInfo = null;
		}
	}
}

public class GameMapTests : GameMapTest
{
	[Fact]
	public void TheMapShowsClearedStagesWithStarsTheBlinkingCurrentOneLockedOnesAndTheHud()
	{
		OpenMap(() =>
		{
			// Stage 12 is the current one; stage 1 has three stars and stage 2 has one.
			Stage(1).openSubId = 12;
			Stage(1).getRank[0] = 3;
			Stage(1).getRank[1] = 1;
			UserData.gp = 1234;
			UserData.heartNum = 3;
			// A heartTime of now stops any refill while the map opens.
			UserData.heartTime = UserData.GetCurrentTime();
		});

		Assert.Equal(new[] { "StarBallon(Clone)", "Star(Clone)", "Star(Clone)", "Star(Clone)", "StageOn_1", "StageNumber(Clone)" }, Children("Stage_1"));
		Assert.Equal(1, Children("Stage_2").Count(n => n == "Star(Clone)"));
		// The current stage has a flash and a number made of two digit objects.
		Assert.Equal(new[] { "StageOn_12", "StageFlash", "StageNumber(Clone)", "StageNumber(Clone)" }, Children("Stage_12"));
		// Skip(1) passes over the first PackedSpriteManager found and checks the animations of the
		// next two.
		Assert.Equal(new[] { "#0:2", "#0:1" }, Find("Stage_12").GetComponentsInChildren(typeof(PackedSpriteManager)).Skip(1).Select(p => ((PackedSpriteManager)p).CurrentAnim));
		Assert.Equal(new[] { "StageLock_13" }, Children("Stage_13"));
		Assert.NotNull(Session.Control("BtnNext(Clone)"));
		Assert.Null(Find("BtnPrevious(Clone)"));
		// The player's icon walked from stage 11 to 12, with the camera on it.
		Assert.Equal(12, UserData.OldUserStage);
		// Where the icon ends after walking to stage 12; the camera only has to be within ten
		// units of it.
		Assert.Equal(new Vector3(770, -228, -2), Find("UserStage").transform.localPosition);
		Assert.InRange(Map.cameraObjects.transform.localPosition.x, 760, 770);
		Assert.Equal("1,234", Text("gpText"));
		Assert.Equal("playticket_3", Map.ticketDatas.child.spriteName);
		// The ticket timer has just restarted, so it reads under a minute.
		Assert.Matches("^00:5[0-9]$", Text("ticketTime"));
		Assert.Equal("0", Text("ticketStock"));
		foreach (string button in new[] { "btnBack", "btnPowerUp", "btnTicket", "btnCoin", "btnHelp", "btnOption" })
			Assert.NotNull(Session.Control(button));
		Assert.Null(Find("FriendFrame(Clone)"));
	}

	[Fact]
	public void TicketsRefillOverWallClockTimeUpToTheCapAndAreSaved()
	{
		// 170 s since the last ticket: two more, the third 10 s away.
		OpenMap(() =>
		{
			UserData.heartNum = 2;
			// With one ticket per 60 s, which these assertions fit, 170 s = 2 × 60 + 50 gives two
			// tickets and leaves 10 s until the third.
			UserData.heartTime = DateTime.Now.AddSeconds(-170).ToString("yyyyMMddHHmmss");
		});
		Assert.Equal(4, UserData.heartNum);
		Assert.Equal("playticket_4", Map.ticketDatas.child.spriteName);
		Assert.Matches("^00:(0[0-9]|10)$", Text("ticketTime"));

		Assert.True(session.FramesUntil(() => UserData.heartNum == 5, 400));
		Assert.Equal("playticket_5", Map.ticketDatas.child.spriteName);
		session.Frames(1);
		// One more frame lets the timer show 00:00 at the cap.
		Assert.Equal("00:00", Text("ticketTime"));
		Restart();
		Assert.Equal(5, UserData.heartNum);

		// Ten minutes away from one ticket: full, and time spent full does not count later.
		UserData.heartNum = 1;
		UserData.heartTime = DateTime.Now.AddMinutes(-10).ToString("yyyyMMddHHmmss");
		Ready("TopTwo");
		Tap("btnStart");
		Ready("GameMap");
		// 1 + 10 tickets would pass the cap, so the count stops at 5.
		Assert.Equal(5, UserData.heartNum);
		// heartTime is moved up to now while the count is full, so the surplus minutes are not
		// saved up for later.
		Assert.True(UserData.DiffTime() < 60);
		Assert.Equal("00:00", Text("ticketTime"));
	}

	[Fact]
	public void AClearOpensTheNextStageAnnouncesTheUnlockedUnitThenTheTicketAndGpTutorials()
	{
		// Stage 1-2 just cleared; the next one unlocks the Bat.
		OpenMap(() =>
		{
			Stage(1).openSubId = 2;
			UserData.clearMainStageID = 1;
			UserData.clearMainStageSubID = 2;
			UserData.perfectTicketNum = 4;
			UserData.gp = 150;
		});

		// Stage 1-2 cleared with 2 open, so 3 opens, and the clear record is reset to 0 so it is
		// handled only once.
		Assert.Equal(3, Stage(1).openSubId);
		Assert.Equal(0, UserData.clearMainStageID);
		Assert.NotNull(Find("Stage_3/StageFlash"));
		Assert.Equal(1, UserData.lastOpenUnitId);
		Assert.True(Map.unLockManager.gameObject.activeSelf);
		Assert.Equal(((UnitMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_UNIT, 1)).text, Map.unLockManager.unitText.Text);
		Assert.NotNull(Find("UnlockWindow/unlockObject/UnitName"));
		// The tutorial waits until the unlock notice is closed.
		Assert.Null(Find("NewTutorial(Clone)"));

		Tap("UnlockWindow/BtnClose");
		Assert.False(Map.unLockManager.gameObject.activeSelf);
		Assert.Equal("tutorial01", ((NewTutorialManager)Find("NewTutorial(Clone)").GetComponent(typeof(NewTutorialManager)))._tutorialText.name);
		Assert.True(UserData.ticketTutorial);
		// The ticket button is brought forward to z −100 for its tutorial.
		Assert.Equal(-100, Map.btnTicket.transform.localPosition.z);

		// Back closes a tutorial and brings the next; then it leaves for the title.
		Tap("btnBack");
		session.Frames(1);
		Assert.Equal("tutorial02", ((NewTutorialManager)Find("NewTutorial(Clone)").GetComponent(typeof(NewTutorialManager)))._tutorialText.name);
		Assert.True(UserData.gpTutorial);
		Tap("btnBack");
		session.Frames(1);
		Assert.Null(Find("NewTutorial(Clone)"));
		Assert.Equal("GameMap", Application.loadedLevelName);
		// Shown again for another unit, the notice holds that unit's name alone.
		Map.unLockManager.Show(2);
		// Showing the notice again replaces the unit's name instead of adding a second one.
		Assert.Single(Children("UnlockWindow/unlockObject"), n => n == "UnitName");
		Tap("UnlockWindow/BtnClose");
		Tap("btnBack");
		Ready("TopTwo");
	}

	[Fact]
	public void AnUnlockNoticeSeenBeforeAQuitIsNotShownAgain()
	{
		OpenMap(() =>
		{
			Stage(1).openSubId = 2;
			UserData.clearMainStageID = 1;
			UserData.clearMainStageSubID = 2;
		});
		Assert.True(Map.unLockManager.gameObject.activeSelf);

		Restart();
		Ready("TopTwo");
		Tap("btnStart");
		Ready("GameMap");
		// What the notice changed was saved, so after Restart it stays hidden.
		Assert.False(Map.unLockManager.gameObject.activeSelf);
	}

	[Fact]
	public void AStageOpensItsBriefingThePagesSwitchAndTheMapDrags()
	{
		OpenMap();
		Vector3 camera = Map.cameraObjects.transform.localPosition;
		Assert.Equal(new Vector3(480, -320, -100), camera);

		session.Drag(800, 300, 200, 300);
		// Dragging 600 px left moves the camera 600 right, from 480 to 1080.
		Assert.Equal(new Vector3(1080, -320, -100), Map.cameraObjects.transform.localPosition);
		session.Drag(800, 500, 100, 100);
		// A further 700 px would take x to 1780, but it stops at 1440, and the vertical part of
		// the drag leaves y at −320.
		Assert.Equal(new Vector3(1440, -320, -100), Map.cameraObjects.transform.localPosition);

		// Page 2: every stage locked for a player on stage 1, and the way back.
		Tap("BtnNext(Clone)");
		Assert.Equal(new[] { "StageLock_25" }, Children("Stage_25"));
		Assert.NotNull(Find("DeadEnd(Clone)"));
		Assert.Null(Find("StageOn_1"));
		Tap("BtnPrevious(Clone)");
		Assert.NotNull(Session.Control("StageOn_1"));

		Tap("StageOn_1");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Challenge", 300));
		Assert.Equal(1, UserData.selectStageMainId);
		Assert.Equal(1, UserData.selectStageSubId);
	}

	[Fact]
	public void StockAcceptsGiftedTicketsListsTheSendersAndSendsHeartsBack() => SignedIn(() =>
	{
		// Ann and Bob, who play on other phones, have each sent Me a heart.
		Environment.SetEnvironmentVariable("GAME_SERVER_PLAYERS", "1002:105,1003:103");
		// Each pair queues a heart from the first id to the second, so Me (1001) has two waiting.
		Environment.SetEnvironmentVariable("GAME_SERVER_HEARTS", "1002:1001,1003:1001");
		OpenMap(() => UserData.heartNum = 2);
		Assert.Equal("2", Text("ticketStock"));

		Tap("btnStock");
		Assert.True(Until(() => Map.presentManager.gameObject.activeSelf));
		// Two accepted gifts: 2 + 2 = 4 tickets, and the server's queue for Me is emptied.
		Assert.Equal(4, UserData.heartNum);
		Assert.Equal("playticket_4", Map.ticketDatas.child.spriteName);
		Assert.Equal("0", Text("ticketStock"));
		Assert.Equal("Ann送给你一些心。", Text("HeartInfo/UserText_0"));
		Assert.Equal("Bob送给你一些心。", Text("HeartInfo/UserText_1"));
		Assert.Empty(session.Server.HeartsWaiting("1001"));

		// The request dialog goes to both; its answer sends the hearts.
		Tap("PresentWindow/BtnSend");
		// PresentFriendID is cleared once the request answer has been sent.
		Assert.True(Until(() => FaceBookData.PresentFriendID == null && !UIManager.instance.IsLocked));
		Assert.Equal(new[] { "1001" }, session.Server.HeartsWaiting("1002"));
		Assert.Equal(new[] { "1001" }, session.Server.HeartsWaiting("1003"));
		Assert.False(Map.presentManager.gameObject.activeSelf);

		Tap("btnBack");
		Ready("TopTwo");
		Tap("btnStart");
		Ready("GameMap");
		// Coming back to the map does not deliver the accepted gifts again.
		Assert.Equal("0", Text("ticketStock"));
	});

	[Fact]
	public void SixGiftsListTheFirstFiveSendersAndHeartsGoBackToAll() => SignedIn(() =>
	{
		// Four more friends and four more gifts, six in all.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", Account + ";1004:Cat;1005:Dan;1006:Eve;1007:Fay");
		Environment.SetEnvironmentVariable("GAME_SERVER_PLAYERS", "1002:102,1003:102,1004:102,1005:102,1006:102,1007:102");
		Environment.SetEnvironmentVariable("GAME_SERVER_HEARTS", "1002:1001,1003:1001,1004:1001,1005:1001,1006:1001,1007:1001");
		OpenMap();
		Tap("btnStock");
		Assert.True(Until(() => Map.presentManager.gameObject.activeSelf, 300));
		Assert.NotNull(Find("HeartInfo/UserText_4"));
		// The list shows five senders, UserText_0 to UserText_4.
		Assert.Null(Find("HeartInfo/UserText_5"));
		Tap("PresentWindow/BtnSend");
		Assert.True(Until(() => FaceBookData.PresentFriendID == null && !UIManager.instance.IsLocked));
		// The sixth sender, not listed, still gets a heart back.
		Assert.Equal(new[] { "1001" }, session.Server.HeartsWaiting("1007"));
	});

	[Fact]
	public void WithoutGiftsOrSignInTheStockButtonDoesNothing()
	{
		OpenMap();
		Tap("btnStock");
		session.Frames(30);
		// With no gifts and no sign-in, no request reaches the server and the window stays shut.
		Assert.Empty(session.Server.Received);
		Assert.False(Map.presentManager.gameObject.activeSelf);
	}

	[Fact]
	public void HelpPagesGoForwardAndBackAndCloseOnBackFromTheFirstOrNextFromTheLast()
	{
		OpenMap();
		Func<string> page = () => ((HelpTutorialManager)Find("HelpTutorial(Clone)").GetComponent(typeof(HelpTutorialManager)))._tutorialText.name;
		Tap("btnHelp");
		// The help window is created a frame after the tap.
		session.Frames(1);
		Assert.Equal("tutorial01", page());
		Tap("HelpTutorial(Clone)/BtnNext");
		Assert.Equal("tutorial02", page());
		Tap("HelpTutorial(Clone)/BtnBack");
		Assert.Equal("tutorial01", page());
		Tap("HelpTutorial(Clone)/BtnBack");
		Assert.Null(Find("HelpTutorial(Clone)"));

		Tap("btnHelp");
		session.Frames(1);
		// Nine Next taps move from page 1 to page 10.
		for (int i = 2; i <= 10; i++) Tap("HelpTutorial(Clone)/BtnNext");
		Assert.Equal("tutorial10", page());
		Tap("HelpTutorial(Clone)/BtnNext");
		Assert.Null(Find("HelpTutorial(Clone)"));
		Tap("btnHelp");
		session.Frames(1);
		Tap("HelpTutorial(Clone)/BtnClose");
		Assert.Null(Find("HelpTutorial(Clone)"));
	}

	[Fact]
	public void PushNoticesTurnOffAndOnSavedAndSentWithThePhonesToken() => SignedIn(() =>
	{
		OpenMap();
		// The token the phone handed the start went with the login.
		string token = UserData.pushToken;
		Assert.NotEmpty(token);
		// Forms line up with Received by index, so the form of the /update/userdata post carries
		// the token as regid.
		Assert.Equal(token, session.Server.Forms[session.Server.Received.ToList().IndexOf("/update/userdata")]["regid"]);
		// Every /update/refreshpush post as "flag reg_id", in the order sent.
		Func<string[]> pushes = () => session.Server.Received.Zip(session.Server.Forms, (path, form) => path == "/update/refreshpush" ? form["pushflag"] + " " + form["reg_id"] : null).Where(p => p != null).ToArray();
		OpenOptions();
		Tap("BtnNotification");
		Assert.Null(Find("BtnOff"));

		foreach (string button in new[] { "BtnOn", "BtnOff", "BtnOn" })
		{
			int sent = pushes().Length;
			Tap(button);
			// Each tap must add a post, and the lock must release, before the next tap, so every
			// tap is counted.
			Assert.True(Until(() => pushes().Length > sent && !UIManager.instance.IsLocked));
		}
		Assert.Equal(new[] { "True", "False", "True", "False" }.Select(flag => flag + " " + token), pushes());
		Restart();
		// The last state sent, off, is the one read back after Restart.
		Assert.False(UserData.pushNotify);
	});

	[Fact]
	public void AnInquiryMailIsCheckedForAMessageAndTheAddressThenSent()
	{
		OpenMap();
		OpenOptions();
		Tap("BtnInquiry");
		Assert.Null(Find("BtnReturn"));

		session.Type("TextFieldAdress", "me@example.com");
		session.Type("TextFieldMessage", "   ");
		Tap("BtnTransmission");
		// A message of only spaces counts as empty.
		Assert.Equal(new[] { "咨询内容为空白。", "请输入。" }, MessageTexts());
		Tap("Back/BtnBack");
		session.Frames(1);

		session.Type("TextFieldMessage", "Two *stars*");
		session.Type("TextFieldAdress", "me@example");
		Tap("BtnTransmission");
		Assert.Equal(new[] { "邮件地址不正确。", "请确认。" }, MessageTexts());
		Tap("Back/BtnBack");
		session.Frames(1);
		// An address without a domain dot is refused, and no inquiry has been sent.
		Assert.Empty(session.Server.Inquiries);

		session.Type("TextFieldAdress", "me@example.com");
		Tap("BtnTransmission");
		Assert.Equal(new[] { "输入想发送的内容。", "确认吗？。" }, MessageTexts());
		Tap("BtnYes");
		Assert.True(Until(() => Find("BtnReturn") != null));
		GameServer.Inquiry mail = Assert.Single(session.Server.Inquiries);
		Assert.Equal("me@example.com", mail.Address);
		// Each '*' in the message arrives as a full-width '＊'.
		Assert.Equal("Two ＊stars＊", mail.Message);
		Assert.NotNull(Find("OptionSetting"));
	}

	[Fact]
	public void TheMailConfirmationClosesOnHide()
	{
		OpenMap();
		OpenOptions();
		Tap("BtnInquiry");
		session.Type("TextFieldAdress", "me@example.com");
		session.Type("TextFieldMessage", "Hello");
		Tap("BtnTransmission");
		((Message)Find("Message(Clone)").GetComponent(typeof(Message))).Hide();
		// Hide removes the window at once, without stepping a frame.
		Assert.Null(Find("Message(Clone)"));
	}

	/// <summary>The options window, on its settings panel.</summary>
	void OpenOptions()
	{
		Tap("btnOption");
		// The Inquiry check makes sure the settings panel, not the inquiry form, is the one
		// showing.
		Assert.True(Until(() => Find("Option(Clone)/OptionSetting") != null && Find("Inquiry") == null && !UIManager.instance.IsLocked));
	}

	string[] MessageTexts()
	{
		session.Frames(1);
		// Steps one frame so the message window's labels exist, then drops their trailing NUL
		// characters.
		return Find("Message(Clone)").GetComponentsInChildren(typeof(SpriteText)).Select(t => ((SpriteText)t).Text.TrimEnd('\0')).ToArray();
	}

	[Fact]
	public void APresentCodeIsCheckedForItsLengthThenTheServersAnswerIsShown()
	{
		OpenMap();
		OpenOptions();
		Tap("BtnPresent");

		session.Type("TextFieldPresentCode", "1111-2222");
		Tap("BtnSend");
		Assert.Equal("", PresentAnswer());
		// A code of only two groups is refused on the device, so no request goes out and the popup
		// has no text.
		Assert.Empty(session.Server.Received.Where(c => c == "/magazine/presentcode"));
		Tap("PopupPresentAlert(Clone)/BtnClose");

		session.Type("TextFieldPresentCode", "1111-2222-3333-0000");
		Tap("BtnSend");
		Assert.Equal("コードが正しくありません。\nコードを確認してください。", PresentAnswer());
		Tap("PopupPresentAlert(Clone)/Back/BtnBack");

		session.Type("TextFieldPresentCode", "1111-2222-3333-4444");
		Tap("BtnSend");
		Assert.Equal("プレゼントのコインを受け取りました。\nコインの残高をご確認ください。", PresentAnswer());
		// A good code pays 100 coins.
		Assert.Equal(100, UserData.coin);
		Tap("PopupPresentAlert(Clone)/PresentOk/BtnOk");

		session.Type("TextFieldPresentCode", "1111222233334444");
		Tap("BtnSend");
		// The same digits without dashes are reported as already used, so the dashes make no
		// difference to the code, and no more coins are paid.
		Assert.Equal("このコードは使用済みです。\nコードを確認してください。", PresentAnswer());
		Assert.Equal(100, UserData.coin);
	}

	[Fact]
	public void AfterAPresentCodeOkTheNextPopupShowsAndClosesOnItsButton()
	{
		OpenMap();
		OpenOptions();
		Tap("BtnPresent");
		session.Type("TextFieldPresentCode", "1111222233334444");
		Tap("BtnSend");
		PresentAnswer();
		Tap("PopupPresentAlert(Clone)/PresentOk/BtnOk");
		// After the present popup is closed, the coin shop's popup must still open and close
		// normally.
		Tap("BtnReturn");

		Tap("btnCoin");
		Assert.True(Until(() => Application.loadedLevelName == "Coin" && !UIManager.instance.IsLocked));
		Tap("coin_pack_100");
		Assert.True(Until(() => Find("PopupText(Clone)") != null, 60));
		Tap("PopupText(Clone)/ButtonYes");
		Assert.True(Until(() => Find("PopupText(Clone)") == null, 30));
	}

	/// <summary>The text of the present popup, once it is up.</summary>
	string PresentAnswer()
	{
		Assert.True(Until(() => Find("PopupPresentAlert(Clone)") != null && !UIManager.instance.IsLocked));
		session.Frames(1);
		// Waits for the popup and the lock, steps one frame for its labels, then joins all their
		// texts.
		return string.Join("", Find("PopupPresentAlert(Clone)").GetComponentsInChildren(typeof(SpriteText)).Select(t => ((SpriteText)t).Text));
	}
}
