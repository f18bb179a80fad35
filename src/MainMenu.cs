/*
 * Drives the main menu canvas. Awake applies one-shot flags passed in through SceneDataInjection,
 * SetCameras supplies the cameras that later dialogs render with, and button handlers open
 * dialogs, sign in to services or load scenes. The settings, minigames and cutscenes dialogs are
 * created on first use, reused, and hidden after they fade out, while fadeInDialog blocks the
 * back-key exit until a dialog shown through it fades out. Update polls every frame to offer the
 * Facebook login dialog once and refreshes the wheel-of-fortune label on every tenth frame. Other
 * public methods wipe saved data, change energy, diamonds or the wheel lock, or open test ad
 * screens and other scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using Garvetra;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using Garvetra.DataStore;
using Online;
using Leaderboard_ns;

using UnityEngine.UI;
using GameData_ns;

using Debug = UnityEngine.Debug;
using System;
using DG.Tweening;

/*BEGIN external assets*/
using TouchScript.Gestures;
/*END external assets*/


[RequireComponent(typeof(Canvas))]
public class MainMenu : GarvetraBehaviour
{
	/// <summary>
	/// Scene-data keys that Awake reads and then removes, so each flag affects only the first menu
	/// load after it is set.
	/// </summary>
	public static readonly string KEY_ShowCutsceneDialog = "MainMenuShowCutsceneDialog";
	public static readonly string KEY_DisableCanvas = "MainMenuDisableCanvas";
	
	public RectTransform debugPanel;
	public Button debugButton;
	
	public GameObject SettingsDialogPrefab;
	public GameObject MinigamesDialogPrefab;
	public GameObject CutscenesDialogPrefab;

	public GameObject FacebookLoginAskDialogPrefab;

	private GameObject settingsDialog;

	private GameObject minigamesDialog;

	private GameObject cutscenesDialog;

	public RectTransform[] buttonsToFadeIn;

	public Text wheelOfFortuneText;

	private Camera CameraUI;

	private Camera CameraMain;

	/// <summary>
	/// False while a dialog opened through fadeInDialog is showing; AndroidBackKey quits only when
	/// this is true.
	/// </summary>
	private bool escapeKeyExits = true;

	/// <summary>
	/// Counts frames since the wheel label was last refreshed; tryUpdateWheelOfFortuneButton
	/// refreshes at 10, and updateWheelOfFortuneButton resets the count to zero.
	/// </summary>
	private int updateWheelOfFortuneAcc = 0;

	private List<Canvas> disabledCanvases = new List<Canvas>(5);

	#region Events

	public event System.Action OnShowLevelSelection;
	public event System.Action OnActivateDJ;
	/// <summary>
	/// Raised with true when the minigames dialog reaches full opacity and with false for any other
	/// fade value.
	/// </summary>
	public event System.Action<bool> OnMiniGameFullyActive;

	#endregion
	#region Monobehaviour Lifetime
	
	void Awake()
	{
		if (SceneDataInjection.Get<bool>(KEY_DisableCanvas, false))
		{
			this.GetComponent<Canvas>().enabled = false;
		}

		SceneDataInjection.Remove(KEY_DisableCanvas);

		bool showCutsceneDialog = SceneDataInjection.Get(KEY_ShowCutsceneDialog, false);
		
		SceneDataInjection.Remove(KEY_ShowCutsceneDialog);

		if (showCutsceneDialog)
		{
			ShowCutscenesDialog();
		}

		GameInitialize.Initialize();
	}

	void Update()
	{
		TryShowFacebookLoginAskDialog();

		tryUpdateWheelOfFortuneButton();
	}

	#endregion
	#region FadeIn

	/// <summary>
	/// All buttons start displaced in one shared random direction, each by its own distance between
	/// 80 and 200 units, and slide back to their layout positions over 0.6 seconds. For example,
	/// direction (0.6, 0.8) with distance 100 starts a button at its layout position minus (60,
	/// 80).
	/// </summary>
	public void FadeIn()
	{
		updateWheelOfFortuneButton();

		Vector2 fromPosition2D = UnityEngine.Random.insideUnitCircle.normalized;

		for (int i = 0; i < this.buttonsToFadeIn.Length; i++)
		{
			RectTransform rt = this.buttonsToFadeIn[i];
			// A fade-in still running ends first, so the offset starts from the layout position.
			rt.DOKill(true);
			Vector2 layoutPosition = rt.anchoredPosition;

			Vector2 fadeFrom = Vector2.zero;

			float minRange = 80.0f;
			float maxRange = 200.0f;

			fadeFrom = fromPosition2D * UnityEngine.Random.Range(minRange, maxRange);

			rt.anchoredPosition = rt.anchoredPosition - fadeFrom;
			rt.DOAnchorPos(layoutPosition, 0.6f).SetEase(Ease.OutQuad);
		}
	}

	#endregion
	#region Facebook

	public void LoginFacebook()
	{
        if (!Facebook.Unity.FB.IsLoggedIn)
		{
			GarvetraBehaviourSingleton<SyncManager>.Instance.FacebookLogin();
		}
	}

	public void LogoutFacebook()
	{
        if (Facebook.Unity.FB.IsLoggedIn)
		{
			GarvetraBehaviourSingleton<SyncManager>.Instance.FacebookLogout();
		}
	}

	#endregion
	#region Data Reset

	/// <summary>
	/// Wipes PlayerPrefs, then clears and saves each of the four data stores in turn.
	/// </summary>
	public void DeleteData()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		IDataStore[] dataStores = new IDataStore[]
		{
			DataStoreService.GameState(),
			DataStoreService.GameStateLastSync(),
			DataStoreService.Stats(),
			DataStoreService.Config()
		};

		foreach (IDataStore ds in dataStores)
		{
			ds.Clear();
			ds.Save();
		}
		
		Debug.LogWarning("Deleted all the game data");
	}

	public void DeleteAllPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		Debug.LogWarning("Deleted all the player prefs");
	}

	#endregion

	void Start()
	{
		// Looked up by name, so returning to the menu adds no second immersive-mode object while
		// one still exists.
		if (GameObject.Find("AndroidImmersiveMode") == null)
		{
			GameObject obj = new GameObject("AndroidImmersiveMode");
			obj.AddComponent<ImmersiveModeEnabler>();
		}

		// The debug button and panel start hidden on every load, and UI_ShowDebugPanel toggles the
		// panel afterwards.
		this.debugButton.gameObject.SetActive(false);
		this.debugPanel.gameObject.SetActive(false);

		updateWheelOfFortuneButton();
	}

	#region mobile

	/// <summary>
	/// Quits only after the exit fade finishes, and does nothing while a dialog shown through
	/// fadeInDialog is still open.
	/// </summary>
	public void AndroidBackKey()
	{
		if (escapeKeyExits)
		{
			SceneTransition.AppExitFadeOut(() =>
			{
				Debug.LogFormat("Application.Quit");
				Application.Quit();
			});
		}
	}

	#endregion

	private void ShowFacebookLoginAskDialog(bool HideWhenFacebookIsLoggedIn = true)
	{
		GameObject dialogObj = Instantiate(this.FacebookLoginAskDialogPrefab);
		FacebookLoginAskDialog dialog = dialogObj.GetComponent<FacebookLoginAskDialog>();
		dialog.HideWhenFacebookIsLoggedIn = HideWhenFacebookIsLoggedIn;
		dialog.SetCamera(this.CameraUI);

		this.fadeInDialog(dialog);
	}

    private void TryShowFacebookLoginAskDialog()
    {
		// DialogShowAttempted is static and is set before ShouldShow is checked, so the dialog is
		// considered at most once while that flag stays true, even when ShouldShow declines. Until
		// Facebook is initialized and logged out, this check repeats every frame.
		if (!FacebookLoginAskDialog.DialogShowAttempted)
		{
            if (Facebook.Unity.FB.IsInitialized)
            {
                if (!Facebook.Unity.FB.IsLoggedIn)
                {
                    FacebookLoginAskDialog.DialogShowAttempted = true;

                    if (FacebookLoginAskDialog.ShouldShow)
                    {
                        ShowFacebookLoginAskDialog(true);
                    }
                }
            }
		}
    }

    /// <summary>
    /// Stores the cameras that later dialogs and the minigame fade handler use, and switches the
    /// canvas to render through the UI camera.
    /// </summary>
    public void SetCameras(Camera CameraMain, Camera CameraUI)
    {
        this.CameraUI = CameraUI;
        this.CameraMain = CameraMain;

        GetComponent<Canvas>().worldCamera = CameraUI;
        GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
    }

	public void UI_ShowLevelSelection()
	{
		if(OnShowLevelSelection != null)
		{
			OnShowLevelSelection();
		}
	}

	public void Exit()
	{
		Application.Quit();
	}

	public void TestHeyzapAds()
	{
		Heyzap.HeyzapAds.ShowMediationTestSuite();
	}

	public void TestInterstitialAds()
	{
		GarvetraBehaviourSingleton<HeyzapAds>.Instance.ShowInterstitial();
	}

	public void TestRewardedAds()
	{
		GarvetraBehaviourSingleton<HeyzapAds>.Instance.ShowRewarded(
			() => 
			{ 
				GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification("Rewarded Dismissed", null);
			},
			() =>
			{
				GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification("Rewarded Completed !", null);
			}
			);
	}

	public void UI_ShowDebugPanel()
	{
		// Toggles visibility. Because it checks activeInHierarchy, a panel hidden by an inactive
		// parent reads as hidden and is activated.
		debugPanel.gameObject.SetActive(!debugPanel.gameObject.activeInHierarchy);
	}

	public void UI_ShowSettingsDialog()
	{
		// The dialog is created on first use, wired to deactivate itself after fading out, and
		// reused on later calls.
		if (this.settingsDialog == null)
		{
			this.settingsDialog = Instantiate(this.SettingsDialogPrefab);
			this.settingsDialog.SetActive(false);

			this.settingsDialog.GetComponent<SettingsDialog>().OnFadeOutComplete += settingsDialog_OnFadeOutComplete;
			this.settingsDialog.GetComponent<SettingsDialog>().SetCanvasCamera(this.CameraUI);
		}

		this.settingsDialog.SetActive(true);

		this.fadeInDialog(this.settingsDialog.GetComponent<SettingsDialog>());
	}

	public void UI_ShowMinigamesDialog()
	{
		if (this.minigamesDialog == null)
		{
			this.minigamesDialog = Instantiate(this.MinigamesDialogPrefab);
			this.minigamesDialog.SetActive(false);

			MinigamesDialog dialog = this.minigamesDialog.GetComponent<MinigamesDialog>();

			dialog.OnFadeOutComplete += minigamesDialog_OnFadeOutComplete;
			dialog.OnSetFade += this.minigamesDialog_OnSetFade;
			// Unlike the settings dialog, this one takes the canvas world camera, which SetCameras
			// sets to the UI camera.
			dialog.SetCamera(GetComponent<Canvas>().worldCamera);
			dialog.OnMinigameDone += dialog_OnMinigameDone;
		}

		this.minigamesDialog.SetActive(true);

		this.fadeInDialog(this.minigamesDialog.GetComponent<MinigamesDialog>());
	}

	public void UI_AchievementsButton()
	{
		// When not authenticated, a tap signs in; only a later tap, once authenticated, shows the
		// achievements.
		if (!LeaderboardController.Instance.Authenticated)
		{
			LeaderboardController.Instance.SignIn();
		}
		else
		{
			LeaderboardController.Instance.ShowAchievements();
		}
	}

	public void UI_LeaderboardButton()
	{
		if (!LeaderboardController.Instance.Authenticated)
		{
			LeaderboardController.Instance.SignIn();
		}
		else
		{
			LeaderboardController.Instance.ShowLeaderboard();
		}
	}

	void minigamesDialog_OnSetFade(float alpha)
	{
		// The comparison is exact, so only an alpha of exactly 1 counts as fully shown. An alpha
		// of 0.99 re-enables both menu cameras and reports false.
		if (alpha == 1.0f)
		{
			this.OnMiniGameFullyActive.Invoke(true);

			this.CameraMain.enabled = false;
			this.CameraUI.enabled = false;
		}
		else
		{
			this.OnMiniGameFullyActive.Invoke(false);

			this.CameraMain.enabled = true;
			this.CameraUI.enabled = true;
		}
	}

	/// <summary>
	/// Returns audio to the main-menu mixer snapshot before raising OnActivateDJ.
	/// </summary>
	void dialog_OnMinigameDone()
	{
		GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotMainmenu, GameAudioMixerGroupsData.Instance.DefaultTransitionTime);

		if (this.OnActivateDJ != null)
		{
			this.OnActivateDJ();	
		}
	}

	public void ShowCutscenesDialog()
	{
		if (this.cutscenesDialog == null)
		{
			this.cutscenesDialog = Instantiate(this.CutscenesDialogPrefab);
			this.cutscenesDialog.SetActive(false);

			this.cutscenesDialog.GetComponent<CutscenesDialog>().OnFadeOutComplete += cutscenesDialog_OnFadeOutComplete;
		}

		this.cutscenesDialog.SetActive(true);

		this.fadeInDialog(this.cutscenesDialog.GetComponent<CutscenesDialog>());
	}

	private void fadeInDialog(DialogBase dialog)
	{
		// Unsubscribing first keeps one subscription per dialog, since the reused dialogs pass
		// through here on every show.
		dialog.OnFadeOutComplete -= this.fadeInDialogFadeOutComplete;
		dialog.OnFadeOutComplete += this.fadeInDialogFadeOutComplete;

		dialog.FadeIn(null);

		this.escapeKeyExits = false;
	}

	/// <summary>
	/// Handler attached by fadeInDialog; a dialog's fade-out re-enables the back-key exit.
	/// </summary>
	void fadeInDialogFadeOutComplete()
	{
		this.escapeKeyExits = true;
	}

	void settingsDialog_OnFadeOutComplete()
	{
		this.settingsDialog.SetActive(false);
	}

	void minigamesDialog_OnFadeOutComplete()
	{
		this.minigamesDialog.SetActive(false);
	}

	void cutscenesDialog_OnFadeOutComplete()
	{
		this.cutscenesDialog.SetActive(false);
	}

	public void fillEnergy()
	{
		GameDataService.Instance.AddEnergy(1000);
	}
	
	public void useEnergy()
	{
		GameDataService.Instance.UseEnergy(1);
	}

	public void addDiamonds(int diamonds)
	{
		GameDataService.Instance.EarnedExtraDiamonds(diamonds);
	}

	public void removeAllDiamonds()
	{
		GameDataService.Instance.SpendDiamonds(GameDataService.Data.Diamonds);
	}

	/// <summary>
	/// Called every frame from Update, so the label is rebuilt on every tenth call; at 60 frames
	/// per second that is about six times a second.
	/// </summary>
	private void tryUpdateWheelOfFortuneButton()
	{
		this.updateWheelOfFortuneAcc++;

		if (this.updateWheelOfFortuneAcc < 10)
		{
			return;
		}

		this.updateWheelOfFortuneButton();
	}


	private void updateWheelOfFortuneButton()
	{
		this.updateWheelOfFortuneAcc = 0;

		if (GameDataService.Instance.WheelUnlocked)
		{
			//turn on "spin now" text
			this.wheelOfFortuneText.resizeTextForBestFit = true;
			this.wheelOfFortuneText.text = Translator.T("MAINMENU_WHEELOFFORTUNE_SPIN");
		}
		else
		{
			//update countdown
			DateTime next = GameDataService.Instance.NextWheelSpin;

			var countdown = next.Subtract(DateTime.UtcNow);

			// When the due time has passed and the wheel is still locked, the previous label stays
			// unchanged.
			if (countdown.TotalSeconds >= 0.0f)
			{
				this.wheelOfFortuneText.resizeTextForBestFit = false;
				// Shows total minutes, not hours, followed by the seconds part; 3725 seconds left
				// prints 62:05.
				this.wheelOfFortuneText.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt((float)countdown.TotalMinutes), Mathf.FloorToInt((float)countdown.Seconds));
			}
		}
	}

	public void loadWheelOfFortune()
	{
		if (GameDataService.Instance.WheelUnlocked)
		{
			// Does nothing while the wheel is locked, so tapping during the countdown has no
			// effect.
			SceneTransition.LoadScene("WheelOfFortune", true);
		}
	}

	public void unlockWheelOfFortune()
	{
		// Refreshes the label at once instead of waiting for the next tenth frame.
		GameDataService.Instance.UnlockWheelOfFortune();

		this.updateWheelOfFortuneButton();
	}

	public void increaseMaxEnergy()
	{
		GameDataService.Instance.IncreaseMaxEnergy(1);
	}

	public void registerForiOSNotifications()
	{
	}

	public void scheduleiOSNotification()
	{
	}

	public void openLevelEditor()
	{
		SceneTransition.LoadScene("Editor", true);
	}

	public void openCommunityLevels()
	{
		SceneTransition.LoadScene("CommunityLevels", true);
	}
}
