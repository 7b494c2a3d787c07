/*
 * Plays the stage briefing through the host session as a player would. Each test boots, may change
 * the loaded player, taps from the title to the map's first stage, then taps, drags and steps
 * frames while checking scene objects, UserData and the fake server. Tap fails at once unless the
 * session reports the control as tapped, and each wait steps frames until its condition holds and
 * fails the test if it never does. Restart is used to show that what a purchase, a deck edit or a
 * spent ticket changed was saved and reads back the same on the next run.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The stage briefing (ChallengeManager): items, decks, hearts to friends and play.</summary>
public class ChallengeTests : GameTest
{
	/// <summary>Boots; before, what the test sets on the loaded player; then the title, the map's
	/// first stage and its briefing, ready for input.</summary>
	void OpenChallenge(Action before = null)
	{
		Boot();
		// Runs after Boot, so its changes land on the already loaded player, and before the title
		// is tapped, so the map and the briefing are built from them.
		if (before != null) before();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked));
		Tap("btnStart");
		// The map must have built its first stage button and released the UI lock before that
		// button can be tapped.
		Assert.True(session.FramesUntil(() => Session.Control("StageOn_1") != null && !UIManager.instance.IsLocked));
		Tap("StageOn_1");
		Ready("Challenge");
	}


	void Ready(string scene)
	{
		// The scene name alone is not enough, because input is only taken once the UI lock is also
		// released.
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == scene && !UIManager.instance.IsLocked));
	}

	/// <summary>
	/// Looked up on every access, so it always returns the manager of the briefing that is loaded
	/// now, including after Restart or after leaving the scene and coming back.
	/// </summary>
	static ChallengeManager Manager { get { return (ChallengeManager)UnityEngine.Object.FindObjectOfType(typeof(ChallengeManager)); } }
	static string Text(string name) { return ((SpriteText)GameObject.Find(name).GetComponent(typeof(SpriteText))).Text; }
	static float Z(string name) { return GameObject.Find(name).transform.localPosition.z; }
	static bool ItemWindowOpen { get { return Manager.challengeItemManager.gameObject.activeSelf; } }

	/// <summary>
	/// session.Tap returns a report string, so a control that is missing or that did not take the
	/// tap fails here instead of at a later assertion.
	/// </summary>
	void Tap(string name) { Assert.Equal("tapped " + name, session.Tap(name)); }

	/// <summary>The item window of a slot, confirmed.</summary>
	void Buy(string slotButton)
	{
		Tap(slotButton);
		// Checked before confirming, so a slot that opens no window fails here; a held item, which
		// opens no window, is tapped with Tap instead.
		Assert.True(ItemWindowOpen);
		Tap("btnYes");
	}

	[Fact]
	public void TheBriefingShowsStageAndWaveDigitsCoinsBombsPricesAndTheDefaultColumn()
	{
		OpenChallenge(() => { UserData.coin = 1234; UserData.bombNum = 3; });

		ChallengeManager c = Manager;
		Assert.Equal(new[] { "stage_1", "stage_0", "stage_0" }, c.stageDatas.Select(d => d.child.spriteName));
		Assert.Equal(new Vector3(-1000, 1000, 0), c.stageDatas[1].child.position);
		Assert.Equal(new[] { "stage_2", "stage_0" }, c.wavaDatas.Select(d => d.child.spriteName));
		// 1234 coins show with a thousands separator as "1,234 枚".
		Assert.Equal("1,234 枚", Text("coinText"));
		Assert.Equal("3", Text("bombText"));
		// Every price label clone in object order, read as it is; the coin prices end in a NUL
		// character, which the expected values include.
		string[] prices = Engine.Objects.Where(g => g.name == "challengeText(Clone)").Select(g => ((SpriteText)g.GetComponent(typeof(SpriteText))).Text).ToArray();
		Assert.Equal(new[] { "100GP", "150GP", "10硬币\0", "40硬币\0" }, prices);
		// Held bombs turn both bomb slots on.
		Assert.Equal(-10, Z("BtnUse_on_3"));
		Assert.Equal(-10, Z("BtnUse_on_4"));
		// With no COST item held, slot 1 stays off at z 0.
		Assert.Equal(0, Z("BtnUse_on_1"));
		// Offline: one column with the fixed name and the player's own best score.
		Assert.Equal("Holy", Text("friendNameTitleDefault"));
		Assert.Equal("0", Text("friendMoneyTitleDefault"));
		Assert.Null(GameObject.Find("BtnSend_0"));
	}

	[Fact]
	public void AGPItemIsBoughtHereACoinItemThroughTheServerAndBothAreEquipped()
	{
		OpenChallenge(() => { UserData.gp = 300; UserData.coin = 50; });

		Buy("btnTransparence_1");
		Assert.False(ItemWindowOpen);
		// Slot 1 costs 100 GP and is paid on the device at once: 300 − 100 = 200, and the window
		// has already closed.
		Assert.Equal(200, UserData.gp);
		Assert.True(ItemManager.HasItem(Param.Items.COST));
		Assert.Equal(-10, Z("BtnUse_on_1"));

		Buy("btnTransparence_3");
		// The coin item waits for the server's answer, so the window closes only after some
		// frames.
		Assert.True(session.FramesUntil(() => !ItemWindowOpen));
		Assert.Equal(1, UserData.bombNum);
		Assert.Equal(40, UserData.coin);
		// One bomb for 10 coins: 50 → 40, on the device and in the server's record alike.
		Assert.Equal(40, session.Server.FindUser(UserData.userId).Coins);
		Assert.Equal("1", Text("bombText"));
		Assert.Equal("40 枚", Text("coinText"));
		Assert.Equal(-10, Z("BtnUse_on_3"));

		Restart();
		Assert.Equal(200, UserData.gp);
		Assert.Equal(1, UserData.bombNum);
	}

	[Fact]
	public void APurchaseIsRefusedWithoutTheMoneyOrOverTheBombCapAndAHeldItemOpensNoWindow()
	{
		// Each purchase is just out of reach: 99 GP against a 100 GP price, 30 coins against 40,
		// and 99 bombs at the cap.
		OpenChallenge(() => { UserData.gp = 99; UserData.coin = 30; UserData.bombNum = 99; });

		Buy("btnTransparence_1");
		Assert.StartsWith("GP不足", Manager.challengeItemManager.itemText.Text);
		Assert.True(ItemWindowOpen);
		Assert.Equal(99, UserData.gp);
		Tap("btnNo");
		Assert.False(ItemWindowOpen);

		Buy("btnTransparence_4");
		Assert.Equal("硬币不足", Manager.challengeItemManager.itemText.Text);
		Tap("btnNo");

		Buy("btnTransparence_3");
		Assert.Equal("炸弹已达上限", Manager.challengeItemManager.itemText.Text);
		// The bomb costs 10 coins, which 30 would cover, so the cap is what refuses it, and the
		// coins are left untouched.
		Assert.Equal(30, UserData.coin);
		Assert.Equal(99, UserData.bombNum);
		Tap("btnNo");

		UserData.items[(int)Param.Items.ATTACK] = 2;
		// Tap instead of Buy, since Buy would require a window to open.
		Tap("btnTransparence_2");
		Assert.False(ItemWindowOpen);
	}

	// ---- decks ----------------------------------------------------------------------------------

	static GameObject Window { get { return GameObject.Find("_PopupUnitWindow(Clone)"); } }

	/// <summary>A world point as the host's screen point (960x640, origin top left).</summary>
	static Vector2 ScreenPoint(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		// The screen y runs up from the bottom and the host's y runs down from the top, so y is
		// flipped against the screen height.
		return new Vector2(p.x, UnityEngine.Screen.height - p.y);
	}

	/// <summary>Drags from an object of the window to a deck slot (deck A above deck B).</summary>
	void DragTo(string from, bool deckA, int slot)
	{
		Vector2 a = ScreenPoint(GameObject.Find(from).transform.position);
		// Slot centres in the window's local space, x = −136 + 150 × slot (slot 0 at −136, slot 2
		// at 164), y 214 for deck A and 77 for deck B, then taken to world space and on to screen
		// space.
		Vector2 b = ScreenPoint(Window.transform.TransformPoint(new Vector3(-136 + 150 * slot, deckA ? 214 : 77, 0)));
		session.Drag(a.x, a.y, b.x, b.y);
	}

	void OpenDecks()
	{
		Tap("btnSetFormation");
		// The list is ready once the eighth unit object exists; the wait gives up after 60 frames.
		Assert.True(session.FramesUntil(() => GameObject.Find("UnitGo_7") != null, 60));
	}

	[Fact]
	public void UnitsDraggedIntoDeckAAndBAreSavedOnReturnForTheBattle()
	{
		OpenChallenge();
		OpenDecks();

		DragTo("UnitGo_0", true, 0);
		DragTo("UnitGo_1", false, 2);
		// The dropped unit sits at deck A slot 0's local point (−136, 214) with z −40.
		Assert.Equal(new Vector3(-136, 214, -40), GameObject.Find("Character_0").transform.localPosition);
		Assert.Equal(-30, Z("DeckB_2"));
		Tap("btnReturn");
		session.Frames(2);
		// The window is gone two frames after Return.
		Assert.Null(Window);

		Restart();
		CommonData decks = new CommonData();
		// A fresh CommonData reads what was saved: −1 is an empty slot, unit 0 is in A[0] and unit
		// 1 is in B[2].
		Assert.Equal(new[] { 0, -1, -1, -1 }, decks.DeckA);
		Assert.Equal(new[] { -1, -1, 1, -1 }, decks.DeckB);
	}

	[Fact]
	public void ADropOnAFilledSlotSwapsADropBesideTheDecksRemovesAndTheWindowReopensWithTheDecks()
	{
		// Saved before the briefing opens, so the deck window starts with unit 1 in A[1], at x =
		// −136 + 150 = 14.
		OpenChallenge(() => { CommonData decks = new CommonData(); decks.DeckA = new[] { 0, 1, -1, -1 }; decks.Save(); });
		OpenDecks();
		Assert.Equal(new Vector3(14, 214, -40), GameObject.Find("Character_1").transform.localPosition);

		DragTo("Character_0", true, 1);
		// Dropping unit 0 on slot 1 swaps the two, so deck A reads {1, 0, −1, −1} and unit 1 now
		// stands in slot 0.
		Assert.Equal(new Vector3(-136, 214, -40), GameObject.Find("Character_1").transform.localPosition);
		DragTo("Character_0", false, 0);
		Vector2 from = ScreenPoint(GameObject.Find("Character_1").transform.position);
		// After unit 0 moves to B[0], leaving A as {1, −1, −1, −1}, unit 1 is dropped at the
		// screen centre, outside both decks, which removes it.
		session.Drag(from.x, from.y, 480, 320);
		session.Frames(2);
		Assert.Null(GameObject.Find("Character_1"));
		Assert.Equal(-1000, Z("DeckA_0"));
		Tap("btnReturn");

		// Read without Restart, so Return has already saved both decks.
		CommonData saved = new CommonData();
		Assert.Equal(new[] { -1, -1, -1, -1 }, saved.DeckA);
		Assert.Equal(new[] { 0, -1, -1, -1 }, saved.DeckB);
	}

	// ---- hearts -----------------------------------------------------------------------------------

	[Fact]
	public void SignedInTheFriendsRankingShowsThePlayerLastWithTheRankAndAHeartGoesToAFriendOnceADay()
	{
		// The first id:name pair is the signed-in player (Bob, fB), and the rest are friends.
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", "fB:Bob;fA:Alice;f1:Cat;f2:Dan;f3:Eve;f4:Fay");
		OpenChallenge(() =>
		{
			string[] friends = { "fA", "f1", "f2", "f3", "f4" };
			for (int i = 0; i < friends.Length; i++)
			{
				GameServer.User friend = session.Server.AddUser("uuid-" + friends[i], friends[i]);
				friend.StageUnlock = 102;
				// Friends score 1200, 1100, 1000, 900 and 800 on stage 101, in list order.
				friend.SetScore(101, 1200 - 100 * i);
			}
		});
		// Five columns, best first; the player, sixth, takes the last one with the rank in digits.
		Assert.Equal("Alice", Text("friendNameTitle_0"));
		Assert.Equal("1,200", Text("friendMoneyTitle_0"));
		// Eve (f3, 900) is fourth; Fay (800) is not shown, because the player takes the fifth
		// column.
		Assert.Equal("Eve", Text("friendNameTitle_3"));
		Assert.Equal("Bob", Text("friendNameTitle_4"));
		Assert.Equal("ranking_6", Manager.rankMaxDatas[0].child.spriteName);
		// The rank sprite's atlas is parented under the menu button.
		Assert.Equal(Manager.menuButton.transform, Manager.rankMaxDatas[0].child.atlas.transform.parent);
		Assert.Null(GameObject.Find("BtnSend_4"));
		Assert.Equal(0, Z("SendCheck0"));

		Tap("BtnSend_0");
		Assert.True(session.FramesUntil(() => Z("SendCheck0") == -15));
		Assert.Equal(new[] { "fB" }, session.Server.HeartsWaiting("fA"));
		Assert.Contains("fA", UserData.SendFaceBookID);
		Tap("BtnSend_0");
		// A condition that never holds simply runs 100 frames, giving a second request time to
		// reach the server; exactly one /heart/sent is expected.
		session.FramesUntil(() => false, 100);
		Assert.Single(session.Server.Received, "/heart/sent");

		// The next day every friend can have a heart again.
		UserData.SendFaceBookTime = "20000101";
		Tap("btnBack");
		Ready("GameMap");
		Tap("StageOn_1");
		Ready("Challenge");
		Assert.Equal(0, Z("SendCheck0"));
		Assert.Null(UserData.SendFaceBookID);
	}

	// ---- play -------------------------------------------------------------------------------------

	[Fact]
	public void PlaySpendsOneTicketThoughTappedTwiceSavesItAndStartsTheBattle()
	{
		OpenChallenge();
		Assert.Equal(5, UserData.heartNum);

		Tap("btnPlay");
		session.Frames(5);
		// session.Tap, because a tap while the curtain closes need not report as taken; only one
		// ticket is spent, 5 → 4.
		session.Tap("btnPlay");	// again, while the curtain closes
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "TD"));
		Assert.Equal(4, UserData.heartNum);

		Restart();
		Assert.Equal(4, UserData.heartNum);
	}

	[Fact]
	public void WithoutATicketPlayOpensTheTicketShopAndBackReturnsToTheMap()
	{
		// A heartTime of now keeps the map from refilling tickets, and 30 coins pay for exactly
		// one refill.
		OpenChallenge(() => { UserData.heartNum = 0; UserData.heartTime = UserData.GetCurrentTime(); UserData.coin = 30; });

		Tap("btnPlay");
		Assert.True(ItemWindowOpen);
		Assert.StartsWith("Tickets", Manager.challengeItemManager.itemText.Text);
		Tap("btnYes");
		// The refill brings tickets to 5 and uses all 30 coins, and the briefing stays open.
		Assert.True(session.FramesUntil(() => UserData.heartNum == 5));
		Assert.Equal(0, UserData.coin);
		Assert.Equal("Challenge", Application.loadedLevelName);

		Tap("btnBack");
		Ready("GameMap");
	}
}
