// The world map (GameMapManager) with its gifts, unlock notice, help, tutorials and options.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void GameMap(Scene s)
		{
			GameObject root = s.Root("GameMap");
			GameMapManager map = root.AddComponent<GameMapManager>();
			map._MaxHeartNum = 5;
			map.menuMoveTime = 0.3f;
			map.menuMoveDistance = new Vector3(0, 120, 0);
			map.cameraObjects = Scene.Child(root, "MapCamera", new Vector3(480, -320, -100));
			map.backGroundCamera = map.cameraObjects.AddComponent<Camera>();
			map._Bg = Scene.Child(root, "Bg");
			map._GameMapUI = Scene.Child(root, "GameMapUI");

			// The menu that slides in, and the HUD: GP, tickets with their refill timer, gift stock.
			map.menuButton = Scene.Child(root, "Menu", new Vector3(0, -760, -10));
			map.btnBack = Scene.Child<UIButton>(map.menuButton, "btnBack", new Vector3(60, 0, 0));
			map.btnPowerUp = Scene.Child<UIButton>(map.menuButton, "btnPowerUp", new Vector3(240, 0, 0));
			map.btnTicket = Scene.Child<UIButton>(map.menuButton, "btnTicket", new Vector3(400, 0, 0));
			map.btnCoin = Scene.Child<UIButton>(map.menuButton, "btnCoin", new Vector3(560, 0, 0));
			map.btnHelp = Scene.Child<UIButton>(map.menuButton, "btnHelp", new Vector3(720, 0, 0));
			map.btnOption = Scene.Child<UIButton>(map.menuButton, "btnOption", new Vector3(880, 0, 0));
			map.btnHeart = Scene.Child(map._GameMapUI, "btnHeart", new Vector3(120, -20, -5));
			map.btnGp = Scene.Child(map._GameMapUI, "btnGp", new Vector3(840, -20, -5));
			map.btnStock = Scene.Child<UIButton>(map._GameMapUI, "btnStock", new Vector3(120, -94, -5)).gameObject;
			map.Ballon = Scene.Child(map._GameMapUI, "Ballon", new Vector3(133, -94, -5));
			map.mapText = s.Prefab<SpriteText>("MapText");

			// The ticket counter is a sprite of the UI atlas, picked by name (playticket_0 up to the cap).
			map.uiAtlas = s.Prefab<LHSpriteAtlas>("UIAtlas");
			map.uiAtlas.mergeNum = 1;
			map.uiAtlas.autoUpdate = true;
			map.uiAtlas.animDatas = new LHSpriteAtlas.Anim[0];
			// Its Awake adds the mesh merger; an inert template keeps a live placeholder out of the field.
			map.uiAtlas.meshMerger = s.Prefab<LHMeshMerge2D>("UIAtlasMerger");
			map.uiAtlas.spriteDatas = new LHSpriteAtlas.Sprite[map._MaxHeartNum + 1];
			for (int i = 0; i <= map._MaxHeartNum; i++)
				map.uiAtlas.spriteDatas[i] = new LHSpriteAtlas.Sprite { spriteName = "playticket_" + i, outerUVs = new Rect(0, 0, 1, 1) };
			map.ticketDatas = new GameMapAtlasData { spriteName = "playticket_" + map._MaxHeartNum, position = new Vector3(60, -20, -5), size = new Vector2(160, 48) };

			// The pieces a map page is built from.
			map._BackGround01 = s.Prefab<PackedSpriteManager>("BackGround01");
			map._BackGround02 = s.Prefab<PackedSpriteManager>("BackGround02");
			map._StageOn = s.Prefab<UIButton>("StageOn");
			map._StageClear = s.Prefab<UIButton>("StageClear");
			map._StageLock = s.Prefab<PackedSpriteManager>("StageLock");
			map._StageNumber = s.Prefab<PackedSpriteManager>("StageNumber");
			map._StarBallon = s.Prefab<PackedSpriteManager>("StarBallon");
			map._Star = s.Prefab<PackedSpriteManager>("Star");
			map._DeadEnd = s.Prefab<PackedSpriteManager>("DeadEnd");
			map._BtnNext = s.Prefab<UIButton>("BtnNext");
			map._BtnPrevious = s.Prefab<UIButton>("BtnPrevious");
			map._UserFrame = s.Prefab<PackedSpriteManager>("UserFrame");
			map._FriendFrame = s.Prefab<PackedSpriteManager>("FriendFrame");
			map._UserIcon = s.Prefab<SimpleSprite>("UserIcon");
			map._FriendIcon = s.Prefab<SimpleSprite>("FriendIcon");
			map.blinkStage = s.Prefab<PackedSpriteManager>("StageFlash");

			// A finger on the map drags it: the touch manager sends its gestures to this root.
			map.touchManager = Scene.Child<TouchManager>(root, "TouchManager");
			map.touchManager.targetObject = root;
			map.touchManager.oneTouchEnabledTime = 0.5f;
			map.touchManager.minDragDistance = 10;

			// Gifts: the senders' list, which also receives the Facebook request dialog's answer.
			map.presentManager = Scene.Child<PresentManager>(root, "PresentWindow", new Vector3(0, 0, -30));
			map.presentManager._targetObject = root;
			map.presentManager._btnClose = Scene.Child<UIButton>(map.presentManager.gameObject, "BtnClose");
			map.presentManager._btnSend = Scene.Child<UIButton>(map.presentManager.gameObject, "BtnSend");
			FacebookController facebook = map.presentManager.gameObject.AddComponent<FacebookController>();
			facebook._targetObject = map.presentManager.gameObject;

			// The notice of a newly unlocked unit: one name sprite per unit.
			map.unLockManager = Scene.Child<UnLockManager>(root, "UnlockWindow", new Vector3(0, 0, -30));
			map.unLockManager._targetObject = root;
			map.unLockManager._btnClose = Scene.Child<UIButton>(map.unLockManager.gameObject, "BtnClose");
			map.unLockManager._UnitName = new PackedSpriteManager[DataBase.GetMasterNum(DataBase.MasterNames.MASTER_UNIT)];

			map.HelpTutorialManager = HelpTutorial(s);
			map.NewTutorialManager = s.Prefab<NewTutorialManager>("NewTutorial");
			map.NewTutorialManager.Hand = Scene.Child<PackedSpriteManager>(map.NewTutorialManager.gameObject, "Hand");
			map._Option = OptionWindow(s);
			s.PrefabFields("_HeartBallonInfo", "_UserIcon", "_spriteText", "_UnitName", "_CharaIcon", "tutorialPrefab", "MessageText");
		}

		/// <summary>The help pages: a page image with close, back and next buttons.</summary>
		static HelpTutorialManager HelpTutorial(Scene s)
		{
			HelpTutorialManager help = s.Prefab<HelpTutorialManager>("HelpTutorial");
			help.BtnClose = Scene.Child<UIButton>(help.gameObject, "BtnClose");
			help.BtnBack = Scene.Child<UIButton>(help.gameObject, "BtnBack");
			help.BtnNext = Scene.Child<UIButton>(help.gameObject, "BtnNext");
			return help;
		}

		/// <summary>The options window: settings, push notices, inquiry mail and present code panels,
		/// its return button ("BtnReturn", found by name) and the message window it opens.</summary>
		static GameObject OptionWindow(Scene s)
		{
			Option option = s.Prefab<Option>("Option");
			GameObject window = option.gameObject;
			option.BtnClose = Scene.Child<UIButton>(window, "BtnReturn");
			option.OptionSetting = Scene.Child(window, "OptionSetting");
			option.BtnInquiry = Scene.Child<UIButton>(option.OptionSetting, "BtnInquiry");
			option.BtnNotification = Scene.Child<UIButton>(option.OptionSetting, "BtnNotification");
			option.BtnPresent = Scene.Child<UIButton>(option.OptionSetting, "BtnPresent");
			option.Notification = Scene.Child(window, "Notification");
			option.BtnOn = Scene.Child<UIButton>(option.Notification, "BtnOn");
			option.BtnOff = Scene.Child<UIButton>(option.Notification, "BtnOff");
			option.BtnBack = Scene.Child<UIButton>(option.Notification, "BtnBack");
			option.Inquiry = Scene.Child(window, "Inquiry");
			option.gTextFieldAdress = Scene.Child<UITextField>(option.Inquiry, "TextFieldAdress").gameObject;
			option.gTextFieldMessage = Scene.Child<UITextField>(option.Inquiry, "TextFieldMessage").gameObject;
			option.BtnTransmission = Scene.Child<UIButton>(option.Inquiry, "BtnTransmission");
			option.BtnInBack = Scene.Child<UIButton>(option.Inquiry, "BtnInBack");
			option.Present = Scene.Child(window, "Present");
			option.gTextFieldPresentCode = Scene.Child<UITextField>(option.Present, "TextFieldPresentCode").gameObject;
			option.BtnSend = Scene.Child<UIButton>(option.Present, "BtnSend");
			option.BtnPrBack = Scene.Child<UIButton>(option.Present, "BtnPrBack");

			Message message = s.Prefab<Message>("Message");
			message.po = message.gameObject;
			message.Send = Scene.Child(message.po, "Send");
			message.BtnYes = Scene.Child<UIButton>(message.Send, "BtnYes");
			message.BtnNo = Scene.Child<UIButton>(message.Send, "BtnNo");
			message.Back = Scene.Child(message.po, "Back");
			message.BtnBack = Scene.Child<UIButton>(message.Back, "BtnBack");
			message.BtnClose = Scene.Child<UIButton>(message.Back, "BtnClose");
			option.MessageBase = message;
			return window;
		}
	}
}
