/*
 * Performs one-time game startup. It increments a persisted launch counter and applies the
 * frame-rate and audio settings, then subscribes to later changes to those settings. After that it
 * brings up localization, leaderboards, tweening, analytics, ads, sound, sync, purchasing and
 * several timed singletons in a fixed order. Each public entry point guards itself with its own
 * static flag, so repeated calls in a session do nothing, and InitializeSettings or
 * InitializeTranslator may run earlier than Initialize without being repeated.
 */
using UnityEngine;
using UnityEngine.CrashLog;
using DG.Tweening;
using InGameLevelEditor;

public static class GameInitialize
{
	#region PlayerPrefs keys
	public const string key_StartupCount = "STARTUP_COUNT";
	#endregion
	
	static bool initialized = false;
	/// <summary>
	/// Reads how many times Initialize has run across launches; it is 0 before the first call
	/// because the counter is only incremented there.
	/// </summary>
	public static int StartupCount { get { return PlayerPrefs.GetInt(key_StartupCount, 0); } }
	
	public static void InitializeTranslator()
	{
		if (translatorInitialized)
			return;
		translatorInitialized = true;
		Garvetra.Unity.Localization.Translator.Configuration = new LocalizationConfiguration();
		Garvetra.Unity.Localization.Translator.InitializeInstance();
	}
	
	static bool translatorInitialized = false;
	static bool settingsInitialized = false;
	/// <summary>
	/// Applies one setting to the engine. Low power mode caps the frame rate at 30, and -1
	/// otherwise restores the platform default. Music and SFX tween their mixer volume over 0.2
	/// seconds to -80 dB, which is effectively silent, or to 0 dB. Any other setting is ignored.
	/// </summary>
	static void Settings_OnSettingChanged(Settings.Setting setting)
	{
		switch (setting)
		{
			case Settings.Setting.LOWPOWERMODE_ENABLED:
				if (Settings.LowPowerModeEnabled)
				{
					Application.targetFrameRate = 30;
				}
				else
				{
					Application.targetFrameRate = -1;
				}
				break;

			case Settings.Setting.MUSIC_ENABLED:
				GameAudioMixerGroupsData.Instance.MasterMixer.DOSetFloat("MusicVolume", !Settings.MusicEnabled ? -80f : 0f, 0.2f);
				break;

			case Settings.Setting.SFX_ENABLED:
				GameAudioMixerGroupsData.Instance.MasterMixer.DOSetFloat("SFXVolume", !Settings.SfxEnabled ? -80f : 0f, 0.2f);
				break;

			default:
				break;
		}
	}
	public static void InitializeSettings()
	{
		if (settingsInitialized)
		{
			return;
		}
		settingsInitialized = true;
		// Each setting is applied once by hand before subscribing, so the stored values take
		// effect without waiting for a change event.
		Settings_OnSettingChanged(Settings.Setting.LOWPOWERMODE_ENABLED);
		Settings_OnSettingChanged(Settings.Setting.MUSIC_ENABLED);
		Settings_OnSettingChanged(Settings.Setting.SFX_ENABLED);
		Settings.OnSettingChanged += Settings_OnSettingChanged;

		ConfigurationOptions.InitializeDefaults();
	}
	
	public static void Initialize()
	{
		if (initialized)
			return;
		initialized = true;
		
		Debug.LogFormat("GameInitialize.Initialize");
		
		// Incremented early so that StartupCount, read anywhere later in this launch, already
		// counts the current launch.
		PlayerPrefs.SetInt(key_StartupCount, PlayerPrefs.GetInt(key_StartupCount, 0) + 1);
		
		InitializeSettings();

		CrashReporting.Init("YOUR_CRASH_REPORTING_PROJECT_ID", string.Empty, string.Empty);
		
		Application.runInBackground = false;
		
		string[] ignoreNames = CoroutineHelperPack.MonoBehaviourSingleton<CoroutineHelper>.Instance.name.Split(new char[] { ' ' });
		
		InitializeTranslator();

		Leaderboard_ns.LeaderboardController.InitializeInstance();
		
		DOTween.Init();
		ScoreCalculator.Preload();

		SceneTransition.Preload();
		
		Analytics.Init();

		Garvetra.Unity.GarvetraBehaviourSingleton<HeyzapAds>.InitializeInstance();
		
		SoundManager2D.Initialize();

		Garvetra.Unity.GarvetraBehaviourSingleton<Online.SyncManager>.InitializeInstance();
		
		PlayButtonSoundOnClick.Preload();
		IAP.PurchaseStore.Initialize();

		Garvetra.Unity.GarvetraBehaviourSingleton<GameData_ns.EnergyEarnWithTime>.InitializeInstance();
		Garvetra.Unity.GarvetraBehaviourSingleton<GameData_ns.WheelUnlockWithTime>.InitializeInstance();
		Garvetra.Unity.GarvetraBehaviourSingleton<UpdateOrderManager>.InitializeInstance();
		Garvetra.Unity.GarvetraBehaviourSingleton<MusicManager>.InitializeInstance();
		Garvetra.Unity.GarvetraBehaviourSingleton<NotificationManager>.InitializeInstance();
	}
}
