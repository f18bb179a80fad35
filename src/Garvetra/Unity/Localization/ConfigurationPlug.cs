/*
 * Localisation settings contract: get, set and reset the current locale, report the fallback and
 * database default locales, and give a font override per locale.
 */
using UnityEngine;

namespace Garvetra.Unity.Localization
{
    public interface ConfigurationPlug
    {
        string GetCurrentLocale();

        void SetCurrentLocale(string locale);

        void ResetCurrentLocale();

        string GetFallbackLocale();

        /// <summary>
        /// Returns the database locale for the fallback language
        /// For example: Game runtime locale is EN1.3 but DB only supports EN
        /// Then an override of EN should be returned
        /// </summary>
        /// <returns></returns>
        string GetDefaultLocale();

        Font GetFontOverride(string locale);
    }
}
