/*
 * Follows scene changes from the title to the map, then through Challenge into TD. While each load
 * is covered, input is locked, and it is freed once the new scene runs.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class SceneChangeTests : GameTest
{
	[Fact]
	public void AChangeCoversTheLoadWithInputLockedThenFreesItAndTapsSparkle()
	{
		Boot();
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked));
		Assert.Equal("tapped btnStart", session.Tap("btnStart"));
		// Right after the tap, at least one child of Effects is active, which is the tap sparkle.
		Assert.Contains(GameObject.Find("Effects").transform.Cast<Transform>(), t => t.gameObject.activeSelf);

		session.Frames(1);
		// One frame later the change has begun, and taps are refused.
		Assert.Equal("input is locked", session.Tap("btnStart"));
		Assert.NotNull(GameObject.Find("LoadingBoard"));

		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && GameObject.Find("LoadingBoard") == null));
		// Once the map has loaded, the title's root object is gone.
		Assert.Null(GameObject.Find("TopTwo"));
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));

		// To the battle: the curtain closes on the screen during the change and opens once it runs.
		Assert.Equal("tapped StageOn_1", session.Tap("StageOn_1"));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "Challenge" && !UIManager.instance.IsLocked));
		Assert.Equal("tapped btnPlay", session.Tap("btnPlay"));
		// Taps made during the change to the battle are refused.
		Assert.Equal("input is locked", session.Tap("btnSetFormation"));
		// Commands.Show lists the scene's object paths; the curtain shows under the Boot loading
		// object until TD runs.
		Assert.True(session.FramesUntil(() => Commands.Show().Contains("Boot/LoadingRight/Curtain(Clone)/NowLoading(Clone)")));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "TD" && !UIManager.instance.IsLocked));
		Assert.DoesNotContain("Curtain", Commands.Show());
	}
}
