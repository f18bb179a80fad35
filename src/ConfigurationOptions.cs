using UnityEngine;
using Garvetra.DataStore;

public static class ConfigurationOptions
{
    /// <summary>
    /// The user's selected locale
    /// </summary>
    public static readonly string USER_LOCALE = "SelectedLocale";

    /// <summary>
    /// Use the app notifications (true) or not (false).
    /// </summary>
    public static readonly string NOTIFICATIONS = "Notifications";

    /// <summary>
    /// The config store.
    /// </summary>
    private static IDataStore configStore = DataStoreService.Config();

    /// <summary>
    /// Events for when the settings are changed.
    /// </summary>
    public delegate void OnConfigChangedHandler(string key, object value);

    /// <summary>
    /// Events for when the settings are changed.
    /// </summary>
    public static event OnConfigChangedHandler OnConfigChanged;

    /// <summary>
    /// Sets the default for an option key if the key is not set.
    /// </summary>
    /// <param name="key">The options key.</param>
    /// <param name="def">The default value.</param>
    /// <typeparam name="T">The data type of the value.</typeparam>
    private static void setDefault<T>(string key, T def)
    {
        // Writes only when the key is absent, so a value already chosen by the user is kept.
        if (!configStore.HasValue(key))
        {
            Set(key, def);
        }
    }

    /// <summary>
    /// Initializes the default settings. Should only be called
    /// while booting up.
    /// </summary>
    public static void InitializeDefaults()
    {
        setDefault(NOTIFICATIONS, true);
    }

    /// <summary>
    /// Sets the value for a key/option. Will only call Save if the value actually changed.
    /// </summary>
    /// <param name="key">The options key.</param>
    /// <param name="value">The options value.</param>
    public static void Set(string key, object value)
    {
        if (configStore.HasValue(key))
        {
            // Compares boxed objects by reference, so equal value types still count as changed and
            // are saved again.
            if (configStore.GetValue(key) != value)
            {
                configStore.SetValue(key, value);
                configStore.Save();
            }
        }
        else
        {
            configStore.SetValue(key, value);
            configStore.Save();
        }

        // Listeners are notified on every Set, even if nothing was saved.
        if (OnConfigChanged != null)
        {
            OnConfigChanged(key, value);
        }
    }

    /// <summary>
    /// Clears the value for a key by calling RemoveValue.
    /// </summary>
    /// <param name="key">The options key.</param>
    public static void Clear(string key)
    {
        configStore.RemoveValue(key);
        configStore.Save();

        if (OnConfigChanged != null)
        {
            // Null tells listeners the key was removed.
            OnConfigChanged(key, null);
        }
    }

    /// <summary>
    /// Tries the get an option value. Will not throw InvalidCastExceptions.
    /// </summary>
    /// <returns><c>true</c>, if the value was correctly returned, <c>false</c> otherwise.</returns>
    /// <param name="key">The options key.</param>
    /// <param name="valOut">The returned value, if it could be cast to the right types.</param>
    /// <typeparam name="T">The data type of the value.</typeparam>
    public static bool TryGet<T>(string key, ref T valOut)
    {
        if (!configStore.HasValue(key)) { return false; }

        object value = configStore.GetValue(key);

        bool castWorked;
        // A stored value of the wrong type returns false and leaves valOut untouched.
        try
        {
            valOut = (T)value;
            castWorked = true;
        }
        catch (System.InvalidCastException)
        {
            castWorked = false;
        }

        return castWorked;
    }

    /// <summary>
    /// Gets the value out of the config store, or the default value.
    /// </summary>
    /// <returns>The value for the key, or the default value if the key doesn't exist or can't be cast.</returns>
    /// <param name="key">The options key.</param>
    /// <param name="defaultVal">The default value, if pre-defined, otherwise it'll use the type's default.</param>
    /// <typeparam name="T">The data type of the value.</typeparam>
    public static T Get<T>(string key, T defaultVal = default(T))
    {
        if (!configStore.HasValue(key))
        {
            return defaultVal;
        }

        T value;
        try
        {
            // An unboxing cast needs the exact stored type; an int stored where a float is
            // requested throws and yields defaultVal.
            value = (T)configStore.GetValue(key);
        }
        catch (System.InvalidCastException)
        {
            value = defaultVal;
        }

        return value;
    }
}
