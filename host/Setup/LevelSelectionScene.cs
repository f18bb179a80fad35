/*
 * The LevelSelection scene (the level map with one LevelN object per shipped level, its counters
 * and buttons, and the main menu's canvas over it, driven by LevelSelectionMainMenuTransition) and
 * the prefabs the two load: the level popup, the shop ("BuyDiamondsDialog", also a resource), the
 * no-energy, settings, cutscenes and Facebook ask dialogs, the map's stars, locks, marker, lines
 * and friend badges, and the scene transition's canvases. Also the Licenses scene, SceneSelector
 * and the settings dialog's development scene ("SettingsDialogDummyController"). Art is blank.
 */
using System;
using System.Globalization;
using System.Reflection;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Setup
{
	/// <summary>
	/// Registers with EngineStandIn the builders for the level map scene, three development scenes
	/// and the prefabs they use, and builds each scene's objects in code when it is requested.
	/// Register only records the builders, apart from filling the permanent asset cache at once.
	/// BuildLevelSelection wires cameras, level objects, counters and buttons onto LevelSelection
	/// and MainMenu, then hands both to LevelSelectionMainMenuTransition with the two cameras and
	/// the UI root. Most dialog prefabs come from the factory methods below through
	/// EngineStandIn.BuildAsset. The shop dialog is instead registered under the name
	/// "BuyDiamondsDialog", and the map loads it with Resources.Load under that same name.
	/// </summary>
	public static class LevelSelectionScene
	{
		// Map positions of the shipped levels (Resources/maps), bottom to top.
		static readonly Vector3[] LevelPositions =
		{
			new Vector3(0f, -7f, 0f), new Vector3(1.5f, -3.5f, 0f), new Vector3(-1.2f, 0f, 0f), new Vector3(1f, 3.5f, 0f),
		};

		/// <summary>
		/// Scene and prefab entries only store delegates, so each builder runs later and again on
		/// every request. The cache fill is the only work done here.
		/// </summary>
		public static void Register()
		{
			FillPermanentAssetCache();
			EngineStandIn.RegisterPrefab("BuyDiamondsDialog", BuyDiamondsDialogPrefab);
			EngineStandIn.RegisterPrefab("SceneTransition/TransitionCanvas", () => TransitionCanvas("TransitionCanvas", true));
			EngineStandIn.RegisterPrefab("SceneTransition/TransitionCanvasEmpty", () => TransitionCanvas("TransitionCanvasEmpty", false));
			EngineStandIn.RegisterScene("LevelSelection", BuildLevelSelection);
			EngineStandIn.RegisterScene("Licenses", BuildLicenses);
			EngineStandIn.RegisterScene("SceneSelector", BuildSceneSelector);
			// Builds a camera, instantiates the settings dialog, points its canvas at that camera
			// and leaves it inactive, with the controller holding it in S.
			EngineStandIn.RegisterScene("SettingsDialogDummyController", () =>
			{
				Camera camera = UiKit.NewCamera("Main Camera");
				SettingsDialogDummyController dummy = new GameObject("SettingsDialogDummyController").AddComponent<SettingsDialogDummyController>();
				// BuildAsset yields the template and Instantiate makes this scene's copy, so the
				// SettingsDialog stored in S belongs to the copy.
				dummy.S = UnityEngine.Object.Instantiate(EngineStandIn.BuildAsset(SettingsDialogPrefab)).GetComponent<SettingsDialog>();
				dummy.S.SetCanvasCamera(camera);
				dummy.S.gameObject.SetActive(false);
			});
		}

		/// <summary>The "PermanentAssetCache" asset the map preloads: its two UI sprite collections.</summary>
		static void FillPermanentAssetCache()
		{
			PermanentAssetCache cache = Resources.Load<PermanentAssetCache>("PermanentAssetCache");
			// Returns when the asset cannot be loaded, or when Texture_UniversalUI is already set.
			// Repeated Register calls therefore keep the first collections, and only that one
			// field is checked.
			if (cache == null || cache.Texture_UniversalUI != null) return;
			// Each collection is an empty tk2dSpriteCollectionData on its own built asset, named
			// after the field it fills.
			cache.Texture_UniversalUI = EngineStandIn.BuildAsset(() => new GameObject("Texture_UniversalUI", typeof(tk2dSpriteCollectionData))).GetComponent<tk2dSpriteCollectionData>();
			cache.Texture_UniversalUI_LQ = EngineStandIn.BuildAsset(() => new GameObject("Texture_UniversalUI_LQ", typeof(tk2dSpriteCollectionData))).GetComponent<tk2dSpriteCollectionData>();
		}

		// ---- the LevelSelection scene ----

		static void BuildLevelSelection()
		{
			Camera main = UiKit.NewCamera("Main Camera");
			// The MainCamera tag is what Unity's Camera.main looks up.
			main.gameObject.tag = "MainCamera";
			// An orthographic size of 5 is half the view height, so the map shows 10 world units
			// vertically.
			main.orthographicSize = 5f;
			main.gameObject.AddComponent<AudioListener>();
			main.gameObject.AddComponent<CameraLayer2D>();
			// A second camera that the map UI canvas renders with; the transition controller
			// receives it as CameraUI.
			Camera cameraUI = UiKit.NewCamera("CameraUI");

			// The borders at y 10 and -10 lie outside the levels' y range of -7 to 3.5. The camera
			// and the map receive the same two transforms.
			Transform top = Border("TopBorder", 10f);
			Transform bottom = Border("BottomBorder", -10f);
			LevelSelectionCamera levelCamera = main.gameObject.AddComponent<LevelSelectionCamera>();
			levelCamera.TopBorder = top;
			levelCamera.BottomBorder = bottom;

			GameObject levels = new GameObject("Levels");
			// Creates one child per LevelPositions entry, numbered from 1, so Level1 sits at (0,
			// -7) and Level4 at (1, 3.5).
			for (int i = 0; i < LevelPositions.Length; i++)
			{
				GameObject level = UiKit.Child(levels, "Level" + (i + 1));
				level.transform.position = LevelPositions[i];
				// A radius of 0.6 gives each level a round hit area 1.2 units across.
				level.AddComponent<CircleCollider2D>().radius = 0.6f;
			}
			GameObject lines = new GameObject("Lines");
			tk2dSpriteCollectionData lineCollection = new GameObject("LineCollection").AddComponent<tk2dSpriteCollectionData>();
			// The four line sprites are defined by name only; the collection goes to
			// map.lineCollection together with the Line prefab.
			lineCollection.spriteDefinitions = new[] { Sprite("b1"), Sprite("b2"), Sprite("v1"), Sprite("v2") };

			GameObject ui = UiKit.Ui(null, "LevelSelectionUI");
			ui.AddComponent<Canvas>().worldCamera = cameraUI;

			// FullscreenLayer lets the pan and press gestures on this object receive touches
			// anywhere on the screen.
			GameObject mapObject = new GameObject("LevelSelection");
			mapObject.AddComponent<PanGesture>();
			mapObject.AddComponent<PressGesture>();
			mapObject.AddComponent<FullscreenLayer>();
			LevelSelection map = mapObject.AddComponent<LevelSelection>();
			// These three fields are set by name through UiKit.SetField instead of direct
			// assignment.
			UiKit.SetField(map, "levelsParent", levels.transform);
			UiKit.SetField(map, "lineObjectsParent", lines.transform);
			GameObject comingSoon = UiKit.Ui(ui, "MoreLevelsComingSoon");
			UiKit.Label(comingSoon, "Text", "More levels coming soon");
			UiKit.SetField(map, "MoreLevelsComingSoon_Panel", comingSoon.GetComponent<RectTransform>());
			// A linear curve: its output equals its input, so halfway through a camera move it
			// returns 0.5.
			map.EaseCameraMove = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			map.diamondCount = UiKit.Label(ui, "Diamonds");
			map.starCount = UiKit.Label(ui, "Stars");
			map.energyCount = UiKit.Label(ui, "Energy");
			UiKit.ButtonTo(ui, "HomeButton", map, "UI_MainMenu");
			UiKit.ButtonTo(ui, "ShopButton", map, "UI_ShopButtonPressed");
			UiKit.ButtonTo(ui, "AddEnergyButton", map, "UI_AddEnergyButtonPressed");
			UiKit.ButtonTo(ui, "CommunityLevelsButton", map, "UI_CommunityLevels");
			// Four entries, Stars0 to Stars3, so a level's star count from 0 to 3 is also its
			// index in this list.
			map.starPrefabs = new System.Collections.Generic.List<Transform>();
			for (int stars = 0; stars <= 3; stars++)
			{
				// Each iteration gets a fresh local that the lambda captures. A lambda capturing
				// the loop variable stars would see its final value of 4 if the factory ran after
				// the loop.
				int count = stars;
				map.starPrefabs.Add(EngineStandIn.BuildAsset(() => Badge("Stars" + count)).transform);
			}
			map.lockedPrefab = EngineStandIn.BuildAsset(() => Badge("Locked")).transform;
			map.nextLevelPrefab = EngineStandIn.BuildAsset(() => new GameObject("NextLevelMarker")).transform;
			map.friendBadgePrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject badge = new GameObject("FriendBadge");
				UiKit.Child(badge, "Picture").AddComponent<SpriteRenderer>();
				return badge;
			}).transform;
			map.LevelSelectionPopupPrefab = EngineStandIn.BuildAsset(LevelSelectionPopupPrefab);
			map.NoEnergyDialogPrefab = EngineStandIn.BuildAsset(GameScene.NoEnergyDialogPrefab);
			// Loaded by the name that Register gives to BuyDiamondsDialogPrefab.
			map.BuyDiamondsDialogPrefab = Resources.Load<GameObject>("BuyDiamondsDialog");
			map.linePrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject line = new GameObject("Line");
				line.AddComponent<tk2dSprite>();
				line.AddComponent<StretchLine>();
				return line;
			});
			map.lineCollection = lineCollection;
			map.TopBorder = top;
			map.BottomBorder = bottom;
			map.DiamondIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("DiamondIcon"));
			map.StarIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("StarIcon"));
			// The count sound plays from the map object itself.
			map.DiamondStarCountSoundSource = mapObject.AddComponent<AudioSource>();
			map.MusicDJ = UiKit.DJ("Music/LevelSelection");

			GameObject menuObject = UiKit.Ui(null, "MainMenu");
			menuObject.AddComponent<Canvas>();
			MainMenu menu = menuObject.AddComponent<MainMenu>();
			// Each row pairs a button name with the MainMenu method it calls, and row order is
			// significant: row 6 must remain the wheel of fortune button.
			string[,] buttons =
			{
				{ "PlayButton", "UI_ShowLevelSelection" }, { "SettingsButton", "UI_ShowSettingsDialog" },
				{ "MinigamesButton", "UI_ShowMinigamesDialog" }, { "CutscenesButton", "ShowCutscenesDialog" },
				{ "AchievementsButton", "UI_AchievementsButton" }, { "LeaderboardButton", "UI_LeaderboardButton" },
				{ "WheelOfFortuneButton", "loadWheelOfFortune" }, { "EditorButton", "openLevelEditor" },
				{ "CommunityLevelsButton", "openCommunityLevels" }, { "ExitButton", "Exit" },
			};
			// Holds one RectTransform per table row, 10 in all, in table order.
			menu.buttonsToFadeIn = new RectTransform[buttons.GetLength(0)];
			for (int i = 0; i < buttons.GetLength(0); i++)
				menu.buttonsToFadeIn[i] = UiKit.ButtonTo(menuObject, buttons[i, 0], menu, buttons[i, 1]).GetComponent<RectTransform>();
			// Index 6 is the WheelOfFortuneButton row, so its label becomes wheelOfFortuneText;
			// reordering the table would attach it to another button.
			menu.wheelOfFortuneText = UiKit.Label(menu.buttonsToFadeIn[6].gameObject, "Text");
			// The debug button is kept out of buttonsToFadeIn.
			menu.debugButton = UiKit.ButtonTo(menuObject, "DebugButton", menu, "UI_ShowDebugPanel");
			GameObject debug = UiKit.Ui(menuObject, "DebugPanel");
			menu.debugPanel = debug.GetComponent<RectTransform>();
			// Each debug button is named after the menu method it calls.
			foreach (string cheat in new[] { "DeleteData", "DeleteAllPlayerPrefs", "TestHeyzapAds", "TestInterstitialAds", "TestRewardedAds",
				"fillEnergy", "useEnergy", "removeAllDiamonds", "unlockWheelOfFortune", "increaseMaxEnergy", "LoginFacebook", "LogoutFacebook" })
				UiKit.ButtonTo(debug, cheat, menu, cheat);
			// Unlike the other debug buttons, this one passes the string argument "100" to
			// addDiamonds.
			OnClickCall.Wire(UiKit.Ui(debug, "addDiamonds").AddComponent<Button>(), menu, "addDiamonds", "100");
			menu.SettingsDialogPrefab = EngineStandIn.BuildAsset(SettingsDialogPrefab);
			menu.MinigamesDialogPrefab = EngineStandIn.BuildAsset(MiniGameScenes.MinigamesDialogPrefab);
			menu.CutscenesDialogPrefab = EngineStandIn.BuildAsset(CutscenesDialogPrefab);
			menu.FacebookLoginAskDialogPrefab = EngineStandIn.BuildAsset(FacebookLoginAskDialogPrefab);

			// Links the map, the menu, both cameras and the map UI so one component switches
			// between the two screens.
			LevelSelectionMainMenuTransition controller = new GameObject("LevelSelectionMainMenuTransition").AddComponent<LevelSelectionMainMenuTransition>();
			controller.LevelSelection = map;
			controller.MainMenu = menu;
			controller.CameraMain = main;
			controller.CameraUI = cameraUI;
			controller.LevelSelectionUI = ui;
		}

		/// <summary>
		/// A border at height y carrying GetCameraOffsetScript, with three named children handed to
		/// that script as its 3:4, 10:16 and 9:16 transforms.
		/// </summary>
		static Transform Border(string name, float y)
		{
			GameObject border = new GameObject(name);
			border.transform.position = new Vector3(0f, y, 0f);
			GetCameraOffsetScript offset = border.AddComponent<GetCameraOffsetScript>();
			offset._3Over4Trans = UiKit.Child(border, "3Over4").transform;
			offset._10Over16Trans = UiKit.Child(border, "10Over16").transform;
			offset._9Over16Trans = UiKit.Child(border, "9Over16").transform;
			return border.transform;
		}

		/// <summary>
		/// A sprite definition that carries only a name.
		/// </summary>
		static tk2dSpriteDefinition Sprite(string name)
		{
			return new tk2dSpriteDefinition { name = name };
		}

		/// <summary>A level's badge (stars or lock) with the level number.</summary>
		static GameObject Badge(string name)
		{
			// The Number label is the badge's only child.
			GameObject badge = new GameObject(name);
			UiKit.Label(badge, "Number");
			return badge;
		}

		// ---- prefabs ----

		static GameObject LevelSelectionPopupPrefab()
		{
			GameObject go = UiKit.Dialog("LevelSelectionPopup");
			// PopupDialog is resolved by name from the assembly that defines LevelSelection
			// instead of being referenced as a type.
			go.AddComponent(typeof(LevelSelection).Assembly.GetType("PopupDialog"));
			LevelSelectionPopup popup = go.AddComponent<LevelSelectionPopup>();
			popup.LevelText = UiKit.Label(go, "Level");
			GameObject score = UiKit.Ui(go, "ScorePanel");
			popup.ScorePanel = score;
			popup.ScoreText = UiKit.Label(score, "Score");
			// Star1 to Star3 fill the popup's three star slots in order.
			popup.Stars = new[] { UiKit.Ui(go, "Star1"), UiKit.Ui(go, "Star2"), UiKit.Ui(go, "Star3") };
			popup.FriendsViewport = UiKit.Ui(go, "Friends").GetComponent<RectTransform>();
			popup.FriendsContent = UiKit.Ui(popup.FriendsViewport.gameObject, "Content").GetComponent<RectTransform>();
			// Each friend row template has Name and Score labels, a RawImage picture, Star1 to
			// Star3 and a Me marker.
			popup.FriendEntryPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject entry = UiKit.Ui(null, "Friend");
				UiKit.Label(entry, "Name");
				UiKit.Label(entry, "Score");
				UiKit.Ui(entry, "Picture").AddComponent<RawImage>();
				for (int i = 1; i <= 3; i++)
					UiKit.Ui(entry, "Star" + i);
				UiKit.Ui(entry, "Me");
				return entry;
			});
			UiKit.ButtonTo(go, "PlayButton", popup, "UI_Play");
			UiKit.ButtonTo(go, "CloseButton", popup, "UI_quit");
			return go;
		}

		static GameObject BuyDiamondsDialogPrefab()
		{
			GameObject go = UiKit.Dialog("BuyDiamondsDialog");
			BuyDiamondsDialog shop = go.AddComponent<BuyDiamondsDialog>();
			shop.DiamondsCount = UiKit.Label(go, "Diamonds");
			// Each buy button's RectTransform is stored, and its Cost and Diamonds labels are
			// created as children of that button.
			shop.button1 = UiKit.ButtonTo(go, "FirstBuyButton", shop, "UI_FirstBuy").GetComponent<RectTransform>();
			shop.button2 = UiKit.ButtonTo(go, "SecondBuyButton", shop, "UI_SecondBuy").GetComponent<RectTransform>();
			shop.button3 = UiKit.ButtonTo(go, "ThirdBuyButton", shop, "UI_ThirdBuy").GetComponent<RectTransform>();
			shop.FirstBuyCost = UiKit.Label(shop.button1.gameObject, "Cost");
			shop.FirstBuyDiamonds = UiKit.Label(shop.button1.gameObject, "Diamonds");
			shop.SecondBuyCost = UiKit.Label(shop.button2.gameObject, "Cost");
			shop.SecondBuyDiamonds = UiKit.Label(shop.button2.gameObject, "Diamonds");
			shop.ThirdBuyCost = UiKit.Label(shop.button3.gameObject, "Cost");
			shop.ThirdBuyDiamonds = UiKit.Label(shop.button3.gameObject, "Diamonds");
			// PositionHelper is a bare RectTransform with no content.
			shop.positionHelper = UiKit.Ui(go, "PositionHelper").GetComponent<RectTransform>();
			shop.DiamondIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("DiamondIcon"));
			UiKit.ButtonTo(go, "WatchVideoButton", shop, "UI_WatchVideo");
			UiKit.ButtonTo(go, "CloseButton", shop, "UI_quit");
			return go;
		}

		/// <summary>
		/// The order matches LanguageButtonDefinitions below: index 0 "en" becomes English and
		/// index 11 "zh" becomes ChineseTraditional.
		/// </summary>
		static readonly string[] Languages = { "en", "tr", "pl", "ru", "ja", "de", "es", "fr", "it", "ko", "pt", "zh" };

		internal static GameObject SettingsDialogPrefab()
		{
			GameObject go = UiKit.Dialog("SettingsDialog");
			SettingsDialog dialog = go.AddComponent<SettingsDialog>();
			dialog.ToggleMusic = UiKit.ToggleTo(go, "MusicToggle", dialog, "UI_MusicToggle");
			dialog.ToggleSFX = UiKit.ToggleTo(go, "SFXToggle", dialog, "UI_SFXToggle");
			dialog.ToggleLowPowerMode = UiKit.ToggleTo(go, "LowPowerModeToggle", dialog, "UI_LowPowerModeToggle");
			dialog.LoggedOutOfFacebook = UiKit.Ui(go, "LoggedOut");
			UiKit.ButtonTo(dialog.LoggedOutOfFacebook, "LoginButton", dialog, "_button_loginFacebookPressed");
			dialog.LoggedInToFacebook = UiKit.Ui(go, "LoggedIn");
			dialog.ProfileName = UiKit.Label(dialog.LoggedInToFacebook, "Name");
			dialog.ProfilePicImage = UiKit.Ui(dialog.LoggedInToFacebook, "Picture").AddComponent<RawImage>();
			UiKit.ButtonTo(dialog.LoggedInToFacebook, "LogoutButton", dialog, "_button_logoutFacebookPressed");
			Button languageButton = UiKit.ButtonTo(go, "LanguageButton", dialog, "_button_selectLanguageButtonPressed");
			dialog.LanguageButtonText = UiKit.Label(languageButton.gameObject, "Text", "Language");
			GameObject panel = UiKit.Ui(go, "LanguagesPanel");
			dialog.LanguagesPanel = panel.AddComponent<CanvasGroup>();
			Button[] languageButtons = new Button[Languages.Length];
			for (int i = 0; i < Languages.Length; i++)
			{
				languageButtons[i] = UiKit.Ui(panel, Languages[i]).AddComponent<Button>();
				// Only the first button, "en", starts with sprite id 1; all others use 0.
				languageButtons[i].gameObject.AddComponent<ImageTK2D>().spriteId = i == 0 ? 1 : 0;
				// Each button passes its own language code as the handler's argument.
				OnClickCall.Wire(languageButtons[i], dialog, "_button_specificLanguageButtonPressed", Languages[i]);
			}
			// The language panel starts hidden; the language button calls the handler that is
			// expected to open it.
			panel.SetActive(false);
			// Maps the button array to named fields by index, so this list must follow the order
			// of Languages.
			dialog.LanguageButtons = new SettingsDialog.LanguageButtonDefinitions
			{
				English = languageButtons[0], Turkish = languageButtons[1], Polish = languageButtons[2], Russian = languageButtons[3],
				Japanese = languageButtons[4], German = languageButtons[5], Spanish = languageButtons[6], French = languageButtons[7],
				Italian = languageButtons[8], Korean = languageButtons[9], Portuguese = languageButtons[10], ChineseTraditional = languageButtons[11],
			};
			UiKit.ButtonTo(go, "WebsiteButton", dialog, "_button_telnovioWebsitePressed");
			UiKit.ButtonTo(go, "SupportButton", dialog, "_button_supportButtonPressed");
			UiKit.ButtonTo(go, "PrivacyPolicyButton", dialog, "_button_privacyPolicyPressed");
			UiKit.ButtonTo(go, "LicensesButton", dialog, "UI_Licenses");
			UiKit.ButtonTo(go, "IntroMovieButton", dialog, "UI_WatchIntroCutscene");
			UiKit.ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		static GameObject CutscenesDialogPrefab()
		{
			// The list holds one template CutsceneButton with a Button and a Text label, stored as
			// firstButton.
			GameObject go = UiKit.Dialog("CutscenesDialog");
			GameObject list = UiKit.Ui(go, "List");
			GameObject first = UiKit.Ui(list, "CutsceneButton");
			first.AddComponent<Button>();
			UiKit.Label(first, "Text");
			CutscenesDialog dialog = go.AddComponent<CutscenesDialog>();
			dialog.firstButton = first;
			UiKit.ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		static GameObject FacebookLoginAskDialogPrefab()
		{
			GameObject go = UiKit.Dialog("FacebookLoginAskDialog");
			FacebookLoginAskDialog dialog = go.AddComponent<FacebookLoginAskDialog>();
			// Login, don't-ask-again toggle and close are the dialog's only controls.
			UiKit.ButtonTo(go, "LoginButton", dialog, "UI_FacebookLogin");
			UiKit.ToggleTo(go, "DontAskAgainToggle", dialog, "UI_DontAskAgainToggle");
			UiKit.ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		/// <summary>The scene transition's canvas: with a tip text (loading indicator) or empty (input blocker).</summary>
		static GameObject TransitionCanvas(string name, bool withTip)
		{
			GameObject go = UiKit.Ui(null, name);
			// A ScreenSpaceOverlay canvas draws above every camera and needs no worldCamera.
			go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			if (withTip)
				UiKit.Label(go, "Tip");
			return go;
		}

		// ---- development scenes ----

		static void BuildLicenses()
		{
			// A camera, a canvas with a Content label for the license text, and a button back to
			// the main menu.
			Camera camera = UiKit.NewCamera("Main Camera");
			GameObject canvas = UiKit.Ui(null, "Canvas");
			canvas.AddComponent<Canvas>().worldCamera = camera;
			GameObject content = UiKit.Ui(canvas, "Content");
			LicensesController licenses = canvas.AddComponent<LicensesController>();
			licenses.licenseText = UiKit.Label(content, "LicenseText");
			UiKit.ButtonTo(canvas, "MainMenuButton", licenses, "UI_MainMenu");
		}

		static void BuildSceneSelector()
		{
			Camera camera = UiKit.NewCamera("Main Camera");
			GameObject canvas = UiKit.Ui(null, "Canvas");
			canvas.AddComponent<Canvas>().worldCamera = camera;
			SceneSelector selector = canvas.AddComponent<SceneSelector>();
			selector.buttonContainer = UiKit.Ui(canvas, "Buttons").GetComponent<RectTransform>();
			// The scene button template is a built asset with a Button and a Text label;
			// SceneSelector receives its transform.
			selector.levelSelectButton = EngineStandIn.BuildAsset(() =>
			{
				GameObject button = UiKit.Ui(null, "SceneButton");
				button.AddComponent<Button>();
				UiKit.Label(button, "Text");
				return button;
			}).transform;
		}
	}
}
