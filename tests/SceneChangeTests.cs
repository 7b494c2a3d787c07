using System.Linq;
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
		Assert.Contains(GameObject.Find("Effects").transform.Cast<Transform>(), t => t.gameObject.activeSelf);

		session.Frames(1);
		Assert.Equal("input is locked", session.Tap("btnStart"));
		Assert.NotNull(GameObject.Find("LoadingBoard"));

		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap" && GameObject.Find("LoadingBoard") == null));
		Assert.Null(GameObject.Find("TopTwo"));
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
	}
}
