// The boot scene: the persistent object with the game's GameManager and the shared managers it
// keeps across scene loads, and the prefabs they instantiate (popup windows, curtain, sound
// channels, the network managers); the loading layer with the popups' camera.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Boot(Scene s)
		{
			GameObject boot = s.Root("Boot");
			GameObject prefabs = Scene.Child(boot, "Prefabs");
			prefabs.SetActive(false);

			// The loading layer, kept across loads by its LoadingEffectManager: the camera the popups
			// show on, and the scene-change cover.
			GameObject loading = s.Root("Loading");
			// The camera sits at z -100, in front of the background at z 500 and the curtain's -50
			// positions, so all three fall in its view.
			Camera camera = Scene.Child<Camera>(loading, "LoadingCamera", new Vector3(480, -320, -100));
			// Tagged MainCamera so that Unity's Camera.main returns this camera while the boot
			// scene stays loaded.
			camera.tag = "MainCamera";

			// Any serialized object field of these managers left unset here is filled by
			// Scene.Finish with a placeholder, or with a manager of the same type already in the
			// scene.
			GameManager game = boot.AddComponent<GameManager>();
			game.backGround = Scene.Child<PackedSpriteManager>(boot, "BackGround", new Vector3(480, -320, 500));
			// Under the inactive Prefabs object, this network object stays an asleep template
			// after Finish wakes the roots; NetDataManager rides on the same object.
			GameObject nw = Scene.Child(prefabs, "NwManager");
			game.nwManager = nw.AddComponent<NwManager>();
			nw.AddComponent<NetDataManager>();

			boot.AddComponent<AsyncLoadManager>();
			// The loading effect lives on the Loading root, not on Boot, so the scene manager
			// reaches across roots for it.
			boot.AddComponent<SceneLoadManager>().loadingEffect = loading.AddComponent<LoadingEffectManager>();

			CurtainManager curtain = boot.AddComponent<CurtainManager>();
			curtain.curtainBase = Scene.Child<PackedSpriteManager>(prefabs, "Curtain");
			curtain.curtainBase.gameObject.AddComponent<Animation>();
			curtain.loadingCheer = Scene.Child<PackedSpriteManager>(prefabs, "Cheer");
			curtain.loadingStringSprite = Scene.Child<PackedSpriteManager>(prefabs, "NowLoading");
			// The left and right loading positions sit 960 apart, at the same depth of -50.
			curtain.loadingLeftPos = new Vector3(0, 0, -50);
			curtain.loadingRightPos = new Vector3(960, 0, -50);

			SoundManager sound = boot.AddComponent<SoundManager>();
			sound._bgmPlayer = Scene.Child<AudioSource>(boot, "BgmPlayer");
			sound._sePlayer = Scene.Child(prefabs, "SePlayer");
			sound._sePlayer.AddComponent<AudioSource>();
			sound._voicePlayer = Scene.Child(prefabs, "VoicePlayer");
			sound._voicePlayer.AddComponent<AudioSource>();
			// The BGM table is sized by its NONE member and the others by NUM, so each gets one
			// entry per id counted by that member.
			sound._bgmData = Sounds((int)SoundManager.BGM_ID.NONE);
			sound._seData = Sounds((int)SoundManager.SE_ID.NUM);
			sound._voiceData = Sounds((int)SoundManager.VOICE_ID.NUM);

			// The busy spinner starts hidden; the game's Create and Release turn it on and off.
			SimpleSprite indicator = Scene.Child<SimpleSprite>(boot, "indicator");
			// The spinner is hidden by turning off its renderer, not by deactivating its object,
			// so its components still wake with the scene.
			indicator.renderer.enabled = false;
			boot.AddComponent<IndicatorManager>().indicator = indicator;
			boot.AddComponent<TapPointManager>().tapEffect = Scene.Child<PackedSpriteManager>(prefabs, "TapEffect");
			boot.AddComponent<NoahHandler>();

			PopupManager popup = boot.AddComponent<PopupManager>();
			popup.loadingCamera = camera;
			// The base sprite, text and help item are templates under Prefabs; HelpImg is built
			// inside the help item so that copies of it carry the image.
			popup.baseSprite = Scene.Child<PackedSpriteManager>(prefabs, "BaseSprite");
			popup.baseText = Scene.Child<SpriteText>(prefabs, "BaseText");
			popup.helpItem = Scene.Child<UIListItemContainer>(prefabs, "HelpItem");
			Scene.Child<PackedSpriteManager>(popup.helpItem.gameObject, "HelpImg");
			popup.waitForFadeTime = 0.2f;
			popup.fadeInTime = 0.2f;
			// Three heights, one per tip row, from 120 down to -120.
			popup.tipsHeights = new float[] { 120, 0, -120 };
			// Each window keeps its place in this array, so reordering the entries changes which
			// window a given index opens.
			popup.popupWindows = new GameObject[]
			{
				Popup(prefabs, "PopupBig", "ButtonReturn", "ButtonYes", "ButtonNo"),
				Popup(prefabs, "PopupSmall", "ButtonReturn", "ButtonYes", "ButtonNo"),
				OptionPopup(prefabs, "PopupOptionBig", true),
				OptionPopup(prefabs, "PopupOptionSmall", false),
				UnitTipsPopup(prefabs),
				HelpPopup(prefabs),
				Popup(prefabs, "PopupText", "ButtonYes"),
				ErrorPopup(prefabs, "PopupAlert"),
				ErrorPopup(prefabs, "PopupPresentAlert"),
				UnitWindow(prefabs),
			};
		}

		static SoundManager.SoundData[] Sounds(int count)
		{
			SoundManager.SoundData[] data = new SoundManager.SoundData[count];
			// Each entry gets an empty clip named by its index at full volume; a count of 3 gives
			// sound0, sound1 and sound2.
			for (int i = 0; i < count; i++) data[i] = new SoundManager.SoundData { clip = new AudioClip { name = "sound" + i }, volume = 1 };
			return data;
		}

		/// <summary>A popup window: an object with its opening animation and the named buttons.</summary>
		static GameObject Popup(GameObject prefabs, string name, params string[] buttons)
		{
			// The window is a child of Prefabs, so it stays inactive; its Animation starts without
			// clips.
			GameObject window = Scene.Child(prefabs, name);
			window.AddComponent<Animation>();
			foreach (string button in buttons) Scene.Child<UIButton>(window, button);
			return window;
		}

		static GameObject OptionPopup(GameObject prefabs, string name, bool withScenes)
		{
			GameObject window = Popup(prefabs, name, "ButtonReturn");
			Scene.Child(window, "Labels");
			GameObject buttons = Scene.Child(window, "Buttons");
			foreach (string button in new[] { "BGMOn", "BGMOff", "SEOn", "SEOff" }) Scene.Child<UIButton>(buttons, button);
			// Only the big options window gets the Tutorial and Opening buttons.
			if (withScenes)
			{
				Scene.Child<UIButton>(buttons, "Tutorial");
				Scene.Child<UIButton>(buttons, "Opening");
			}
			return window;
		}

		static GameObject UnitTipsPopup(GameObject prefabs)
		{
			GameObject window = Popup(prefabs, "PopupUnitTips", "ButtonReturn");
			Scene.Child(window, "Tips");
			Scene.Child<PackedSpriteManager>(window, "NewGhost");
			return window;
		}

		static GameObject HelpPopup(GameObject prefabs)
		{
			GameObject window = Popup(prefabs, "PopupHelp", "ButtonReturn");
			Scene.Child<UIScrollList>(window, "List");
			Scene.Child<PackedSpriteManager>(window, "AllowLeft");
			Scene.Child<PackedSpriteManager>(window, "AllowRight");
			return window;
		}

		/// <summary>The error window (its panel, Error, closes with its OK button): a close button and
		/// one button group per kind of error.</summary>
		static GameObject ErrorPopup(GameObject prefabs, string name)
		{
			// No buttons are passed to Popup; the error window builds its own close button and
			// groups below.
			GameObject window = Popup(prefabs, name);
			ErrorWindow error = window.AddComponent<ErrorWindow>();
			// Error is the window itself, the panel the OK button closes.
			error.Error = window;
			error.Back = Scene.Child(window, "Back");
			error.Update = Scene.Child(window, "Update");
			error.PresentOk = Scene.Child(window, "PresentOk");
			error.BtnClose = Scene.Child<UIButton>(window, "BtnClose");
			// Each group's button is built inside its group, so showing or hiding a group takes
			// its button with it.
			error.BtnBack = Scene.Child<UIButton>(error.Back, "BtnBack");
			error.BtnUpdate = Scene.Child<UIButton>(error.Update, "BtnUpdate");
			error.BtnOk = Scene.Child<UIButton>(error.PresentOk, "BtnOk");
			// The error text is a sibling template under Prefabs, not a child of the window.
			error.UnitText = Scene.Child<SpriteText>(prefabs, "ErrorText");
			return window;
		}
	}
}
