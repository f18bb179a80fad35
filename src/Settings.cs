/*
 * Stores three on/off preferences in PlayerPrefs as 1 or 0. Every setter write raises
 * OnSettingChanged with the setting it changed, even when the value is the same.
 */
using UnityEngine;
using System;

public static class Settings
{
    const string KeySfx = "KEY_SFX_ENABLED";
    const string KeyMusic = "KEY_MUSIC_ENABLED";
    const string KeyLowPowerMode = "KEY_LOWPOWERMODE_ENABLED";

    /// <summary>
    /// Defaults used while a key has never been written: sound effects and music on, low power mode
    /// off.
    /// </summary>
    const int Default_Sfx = 1;
    const int Default_Music = 1;
    const int Default_LowPowerMode = 0;

    public enum Setting
    {
        SFX_ENABLED,
        MUSIC_ENABLED,
        LOWPOWERMODE_ENABLED
    }

    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public static event Action<Setting> OnSettingChanged = delegate {};

    public static bool SfxEnabled
    {
        get { return PlayerPrefs.GetInt(KeySfx, Default_Sfx) != 0; }
        set { PlayerPrefs.SetInt(KeySfx, value ? 1 : 0); OnSettingChanged(Setting.SFX_ENABLED); }
    }
    public static bool MusicEnabled
    {
        get { return PlayerPrefs.GetInt(KeyMusic, Default_Music) != 0; }
        set { PlayerPrefs.SetInt(KeyMusic, value ? 1 : 0); OnSettingChanged(Setting.MUSIC_ENABLED); }
    }
    public static bool LowPowerModeEnabled
    {
        get { return PlayerPrefs.GetInt(KeyLowPowerMode, Default_LowPowerMode) != 0; }
        set { PlayerPrefs.SetInt(KeyLowPowerMode, value ? 1 : 0); OnSettingChanged(Setting.LOWPOWERMODE_ENABLED); }
    }

    /// <summary>
    /// Raises the low power notification without writing PlayerPrefs, so listeners re-read the
    /// stored value.
    /// </summary>
    public static void TriggerLowPowerModeChange()
    {
        OnSettingChanged(Setting.LOWPOWERMODE_ENABLED);
    }
}
