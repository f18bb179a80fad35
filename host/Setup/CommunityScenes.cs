/*
 * The community levels part: the "CommunityLevels" scene (category toggles, the level list, the
 * level popup and the no-energy dialog), the prefabs of the community path of the Game scene (the
 * community win screen with its rating stars and the level suggestions popup), the development
 * scene "WinScreenCommunityControllerDummy", and "OnlineUserDataTest", which runs the server
 * self-tests of Online.OnlineUserDataTest and logs whether they passed. Plainest working form:
 * the components and named children the code looks up, buttons calling their handlers, blank art.
 */
using System;
using System.Reflection;
using Community;
using Garvetra.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;
using static Host.Setup.UiKit;

namespace Host.Setup
{
	/// <summary>
	/// Registers three scenes with EngineStandIn and supplies the prefab builders they and the Game
	/// scene use. Each scene builder runs when its scene loads and creates cameras, a controlling
	/// component and the named children, fields and assets that component reads; prefabs are made
	/// through EngineStandIn.BuildAsset and assigned to fields, with nested prefabs built the same
	/// way inside a builder. Toggles get an OnClickCall through ToggleTo, so a change reaches the
	/// named handler by reflection, and buttons are tied to handlers through ButtonTo.
	/// OnlineSelfTests subscribes to the log before starting four tests and logs a pass or an error
	/// count once the log has stayed quiet.
	/// </summary>
	public static class CommunityScenes
	{
		public static void Register()
		{
			EngineStandIn.RegisterScene("CommunityLevels", BuildCommunityLevels);
			// A development scene: two cameras and a WinScreenCommunityControllerDummy set to feed
			// a win, given built win and lose screens.
			EngineStandIn.RegisterScene("WinScreenCommunityControllerDummy", () =>
			{
				NewCamera("Main Camera");
				NewCamera("Camera FX");
				WinScreenCommunityControllerDummy dummy = new GameObject("WinScreenCommunityControllerDummy").AddComponent<WinScreenCommunityControllerDummy>();
				dummy.WhatToFeedIn = WinScreenCommunityControllerDummy.WinOrLose.win;
				dummy.winScreenPrefab = EngineStandIn.BuildAsset(CommunityWinScreenPrefab);
				dummy.loseScreenPrefab = EngineStandIn.BuildAsset(GameScene.LoseScreenPrefab);
			});
			EngineStandIn.RegisterScene("OnlineUserDataTest", () =>
			{
				new GameObject("OnlineUserDataTest").AddComponent<OnlineSelfTests>();
			});
		}

		// ---- the CommunityLevels scene ----

		static void BuildCommunityLevels()
		{
			Camera main = NewCamera("Main Camera");
			// Tagged MainCamera so Camera.main finds it, which Program uses to turn object
			// positions into screen points.
			main.gameObject.tag = "MainCamera";
			main.gameObject.AddComponent<AudioListener>();
			Camera cameraUI = NewCamera("Camera UI");

			GameObject canvas = Ui(null, "CommunityCanvas");
			// The canvas renders through the UI camera, which CommunityLevels also gets as
			// CameraUI.
			canvas.AddComponent<Canvas>().worldCamera = cameraUI;
			CommunityLevels levels = canvas.AddComponent<CommunityLevels>();
			levels.CameraUI = cameraUI;
			levels.MusicDJ = DJ("Music/Community");

			GameObject toggles = Ui(canvas, "Toggles");
			// The ToggleGroup must exist before ToggleTo runs, since each toggle takes its group
			// from this object.
			levels.buttonToggleGroup = toggles.AddComponent<ToggleGroup>();
			// Only Newest is kept in a field; each toggle calls its own fetch handler.
			levels.buttonNewest = ToggleTo(toggles, "Newest", levels, "UI_FetchNewest");
			ToggleTo(toggles, "TopRated", levels, "UI_FetchTopRated");
			ToggleTo(toggles, "TopDifficulty", levels, "UI_FetchTopDifficulty");
			ToggleTo(toggles, "Random", levels, "UI_FetchRandom");
			ToggleTo(toggles, "MyLevels", levels, "UI_FetchMyLevels");

			GameObject list = Ui(canvas, "Levels");
			levels.levelsParent = list.GetComponent<RectTransform>();
			// Set by name through SetField, as are several LevelItem fields below.
			SetField(levels, "communityLevelsVerticalLayoutGroup", list.AddComponent<VerticalLayoutGroup>());
			levels.levelPrefab = EngineStandIn.BuildAsset(LevelItemPrefab);
			levels.LoadingIndicator = Ui(canvas, "LoadingIndicator");

			GameObject admin = Ui(canvas, "AdminPanel");
			ButtonTo(admin, "FetchUnapprovedButton", levels, "UI_FetchUnapproved");
			levels.AdminPanel = admin.GetComponent<RectTransform>();
			GameObject myLevels = Ui(canvas, "MyLevelsPanel");
			levels.MyLevelsPanel = myLevels.GetComponent<RectTransform>();
			levels.CreateNewLevelButton = Ui(myLevels, "CreateNewLevelButton").AddComponent<Button>();
			ButtonTo(canvas, "MainMenuButton", levels, "UI_MainMenu");

			levels.CommunintyLevelPopupPrefab = EngineStandIn.BuildAsset(CommunityLevelPopupPrefab);
			// The no-energy dialog comes from GameScene's builder.
			levels.NoEnergyDialogPrefab = EngineStandIn.BuildAsset(GameScene.NoEnergyDialogPrefab);
		}

		/// <summary>A toggle of the category group, calling method on target with its value.</summary>
		static Toggle ToggleTo(GameObject group, string name, Component target, string method)
		{
			Toggle toggle = Ui(group, name).AddComponent<Toggle>();
			toggle.group = group.GetComponent<ToggleGroup>();
			// OnClickCall hands the toggle's new bool to the handler when the handler takes a
			// parameter; with none, the value is dropped.
			OnClickCall.Wire(toggle, target, method);
			return toggle;
		}

		// ---- prefabs ----

		static GameObject LevelItemPrefab()
		{
			GameObject go = Ui(null, "LevelItem");
			LevelItem item = go.AddComponent<LevelItem>();
			item.LevelName = Label(go, "LevelName");
			item.CreatorName = Label(go, "CreatorName");
			item.CreatorImage = Ui(go, "CreatorImage").AddComponent<RawImage>();
			item.Stats_PlayCount = Label(go, "PlayCount");
			item.Diamonds = Label(go, "Diamonds");
			item.SizeX = Label(go, "SizeX");
			item.SizeY = Label(go, "SizeY");
			item.PlayButton = Ui(go, "PlayButton").AddComponent<Button>();
			// PlayedBefore takes a RectTransform, while the three approval fields take the
			// GameObjects themselves.
			SetField(item, "PlayedBefore", Ui(go, "PlayedBefore").GetComponent<RectTransform>());
			SetField(item, "Approval_approved", Ui(go, "Approved"));
			SetField(item, "Approval_waiting", Ui(go, "WaitingForApproval"));
			SetField(item, "Approval_disapproved", Ui(go, "Disapproved"));
			SetField(item, "StarsRating", Ui(go, "StarsRating").AddComponent<Image>());
			SetField(item, "StarsDifficulty", Ui(go, "StarsDifficulty").AddComponent<Image>());
			return go;
		}

		static GameObject CommunityLevelPopupPrefab()
		{
			GameObject go = Dialog("CommunityLevelPopup");
			CommunityLevelPopup popup = go.AddComponent<CommunityLevelPopup>();
			popup.LevelName = Label(go, "LevelName");
			popup.CreatorName = Label(go, "CreatorName");
			popup.CreatorImage = Ui(go, "CreatorImage").AddComponent<RawImage>();
			popup.Stats_PlayCount = Label(go, "PlayCount");
			popup.StarsRating = Ui(go, "StarsRating").AddComponent<Image>();
			popup.StarsDifficulty = Ui(go, "StarsDifficulty").AddComponent<Image>();
			popup.LoadingIndicator = Ui(go, "LoadingIndicator");
			popup.PlayButton = ButtonTo(go, "PlayButton", popup, "UI_Play");
			ButtonTo(go, "CloseButton", popup, "UI_quit");
			return go;
		}

		internal static GameObject CommunityWinScreenPrefab()
		{
			GameObject go = Ui(null, "CommunityWinScreen");
			go.AddComponent<Canvas>();
			CommunityWinScreen screen = go.AddComponent<CommunityWinScreen>();
			GameObject main = Ui(go, "MainPanel");
			screen.MainPanel = main.GetComponent<RectTransform>();
			screen.BadgePanel = Ui(main, "Badge").GetComponent<RectTransform>();
			screen.RibbonPanel = Ui(main, "Ribbon").GetComponent<RectTransform>();
			screen.StarsText = Label(main, "Stars");
			screen.TimeText = Label(main, "Time");
			screen.MovesText = Label(main, "Moves");
			screen.DiamondsText = Label(main, "Diamonds");

			GameObject loggedIn = Ui(main, "LoggedInPanel");
			screen.LoggedInPanel = loggedIn.GetComponent<RectTransform>();
			screen.starsRating = RatingStars(loggedIn, "Rating");
			screen.starsDifficulty = RatingStars(loggedIn, "Difficulty");
			GameObject loggedOut = Ui(main, "LoggedOutPanel");
			screen.LoggedOutPanel = loggedOut.GetComponent<RectTransform>();
			ButtonTo(loggedOut, "FacebookLoginButton", screen, "UI_loginFacebook");

			screen.Vignette = Ui(go, "Vignette").AddComponent<Image>();
			screen.BackgroundStripes = Ui(go, "BackgroundStripes").AddComponent<ImageTK2D>();
			screen.CollisionParticles = EngineStandIn.BuildAsset(() =>
			{
				GameObject particles = new GameObject("CollisionParticles");
				particles.AddComponent<ParticleSystem>();
				return particles;
			});
			screen.FireworksPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject fireworks = new GameObject("Fireworks");
				Child(fireworks, "Burst").AddComponent<ParticleSystem>();
				fireworks.AddComponent<Fireworks>();
				return fireworks;
			});
			// ButtonTo's result is used for its RectTransform, which restartButton holds.
			screen.restartButton = ButtonTo(main, "RestartButton", screen, "_RestartButtonPressed").GetComponent<RectTransform>();
			ButtonTo(main, "MainMenuButton", screen, "_MainMenuButtonPressed");
			ButtonTo(main, "NextLevelButton", screen, "_NextLevelButtonPressed");
			screen.positionHelper = Ui(main, "PositionHelper").GetComponent<RectTransform>();
			screen.AudioOnStar1 = new AudioUnit();
			screen.AudioOnStar2 = new AudioUnit();
			screen.AudioOnStar3 = new AudioUnit();
			GameObject stars = Ui(main, "StarsAnimator");
			screen.StarsAnimator = stars.AddComponent<Animator>();
			// Animation events reach components on the Animator's own object, so the listener sits
			// beside StarsAnimator.
			stars.AddComponent<AnimationEventListener>();
			screen.VillageAnimation = Child(go, "Village").AddComponent<Animation>();
			// The suggestions popup nests its own LevelItem, level popup and no-energy dialog
			// assets.
			screen.CommunityLevelSuggestionsPopupPrefab = EngineStandIn.BuildAsset(SuggestionsPopupPrefab);
			return go;
		}

		/// <summary>Five star buttons ("Star1".."Star5") over a filled stars image.</summary>
		static CommunityLevelRatingClick RatingStars(GameObject parent, string name)
		{
			GameObject go = Ui(parent, name);
			CommunityLevelRatingClick rating = go.AddComponent<CommunityLevelRatingClick>();
			rating.StarsFill = Ui(go, "Fill").AddComponent<Image>();
			rating.StarButtons = new Button[5];
			// StarButtons[0] to [4] are named Star1 to Star5; no handlers are wired to them here.
			for (int i = 0; i < 5; i++)
				rating.StarButtons[i] = Ui(go, "Star" + (i + 1)).AddComponent<Button>();
			return rating;
		}

		static GameObject SuggestionsPopupPrefab()
		{
			GameObject go = Dialog("CommunityLevelSuggestionsPopup");
			CommunityLevelSuggestionsPopup popup = go.AddComponent<CommunityLevelSuggestionsPopup>();
			GameObject list = Ui(go, "Levels");
			popup.levelsParent = list.GetComponent<RectTransform>();
			popup.LevelItems = new RectTransform[3];
			// Three fixed slots, Slot1 to Slot3, under the Levels list.
			for (int i = 0; i < 3; i++)
				popup.LevelItems[i] = Ui(list, "Slot" + (i + 1)).GetComponent<RectTransform>();
			popup.levelPrefab = EngineStandIn.BuildAsset(LevelItemPrefab);
			popup.CommunintyLevelPopupPrefab = EngineStandIn.BuildAsset(CommunityLevelPopupPrefab);
			popup.NoEnergyDialogPrefab = EngineStandIn.BuildAsset(GameScene.NoEnergyDialogPrefab);
			ButtonTo(go, "CloseButton", popup, "UI_quit");
			return go;
		}

		// ---- OnlineUserDataTest ----

		/// <summary>
		/// Runs the four server self-tests at once. They report only failures, to the log; once no
		/// log line has come for six seconds of game time (one retry of a failed call included) and
		/// one of real time, this logs the count of errors and exceptions they left.
		/// </summary>
		public class OnlineSelfTests : MonoBehaviour
		{
			/// <summary>
			/// Error, exception and assert log lines seen since Start.
			/// </summary>
			int errors;
			/// <summary>
			/// Game and real time of the latest log line, or of Start when none has come.
			/// </summary>
			float quietSince;
			DateTime quietSinceReal;
			/// <summary>
			/// Set once the result is logged, so it is logged only once.
			/// </summary>
			bool reported;

			void Start()
			{
				// Subscribed before the tests start, so log lines written while they start up are
				// counted too.
				EngineStandIn.LogMessage += onLog;
				Online.OnlineUserDataTest.NewUserTest();
				Online.OnlineUserDataTest.FriendDataTest();
				Online.OnlineUserDataTest.SetDataTest();
				Online.OnlineUserDataTest.ConflictTest();
				// The quiet clocks start only after all four calls have returned.
				quietSince = Time.time;
				quietSinceReal = DateTime.UtcNow;
			}

			void onLog(LogType type, string message)
			{
				if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
					errors++;
				// Any log line, failure or not, restarts both quiet clocks.
				quietSince = Time.time;
				quietSinceReal = DateTime.UtcNow;
			}

			void Update()
			{
				// Both clocks must be quiet: with a last log line at game time 10, the result
				// comes at game time 16 or later, and only once a real second has also passed
				// since that line.
				if (reported || Time.time - quietSince < 6f || (DateTime.UtcNow - quietSinceReal).TotalSeconds < 1)
					return;
				reported = true;
				// Unsubscribing first keeps the result line itself from being counted or
				// restarting the clocks.
				EngineStandIn.LogMessage -= onLog;
				if (errors == 0)
					Debug.Log("OnlineUserDataTest: the four self-tests passed (NewUser, FriendData, SetData, Conflict)");
				else
					Debug.LogErrorFormat("OnlineUserDataTest: the self-tests failed with {0} errors (see above)", errors);
			}

			void OnDestroy()
			{
				// Covers destruction before the report, e.g. on a scene change; removing a handler
				// that is not subscribed does nothing.
				EngineStandIn.LogMessage -= onLog;
			}
		}

	}
}
