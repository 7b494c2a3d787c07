using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

public class ResultTests : GameTest
{
	/// <summary>Stage main-sub in TD: one zombie by the start (or none), the record button, start,
	/// until the battle's end has loaded its result or game-over screen.</summary>
	void Battle(int main, int sub, bool unit = true, bool record = false)
	{
		UserData.selectStageMainId = main;
		UserData.selectStageSubId = sub;
		SceneLoadManager loader = SceneLoadManager.GetInstance();
		loader.StartCoroutine(loader.ChangeScene("TD"));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "TD" && GameManager.GetInstance().isFinishLoading()));
		session.Frames(60);
		if (unit)
		{
			session.Touch(356, 196);
			session.Frames(10);
			Assert.Equal("tapped btnSubIcons0(Clone)", session.Tap("btnSubIcons0(Clone)"));
		}
		if (record) Assert.Equal("tapped btnRecOff", session.Tap("btnRecOff"));
		Assert.Equal("tapped btnStart", session.Tap("btnStart"));
		Assert.True(session.FramesUntil(() => GameObject.Find(unit ? "ResultController" : "GameOverController") != null));
	}

	/// <summary>The result's sequence has run to its end (3 s), and a score upload (real time) with it.</summary>
	void Shown()
	{
		session.Frames(90);
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 100000));
	}

	void ToMap(Action leave)
	{
		leave();
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && !UIManager.instance.IsLocked, 600));
	}

	static string Text(string name) { GameObject go = GameObject.Find(name); return go == null ? "" : ((SpriteText)go.GetComponent(typeof(SpriteText))).Text; }
	static StageData Stage(int main) { return (StageData)DataBase.GetSaveData(DataBase.SaveNames.STAGE, main); }

	[Fact]
	public void StageClearCountsTheScoreSavesTicketGpRankPerfectTicketAndBestScoreThenOpensTheNextStage()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		int score, life, seconds;
		try
		{
			Boot();
			UserData.heartNum = 2;
			Battle(1, 1, record: true);
			score = UserData.score;
			life = UserData.life;
			seconds = UserData.clearTime / 30;
			Shown();
		}
		finally { Console.SetOut(console); }
		int total = score + life * 100 + (120 - seconds) * 10;
		Assert.Equal(4, life);
		Assert.Equal(new[] { score.ToString("#,0"), "+400", "(    4)", "+" + ((120 - seconds) * 10).ToString("#,0"), "+" + total.ToString("#,0"), "+" + (total / 10).ToString("#,0") },
			new[] { Text("baseScoreText"), Text("lifeScoreText"), Text("lifeBonusText"), Text("timeScoreText"), Text("totalScoreText"), Text("gpScoreText") });
		Assert.Equal(string.Format("({0:D2}'{1:D2}\")", seconds / 60, seconds % 60), Text("timeBounsText"));
		// Everyplay's share of the recorded battle, with the stage and the total.
		Assert.Contains("[Everyplay] SetMetadata level_name=1-1, score=" + total, log.ToString());
		Assert.Contains("[Everyplay] ShowSharingModal", log.ToString());
		// Three stars on a first clear: the perfect ticket popup holds the screen until closed.
		Assert.Equal("票券1枚get！！\0\0\0", Text("ticketText"));
		session.Touch(480, 320);
		session.Frames(30);
		Assert.Equal("TD", Application.loadedLevelName);
		Assert.Equal("tapped btnClose", session.Tap("btnClose"));
		Assert.Null(GameObject.Find("perfect"));
		ToMap(() => session.Touch(480, 320));

		Restart();
		Assert.Equal(3, UserData.heartNum);
		Assert.Equal(total / 10, UserData.gp);
		Assert.Equal(1, UserData.perfectTicketNum);
		Assert.Equal(3, Stage(1).getRank[0]);
		Assert.Equal(total, UserData.GetMaxScore(1, 1));
		Assert.Equal(2, Stage(1).openSubId);
	}

	[Fact]
	public void StarsFollowTheLifeLeftAndOnlyARaisedRankGivesTheTicketWhileTheBestScoreStays()
	{
		Boot();
		UserData.heartNum = 5;
		Battle(1, 1);
		UserData.life = 2;
		Shown();
		Assert.Equal("", Text("ticketText"));
		Assert.Equal(2, Stage(1).getRank[0]);
		Assert.Equal(0, UserData.perfectTicketNum);
		Assert.Equal(5, UserData.heartNum);
		int best = UserData.GetMaxScore(1, 1);
		ToMap(() => session.Tap("btnNext"));

		// Three stars raise the rank: the perfect ticket, and the higher score is kept.
		Battle(1, 1);
		Shown();
		Assert.Equal(3, Stage(1).getRank[0]);
		Assert.Equal(1, UserData.perfectTicketNum);
		Assert.True(UserData.GetMaxScore(1, 1) > best);
		best = UserData.GetMaxScore(1, 1);
		session.Tap("btnClose");
		ToMap(() => session.Tap("btnNext"));

		// Three stars again: no second ticket, and the same score leaves the best as it was.
		Battle(1, 1);
		Shown();
		Assert.Equal("", Text("ticketText"));
		Assert.Equal(1, UserData.perfectTicketNum);
		Assert.Equal(best, UserData.GetMaxScore(1, 1));
	}

	[Fact]
	public void SignedInTheBestScoreGoesToTheServerUnderThePlayedStageAndExchangeOpensTheExchange()
	{
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_ACCOUNT", "fB:Bob");
		try
		{
			Boot();
			Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
			// The sign-in waits on the server stand-in in real time.
			session.Tap("btnStart");
			Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && !UIManager.instance.IsLocked, 100000));
			Assert.True(NetDataManager.IsCanConnectServer());
			// Page 2 is open; stage 1-1 is played again.
			UserData.OpenStage("2-1");
			Battle(1, 1);
			Shown();
			GameServer.User bob = session.Server.FindUser("fB");
			Assert.Equal(UserData.GetMaxScore(1, 1), bob.Score(101));
			Assert.False(bob.Scores.ContainsKey(201));
			session.Tap("btnClose");
			Assert.Equal("tapped btnExchange", session.Tap("btnExchange"));
			Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Exchange" && !UIManager.instance.IsLocked, 600));
		}
		finally
		{
			FacebookBinding.logout();
			UserData.FriendListData = null;
			UserData.FriendListScoreSort = null;
		}
	}

	[Fact]
	public void GameOverPlaysItsSequenceAndNextGoesBackToTheMapWithNothingGained()
	{
		Boot();
		UserData.heartNum = 2;
		Battle(1, 1, unit: false);
		Assert.Equal("input is locked", session.Tap("btnNext"));
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
		ToMap(() => session.Tap("btnNext"));
		Assert.Equal(2, UserData.heartNum);
		Assert.Equal(0, UserData.gp);
		Assert.Equal(0, UserData.perfectTicketNum);
		Assert.Equal(new[] { 0, 0, 1 }, new[] { Stage(1).getRank[0], UserData.GetMaxScore(1, 1), Stage(1).openSubId });
	}
}
