/*
 * Makes a Text component's own generator lay out a string before the text is shown, using the
 * rect's current size. Awake stores the Text, its RectTransform and its cachedTextGenerator, so
 * Precache and PrecacheGlyphs work only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// This class is a workaround for a Unity bug where text is shown invisibly the first time it is in view.
    /// </summary>
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(Text)), AddComponentMenu("UI/Garvetra/Text Glyp PreRender", 10)]
    public class TextPreRender : MonoBehaviour
    {
        private Text text;
        private RectTransform rectTransform;
        private TextGenerator generator;

        // Use this for initialization
        void Awake()
        {
            text = GetComponent<Text>();
            rectTransform = GetComponent<RectTransform>();
            // Uses the generator the Text component keeps, rather than a new one, so the layout
            // work goes through the Text's own generator.
            generator = text.cachedTextGenerator;
        }

        public void Precache()
        {
            // Settings come from the rect's size at call time, so call this after layout has given
            // the rect its final size; otherwise line wrapping will differ.
            Vector2 extents = rectTransform.rect.size;
            var settings = text.GetGenerationSettings(extents);
            generator.Populate(text.text, settings);
        }

        public void PrecacheGlyphs(string textStr)
        {
            Vector2 extents = rectTransform.rect.size;
            var settings = text.GetGenerationSettings(extents);
            generator.Populate(textStr, settings);
            // Invalidate marks the result just produced as stale, so textStr is used only to
            // request its glyphs, and the Text rebuilds its own layout the next time it is needed.
            generator.Invalidate();
        }
    }

}
