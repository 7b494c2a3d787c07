/*
 * Tests the power-up and ticket-exchange screens reached from the map. Open boots, runs an
 * optional prepare step, and taps from the title to the map and then to the chosen menu button.
 * Each test taps through a confirm dialog, which shows as PowerUsing(Clone). It then reads
 * UserData and DataBase, and reads them again after Restart to see what was saved. Text reads a
 * named label, and ShowsText searches every active label for a prefix.
 */
using Host;
using UnityEngine;
using Xunit;

public class PowerUpExchangeTests : GameTest
{
	/// <summary>Boot, the player prepared, the title offline, then GameMap's menu button to the screen.</summary>
	void Open(string button, string scene, System.Action prepare = null)
	{
		Boot();
		// prepare runs after boot and before any screen is opened, so the title, the map and the
		// chosen screen are all built from the values it sets.
		if (prepare != null) prepare();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
		Assert.Equal("tapped btnStart", session.Tap("btnStart"));
		// Both loads may take up to 600 frames.
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && !UIManager.instance.IsLocked, 600));
		Assert.Equal("tapped " + button, session.Tap(button));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == scene && !UIManager.instance.IsLocked, 600));
	}

	static string Text(string name) { return ((SpriteText)GameObject.Find(name).GetComponent(typeof(SpriteText))).Text; }

	static bool ShowsText(string start)
	{
		foreach (GameObject go in Engine.Objects)
		{
			// Inactive objects are skipped, so text in a hidden dialog does not count as shown.
			SpriteText t = go.activeInHierarchy ? (SpriteText)go.GetComponent(typeof(SpriteText)) : null;
			if (t != null && t.Text.StartsWith(start)) return true;
		}
		return false;
	}

	[Fact]
	public void PowerUpSpendsGpRaisesTheGradeSavesBothAndGoesBackToTheMap()
	{
		Open("btnPowerUp", "PowerUp", () => UserData.gp = 250);
		Assert.Equal("Zombie", Text("Container_0/CharaText_0"));
		Assert.Equal("100", Text("GpText_0"));

		Assert.Equal("tapped btnPowerUp", session.Tap("btnPowerUp"));
		// The dialog shows the GP owned (250) and the GP needed for grade 1 of the first unit
		// (100).
		Assert.True(ShowsText("所持GP:250") && ShowsText("必要GP:100"));
		Assert.Equal("tapped BtnPowerUp", session.Tap("BtnPowerUp"));
		session.Frames(2);
		// Two frames are enough for the dialog to close after the confirm tap.
		Assert.Null(GameObject.Find("PowerUsing(Clone)"));
		// 250 - 100 = 150 GP, and the grade goes from 1 to 2.
		Assert.Equal(150, UserData.gp);
		Assert.Equal(2, DataBase.GetMonsterData(0).gradeLevel);
		// The screen's GP label is refreshed with the new balance.
		Assert.Equal("150", Text("GpText_0"));

		Assert.Equal("tapped BtnBack_", session.Tap("BtnBack_"));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && !UIManager.instance.IsLocked, 600));
		Restart();
		Assert.Equal(150, UserData.gp);
		Assert.Equal(2, DataBase.GetMonsterData(0).gradeLevel);
	}

	[Fact]
	public void PowerUpIsRefusedWithoutEnoughGpAndAtTheTopGrade()
	{
		Open("btnPowerUp", "PowerUp");
		// GP is set after the screen has opened; the dialog reads it when it opens, and 99 is
		// below the 100 needed.
		UserData.gp = 99;
		Assert.Equal("tapped btnPowerUp", session.Tap("btnPowerUp"));
		Assert.True(ShowsText("GP不足"));
		// "no control" means the confirm button takes no tap while GP is short.
		Assert.Equal("no control BtnPowerUp", session.Tap("BtnPowerUp"));
		Assert.Equal("tapped BtnBcak", session.Tap("BtnBcak"));
		session.Frames(2);
		Assert.Null(GameObject.Find("PowerUsing(Clone)"));
		Assert.Equal(99, UserData.gp);
		Assert.Equal(1, DataBase.GetMonsterData(0).gradeLevel);

		// Grade 10 is the top: no dialog opens.
		DataBase.GetMonsterData(0).gradeLevel = 10;
		// 5000 GP is plenty, so only the grade can stop the dialog.
		UserData.gp = 5000;
		session.Tap("btnPowerUp");
		Assert.Null(GameObject.Find("PowerUsing(Clone)"));
		Assert.Equal(5000, UserData.gp);
	}

	[Fact]
	public void ExchangeSpendsPerfectTicketsAddsTheUnitSavedAndShowsItSoldOut()
	{
		Open("btnTicket", "Exchange", () => { UserData.perfectTicketNum = 5; UserData.OpenStage("1-3"); });
		// The catalogue: every unit but the first in display order, with its ticket price.
		Assert.Equal(new[] { "Bat", "Grave", "Dog", "Piano" }, new[] { Text("Container_1/CharaText_1"), Text("Container_2/CharaText_2"), Text("Container_3/CharaText_3"), Text("Container_4/CharaText_4") });
		// Bat, the second unit, costs 2 tickets.
		Assert.Equal("2", Text("ticketText_1"));

		Assert.Equal("tapped btnExchange", session.Tap("btnExchange"));
		Assert.True(ShowsText("确认是这个组合吗") && ShowsText("所持票券：\0\05枚"));
		Assert.Equal("tapped BtnYes", session.Tap("BtnYes"));
		session.Frames(2);
		Assert.Null(GameObject.Find("PowerUsing(Clone)"));
		// 5 - 2 = 3 tickets, and unit 1 joins the party after unit 0.
		Assert.Equal(3, UserData.perfectTicketNum);
		Assert.Equal(new[] { 0, 1 }, UserData.partyIndexes);
		// The sold-out marker of card 1 sits at z -30 once the unit is owned.
		Assert.Equal(-30, GameObject.Find("UnitSoldout_1").transform.localPosition.z);

		// An owned unit opens no dialog.
		session.Tap("btnExchange");
		Assert.Null(GameObject.Find("PowerUsing(Clone)"));
		Restart();
		Assert.Equal(3, UserData.perfectTicketNum);
		// Ownership and the unit's monster data both come back from the save.
		Assert.True(UserData.IsPartyUnitId(1));
		Assert.NotNull(DataBase.GetMonsterData(1));
	}

	[Fact]
	public void ExchangeIsRefusedBeforeTheUnitsStageAndWithTooFewTickets()
	{
		Open("btnTicket", "Exchange");
		UserData.perfectTicketNum = 5;
		// The bat opens with stage 3: until then its card is locked.
		session.Tap("btnExchange");
		// Stage 1-3 is not open yet, so the dialog shows the lock message and no confirm button.
		Assert.True(ShowsText("此类组合在通关关卡\0\03后"));
		Assert.Equal("no control BtnYes", session.Tap("BtnYes"));
		Assert.Equal("tapped BtnBcak", session.Tap("BtnBcak"));
		session.Frames(2);

		UserData.OpenStage("1-3");
		// 1 ticket is below Bat's price of 2.
		UserData.perfectTicketNum = 1;
		session.Tap("btnExchange");
		Assert.True(ShowsText("票券不足"));
		Assert.Equal("no control BtnYes", session.Tap("BtnYes"));
		Assert.Equal(1, UserData.perfectTicketNum);
		// A refused exchange spends nothing and adds no unit.
		Assert.False(UserData.IsPartyUnitId(1));
	}
}
