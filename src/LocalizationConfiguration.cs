/*
 * Gives the localization library its locale settings. The current locale is the stored user choice
 * if there is one, otherwise the device language mapped by SupportedLanguages, otherwise English.
 * A locale is stored only when Translator has translations for it. Fonts for some languages come
 * from an asset loaded once in the constructor.
 */
using Garvetra.Unity.Localization;
using UnityEngine;

public class LocalizationConfiguration : ConfigurationPlug
{
    private LanguageSpecificFonts languageFonts;

    public LocalizationConfiguration() : base()
    {
        // This is null when no LanguageSpecificFonts resource exists, and GetFontOverride checks
        // for that.
        languageFonts = Resources.Load<LanguageSpecificFonts>("LanguageSpecificFonts");
    }

    public string GetCurrentLocale()
    {
        var configOption = ConfigurationOptions.Get<string>(ConfigurationOptions.USER_LOCALE);
        if (configOption != null)
        {
            return configOption;
        }

        // ToLanguageString returns null for device languages outside the supported list, which
        // sends control to the default.
        var deviceLanguage = SupportedLanguages.ToLanguageString(Application.systemLanguage);
        if (deviceLanguage != null)
        {
            return deviceLanguage;
        }

        var defaultLocale = GetDefaultLocale();
        Debug.LogFormat("Unknown device language. Defaulting to {0}", defaultLocale);
        return defaultLocale;
    }

    public void SetCurrentLocale(string locale)
    {
        if (Translator.HasLanguage(locale))
        {
            Debug.LogFormat("Setting current locale to: {0}", locale);
            ConfigurationOptions.Set(ConfigurationOptions.USER_LOCALE, locale);
        }
        else
        {
            Debug.LogFormat("Resetting current locale, because no translations found for: {0}", locale);
            // An unknown locale clears the stored choice rather than keeping the old one, so
            // GetCurrentLocale falls back to the device language.
            ConfigurationOptions.Clear(ConfigurationOptions.USER_LOCALE);
        }
    }

    public void ResetCurrentLocale()
    {
        ConfigurationOptions.Clear(ConfigurationOptions.USER_LOCALE);

    }

    public string GetFallbackLocale()
    {
        return SupportedLanguages.English;
    }

    public string GetDefaultLocale()
    {
        return SupportedLanguages.English;
    }

    public Font GetFontOverride(string locale)
    {
        if (languageFonts == null)
        {
            return null;
        }

        // Only Russian, ChineseTraditional, Japanese, Korean and Portuguese have entries; any
        // other locale gets null.
        switch (locale)
        {
            case SupportedLanguages.Russian: return this.languageFonts.Russian;
            case SupportedLanguages.ChineseTraditional: return this.languageFonts.ChineseTraditional;
            case SupportedLanguages.Japanese: return this.languageFonts.Japanese;
            case SupportedLanguages.Korean: return this.languageFonts.Korean;
            case SupportedLanguages.Portuguese: return this.languageFonts.Portuguese;
            default: return null;
        }
    }
}
