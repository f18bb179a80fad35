/*
 * Looks up display text by key, first in the current language's table, then in the fallback
 * language's table, and finally returns the key itself. The single instance is built on first use
 * of Instance or T and reads its locales from the static Configuration, so Configuration must be
 * set before then. Construction resets a configured locale that has no translations, loads it
 * through SetLanguage, then loads the fallback table. SetLanguage can later swap the table,
 * optionally store the choice in Configuration, and raises OnLanguageChanged after the swap.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Garvetra.Unity.Localization
{
    /// @brief Helper class that implements a translator to load language files 
    public class Translator
    {
        /// <summary>
        /// Read during construction and on every lookup miss; the dummy default answers "en" for
        /// every locale query and makes the constructor log a warning.
        /// </summary>
        public static ConfigurationPlug Configuration = new ConfigurationPlugDummy();
        
        private Dictionary<string, string> transTable;
        /// <summary>
        /// Stays null if the fallback locale fails to load, because that failure is only logged;
        /// GetText checks for null.
        /// </summary>
        private Dictionary<string, string> transTableFallback;

        private static Translator m_Instance = null;

        /// <summary>
        /// Set only after a language loads successfully, so it is still null if no load has
        /// succeeded.
        /// </summary>
        private string currentLanguage;

        /// Called after the language has changed
        public event Action OnLanguageChanged = delegate { };

        /// Object used to reference this singleton class
        public static Translator Instance
        {
            get
            {
                InitializeInstance();
                return m_Instance;
            }
        }

        public string CurrentLanguage
        {
            get { return currentLanguage; }
        }

        public static void InitializeInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new Translator();
            }
        }

        private Translator()
        {
            if (Configuration is ConfigurationPlugDummy)
            {
                UnityEngine.Debug.LogWarningFormat("Translator: Configuration is ConfigurationPlugDummy. " +
                                                   "Have you forgot to set Translator.Configuration parameter ?");
            }

            // Checked before loading, so a locale with no entries is replaced through
            // ResetCurrentLocale before SetLanguage reads it.
            if (!HasLanguage(Configuration.GetCurrentLocale()))
            {
                Debug.LogFormat("No translations found for the current locale ({0}) Resetting it",
                                Configuration.GetCurrentLocale());
                Configuration.ResetCurrentLocale();
            }

            // Starts empty so GetText still has a table when both the configured locale and the
            // default locale fail to load.
            transTable = new Dictionary<string, string>();
            SetLanguage(Configuration.GetCurrentLocale());
            try
            {
                transTableFallback = new Dictionary<string, string>(new TranslationLoader(Configuration.GetFallbackLocale()).Translations);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }
            
        /// <summary>
        /// True only when the loader builds without throwing and has at least one entry; any
        /// exception counts as false.
        /// </summary>
        public static bool HasLanguage(string lang)
        {
            try
            {
                TranslationLoader tl = new TranslationLoader(lang);
                return tl.Translations.Count > 0;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// The table and currentLanguage change only after the loader succeeds. On failure the
        /// previous table stays and the default locale is tried once; if the default also fails,
        /// lang equals the default on that retry, so the recursion stops.
        /// </summary>
        public void SetLanguage(string lang, bool affectConfiguration = false)
        {
            bool loaded = false;
            try
            {
                TranslationLoader tl = new TranslationLoader(lang);
                transTable = new Dictionary<string, string>(tl.Translations);
                currentLanguage = lang;
                loaded = true;
                if (affectConfiguration)
                {
                    Configuration.SetCurrentLocale(lang);
                }

                if (OnLanguageChanged != null)
                {
                    OnLanguageChanged();
                }
            }
            catch (Exception ex)
            {
                // A failure after the language loaded (e.g. in a subscriber) keeps that language.
                if (loaded)
                {
                    Debug.LogException(ex);
                    return;
                }

                Debug.LogError("Failed parsing JSON in translation file: " + ex.Message);

                string defaultLanguage = Configuration.GetDefaultLocale();

                if (lang != defaultLanguage)
                {
                    Debug.LogWarningFormat("Defaulting back to {0}", defaultLanguage);
                    SetLanguage(defaultLanguage);
                }
            }
        }

        /// <summary>
        /// Formats only when arguments are given, so text containing literal braces can be fetched
        /// without string.Format rejecting it; FormatText always formats.
        /// </summary>
        public static string T(string key, params object[] args)
        {
            return args.Length > 0 ? string.Format(Instance.GetText(key), args) : Instance.GetText(key);
        }

        // usage - Translator.Instance.FormatText("YOUR_TEXT", arg0, arg1);
        public string FormatText(string key, params object[] args)
        {
            return string.Format(GetText(key), args);
        }

        /// @brief Gets a list of all the keys that have translations
        public void GetKeyList(ref List<string> keys)
        {
            // Appends only the current language's keys, not keys found only in the fallback, and
            // does not clear the list first.
            keys.AddRange(transTable.Keys);
        }
        
        /// <summary>
        /// Tries the current table, then the fallback table with a warning, then returns the key
        /// with an error; for example, a key missing from both tables comes back unchanged and
        /// shows as raw text.
        /// </summary>
        public string GetText(string key)
        {
            string trans;

            if (transTable.TryGetValue(key, out trans))
            {
                return trans;
            }
            else if (transTableFallback != null && transTableFallback.TryGetValue(key, out trans))
            {
                UnityEngine.Debug.LogWarningFormat("No translation found for {0} in language {1} falling back to fallback language {2}", key, currentLanguage,
                    Configuration.GetFallbackLocale());
                return trans;
            }

            UnityEngine.Debug.LogErrorFormat("No translation found for {0} in language {1}, nor in the fallback language {2}", key, currentLanguage,
                Configuration.GetFallbackLocale());

            return key;
        }

        private class ConfigurationPlugDummy : ConfigurationPlug
        {
            private string currentLang = "en";

            public string GetCurrentLocale()
            {
                return currentLang;
            }

            public void SetCurrentLocale(string locale)
            {
                UnityEngine.Debug.LogFormat("ConfigurationPlugDummy: Setting current language to: {0}", locale);
                currentLang = locale;
            }

            public void ResetCurrentLocale()
            {
                UnityEngine.Debug.LogFormat("ConfigurationPlugDummy: ResetCurrentLocale");
                currentLang = "en";
            }

            public string GetFallbackLocale()
            {
                return "en";
            }

            public string GetDefaultLocale()
            {
                return "en";
            }

            public Font GetFontOverride(string locale)
            {
                return null;
            }
        }
    }
}
