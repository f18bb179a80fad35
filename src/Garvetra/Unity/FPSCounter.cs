/*
 * Shows the frame rate as a whole number in the top-left corner, on an overlay canvas built
 * entirely in code. Awake creates the canvas and a label that fills it, then subscribes the label
 * to a MeasureFPS instance. Update passes each frame to that instance, and every OnCalculated
 * event replaces the label text.
 */
using Garvetra.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Garvetra.Unity
{
    class FPSCounter : Garvetra.Unity.GarvetraBehaviourSingleton<FPSCounter>
    {
        private Text fps_text;
        private MeasureFPS fps = new MeasureFPS();

        void Awake()
        {
            var canvas = gameObject.AddComponent<Canvas>();
            var canvasScaler = gameObject.AddComponent<CanvasScaler>();

            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order draws the readout above overlay canvases that have lower
            // orders.
            canvas.sortingOrder = 1000;

            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;

            var go = new GameObject("fpsLabel");
            go.transform.SetParent(transform);
            var rectTransform = go.AddComponent<RectTransform>();
            // Anchors at both corners with zero offsets make the label fill the whole canvas, so
            // upper-left alignment places the number in the screen's top-left corner.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            fps_text = go.AddComponent<Text>();
            var fonts = Font.GetOSInstalledFontNames();
            fps_text.font = Font.CreateDynamicFontFromOSFont("Roboto", 40);
            // If the named OS font cannot be created, the first installed font is used instead. An
            // empty font list would make fonts[0] throw.
            if (fps_text.font == null)
            {
                fps_text.font = Font.CreateDynamicFontFromOSFont(fonts[0], 40);
            }
            fps_text.fontSize = 30;
            fps_text.fontStyle = FontStyle.Bold;
            fps_text.alignment = TextAnchor.UpperLeft;

            var shadow = go.AddComponent<Shadow>();
            shadow.effectDistance = new Vector2(1, -1);
            shadow.effectColor = Color.black;

            fps.OnCalculated += fps_OnCalculated;
        }

        void fps_OnCalculated(float fps)
        {
            // The cast truncates toward zero, so 59.9 shows as 59.
            fps_text.text = ((int)fps).ToString();
        }

        void Update()
        {
            fps.Update();
        }
    }
}
