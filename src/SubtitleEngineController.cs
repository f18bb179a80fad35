/*
 * Parses the assigned JSON text asset into captions and builds one UI Text clone per caption
 * beside the TextRect template. It then wires the engine callbacks to activate or deactivate the
 * matching clone, and advances the engine by frame time in Update.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubtitleEngineController : MonoBehaviour
{
	public TextAsset SubtitleData;

    public RectTransform TextRect;

    SubtitleEngine engine;
    List<GameObject> texts = new List<GameObject>();

    void Start ()
    {
        engine = new SubtitleEngine(SubtitleLoaderJSON.Load(JSONObject.Parse(SubtitleData.text)));
        engine.Process();

        // Clones are built after Process has sorted the list, so clone i always holds the text of
        // engine index i, which the callbacks rely on.
        for (int i = 0; i < engine.GetSubtitleCount(); ++i)
        {
            GameObject newUIObject = GameObject.Instantiate(TextRect.gameObject);
            newUIObject.transform.SetParent(TextRect.transform.parent);
            newUIObject.GetComponent<RectTransform>().anchoredPosition = TextRect.anchoredPosition;
            Text txt = newUIObject.GetComponent<Text>();
            txt.text = engine.GetText(i);
            texts.Add(newUIObject);
        }

        engine.OnNew = delegate(int index) { texts[index].SetActive(true); };
        engine.OnEnd = delegate(int index) { texts[index].SetActive(false); };
    }
	
	void Update ()
    {
        engine.Step(Time.deltaTime);
    }
}
