/*
 * Lets a translation key be written as "KEY".T(), the same as Translator.T("KEY").
 */
namespace Garvetra.Unity.Localization
{
    public static class TranslatorExtensions
    {
        public static string T(this string key)
        {
            return Translator.T(key);
        }
    }
}
