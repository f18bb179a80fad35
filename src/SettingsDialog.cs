/*
 * Drives the settings dialog. Three toggles mirror the Settings preferences, a Facebook section
 * follows SyncManager's online status, and a fading panel picks the UI language. Start reads the
 * stored preferences, subscribes to status changes and samples the highlight sprite ids that
 * MarkLanguageButtonAsCurrent later applies; OnDestroy drops the subscription. The other public
 * methods are button and toggle handlers that forward to Settings, SyncManager, the Translator or
 * the platform.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Garvetra;
using System.Collections.Generic;
using System.Reflection;
using Online;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
using UniRx;

public class SettingsDialog : DialogBase
{
	/// <summary>
	/// Cached button definitions for simplified access.
	/// </summary>
	[Serializable]
	public struct LanguageButtonDefinitions
	{
		public Button English;
		public Button Turkish;
		public Button Polish;
		public Button Russian;
		public Button Japanese;
		public Button German;
		public Button Spanish;
		public Button French;
		public Button Italian;
		public Button Korean;
		public Button Portuguese;
        public Button ChineseTraditional;
		/// <summary>
		/// Uses reflection to collect every public field of type Button, so a newly added language
		/// field is picked up without editing this getter. It builds a new list on each read, which
		/// is why Awake stores the result.
		/// </summary>
		public List<Button> Buttons
		{
			get
			{
				var buttonFields = typeof(LanguageButtonDefinitions).GetFields();
				var buttonList = new List<Button>(buttonFields.Length);

				for(int i = 0; i < buttonFields.Length; i++)
				{
					var field = buttonFields[i];
					if (field.FieldType == typeof(Button))
					{
						var button = (Button)field.GetValue(this);
						buttonList.Add(button);
					}
				}

				return buttonList;
			}
		}
	}

    public CanvasGroup LanguagesPanel;
    public Text LanguageButtonText;

    public GameObject LoggedOutOfFacebook;
    public GameObject LoggedInToFacebook;
    public RawImage ProfilePicImage;
    public Text ProfileName;

    public Toggle ToggleMusic;
    public Toggle ToggleSFX;
    public Toggle ToggleLowPowerMode;

	public LanguageButtonDefinitions LanguageButtons;
	/// <summary>
	/// Every language button, filled once in Awake and reset to the inactive sprite whenever the
	/// highlight moves.
	/// </summary>
	List<Button> buttons;

	int languageButtonSpriteId_Active;
	int languageButtonSpriteId_Inactive;

	protected override void Awake()
	{
		base.Awake();

		buttons = LanguageButtons.Buttons;
	}

    void Start()
    {
        ToggleMusic.isOn = Settings.MusicEnabled;
        ToggleSFX.isOn = Settings.SfxEnabled;
        ToggleLowPowerMode.isOn = Settings.LowPowerModeEnabled;

        SyncManager.Instance.OnOnlineStatusChanged += syncManager_OnOnlineStatusChanged;
        // Calls the handler once with the current status as both arguments, so the panels show the
        // state at open time before any change event arrives.
        syncManager_OnOnlineStatusChanged(SyncManager.Instance.OnlineStatus, SyncManager.Instance.OnlineStatus);

		// Read before updateTheCurrentLanguage changes any sprite, so the scene must have English
		// showing the active look and Polish the inactive one.
		languageButtonSpriteId_Active = LanguageButtons.English.GetComponent<ImageTK2D>().spriteId;
		languageButtonSpriteId_Inactive = LanguageButtons.Polish.GetComponent<ImageTK2D>().spriteId;
		updateTheCurrentLanguage();
    }

	void OnDestroy()
	{
        if(SyncManager.Instance != null) {
		    // Removing the handler stops SyncManager from calling into this dialog's destroyed UI
		    // objects.
		    SyncManager.Instance.OnOnlineStatusChanged -= syncManager_OnOnlineStatusChanged;
        }
	}

    void syncManager_OnOnlineStatusChanged(SyncManager.OnlineStatusEnum currentState, SyncManager.OnlineStatusEnum previousState)
    {
        // Both panels switch at once. The name stays blank until the profile request completes,
        // and the picture comes from a second request for the URL that the profile returns.
        if(currentState == SyncManager.OnlineStatusEnum.LOGGED_IN)
        {
            ProfileName.text = string.Empty;
            // CatchIgnore logs and swallows a failed request, so after a failure the name stays
            // blank and the picture is not updated.
            FacebookSelfData.Instance.GetMe().CatchIgnore<FacebookSelfData.UserData, System.Exception>(
                (ex1)=>{
                    Debug.LogError("Profile data couldn't loaded");
                }
            ).Subscribe( me => {
                Debug.LogFormat("Has cached data: {0}", me);
                ProfileName.text = me.Name;
                FacebookProfilePictureCache.GetPicture(me.PictureURL).CatchIgnore<Texture2D, System.Exception>(
                    (ex2)=>{
                        Debug.LogError("Profile picture couldn't loaded");
                    }
                ).Subscribe( picture => {
                    ProfilePicImage.texture = picture;
                });
            });

            LoggedInToFacebook.SetActive(true);
            LoggedOutOfFacebook.SetActive(false);
        }
        else
        {
            LoggedInToFacebook.SetActive(false);
            LoggedOutOfFacebook.SetActive(true);
        }
    }
    
    public void _button_selectLanguageButtonPressed()
    {
        LanguagesPanel.gameObject.SetActive(true);
        // Alpha is forced to 0 before the half-second fade-in, so reopening always starts from
        // fully transparent.
        LanguagesPanel.alpha = 0;

        LanguagesPanel.DOFade(1f, 0.5f);

        updateTheCurrentLanguage();
    }

	/// <summary>
	/// Maps the Translator's language code to its button; an unlisted code leaves the highlights
	/// unchanged.
	/// </summary>
	void updateTheCurrentLanguage()
	{
		switch (Garvetra.Unity.Localization.Translator.Instance.CurrentLanguage)
		{
		case "en": MarkLanguageButtonAsCurrent(LanguageButtons.English); break;
		case "pl": MarkLanguageButtonAsCurrent(LanguageButtons.Polish); break;
		case "ru": MarkLanguageButtonAsCurrent(LanguageButtons.Russian); break;
		case "tr": MarkLanguageButtonAsCurrent(LanguageButtons.Turkish); break;
		case "ja": MarkLanguageButtonAsCurrent(LanguageButtons.Japanese); break;
		case "de": MarkLanguageButtonAsCurrent(LanguageButtons.German); break;
		case "es": MarkLanguageButtonAsCurrent(LanguageButtons.Spanish); break;
		case "fr": MarkLanguageButtonAsCurrent(LanguageButtons.French); break;
		case "it": MarkLanguageButtonAsCurrent(LanguageButtons.Italian); break;
		case "ko": MarkLanguageButtonAsCurrent(LanguageButtons.Korean); break;
		case "pt": MarkLanguageButtonAsCurrent(LanguageButtons.Portuguese); break;
		case "zh": MarkLanguageButtonAsCurrent(LanguageButtons.ChineseTraditional); break;
		}
	}

	/// <summary>
	/// Resets every button first, so afterwards exactly one button carries the active sprite.
	/// </summary>
	void MarkLanguageButtonAsCurrent(Button button)
	{
		for(int i = 0; i < buttons.Count; i++)
		{
			buttons[i].GetComponent<ImageTK2D>().spriteId = languageButtonSpriteId_Inactive;
		}

		button.GetComponent<ImageTK2D>().spriteId = languageButtonSpriteId_Active;
	}
    
    /// <summary>
    /// The highlight is not changed here; it is recomputed the next time the panel opens.
    /// </summary>
    public void _button_specificLanguageButtonPressed(string language)
    {
        FadeOutLanguagesPanel();
        Garvetra.Unity.Localization.Translator.Instance.SetLanguage(language, true);
    }

    public void FadeOutLanguagesPanel()
    {
        // Starts from alpha 1 and fades over half a second. The panel is deactivated only when the
        // fade completes.
        LanguagesPanel.alpha = 1f;
        LanguagesPanel.DOFade(0f, 0.5f).OnComplete(() => {
            LanguagesPanel.gameObject.SetActive(false);
        });
    }

    public void _button_telnovioWebsitePressed()
    {
        Application.OpenURL("http://www.gamestudio.example");
    }

    public void _button_loginFacebookPressed()
    {
        // Acts only from LOGGED_OUT, so presses during any other status are ignored; the logout
        // handler does the same for LOGGED_IN.
        if(SyncManager.Instance.OnlineStatus == SyncManager.OnlineStatusEnum.LOGGED_OUT) {
            SyncManager.Instance.FacebookLogin();
        }
    }

    public void _button_logoutFacebookPressed()
    {
        if(SyncManager.Instance.OnlineStatus == SyncManager.OnlineStatusEnum.LOGGED_IN) {
            SyncManager.Instance.FacebookLogout();
        }
    }

    public void _button_supportButtonPressed()
    {
        Debug.Log("Load support website.");
        
        // A mailto link hands off to the device's mail client.
        Application.OpenURL( "mailto:contact@gamestudio.example" );
    }

    public void _button_privacyPolicyPressed()
    {
        Debug.Log("Load privacy policy website / display embeded dialog.");
    }

    public void SetCanvasCamera(Camera canvasWorldCamera)
    {
        GetComponent<Canvas>().worldCamera = canvasWorldCamera;
    }

    /// <summary>
    /// Each toggle handler writes straight through to Settings, which also raises OnSettingChanged.
    /// </summary>
    public void UI_MusicToggle()
    {
        Settings.MusicEnabled = ToggleMusic.isOn;
    }

    public void UI_SFXToggle()
    {
        Settings.SfxEnabled = ToggleSFX.isOn;
    }

    public void UI_LowPowerModeToggle()
    {
        Settings.LowPowerModeEnabled = ToggleLowPowerMode.isOn;
    }

    public void UI_Licenses()
    {
        SceneTransition.LoadScene("Licenses", true);
    }

    public void UI_WatchIntroCutscene()
    {
        // Any touch cancels playback; AspectFill scales the movie to cover the screen and crops
        // the edges as needed.
        Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
    }
}
