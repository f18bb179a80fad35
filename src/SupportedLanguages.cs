/*
 * Holds the language codes the game supports and maps Unity's SystemLanguage to them.
 * LocalizationConfiguration uses this mapping for device languages.
 */
using UnityEngine;

public static class SupportedLanguages
{
    public const string English = "en";
    public const string Polish = "pl";
    public const string Russian = "ru";
    public const string Turkish = "tr";
    public const string Japanese = "ja";
    public const string German = "de";
    public const string Spanish = "es";
    public const string French = "fr";
    public const string Italian = "it";
    public const string Korean = "ko";
    public const string Portuguese = "pt";
    public const string ChineseTraditional = "zh";

    /// <summary>
    /// Lists all twelve codes above.
    /// </summary>
    public static readonly string[] Languages = new string[]
    {
        English, Polish, Russian, Turkish, Japanese, German, Spanish, French, Italian, Korean, Portuguese, ChineseTraditional
    };

    /// <summary>
    /// Returns null for any language not checked here. This null tells GetCurrentLocale to use the
    /// default locale. Only SystemLanguage.ChineseTraditional maps to "zh", so
    /// SystemLanguage.Chinese and ChineseSimplified return null. The order of checks doesn't
    /// matter, because each compares against a distinct value.
    /// </summary>
    public static string ToLanguageString(SystemLanguage sl)
    {
        if (sl == SystemLanguage.English) return SupportedLanguages.English;
        if (sl == SystemLanguage.Polish) return SupportedLanguages.Polish;
        if (sl == SystemLanguage.Turkish) return SupportedLanguages.Turkish;
        if (sl == SystemLanguage.Russian) return SupportedLanguages.Russian;
        if (sl == SystemLanguage.Japanese) return SupportedLanguages.Japanese;
        if (sl == SystemLanguage.German) return SupportedLanguages.German;
        if (sl == SystemLanguage.Spanish) return SupportedLanguages.Spanish;
        if (sl == SystemLanguage.French) return SupportedLanguages.French;
        if (sl == SystemLanguage.Italian) return SupportedLanguages.Italian;
        if (sl == SystemLanguage.Korean) return SupportedLanguages.Korean;
        if (sl == SystemLanguage.Portuguese) return SupportedLanguages.Portuguese;
        if (sl == SystemLanguage.ChineseTraditional) return SupportedLanguages.ChineseTraditional;

        return null;
    }
}
