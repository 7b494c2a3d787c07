// The battle (jobs 21-25 and the record toggles of 31): the TD scene reached as the briefing's play
// button reaches it, units placed by a touch on the map and a tap on the popup's unit button.
// Stage 1-1's camera starts at the grid centre, so a touch at (356, 196) picks block (4, 3); the
// camera then centres on that block, so the unit there sits at (480, 320) and block (12, 6) is at
// (740, 420).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Facts reach the TD scene through ToTD and place units only through Place, which waits until the
/// popup's button is enabled before tapping it.
/// </summary>
public class TDTests : GameTest
{
	/// <summary>
	/// Looked up anew on every access, so after a retry reloads the scene it returns the new
	/// TDManager.
	/// </summary>
	static TDManager TD { get { return (TDManager)UnityEngine.Object.FindObjectOfType(typeof(TDManager)); } }
	static CharaManager Chara { get { return TD.charaManager; } }

	/// <summary>
	/// before runs after Boot and before the scene change, so UserData changes such as items, units
	/// or bombs are in place when the stage sets up.
	/// </summary>
	void ToTD(int main, int sub, Action before = null)
	{
		Boot();
		if (before != null) before();
		UserData.selectStageMainId = main;
		UserData.selectStageSubId = sub;
		SceneLoadManager loader = SceneLoadManager.GetInstance();
		loader.StartCoroutine(loader.ChangeScene("TD"));
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "TD" && !UIManager.instance.IsLocked, 300));
		session.Frames(30);
	}

	static bool Ready(string control)
	{
		// A control counts as ready only when it exists, has controlIsEnabled set, and no UI lock
		// is held.
		return Host.Session.Control(control) != null && Host.Session.Control(control).controlIsEnabled && !UIManager.instance.IsLocked;
	}

	/// <summary>The menu of a placed unit, once its buttons are wired.</summary>
	static bool Menu() { return GameObject.Find("charaIcons0(Clone)") != null && !UIManager.instance.IsLocked; }

	/// <summary>A touch on the map, then a tap on the unit popup's button.</summary>
	void Place(float x, float y, string button = "btnSubIcons0(Clone)")
	{
		// The touch opens the unit popup for the block it picks; its button then has up to 30
		// frames to become enabled.
		session.Touch(x, y);
		Assert.True(session.FramesUntil(() => Ready(button), 30));
		Assert.Equal("tapped " + button, session.Tap(button));
		session.Frames(3);
	}

	void Start()
	{
		Assert.Equal("tapped btnStart", session.Tap("btnStart"));
		// The battle runs at FrameRate 1, and pausing sets it to 0, so this waits until the clock
		// is running.
		Assert.True(session.FramesUntil(() => TimeManager.FrameRate == 1, 30));
	}

	/// <summary>The shown digits of a HUD number (digits parked off screen left out).</summary>
	static string Digits(TDUIAtlasData[] number, int from)
	{
		// Keeps the last character of each shown digit's sprite name and skips digits parked at x
		// = -1000; sprites ending in 6, 0, 0 read as "600".
		return string.Concat(number.Skip(from).Where(d => d.child.position.x != -1000).Select(d => d.child.spriteName.Last()));
	}

	/// <summary>
	/// The result and game-over screens are detected by their controller object existing.
	/// </summary>
	static bool Ended(string controller) { return GameObject.Find(controller) != null; }

	[Fact]
	public void StageSetupReadsTheMastersUsesTheCostItemPlaysTheBgmAndWaitsForTheTutorial()
	{
		// COST is set to 1 before setup; the stage must use it up and double the initial cost.
		ToTD(1, 2, () => UserData.items[(int)Param.Items.COST] = 1);
		StageMaster stage = Chara.editorStage;
		Assert.Equal(stage.initCost * 2, UserData.cost);
		// Read from the second digit onward, the cost HUD shows 600, twice an initCost of 300.
		Assert.Equal("600", Digits(TD.uiManager.costSpriteDatas, 1));
		Assert.Equal(stage.limitNum, UserData.life);
		Assert.Equal(0, UserData.items[(int)Param.Items.COST]);
		// One enemy entry exists up front for each appearance in the stage's wave data.
		Assert.Equal(stage.waveData.appearNum, Chara.editorEnemys.Count);
		// Route distances are computed during setup, so the first start tile already has a
		// positive currDist.
		Assert.True(stage.mapMaster.getHexData(stage.mapMaster.startPos[0]).currDist > 0);
		// The BGM clip is named "sound" followed by the BGM id's number.
		Assert.Equal("sound" + (int)SoundManager.BGM_ID.BOSS_BACK_1, SoundManager.GetInstance()._bgmPlayer.clip.name);

		TutorialManagerTwo tutorial = TutorialManagerTwo.GetInstance();
		// Stage 1-2 opens a looping tutorial, and during it a map touch opens no selection icon;
		// BtnOk ends the loop and is the only child left.
		Assert.True(tutorial.IsLoop);
		session.Touch(356, 196);
		session.Frames(3);
		Assert.Null(GameObject.Find("SelectIcon(Clone)"));
		session.Tap("BtnOk");
		Assert.False(tutorial.IsLoop);
		Assert.Equal(new[] { "BtnOk" }, tutorial.turorialManager.transform.Cast<Transform>().Select(t => t.name));
		// Once the tutorial has ended, the same touch places a unit normally.
		Place(356, 196);
		Assert.Single(Chara.editorUnits);
	}

	[Fact]
	public void PlacedUnitsWinTheStageAndTheResultOpens()
	{
		ToTD(1, 1);
		Place(356, 196);
		Place(740, 420);
		// Two placements take the cost from 300 to 100, at 100 each.
		Assert.Equal(100, UserData.cost);
		Start();
		Assert.True(session.FramesUntil(() => Chara.enemyDestroyNum > 0, 600));
		// The first kill pays 50 cost and 100 score.
		Assert.Equal(150, UserData.cost);
		Assert.Equal(100, UserData.score);
		Assert.True(session.FramesUntil(() => Ended("ResultController"), 1500));
		// When the result opens every enemy is dead, and life is still the full 4.
		Assert.Equal(Chara.editorEnemys.Count, Chara.editorEnemys.Values.Count(e => e.charaState == Param.CharaState.DEAD));
		Assert.Equal(4, UserData.life);
		// The wave HUD, read from its third digit, shows "22".
		Assert.Equal("22", Digits(TD.uiManager.waveSpriteDatas, 2));
	}

	[Fact]
	public void EscapedEnemiesCostLifeUntilTheGameIsOver()
	{
		ToTD(1, 1);
		Start();
		// With no units placed, enemies get through; the first escape drops life below 4, and the
		// limit HUD reads "03".
		Assert.True(session.FramesUntil(() => UserData.life < 4, 1500));
		Assert.Equal("03", Digits(TD.uiManager.limitSpriteDatas, 2));
		// Losing one life is not game over; the game-over controller appears only at life 0, and
		// time then stops at FrameRate 0.
		Assert.False(Chara.isGameOver);
		Assert.True(session.FramesUntil(() => Ended("GameOverController"), 600));
		Assert.Equal(0, UserData.life);
		Assert.Equal(0, TimeManager.FrameRate);
	}

	[Fact]
	public void UnitsAttackAgainOnceTheirAttackSpeedHasPassed()
	{
		ToTD(1, 1);
		Place(356, 196);
		UnitData zombie = (UnitData)Chara.editorUnits[0];
		// destroyTotalNum already counts earlier kills, so it must grow by exactly this battle's
		// destroyNum.
		int total = zombie.destroyTotalNum;
		Start();
		Assert.True(session.FramesUntil(() => zombie.destroyNum >= 2, 600));
		Assert.Equal(total + zombie.destroyNum, zombie.destroyTotalNum);
	}

	[Fact]
	public void SkillsPutTheirBuffOnTheTarget()
	{
		// AddUnit(1) before setup gives the party a second unit, which is then chosen with
		// btnSubIcons1.
		ToTD(1, 1, () => UserData.AddUnit(1));
		Place(356, 196, "btnSubIcons1(Clone)");
		Start();
		UnitData slowed = null;
		// Waits for the first enemy carrying any buff; its move must equal baseMove * 3 / 2 in
		// integer math, so a baseMove of 5 gives 7.
		Assert.True(session.FramesUntil(() => (slowed = Chara.editorEnemys.Values.FirstOrDefault(e => e.buffDatas.Count > 0)) != null, 600));
		Assert.Equal(slowed.baseMove * 3 / 2, slowed.move);
	}

	[Fact]
	public void NextWaveButtonPaysTheTimeLeftTheClockStopsAtZeroAfterTheLastAndAFastAreaDragSpeedsTimeUp()
	{
		ToTD(1, 1);
		Start();
		// The next-wave button is disabled right after the start and becomes ready within 120
		// frames.
		Assert.False(Ready("btnNextWave"));
		Assert.True(session.FramesUntil(() => Ready("btnNextWave"), 120));
		// Frames left until wave 1 is due, taken just before the tap.
		int left = Chara.editorStage.waveDatas[1].waveFrame - TimeManager.frameProgress;
		Assert.Equal("tapped btnNextWave", session.Tap("btnNextWave"));
		Assert.True(session.FramesUntil(() => Chara.editorStage.waveId == 1, 5));
		WaveMaster wave = Chara.editorStage.waveDatas[0];
		// The payout above the 300 starting cost is appearNum * getCost * left / waveFrame / 2 of
		// wave 0; the lower bound allows up to four frames to pass before payment. For example,
		// appearNum 2, getCost 50, waveFrame 100 and left 60 give 30.
		Assert.InRange(UserData.cost - 300, wave.appearNum * wave.getCost * (left - 4) / wave.waveFrame / 2, wave.appearNum * wave.getCost * left / wave.waveFrame / 2);

		int before = TimeManager.frameProgress;
		// A quick drag in the lower-left area advances 1 + 10 * 4 + 1 = 42 frames at once, and
		// FrameRate is back to 1 afterwards.
		session.Drag(50, 600, 100, 600);
		Assert.Equal(1 + 10 * 4 + 1, TimeManager.frameProgress - before);
		Assert.Equal(1, TimeManager.FrameRate);
		// After the last wave every clock digit after the first shows 0.
		Assert.All(TD.uiManager.timeSpriteDatas.Skip(1), d => Assert.Equal("time_num_0", d.child.spriteName));
	}

	[Fact]
	public void DragPansAndPinchZoomsTheMapCamera()
	{
		ToTD(1, 1);
		Start();
		Transform camera = TD.cameraObjects.transform;
		// A drag of 100 by 50 pixels is expected to move the camera to local (188, -206), with z
		// staying at -500.
		session.Drag(400, 300, 500, 350);
		Assert.Equal(new Vector3(188, -206, -500), camera.localPosition);
		session.Pinch(100);
		Assert.Equal(260, camera.GetComponent<Camera>().orthographicSize);
	}

	[Fact]
	public void UnitMenuLevelsUpAndSellsAPlacedUnit()
	{
		ToTD(1, 1);
		Place(356, 196);
		// Placing one unit costs 100 of the 300.
		Assert.Equal(200, UserData.cost);
		UnitData zombie = (UnitData)Chara.editorUnits[0];
		// The placed unit sits at (480, 320) on screen, so this touch opens its menu.
		session.Touch(480, 320);
		Assert.True(session.FramesUntil(Menu, 30));
		session.Tap("charaIcons0(Clone)");
		// Levelling up to 2 costs 120, taking the cost from 200 to 80.
		Assert.Equal(2, zombie.level);
		Assert.Equal(80, UserData.cost);
		session.Frames(3);

		session.Touch(480, 320);
		Assert.True(session.FramesUntil(Menu, 30));
		// At cost 80 the level-up icon is shown but not enabled.
		Assert.False(Ready("charaIcons0(Clone)"));
		session.Tap("btnSell");
		// Before the battle, selling refunds sellCost for level 2 at once and frees block (4, 3).
		Assert.Equal(80 + zombie.monsterData.sellCost(2), UserData.cost);
		Assert.False(Chara.mapManager.mapMaster.getHexData(new Vector2(4, 3)).isUnit);
	}

	[Fact]
	public void UnitIconsAreGreyedWhileTheCostIsShortAndPathBlocksAreRefused()
	{
		ToTD(1, 1);
		// This touch picks a block on the path: the camera still centres on it at (224, -64), but
		// no selection icon appears.
		session.Touch(420, 132);
		session.Frames(5);
		Assert.Equal(new Vector3(224, -64, -500), TD.cameraObjects.transform.localPosition);
		Assert.Null(GameObject.Find("SelectIcon(Clone)"));
		// The refused block's free tiles are not left reserved.
		Assert.DoesNotContain(Enumerable.Range(0, 18 * 16), i => Chara.mapManager.mapMaster.getHexData(new Vector2(i % 18, i / 18)).isAppointUnit);
		// At 99, one short of a unit's 100, the popup opens but its icon is not enabled; raising
		// cost to 100 enables it within 3 frames without reopening the popup.
		UserData.cost = 99;
		session.Touch(420, 388);
		session.Frames(5);
		Assert.NotNull(Host.Session.Control("btnSubIcons0(Clone)"));
		Assert.False(Ready("btnSubIcons0(Clone)"));
		UserData.cost = 100;
		Assert.True(session.FramesUntil(() => Ready("btnSubIcons0(Clone)"), 3));
	}

	[Fact]
	public void AFieldBlockThatCutsTheOnlyRouteIsRefused()
	{
		ToTD(2, 1);
		// Stage 2-1 shows BtnOk first, so it is tapped before any touch on the map.
		session.Tap("BtnOk");
		session.Frames(1);
		// This block would cut the only route: the camera centres on it, but no selection appears.
		session.Touch(548, 324);
		session.Frames(5);
		Assert.Equal(new Vector3(352, -256, -500), TD.cameraObjects.transform.localPosition);
		Assert.Null(GameObject.Find("SelectIcon(Clone)"));
		// Because the refused touch moved the camera, this spot picks tile (7, 6), which is
		// accepted.
		Place(388, 292);
		Assert.True(Chara.mapManager.mapMaster.getHexData(new Vector2(7, 6)).isUnit);
	}

	[Fact]
	public void TheRouteCutsDiagonallyPastTilesThatAnotherRouteReachedFirst()
	{
		ToTD(2, 1);
		session.Tap("BtnOk");
		session.Frames(1);
		// The unit at tile (9, 7) forces the route to change, and the distance below is measured
		// after that.
		Place(516, 324);
		MapMaster map = Chara.mapManager.mapMaster;
		Assert.True(map.getHexData(new Vector2(9, 7)).isUnit);
		// One diagonal step (14) in place of two straight ones (10 + 10): 128, not 134.
		Assert.Equal(128, map.getHexData(new Vector2(6, 7)).currDist);
	}

	[Fact]
	public void SellingDuringTheBattleRefundsHalfAfterTheSellTimeAndFreesTheInput()
	{
		ToTD(1, 1);
		Place(356, 196);
		Start();
		int cost = UserData.cost;
		session.Touch(480, 320);
		Assert.True(session.FramesUntil(Menu, 30));
		// During the battle a sale pays nothing at once; the 25 refund arrives within 100 frames,
		// and the unit and its block are freed.
		session.Tap("btnSell");
		Assert.Equal(cost, UserData.cost);
		Assert.True(session.FramesUntil(() => UserData.cost > cost, 100));
		Assert.Equal(cost + 25, UserData.cost);
		Assert.Empty(Chara.editorUnits);
		Assert.False(Chara.mapManager.mapMaster.getHexData(new Vector2(4, 3)).isUnit);
		// The menu must be gone and input free before btnStop will take the tap.
		Assert.True(session.FramesUntil(() => GameObject.Find("UnitMenu(Clone)") == null && !UIManager.instance.IsLocked, 30));
		Assert.Equal("tapped btnStop", session.Tap("btnStop"));
		Assert.True(session.FramesUntil(() => Ready("btnRestart"), 30));
		session.Tap("btnRestart");
		// A unit placed after the sale is found by its id, not by its place in the list.
		Place(480, 320);
		UnitData zombie = (UnitData)Chara.editorUnits[0];
		Assert.True(session.FramesUntil(() => zombie.destroyNum > 0, 600));
	}

	[Fact]
	public void BombKillsEveryEnemyOnTheFieldAndTheCountIsSaved()
	{
		// bombNum is set before setup, so the HUD shows "2"; the bomb stays disabled until the
		// battle starts.
		ToTD(1, 1, () => UserData.bombNum = 2);
		Assert.Equal("2", TD.uiManager.txtBombNum_.Text);
		Assert.False(Ready("btnBomb"));
		// A stop and play before the start leave it locked.
		session.Tap("btnStop");
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 30));
		session.Tap("btnRestart");
		Assert.True(session.FramesUntil(() => Ready("btnStart"), 30));
		Assert.False(Ready("btnBomb"));
		Start();
		// Waits until exactly two enemies exist; the bomb clears them at once and scores 100 each.
		Assert.True(session.FramesUntil(() => Chara.getExistEnemy().Count == 2, 200));
		session.Tap("btnBomb");
		Assert.Empty(Chara.getExistEnemy());
		Assert.Equal(200, UserData.score);
		// The count drops to 1 within 60 frames rather than at the tap, and after Restart it is
		// still 1, so it was saved.
		Assert.True(session.FramesUntil(() => UserData.bombNum == 1, 60));
		Assert.Equal("1", TD.uiManager.txtBombNum_.Text);
		Restart();
		Assert.Equal(1, UserData.bombNum);
	}

	[Fact]
	public void PauseMenuStopsTimeKeepsTheSoundSwitchesAndQuitsToTheMap()
	{
		ToTD(1, 1);
		Start();
		session.Tap("btnStop");
		// Stopping sets FrameRate to 0 at once; the pause menu takes input once the lock is
		// released.
		Assert.Equal(0, TimeManager.FrameRate);
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 30));
		// Both sound switches turn off, and btnBGM_Off appears in place of the on state.
		session.Tap("btnBGM");
		session.Tap("btnSE");
		Assert.False(SoundManager.GetInstance().isBgmEnabled);
		Assert.False(SoundManager.GetInstance().isSeEnabled);
		Assert.NotNull(GameObject.Find("btnBGM_Off"));
		session.Tap("btnRestart");
		// Resuming puts FrameRate back to 1.
		Assert.Equal(1, TimeManager.FrameRate);
		Assert.True(session.FramesUntil(() => Ready("btnStop"), 30));

		session.Tap("btnStop");
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 30));
		// Return asks first: No closes the question and stays in battle, while Yes loads GameMap.
		session.Tap("btnReturn");
		Assert.NotNull(GameObject.Find("buttonYes"));
		session.Tap("buttonNo");
		Assert.Null(GameObject.Find("buttonYes"));
		session.Tap("btnReturn");
		session.Tap("buttonYes");
		Assert.True(session.FramesUntil(() => Application.loadedLevelName == "GameMap", 300));
		// The BGM switch set in the pause menu survives a restart.
		Restart();
		Assert.False(SoundManager.GetInstance().isBgmEnabled);
	}

	[Fact]
	public void RetryReloadsTheStageFromItsStart()
	{
		ToTD(1, 1);
		Place(356, 196);
		Start();
		session.Tap("btnStop");
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 30));
		session.Tap("btnRetry");
		session.Tap("buttonYes");
		// The old TDManager is kept so the wait can recognise the reloaded scene by its new
		// instance.
		TDManager old = TD;
		Assert.True(session.FramesUntil(() => TD != null && TD != old && !UIManager.instance.IsLocked, 300));
		// The reload drops placed units, restores the 300 cost, and leaves the battle not started.
		Assert.Empty(Chara.editorUnits);
		Assert.Equal(300, UserData.cost);
		Assert.False(Chara.isStart);
	}

	[Fact]
	public void RecordSwitchRecordsFromTheStartButton()
	{
		ToTD(1, 1);
		// Recording starts off, so only btnRecOff exists.
		Assert.Null(GameObject.Find("btnRecOn"));
		session.Tap("btnRecOff");
		Assert.True(TD.GetRecFlag());
		Assert.NotNull(GameObject.Find("btnRecOn"));
		Start();
		session.Tap("btnStop");
		// Stopping the battle pauses the recording, and resuming continues it.
		Assert.True(Everyplay.SharedInstance.IsPaused());
		Assert.True(session.FramesUntil(() => Ready("btnRestart"), 30));
		session.Tap("btnRestart");
		Assert.False(Everyplay.SharedInstance.IsPaused());
	}

	[Fact]
	public void ASineEffectAddsUpItsWavesAndRemoveAllDestroysTheEffectAtlasesOnly()
	{
		ToTD(1, 1);
		Place(356, 196);
		CharaFieldData field = ((UnitData)Chara.editorUnits[0]).charaField;
		EffectManager effects = EffectManager.GetInstance();
		// Two sine waves of power 10 and 5, each over one half turn, with the effect moving for 2
		// frames.
		EffectData sine = new EffectData { moveType = EffectData.MoveType.SIN_CURVE, sinWavePower = new[] { 10f, 5f },
			sinWaveHalfRotateNum = new[] { 1, 1 }, frameEffect = new FrameEffect { isLoop = true, moveFrame = 2 } };
		sine.init(effects, 99, field, field, 0);
		sine.update(1);
		sine.update(1);	// halfway, where both waves are at their crest
		effects.frontEffectAtlas.onUpdate(0);
		// Takes the first four vertices of the front atlas mesh, which form this effect's quad.
		Vector3[] quad = effects.frontEffectAtlas.GetComponent<MeshFilter>().sharedMesh.vertices.Take(4).ToArray();
		// Both crests add up, 10 + 5, so the quad's average y is targetPos.y + 15.
		Assert.Equal(field.targetPos.y + 15, quad.Average(v => v.y), 3);

		Transform root = GameObject.Find("Effects").transform;
		int objects = root.childCount;
		// A Smoke effect is set so RemoveAll has an active effect to clear; afterwards exactly
		// effectAtlas.Length children are gone from Effects, and none left is an LHSpriteAtlas.
		effects.Set("Smoke", field, field, 0);
		effects.RemoveAll();
		session.Frames(1);
		Assert.Equal(objects - effects.effectAtlas.Length, root.childCount);
		Assert.DoesNotContain(root.Cast<Transform>(), t => t.GetComponent<LHSpriteAtlas>() != null);
	}

	/// <summary>An atlas sorting its sprites by depth with the comparer, built as its template would be.</summary>
	static LHSpriteAtlas SortingAtlas()
	{
		GameObject go = new GameObject("atlas");
		// The object is inactive while the fields are set; Unity defers the component's Awake
		// until activation, so setup sees these values.
		go.SetActive(false);
		LHSpriteAtlas atlas = go.AddComponent<LHSpriteAtlas>();
		atlas.spriteDatas = new LHSpriteAtlas.Sprite[0];
		atlas.animDatas = new LHSpriteAtlas.Anim[0];
		atlas.mergeNum = 4;
		atlas.isSort = atlas.dontUseSortedList = true;
		go.SetActive(true);
		return atlas;
	}

	[Fact]
	public void MergedSpritesKeepDepthOrderAndPivotAndFaceTheCameraAfterTheAtlasIsEnabled()
	{
		Boot();
		LHSpriteAtlas atlas = SortingAtlas();
		// One update runs before isEnabled is set, so the sprites added afterwards are drawn by an
		// already enabled atlas.
		atlas.onUpdate(0);
		atlas.isEnabled = true;
		Vector2 size = new Vector2(64, 64);
		LHMeshChild2D moved = new LHMeshChild2D("b", new Vector3(100, -100, 0), size);
		LHMeshChild2D turned = new LHMeshChild2D("c", new Vector3(0, 0, 1.2f), size);
		turned.rotate = 90;
		// Sprites a, moved and turned are at z 0.6, 0 and 1.2; sorted by depth, the mesh holds
		// turned, then a, then moved, with four vertices each.
		atlas.setChild(new LHMeshChild2D("a", new Vector3(0, 0, 0.6f), size));
		atlas.setChild(moved);
		atlas.setChild(turned);
		atlas.onUpdate(0);
		// A pivot change after an update takes effect on the next update; with UPPER_LEFT, the
		// first vertex is the position itself.
		moved.pivot = LHMeshChild2D.PivotPoint.UPPER_LEFT;
		atlas.onUpdate(0);
		Assert.Equal(new Vector3(100, -100, 0), moved.vertices[0]);
		// The 90-degree turn keeps the sprite's depth of 1.2 on every vertex.
		Assert.All(turned.vertices, v => Assert.Equal(1.2f, v.z, 3));

		Mesh mesh = atlas.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new[] { 1.2f, 0.6f, 0f }, new[] { 0, 4, 8 }.Select(i => (float)Math.Round(mesh.vertices[i].z, 3)));
		// Each triangle winds clockwise as the camera (looking along +z) sees it.
		for (int t = 0; t < 18; t += 3)
		{
			Vector3 a = mesh.vertices[mesh.triangles[t]], b = mesh.vertices[mesh.triangles[t + 1]], c = mesh.vertices[mesh.triangles[t + 2]];
			Assert.True((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) < 0);
		}
	}

	[Fact]
	public void ASpriteShownByIdThenByNameShowsTheIdAgain()
	{
		Boot();
		PackedSpriteManager sprite = new GameObject("sprite").AddComponent<PackedSpriteManager>();
		// By id, then by name, then by id again: the id must win over the remembered name, and
		// switching back to the name must work too.
		sprite.SetAnim(0, 1);
		sprite.SetAnim("open", 1);
		sprite.SetAnim(0, 1);
		Assert.Equal("#0:1", sprite.CurrentAnim);
		sprite.SetAnim("open", 1);
		Assert.Equal("open:1", sprite.CurrentAnim);
	}
}
