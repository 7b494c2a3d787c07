// The battle (TDManager, TDUIManager, MapManager, CharaManager, DrawMap, EffectManager, the stage's
// TutorialManagerTwo). The interface comes first: its Start uses up the stage's items before the
// stage setup reads them. Atlases need their (empty) sprite and animation lists and a merge size;
// the two effects the code names itself need a frame timeline; the popups opened on a tile are
// templates. The map camera starts over the grid's centre. Timings the code loops on without
// waiting (blink, arrow steps) must be above zero.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void TD(Scene s)
		{
			// Templates the code instantiates; an atlas's Awake adds its own mesh merger, so that
			// placeholder stays an inert template.
			s.PrefabFields("meshMerger", "crystal", "limitParticle", "selectBoard", "blankBoard", "allow", "backGroundPrefab",
				"backGround_Stage_Prefab", "backGround_Door_Prefab", "levelupEffect", "dropItems", "tutorialPrefab",
				"nextWaveEnemy", "particleBomb", "GameText", "bigStar", "smallStar", "levelLabelBig", "levelLabelSmall");

			GameObject uiRoot = s.Root("TDUI");
			TDUIManager ui = uiRoot.AddComponent<TDUIManager>();
			ui.retrySceneName = "TD";
			ui.endGameSceneName = "GameMap";
			ui.uiAtlas = TDAtlas(s, "UIAtlas");
			ui.uiAtlas.autoUpdate = true;	// nothing else updates the HUD atlas
			ui.frameSpriteData = TDSprite("frame");
			ui.timeSpriteDatas = TDSprites("time", 1, 5);
			ui.limitSpriteDatas = TDSprites("limit", 2, 4);
			ui.costSpriteDatas = TDSprites("cost", 1, 6);
			ui.scoreSpriteDatas = TDSprites("score", 2, 8);
			ui.waveSpriteDatas = TDSprites("wave", 2, 6);
			ui.stopMenu = Scene.Child(uiRoot, "stopMenu");
			foreach (string name in new[] { "btnRestart", "btnRetry", "btnReturn", "btnSE", "btnBGM", "btnSE_Off", "btnBGM_Off" })
				typeof(TDUIManager).GetField(name).SetValue(ui, Scene.Child<UIButton>(ui.stopMenu, name));
			ui.recObjects = Scene.Child(uiRoot, "recObjects");
			ui.btnRecOn = Scene.Child<UIButton>(ui.recObjects, "btnRecOn");
			ui.btnRecOff = Scene.Child<UIButton>(ui.recObjects, "btnRecOff");
			ui._GameDialog = Scene.Child(uiRoot, "_GameDialog");
			ui.buttonNo = Scene.Child<UIButton>(ui._GameDialog, "buttonNo");
			ui.buttonYes = Scene.Child<UIButton>(ui._GameDialog, "buttonYes");
			ui.Item_ = s.Prefab<PackedSpriteManager>("Item_");	// cast to PackedSpriteManager
			ui.nextWaveEnemySizes = new Vector2[4];	// by enemy id
			ui.maxWaveDisp = 3;
			ui.nextTimeWaitFrame = 90;	// 0 never unlocks the next-wave button
			ui.blinkTime = 0.5f;

			GameObject root = s.Root("TD");
			TDManager td = root.AddComponent<TDManager>();
			td.uiManager = ui;
			ui.tdManager = td;
			td.cameraObjects = Scene.Child(root, "MapCamera", new Vector3(288, -256, -500));
			td.cameraObjects.AddComponent<Camera>();

			TouchManager touch = root.AddComponent<TouchManager>();
			touch.oneTouchEnabledTime = 0.5f;	// a touch shorter than this is a tap
			td.touchManager = touch;

			GameObject map = s.Root("Map");
			MapManager mapManager = map.AddComponent<MapManager>();
			touch.targetObject = map;
			td.mapManager = mapManager;
			mapManager.touchManager = touch;
			mapManager.cameraObjects = td.cameraObjects;
			mapManager.selectColor = new[] { Color.white, Color.black, new Color(1, 0, 0, 1), new Color(0, 1, 0, 1) };
			mapManager.btnFastArea = new Rect(0, -640, 160, 100);	// window space, bottom left
			mapManager.dispRange = s.Prefab<PackedSpriteManager>("dispRange");	// cast to PackedSpriteManager
			StatusWindowManager statusWindow = s.Prefab<StatusWindowManager>("statusWindow");
			mapManager.selectIcon = TDSelectIcon(s, statusWindow);
			mapManager.unitMenu = TDUnitMenu(s, statusWindow);
			DrawMap draw = map.AddComponent<DrawMap>();
			mapManager.drawMap = draw;
			draw.crystal = s.Prefab<PackedSpriteManager>("crystal");
			draw.crystal.gameObject.AddComponent<Animation>();	// played when an enemy reaches it
			draw.allowFrame = 2;
			draw.createAllowNum = 8;	// a divisor

			GameObject chara = s.Root("Chara");
			CharaManager charaManager = chara.AddComponent<CharaManager>();
			td.charaManager = charaManager;
			mapManager.charaManager = charaManager;
			charaManager.uiManagerObject = uiRoot;
			charaManager.atlasDatas = new LHSpriteAtlas[(int)CharaManager.AtlasType.UNIT_CHEER + 1];
			for (int i = 0; i < charaManager.atlasDatas.Length; i++) charaManager.atlasDatas[i] = TDAtlas(s, ((CharaManager.AtlasType)i).ToString());
			// A level up re-reads the unit's current animation (wait or attack) at the new level from its atlas;
			// a unit sold during the battle moves to the UNIT_SELL atlas and plays its sell animation there.
			System.Collections.Generic.List<LHSpriteAtlas.Anim> sell = new System.Collections.Generic.List<LHSpriteAtlas.Anim>();
			for (CharaManager.AtlasType t = CharaManager.AtlasType.UNIT_ZOMBIE; t <= CharaManager.AtlasType.UNIT_CHEER; t++)
			{
				string unit = t.ToString().Substring(5).ToLower();
				charaManager.atlasDatas[(int)t].animDatas = TDUnitAnims(unit, "wait", "atk");
				sell.AddRange(TDUnitAnims(unit, "sell"));
			}
			charaManager.atlasDatas[(int)CharaManager.AtlasType.UNIT_SELL].animDatas = sell.ToArray();
			charaManager.dropItems = new PackedSpriteManager[3];

			EffectManager effects = chara.AddComponent<EffectManager>();
			effects.effectAtlas = new LHSpriteAtlas[4];
			for (int i = 0; i < effects.effectAtlas.Length; i++) effects.effectAtlas[i] = TDAtlas(s, ((EffectManager.EffectPrefab)i).ToString());
			effects.effects = new[]
			{
				new EffectData { effectName = "Smoke", frameEffect = new FrameEffect { animName = "smoke" } },
				new EffectData { effectName = "BuffAttackUp", moveType = EffectData.MoveType.HOMING_SELF,
					frameEffect = new FrameEffect { animName = "buff_attack_up", effectPrefabs = EffectManager.EffectPrefab.BACK, isLoop = true } },
			};

			GameObject tutorial = s.Root("Tutorial");
			TutorialManagerTwo tutorialManager = tutorial.AddComponent<TutorialManagerTwo>();
			tutorialManager.turorialManager = Scene.Child(tutorial, "turorialManager", new Vector3(0, 0, -1000));
			tutorialManager.BtnOk = Scene.Child<UIButton>(tutorialManager.turorialManager, "BtnOk");
		}

		/// <summary>The unit popup on a free block: the deck's six unit buttons (or the lock button),
		/// armed by a press, each with the status window.</summary>
		static GameObject TDSelectIcon(Scene s, StatusWindowManager statusWindow)
		{
			SelectIconManager icons = s.Prefab<SelectIconManager>("SelectIcon");
			icons.btnSubIcons = new UIButton[6];
			for (int i = 0; i < icons.btnSubIcons.Length; i++) icons.btnSubIcons[i] = TDPressButton(s, "btnSubIcons" + i);
			icons.lockBtn = TDPressButton(s, "lockBtn");
			icons.iconDatas = new[] { new IconData(), new IconData() };
			icons.statusWindow = statusWindow;
			icons.costTextIcon = s.Prefab<SpriteText>("costTextIcon");
			return icons.gameObject;
		}

		/// <summary>The menu on a placed unit: the unit's button levels up (armed by a press, done on
		/// release), sell; the cost text carries a coin sprite.</summary>
		static GameObject TDUnitMenu(Scene s, StatusWindowManager statusWindow)
		{
			UnitMenuManager menu = s.Prefab<UnitMenuManager>("UnitMenu");
			menu.charaIcons = new UIButton[6];
			for (int i = 0; i < menu.charaIcons.Length; i++) menu.charaIcons[i] = TDPressButton(s, "charaIcons" + i);
			menu.statusWindow = statusWindow;
			menu.costTextIcon = s.Prefab<SpriteText>("costTextIconCoin");
			Scene.Child<PackedSpriteManager>(menu.costTextIcon.gameObject, "coin");
			return menu.gameObject;
		}

		static UIButton TDPressButton(Scene s, string name)
		{
			UIButton button = s.Prefab<UIButton>(name);
			button.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
			return button;
		}

		/// <summary>A sprite atlas template with no art: empty sprite and animation lists, room for 64 sprites.</summary>
		static LHSpriteAtlas TDAtlas(Scene s, string name)
		{
			LHSpriteAtlas atlas = s.Prefab<LHSpriteAtlas>(name);
			atlas.spriteDatas = new LHSpriteAtlas.Sprite[0];
			atlas.animDatas = new LHSpriteAtlas.Anim[0];
			atlas.mergeNum = 64;
			return atlas;
		}

		/// <summary>"name_lvL_motion" for levels 1 to 3 and each motion, one 8-frame sprite each.</summary>
		static LHSpriteAtlas.Anim[] TDUnitAnims(string name, params string[] motions)
		{
			System.Collections.Generic.List<LHSpriteAtlas.Anim> anims = new System.Collections.Generic.List<LHSpriteAtlas.Anim>();
			for (int level = 1; level <= 3; level++)
				foreach (string motion in motions)
				{
					string anim = name + "_lv" + level + "_" + motion;
					anims.Add(new LHSpriteAtlas.Anim { animName = anim, spriteNames = new[] { anim + "_0001" }, frames = new[] { 8 }, totalFrame = 8 });
				}
			return anims.ToArray();
		}

		static TDUIAtlasData TDSprite(string spriteName) { return new TDUIAtlasData { spriteName = spriteName }; }

		/// <summary>A HUD number: its labels, then the digits ("cost_num_0") the code renames.</summary>
		static TDUIAtlasData[] TDSprites(string name, int labels, int count)
		{
			TDUIAtlasData[] datas = new TDUIAtlasData[count];
			for (int i = 0; i < count; i++) datas[i] = TDSprite(i < labels ? name : name + "_num_0");
			return datas;
		}
	}
}
