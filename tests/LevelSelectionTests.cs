using System;
using System.Collections.Generic;
using System.Reflection;
using GameData_ns;
using Garvetra.Unity.Localization;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The LevelSelection scene (map and main menu under LevelSelectionMainMenuTransition), its
/// dialogs and the WheelOfFortune scene, through the host's own scenes and prefabs.
/// </summary>
[Collection("Engine")]
public class LevelSelectionTests
{
	/// <summary>
	/// Handed to BoardRun.Reset; tests assert it stays empty and join its entries into the failure
	/// message, so any logged error fails the test.
	/// </summary>
	readonly List<string> errors = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset and the scene registrations run
	/// before every test.
	/// </summary>
	public LevelSelectionTests()
	{
		BoardRun.Reset("level-selection-tests", errors);
		Host.Setup.DataScenes.Register();
		Host.Setup.GameScene.Register();
		Host.Setup.CutsceneScenes.Register();
		Host.Setup.LevelSelectionScene.Register();
		Host.Setup.WheelOfFortuneScene.Register();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Controller_OpensOnTheInjectedScreen_AndSwitchesBetweenMenuAndMap(bool showMainMenu)
	{
		// The flag must be injected before loading; the load consumes it, which is what the
		// following assertion checks.
		SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, showMainMenu);
		LoadLevelSelection();
		Assert.False(SceneDataInjection.Exists(LevelSelectionMainMenuTransition.KEY_ShowMainMenu));
		AssertShowing(showMainMenu);
		// The menu moves the camera slowly; the map scrolls it to the next level (level 1).
		float y = Camera.main.transform.position.y;
		// After 3 s the menu camera has only drifted, while the map camera has settled on y -7 to
		// two decimals.
		EngineStandIn.RunSeconds(3f);
		if (showMainMenu)
			Assert.NotEqual(y, Camera.main.transform.position.y);
		else
			Assert.Equal(-7f, Camera.main.transform.position.y, 2);

		// Each screen has its own switch button: Play leads from the menu to the map, and Home
		// leads back.
		if (showMainMenu)
			Active("MainMenu/PlayButton").GetComponent<Button>().onClick.Invoke();
		else
			Active("LevelSelectionUI/HomeButton").GetComponent<Button>().onClick.Invoke();
		EngineStandIn.RunSeconds(1f);
		AssertShowing(!showMainMenu);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void Map_ShowsBadgesFromTheSavedData_OpensOpenLevels_AndRefusesLockedOnes()
	{
		GameInitialize.Initialize();
		// One session is recorded for level "1", so level 1 shows a Stars2 badge, level 2 is next
		// with Stars0, and level 3 stays locked with its number shown.
		GameDataService.Instance.RecordGameSession("1", true, 1, 2, 3, 10f);
		LoadLevelSelection();

		Assert.NotNull(GameObject.Find("/Levels/Level1/stars/Stars2(Clone)"));
		Assert.NotNull(GameObject.Find("/Levels/Level2/stars/Stars0(Clone)"));
		Assert.NotNull(GameObject.Find("/Levels/Level2/NextLevelMarker(Clone)"));
		Assert.NotNull(GameObject.Find("/Levels/Level3/stars/Locked(Clone)"));
		Assert.Equal("3", GameObject.Find("/Levels/Level3/stars/Locked(Clone)/Number").GetComponent<Text>().text);

		// A locked level opens no popup; only a notification with the level number appears.
		Tap("Level3");
		Assert.Null(UnityEngine.Object.FindObjectOfType<LevelSelectionPopup>());
		Assert.Equal(Translator.T("LEVELSELECTION_LEVEL_LOCKED", "3"), UnityEngine.Object.FindObjectOfType<Notification>().NotificationText.text);

		Tap("Level1");
		LevelSelectionPopup popup = UnityEngine.Object.FindObjectOfType<LevelSelectionPopup>();
		Assert.Equal("1", popup.Level);
		Assert.Equal(GameDataService.Data.GetLevel("1").BestScore.ScoreTotal.ToString(), popup.ScoreText.text);
		// The popup's star slots agree with the badge: slot 1 is lit and slot 2 is not.
		Assert.True(popup.Stars[1].activeSelf);
		Assert.False(popup.Stars[2].activeSelf);

		// While the popup shows, its blocking layer is the first to take a touch.
		Assert.IsType<BlockingLayer>(TouchScript.TouchManager.Instance.Layers[0]);
		// Quitting needs a second of fade before its blocking layer leaves the touch layers.
		popup.UI_quit();
		EngineStandIn.RunSeconds(1f);
		Assert.DoesNotContain(TouchScript.TouchManager.Instance.Layers, layer => layer is BlockingLayer);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void Play_UsesTheGameScene_OrOpensTheNoEnergyDialogWithoutEnergy()
	{
		GameInitialize.Initialize();
		// Drains energy until UseEnergy reports failure, whatever the starting amount.
		while (GameDataService.Instance.UseEnergy(1)) { }
		LoadLevelSelection();
		Tap("Level1");
		UnityEngine.Object.FindObjectOfType<LevelSelectionPopup>().UI_Play();
		EngineStandIn.RunSeconds(2f);
		// Without energy, Play keeps the scene and opens the no-energy dialog instead.
		Assert.Equal("LevelSelection", EngineStandIn.CurrentScene);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<NoEnergyDialog>());

		// A single unit of energy is enough; the game scene then receives the level name through
		// injection.
		GameDataService.Instance.AddEnergy(1);
		UnityEngine.Object.FindObjectOfType<LevelSelectionPopup>().UI_Play();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal("Game", EngineStandIn.CurrentScene);
		Assert.Equal("1", SceneDataInjection.Get<string>("LevelName"));
	}

	[Fact]
	public void Shop_ShowsItsOffers_AnswersPurchasesUnpaid_AndGivesDiamondsForAVideo()
	{
		GameInitialize.Initialize();
		LoadLevelSelection();
		UnityEngine.Object.FindObjectOfType<LevelSelection>().UI_ShopButtonPressed();
		EngineStandIn.RunSeconds(1f);
		BuyDiamondsDialog shop = UnityEngine.Object.FindObjectOfType<BuyDiamondsDialog>();
		// Offer texts come from the dialog's own fields, checked for the first and third offers.
		Assert.Equal("5000", shop.FirstBuyDiamonds.text);
		Assert.Equal("200", shop.ThirdBuyDiamonds.text);
		int diamonds = GameDataService.Data.Diamonds;
		Assert.Equal(diamonds.ToString(), shop.DiamondsCount.text);

		// A purchase leaves the balance unchanged after 2 s.
		shop.UI_FirstBuy();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal(diamonds, GameDataService.Data.Diamonds);

		// A watched video credits 10 diamonds and refreshes the counter text.
		shop.UI_WatchVideo();
		EngineStandIn.RunSeconds(3f);
		Assert.Equal(diamonds + 10, GameDataService.Data.Diamonds);
		Assert.Equal((diamonds + 10).ToString(), shop.DiamondsCount.text);
	}

	[Fact]
	public void NoEnergyDialog_BuysEnergyForDiamonds_AndRefusesWhenFullOrShort()
	{
		GameInitialize.Initialize();
		LoadLevelSelection();
		LevelSelection map = UnityEngine.Object.FindObjectOfType<LevelSelection>();
		int diamonds = GameDataService.Data.Diamonds;

		// Full energy: refused.
		map.UI_AddEnergyButtonPressed();
		EngineStandIn.RunSeconds(1f);
		NoEnergyDialog dialog = UnityEngine.Object.FindObjectOfType<NoEnergyDialog>();
		dialog.UI_BuyEnergyButtonPressed();
		// Two frames are enough for the refusal notification to appear.
		EngineStandIn.RunFrames(2);
		Assert.Equal(Translator.T("NOTIFICATION_ENERGY_IS_FULL_ALREADY"), LastNotification());
		Assert.Equal(diamonds, GameDataService.Data.Diamonds);

		GameDataService.Instance.UseEnergy(1);
		// Tops the balance up to exactly 60, e.g. 40 held plus 20; a successful buy then leaves
		// 10, so this purchase costs 50.
		GameDataService.Instance.EarnedExtraDiamonds(60 - diamonds);
		dialog.UI_BuyEnergyButtonPressed();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal(10, GameDataService.Data.Diamonds);
		Assert.True(GameDataService.Data.IsEnergyMaxedOut);

		// Short of diamonds: refused, and the shop opens.
		GameDataService.Instance.UseEnergy(1);
		// With 10 diamonds the same purchase is refused, energy stays below maximum, and the shop
		// dialog opens on top.
		dialog.UI_BuyEnergyButtonPressed();
		EngineStandIn.RunSeconds(1f);
		Assert.Equal(Translator.T("NOTIFICATION_DIAMONDS_NOT_ENOUGH"), LastNotification());
		Assert.Equal(10, GameDataService.Data.Diamonds);
		Assert.False(GameDataService.Data.IsEnergyMaxedOut);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<BuyDiamondsDialog>());
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void Settings_AppliesItsToggles_AndSwitchesTheLanguage()
	{
		SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
		LoadLevelSelection();
		Active("MainMenu/SettingsButton").GetComponent<Button>().onClick.Invoke();
		EngineStandIn.RunSeconds(1f);
		SettingsDialog dialog = UnityEngine.Object.FindObjectOfType<SettingsDialog>();
		bool music = Settings.MusicEnabled;
		// Setting isOn writes through to Settings at once, with no frame run in between.
		dialog.ToggleMusic.isOn = !music;
		Assert.Equal(!music, Settings.MusicEnabled);

		// The clone's own language buttons mark the chosen one; the menu's texts follow.
		dialog._button_selectLanguageButtonPressed();
		EngineStandIn.RunSeconds(1f);
		dialog.LanguageButtons.German.onClick.Invoke();
		dialog._button_selectLanguageButtonPressed();
		EngineStandIn.RunSeconds(1f);
		Assert.Equal("de", Translator.Instance.CurrentLanguage);
		// Sprite 1 marks the selected language and sprite 0 an unselected one.
		Assert.Equal(1, dialog.LanguageButtons.German.GetComponent<ImageTK2D>().spriteId);
		Assert.Equal(0, dialog.LanguageButtons.English.GetComponent<ImageTK2D>().spriteId);
		Assert.Equal(Translator.T("MAINMENU_WHEELOFFORTUNE_SPIN"), Active("MainMenu/WheelOfFortuneButton/Text").GetComponent<Text>().text);
		// Resets to English so later tests find English texts.
		Translator.Instance.SetLanguage("en", true);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void CutscenesList_PlaysTheIntro_ThenReturnsToTheMenuWithTheListOpen()
	{
		SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
		LoadLevelSelection();
		Active("MainMenu/CutscenesButton").GetComponent<Button>().onClick.Invoke();
		EngineStandIn.RunSeconds(1f);
		// Opens the first cutscene in the list; after 2 s the intro scene is running.
		Active("CutscenesDialog(Clone)/List/CutsceneButton").GetComponent<Button>().onClick.Invoke();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal("CutsceneIntro", EngineStandIn.CurrentScene);

		// The way back shows the loading indicator with a tip.
		string tip = null;
		// Runs up to 900 frames until LevelSelection is back, keeping the last tip text seen while
		// the transition canvas exists.
		for (int i = 0; i < 60 * 15 && EngineStandIn.CurrentScene != "LevelSelection"; i++)
		{
			EngineStandIn.RunFrame();
			GameObject indicator = GameObject.Find("/TransitionCanvas(Clone)/Tip");
			tip = indicator != null ? indicator.GetComponent<Text>().text : tip;
		}
		Assert.False(string.IsNullOrEmpty(tip));
		// The tip must be a substring of the full translated TIPS text.
		Assert.Contains(tip, Translator.T("TIPS"));
		EngineStandIn.RunSeconds(2f);
		// By 2 s after arrival the transition canvas has gone, and the menu shows with the
		// cutscenes dialog still open.
		Assert.Null(GameObject.Find("/TransitionCanvas(Clone)"));
		Assert.NotNull(Active("MainMenu"));
		Assert.NotNull(Active("CutscenesDialog(Clone)"));
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void Wheel_SpinAppliesThePrizeUnderThePointer_AndLocksTheWheel()
	{
		GameInitialize.Initialize();
		GameDataService.Instance.UseEnergy(1);
		Assert.True(GameDataService.Instance.WheelUnlocked);
		int diamonds = GameDataService.Data.Diamonds;
		EngineStandIn.LoadScene("WheelOfFortune");
		EngineStandIn.RunFrames(3);
		Wheel wheel = UnityEngine.Object.FindObjectOfType<Wheel>();
		int prize = 0;
		// Wraps the existing callback so the prize index is captured while the wheel's own
		// handling still runs.
		Action<int> onDone = wheel.OnDone;
		wheel.OnDone = p => { prize = p; onDone(p); };

		// The lock takes effect at the moment of the spin, before any frame runs.
		wheel.Spin(0.789f);
		Assert.False(GameDataService.Instance.WheelUnlocked);
		Assert.True(GameDataService.Instance.NextWheelSpin > DateTime.UtcNow);
		EngineStandIn.RunSeconds(10f);

		// Segment 7 (100 diamonds) stops under the pointer.
		Assert.Equal(7, prize);
		Transform segment = GameObject.Find("/Wheel/Segment7").transform;
		// A segment within 0.7 units of the pointer counts as the one under it.
		Assert.True((segment.position - GameObject.Find("/Pointer").transform.position).magnitude < 0.7f);
		Assert.Equal(diamonds + 100, GameDataService.Data.Diamonds);
		Assert.Equal(Translator.T("WOF_100_DIAMONDS"), UnityEngine.Object.FindObjectOfType<RewardDialog>().RewardText.text);

		// Locked until the next spin time: a second spin does nothing.
		wheel.Spin(1f);
		// A locked wheel refuses the spin, so its speed scale stays 0.
		Assert.Equal(0f, wheel.GetSpeedScale());
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void SceneTransition_KeepsItsGuardClosedUntilTheNewSceneHasFadedIn()
	{
		GameInitialize.Initialize();
		// Waits at most 600 frames for the first transition to arrive.
		SceneTransition.LoadScene("Licenses");
		int frames = 0;
		while (EngineStandIn.CurrentScene != "Licenses" && frames++ < 600)
			EngineStandIn.RunFrame();
		Assert.Equal("Licenses", EngineStandIn.CurrentScene);

		// Asked during the fade-in of the new scene: dropped.
		SceneTransition.LoadScene("SceneSelector");
		EngineStandIn.RunSeconds(3f);
		Assert.Equal("Licenses", EngineStandIn.CurrentScene);
		// More than two Text objects show the Licenses scene is still fully present.
		Assert.True(UnityEngine.Object.FindObjectsOfType<Text>().Length > 2);

		// Once the fade-in is over, the same request is accepted.
		SceneTransition.LoadScene("SceneSelector");
		EngineStandIn.RunSeconds(3f);
		Assert.Equal("SceneSelector", EngineStandIn.CurrentScene);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void MainMenu_FadeInAgainWhileFading_EndsWithTheButtonsInTheirPlaces()
	{
		SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
		LoadLevelSelection();
		EngineStandIn.RunSeconds(1f);
		MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
		// Records each button's resting position; a second FadeIn 0.3 s into the first must still
		// end within 0.01 of it.
		Vector2[] layout = Array.ConvertAll(menu.buttonsToFadeIn, b => b.anchoredPosition);
		menu.FadeIn();
		EngineStandIn.RunSeconds(0.3f);
		menu.FadeIn();
		EngineStandIn.RunSeconds(1f);
		for (int i = 0; i < layout.Length; i++)
			Assert.True((layout[i] - menu.buttonsToFadeIn[i].anchoredPosition).magnitude < 0.01f, menu.buttonsToFadeIn[i].name);
	}

	[Fact]
	public void Music_StopMusicStaysStoppedUntilADJPlaysAgain_AndADJWithoutMusicLeavesItPlaying()
	{
		GameInitialize.Initialize();
		AudioSource[] sources = MusicManager.Instance.GetComponents<AudioSource>();
		// Musics is private, so the test reaches it by reflection to give the DJ its own clip.
		FieldInfo musics = typeof(MusicManagerDJ).GetField("Musics", BindingFlags.NonPublic | BindingFlags.Instance);
		var dj = new MusicManagerDJ();
		// 441000 samples at 44100 Hz make a 10 s mono track.
		musics.SetValue(dj, new[] { AudioClip.Create("track", 441000, 1, 44100, false) });
		dj.Activate();
		EngineStandIn.RunSeconds(1f);
		// Stopped 1 s in; the next 9 s reach the 10 s end, where the end-of-track crossfade would
		// otherwise start the music again.
		MusicManager.Instance.StopMusic();
		// Past the 10 s track's end-of-track crossfade.
		EngineStandIn.RunSeconds(9f);
		Assert.DoesNotContain(sources, s => s.isPlaying);

		// A level restarted after a loss activates its DJ again.
		dj.Activate();
		EngineStandIn.RunSeconds(1f);
		// Reactivating the same DJ restarts playback at full volume.
		Assert.Contains(sources, s => s.isPlaying && s.volume == 1f);
		var empty = new MusicManagerDJ();
		// A DJ with an empty clip list is activated to show it does not stop what is already
		// playing.
		musics.SetValue(empty, new AudioClip[0]);
		empty.Activate();
		EngineStandIn.RunSeconds(1f);
		Assert.Contains(sources, s => s.isPlaying && s.volume == 1f);
	}

	[Fact]
	public void AutoScroll_IsScrollingOnlyUntilItsTweenEndsOrStops()
	{
		// Scrolls a bare object to y 16: it is still moving after 1 s and has arrived, to three
		// decimals, by 3 s.
		var scroll = new GameObject("Camera").AddComponent<AutoScrollToTargetLevel>();
		scroll.ScrollToTargetLevel(new Vector3(0f, 16f, 0f));
		EngineStandIn.RunSeconds(1f);
		Assert.True(scroll.isScrolling());
		EngineStandIn.RunSeconds(2f);
		Assert.Equal(16f, scroll.transform.position.y, 3);
		Assert.False(scroll.isScrolling());

		// Stopping partway ends the scrolling state at once.
		scroll.ScrollToTargetLevel(Vector3.zero);
		EngineStandIn.RunSeconds(1f);
		scroll.StopScrolling();
		Assert.False(scroll.isScrolling());
	}

	[Fact]
	public void Subtitles_ACaptionWithinOneFrame_StillShows_AndTheNextFollows()
	{
		// The captions are listed out of time order, and "first" lasts only 0.005 s, shorter than
		// one 1/60 s step.
		var engine = new SubtitleEngine(new List<SubtitleEngine.Subtitle>
		{
			new SubtitleEngine.Subtitle(0.5f, 2f, "second"), new SubtitleEngine.Subtitle(0.105f, 0.11f, "first")
		});
		var shown = new List<string>();
		engine.OnNew = i => shown.Add(engine.GetText(i));
		engine.OnEnd = i => { };
		// Sixty 1/60 s steps cover 1 s, past the 0.5 s start of "second".
		engine.Process();
		for (int i = 0; i < 60; i++)
			engine.Step(1f / 60f);
		Assert.Equal(new[] { "first", "second" }, shown);
	}

	/// <summary>
	/// Gives the scene a second to start before checking the error list.
	/// </summary>
	void LoadLevelSelection()
	{
		EngineStandIn.LoadScene("LevelSelection");
		EngineStandIn.RunSeconds(1f);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	void AssertShowing(bool mainMenu)
	{
		// Exactly one of the menu and the map UI is active.
		Assert.Equal(mainMenu, Active("MainMenu") != null);
		Assert.Equal(!mainMenu, Active("LevelSelectionUI") != null);
		// The levels are parked at the sides while the menu shows, at home on the map.
		float x = GameObject.Find("/Levels/Level1").transform.position.x;
		if (mainMenu)
			Assert.Equal(-4f, x);
		else
			Assert.True(Mathf.Abs(x) < 1f, "Level1 at x " + x);
	}

	static GameObject Active(string path)
	{
		// The leading slash searches from the root; an object that exists but is inactive in the
		// hierarchy counts as absent.
		GameObject go = GameObject.Find("/" + path);
		return go != null && go.activeInHierarchy ? go : null;
	}

	static void Tap(string level)
	{
		// Taps through the level's gesture directly, then allows a second for the popup or
		// notification.
		GameObject.Find("/Levels/" + level).GetComponent<TapGesture>().RaiseTap(Vector2.zero);
		EngineStandIn.RunSeconds(1f);
	}

	static string LastNotification()
	{
		Notification[] all = UnityEngine.Object.FindObjectsOfType<Notification>();
		// Takes the last element of the found array; with none found the index is -1 and the
		// access throws.
		return all[all.Length - 1].NotificationText.text;
	}
}
