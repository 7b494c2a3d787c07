// Shared services: popups (PopupManager, ErrorWindow), sound (SoundManager), analytics and ads
// (FlurryManager, FlurryRecordManager, NoahHandler) and the utilities offered to callers
// (JsonLoader, LitJson.Parser, TweenManager).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Facts drive the game through the inherited session: they step frames, tap controls by path and
/// read state back from the game's singletons.
/// </summary>
public class ServicesTests : GameTest
{
	/// <summary>Boots and waits until the title takes input.</summary>
	void BootToTitle()
	{
		// The fact fails if the UI lock is still held after 300 frames.
		Boot();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
	}

	/// <summary>
	/// Instantiated prefabs carry Unity's "(Clone)" suffix, so a window is found by its prefab name
	/// plus that suffix; null means no such window is open, which the close checks rely on.
	/// </summary>
	static GameObject Window(string name) { return GameObject.Find(name + "(Clone)"); }
	/// <summary>
	/// Reads only the first SpriteText found under the window, so it fits windows whose message is
	/// their first text.
	/// </summary>
	static string Text(GameObject window) { return ((SpriteText)window.GetComponentInChildren(typeof(SpriteText))).Text; }

	/// <summary>The console lines the game prints while the action runs.</summary>
	static string[] Log(Action action)
	{
		// The previous writer is restored in finally, so a throwing action does not leave the
		// console captured for later facts.
		TextWriter before = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(before); }
		// Empty entries are kept, so the text after the final newline becomes an empty last line;
		// callers match whole lines or prefixes.
		return log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
	}

	[Fact]
	public void PopupsOpenAndCloseThroughTheirButtons()
	{
		BootToTitle();
		PopupManager popup = PopupManager.GetInstance();
		bool? answer = null;

		// With true as the third argument the big popup shows Yes but no Return button; Yes calls
		// back with true, and the window is gone a frame later.
		popup.SetBig("Replace the data?", yes => answer = yes, true);
		session.Frames(20);
		Assert.Null(GameObject.Find("PopupBig(Clone)/ButtonReturn"));
		session.Tap("PopupBig(Clone)/ButtonYes");
		Assert.True(answer);
		session.Frames(1);
		Assert.Null(Window("PopupBig"));

		// A callback may open the next popup, which stays up.
		popup.SetSmall("Hello there", yes => { answer = yes; popup.SetText("Data saved."); });
		session.Frames(20);
		// The small popup has only Return, which answers false; its callback opens a text popup
		// while the small one closes.
		Assert.Null(GameObject.Find("PopupSmall(Clone)/ButtonYes"));
		session.Tap("PopupSmall(Clone)/ButtonReturn");
		Assert.False(answer);

		// While the callback's text popup is open, this second text is not shown: the window keeps
		// "Data saved.".
		popup.SetText("Dropped while a popup is open.");
		session.Frames(20);
		Assert.Equal("Data saved.", Text(Window("PopupText")));
		session.Tap("PopupText(Clone)/ButtonYes");
		session.Frames(1);
		Assert.Null(Window("PopupText"));

		// Unit tips for id 1 are expected to hold three entries under the Tips child.
		popup.SetUnitTips(1);
		session.Frames(20);
		Assert.Equal(3, Window("PopupUnitTips").transform.Find("Tips").childCount);
		session.Tap("PopupUnitTips(Clone)/ButtonReturn");

		// The help window for (1, 3) is expected to list three items.
		popup.SetHelpWindow(1, 3);
		session.Frames(20);
		Assert.Equal(3, Window("PopupHelp").GetComponentsInChildren(typeof(UIListItemContainer)).Length);
		session.Tap("PopupHelp(Clone)/ButtonReturn");

		popup.SetUnitWindow(yes => answer = yes);
		session.Frames(5);
		Assert.NotNull(Window("_PopupUnitWindow"));
		// Reset so that the false checked below can only come from DeleteWindow calling the unit
		// window's callback.
		answer = null;
		popup.DeleteWindow();
		session.Frames(1);
		Assert.Null(Window("_PopupUnitWindow"));
		Assert.False(answer);
		// Reset again: the present alerts below must not call that callback.
		answer = null;

		// The present code results: a wrong code closes with back, a success with OK.
		popup.StartCoroutine(popup.Alert(string.Empty, Param.PresentStatus.CODEERROR));
		// The alert's window and text already exist right after StartCoroutine, before any frame
		// is stepped.
		Assert.Equal("コードが正しくありません。\nコードを確認してください。", Text(Window("PopupPresentAlert")));
		Assert.Null(GameObject.Find("PresentOk/BtnOk"));
		// Back closes the code-error alert without calling the earlier callback, so answer stays
		// null.
		session.Tap("Back/BtnBack");
		Assert.Null(answer);
		// On success only the OK button is offered; one frame is stepped before it is tapped.
		popup.StartCoroutine(popup.Alert(string.Empty, Param.PresentStatus.SUCCESS));
		session.Frames(1);
		session.Tap("PresentOk/BtnOk");
		session.Frames(1);
		Assert.Null(Window("PopupPresentAlert"));

		// Assert never ends: its message stays up with no button, and it keeps the caller's input
		// lock, which other popups release.
		UIManager.instance.LockInput();
		popup.StartCoroutine(popup.Assert("CHARA DATA IS FAILED!!"));
		session.Frames(20);
		Assert.Equal("CHARA DATA IS FAILED!!", Text(Window("PopupText")));
		Assert.Null(GameObject.Find("PopupText(Clone)/ButtonYes"));
		Assert.True(UIManager.instance.IsLocked);
	}

	[Fact]
	public void OptionPopupTogglesSoundAndLoadsTheTutorialAndTheOpening()
	{
		BootToTitle();
		PopupManager popup = PopupManager.GetInstance();
		SoundManager sound = SoundManager.GetInstance();

		popup.SetOptionSmall();
		session.Frames(20);
		// The small option popup has no tutorial button, and BGM starts on, so only BGMOn exists
		// at first.
		Assert.Null(GameObject.Find("Buttons/Tutorial"));
		Assert.Null(GameObject.Find("Buttons/BGMOff"));
		// Tapping BGMOn turns music off and stops it; BGMOff, shown in its place, turns music back
		// on and resumes it.
		session.Tap("Buttons/BGMOn");
		Assert.False(sound.isBgmEnabled);
		Assert.False(sound.isPlayingBgm());
		session.Tap("Buttons/SEOn");
		Assert.False(sound.isSeEnabled);
		session.Tap("Buttons/BGMOff");
		Assert.True(sound.isBgmEnabled);
		Assert.True(sound.isPlayingBgm());
		session.Tap("PopupOptionSmall(Clone)/ButtonReturn");

		// The big one also offers the tutorial (a battle of the selected stage) and the opening.
		UserData.selectStageMainId = 1;
		// Stage 1-2 is selected first; the big popup's Tutorial button must then load the Tutorial
		// scene with a TutorialManagerTwo present.
		UserData.selectStageSubId = 2;
		popup.SetOptionBig();
		session.Frames(20);
		// SEOff shows because SE was switched off in the small popup and never switched back on.
		Assert.NotNull(GameObject.Find("Buttons/SEOff"));
		session.Tap("Buttons/Tutorial");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Tutorial" && TutorialManagerTwo.GetInstance() != null, 300));
		popup.SetOptionBig();
		session.Frames(20);
		session.Tap("Buttons/Opening");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Opening" && !UIManager.instance.IsLocked, 300));
		// Tap reports "tapped " plus the control's name when it lands, so this checks that the
		// opening's start button takes input.
		Assert.Equal("tapped btnStart", session.Tap("btnStart"));
	}

	[Fact]
	public void SoundPlaysByIdAndItsSettingsSurviveARestart()
	{
		BootToTitle();
		SoundManager sound = SoundManager.GetInstance();
		Assert.True(sound.isPlayingBgm());
		// The title track must be the Title entry of _bgmData, indexed by the enum's int value.
		Assert.Same(sound._bgmData[(int)SoundManager.BGM_ID.Title].clip, sound._bgmPlayer.clip);

		// playSe returns a handle that isPlayingSe accepts.
		int se = sound.playSe(SoundManager.SE_ID.CLICK);
		Assert.True(sound.isPlayingSe(se));
		Assert.Equal(-1, sound.playSe(SoundManager.SE_ID.CLICK));	// just started: not played twice
		// Handles count up, and the refused CLICK took none, so BOMB gets se + 1.
		Assert.Equal(se + 1, sound.playSe(SoundManager.SE_ID.BOMB));
		int voice = sound.playVoice(SoundManager.VOICE_ID.SCREAM_ARMY);
		Assert.True(sound.isPlayingVoice(voice));

		// Switching SE off stops the playing SE and voice and refuses new SE with -1.
		sound.isSeEnabled = false;
		Assert.False(sound.isPlayingSe(se));
		Assert.False(sound.isPlayingVoice(voice));
		Assert.Equal(-1, sound.playSe(SoundManager.SE_ID.CLICK));
		// Both switches are left off, so the restart shows whether they persist.
		sound.isBgmEnabled = false;

		// The SoundManager is fetched again after the restart rather than reusing the old
		// reference.
		Restart();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
		sound = SoundManager.GetInstance();
		Assert.False(sound.isSeEnabled);
		Assert.False(sound.isPlayingBgm());	// the title's track waits, paused
		// Re-enabling BGM resumes the paused title track, the same clip as on the first boot.
		sound.isBgmEnabled = true;
		Assert.True(sound.isPlayingBgm());
		Assert.Same(sound._bgmData[(int)SoundManager.BGM_ID.Title].clip, sound._bgmPlayer.clip);
	}

	[Fact]
	public void AnalyticsAndAdCallsReachTheirPlugins()
	{
		// The boot itself runs inside Log, so plugin messages written during startup are captured.
		string[] log = Log(BootToTitle);
		Assert.Contains("--  FlurryManager:Initialize() _isInitialize=False", log);
		// Off-device the ad service answers every connect with a failure: three retries, then none.
		Assert.Equal(4, log.Count(l => l == "NoahConnect------------=Failure"));
		// Ten more frames log nothing that starts with Noah, so the retries have stopped.
		Assert.Empty(Log(() => session.Frames(10)).Where(l => l.StartsWith("Noah")));
		Assert.False(NoahHandler.isConnect);

		// A single int is passed as a UnityScript array; logEvent reports the point's enum name
		// and one parameter.
		log = Log(() => FlurryRecordManager.GetInstance().Record(Param.FlurryPoint.CLEAR_STAGE, (UnityScript.Lang.Array)(System.Array)new int[] { 12 }));
		Assert.Contains("--  FlurryManager:logEvent() inEventName=CLEAR_STAGE Parameters.Length=1", log);
		// With no network, logEvent writes nothing; reachability is restored in finally so later
		// facts keep a network.
		Application.internetReachability = NetworkReachability.NotReachable;
		try { Assert.DoesNotContain(Log(() => FlurryManager.logEvent("ITEM_BUY")), l => l.Contains("logEvent")); }
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

		// The ad wall closes in the orientation it names, which is then let go.
		NoahHandler.Instance.NoahBannerWallViewControllerDidFnish("3");
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		session.Frames(4);
		Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
		// Reset so later facts start in landscape.
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	[Fact]
	public void JsonLoaderReadsTablesListsAndValues()
	{
		string json = "{\"user\":{\"name\":\"ann\"},\"list\":[{\"id\":3},{\"id\":4}],\"nums\":[1,2],\"n\":5,\"empty\":\"\"}";
		// GetValue walks the keys in order: strings select object members and ints select list
		// items.
		Assert.Equal("ann", JsonLoader.GetValue(json, "user", "name"));
		Assert.Equal(4, JsonLoader.GetValue(json, "list", 1, "id"));
		// An index past the end of "list" gives null rather than throwing.
		Assert.Null(JsonLoader.GetValue(json, "list", 2, "id"));
		// For "nums", a list of plain numbers, the walk returns the whole two-item list even
		// though an index and a key follow.
		Assert.Equal(2, ((ArrayList)JsonLoader.GetValue(json, "nums", 1, "id")).Count);
		// Numbers come back boxed as int, so they compare equal to the int 5.
		Assert.Equal(5, JsonLoader.GetValue(json, "n"));
		Assert.Null(JsonLoader.GetValue(json, "none"));

		object table = JsonLoader.GetObject(json);
		// GetCount gives 2 for the two-item list, 1 for the number n, and 0 for both the empty
		// string and the missing key.
		Assert.Equal(new[] { 2, 1, 0, 0 }, new[] { "list", "n", "empty", "none" }.Select(name => JsonLoader.GetCount(table, name)));
	}

	/// <summary>
	/// Public fields only, a float and a long, to check how Parser maps numbers that are not int.
	/// </summary>
	public class Sample
	{
		public float rate;
		public long total;
	}

	[Fact]
	public void ParserWritesFloatsAndReadsIntoFloatAndLongFields()
	{
		// The float is written without trailing zeros and the long as a plain integer, with fields
		// in declaration order.
		Assert.Equal("{\"rate\":1.5,\"total\":7}", LitJson.Parser.ToJson(new Sample { rate = 1.5f, total = 7 }));
		Sample back = LitJson.Parser.ToObject<Sample>("{\"rate\":2.25,\"total\":3}");
		// 2.25 is exact in binary, so exact equality holds.
		Assert.Equal(2.25f, back.rate);
		Assert.Equal(3L, back.total);
	}

	[Fact]
	public void TweensRunEachCurveFromStartToEnd()
	{
		Boot();
		new GameObject("Tweens").AddComponent<TweenManager>();
		var values = new Dictionary<TweenType, List<float>>();
		int ended = 0;
		// Each curve type gets one 0.05 s tween from 10 to 30; GetCurveValue is checked at time 0
		// and at the full duration, to 3 decimals.
		foreach (TweenType type in Enum.GetValues(typeof(TweenType)))
		{
			List<float> seen = values[type] = new List<float>();
			TweenData tween = TweenManager.Instance.Create(type, 0.05f, 10, 30, v => seen.Add(v));
			Assert.Equal(10, tween.GetCurveValue(0), 3);
			Assert.Equal(30, tween.GetCurveValue(0.05f), 3);
			tween.Play(d => ended++);
		}
		// Each frame sleeps 2 ms so that time passes; the wait ends once every curve has called
		// back.
		Assert.True(session.FramesUntil(() => { Thread.Sleep(2); return ended == values.Count; }, 1000));
		// Three extra frames show that no tween ends a second time.
		session.Frames(3);
		Assert.Equal(values.Count, ended);
		foreach (List<float> seen in values.Values)
		{
			// Every curve must land exactly on 30 and never step down by more than 0.001.
			Assert.Equal(30, seen.Last());
			Assert.All(seen.Zip(seen.Skip(1), (a, b) => b - a), step => Assert.True(step >= -1e-3f));
		}
	}

	[Fact]
	public void TweensPlayAgainAfterClearLoopFromTheirEndCallbackAndStartOthersThere()
	{
		Boot();
		new GameObject("Tweens").AddComponent<TweenManager>();
		TweenManager tweens = TweenManager.Instance;
		int cleared = 0, loops = 0;
		float other = 0;
		// This tween is played, the manager is cleared, and the tween is played again; its end
		// callback must still fire exactly once.
		TweenData replayed = tweens.Create(TweenType.LinearIn, 0.01f, 0, 1, v => { });
		replayed.Play();
		tweens.Clear();
		replayed.Play(d => cleared++);
		TweenData second = tweens.Create(TweenType.LinearIn, 0.01f, 0, 1, v => other = v);
		// again replays its own tween from inside its end callback until loops reaches 3, then
		// starts second from that same callback.
		TweenEndCallback again = null;
		again = d => { if (++loops < 3) d.Play(again); else second.Play(); };
		tweens.Create(TweenType.LinearIn, 0.01f, 0, 1, v => { }).Play(again);
		bool done = false;
		// The wait runs under Log, and no line may start with Exception, so replaying or starting
		// tweens from an end callback must not throw.
		string[] log = Log(() => done = session.FramesUntil(() => { Thread.Sleep(2); return cleared == 1 && loops == 3 && other == 1; }, 300));
		Assert.True(done);
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
	}
}
