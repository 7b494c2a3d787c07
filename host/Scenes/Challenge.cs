// The stage briefing (ChallengeManager) with its item window, and the unit deck window prefab.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Challenge(Scene s)
		{
			GameObject root = s.Root("Challenge");
			ChallengeManager challenge = root.AddComponent<ChallengeManager>();
			challenge.uiAtlas = s.Prefab<LHSpriteAtlas>("uiAtlas");
			challenge.uiAtlas.spriteDatas = AtlasSprites("stage_", "ranking_");
			challenge.uiAtlas.animDatas = new LHSpriteAtlas.Anim[0];
			challenge.uiAtlas.mergeNum = 5;
			challenge.uiAtlas.autoUpdate = true;
			// Its Awake adds the mesh merger; an inert template keeps a live placeholder out of the field.
			challenge.uiAtlas.meshMerger = s.Prefab<LHMeshMerge2D>("uiAtlasMerger");
			challenge.stageDatas = AtlasDatas("stage_0", 3);
			challenge.wavaDatas = AtlasDatas("stage_0", 2);
			challenge.rankMaxDatas = AtlasDatas("ranking_0", 2);
			challenge.btnPlay = Scene.Child<UIButton>(root, "btnPlay").gameObject;
			challenge.btnSetFormation = Scene.Child<UIButton>(Scene.Child(root, "btnFormation"), "btnSetFormation");
			challenge.btnFormation = challenge.btnSetFormation.transform.parent.gameObject;
			challenge.balloon = s.Prefab<PackedSpriteManager>("balloon");
			challenge.ranking = s.Prefab<PackedSpriteManager>("ranking");
			challenge.send_check = s.Prefab<PackedSpriteManager>("send_check");
			s.PrefabFields("challengeText", "btnSend", "userEmpty");

			challenge.challengeItemManager = Scene.Child<ChallengeItemManager>(root, "challengeItemManager");
			challenge.challengeItemManager.owner = challenge;
			root.AddComponent<FacebookController>()._targetObject = root;
		}

		/// <summary>An atlas holding the digit sprites 0-9 of each prefix.</summary>
		static LHSpriteAtlas.Sprite[] AtlasSprites(params string[] prefixes)
		{
			LHSpriteAtlas.Sprite[] sprites = new LHSpriteAtlas.Sprite[prefixes.Length * 10];
			for (int i = 0; i < sprites.Length; i++)
				sprites[i] = new LHSpriteAtlas.Sprite { spriteName = prefixes[i / 10] + i % 10, outerUVs = new Rect(0, 0, 1, 1), texSize = new Vector2(32, 40) };
			return sprites;
		}

		static ChallengeAtlasData[] AtlasDatas(string spriteName, int count)
		{
			ChallengeAtlasData[] datas = new ChallengeAtlasData[count];
			for (int i = 0; i < count; i++) datas[i] = new ChallengeAtlasData { spriteName = spriteName, size = new Vector2(32, 40) };
			return datas;
		}

		/// <summary>The unit deck window (PopUpUnitManager): the list of unit cards, the deck A and B
		/// markers, the page dots and the hands in the window; the parts it instantiates are prefabs
		/// beside it. The unit cards' Go marks and the characters carry colliders named as the window
		/// splits them ("UnitGo_id", "Character_id").</summary>
		static GameObject UnitWindow(GameObject prefabs)
		{
			GameObject window = Popup(prefabs, "_PopupUnitWindow");
			PopUpUnitManager unit = window.AddComponent<PopUpUnitManager>();
			unit.btnReturn = Scene.Child<UIButton>(window, "btnReturn");
			unit.DeckCol_ = Scene.Child(window, "DeckCol");
			unit.NumDot_ = Scene.Child(window, "NumDot");
			unit.UnitNumCurrent_ = Scene.Child<PackedSpriteManager>(unit.NumDot_, "UnitNumCurrent");
			// The card list lies below the decks' drop areas; a drag from a card's Go mark, above its body,
			// does not scroll it.
			unit.uiItemScrollList_ = Scene.Child<UIScrollList>(window, "UIList", new Vector3(0, -150, 10));
			unit.uiItemScrollList_.viewableArea = new Vector2(960, 150);
			unit.UIList_ = unit.uiItemScrollList_.gameObject;
			unit.UnitLeftHand_ = Scene.Child(window, "UnitLeftHand");
			unit.UnitRightHand_ = Scene.Child(window, "UnitRightHand");

			GameObject parts = Scene.Child(prefabs, "UnitWindowParts");
			unit.ItemContainer_ = Scene.Child<UIListItemContainer>(parts, "ItemContainer").gameObject;
			unit.UnitText = Scene.Child<SpriteText>(parts, "UnitText");
			unit.UnitBase_ = Scene.Child<PackedSpriteManager>(parts, "UnitBase");
			unit.UnitChara_ = Scene.Child<PackedSpriteManager>(parts, "UnitChara");
			unit.UnitIconAttack_ = Scene.Child<PackedSpriteManager>(parts, "UnitIconAttack");
			unit.UnitLv_ = Scene.Child<PackedSpriteManager>(parts, "UnitLv");
			unit.UnitLevelNum_ = Scene.Child<PackedSpriteManager>(parts, "UnitLevelNum");
			unit.UnitLevelMax_ = Scene.Child<PackedSpriteManager>(parts, "UnitLevelMax");
			unit.UnitNameBallon_ = Scene.Child<PackedSpriteManager>(parts, "UnitNameBallon");
			unit.UnitNumDot_ = Scene.Child<PackedSpriteManager>(parts, "UnitNumDot");
			unit.DeckA_ = Scene.Child<PackedSpriteManager>(parts, "DeckA");
			unit.DeckB_ = Scene.Child<PackedSpriteManager>(parts, "DeckB");
			unit.UnitGo_ = Scene.Child<PackedSpriteManager>(parts, "UnitGo");
			unit.UnitGo_.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
			unit.Formation_chara_ = Scene.Child(parts, "FormationChara");
			unit.Formation_chara_.AddComponent<PackedSpriteManager>();
			unit.Formation_chara_.AddComponent<BoxCollider>().size = new Vector3(120, 120, 1);
			return window;
		}
	}
}
