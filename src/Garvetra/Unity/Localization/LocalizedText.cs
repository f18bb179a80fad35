/*
 * Keeps a UI Text component showing the translation of a source string, and re-applies the text
 * and the language's font override each time the translator reports a language change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garvetra.Unity.Localization {
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour {

        Text textComp;
        public string OriginalText;
        Font originalFont; 

        void Awake() {
            textComp = GetComponent<Text>();
            // Kept so that the font can be restored for languages that have no override.
            originalFont = textComp.font;
            // An empty field falls back to the component's own text as the source string. Later
            // translations then overwrite the component's text but not this field.
            if(OriginalText == null || OriginalText.Length == 0) {
                OriginalText = textComp.text;
            }

            Translator.Instance.OnLanguageChanged += translator_OnLanguageChanged;
            updateText();
        }

        void updateText() {
            textComp.text = Translator.Instance.GetText(OriginalText);

            // Without a configuration, the font is left as it is.
            if(Translator.Configuration != null) {
                Font overr = Translator.Configuration.GetFontOverride(Translator.Instance.CurrentLanguage);
                if(overr != null) {
                    textComp.font = overr;
                } else {
                    textComp.font = originalFont;
                }
            }
        }

        void OnDestroy() {
            Translator.Instance.OnLanguageChanged -= translator_OnLanguageChanged;
        }

        void translator_OnLanguageChanged() {
            updateText();
        }

    }
}
