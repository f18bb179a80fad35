/*
 * Builds a cutscene menu from label and scene-name pairs. Each button sets the cutscene target to
 * CUTSCENE_DIALOG and then loads its scene, so the cutscene later returns to level selection with
 * this dialog shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutscenesDialog : DialogBase {

	public GameObject firstButton;

	/// <summary>
	/// Entries are pairs: even indices hold button labels, odd indices hold scene names.
	/// </summary>
	string[] cutscenes = new string[]{
		"Intro", "CutsceneIntro",
	};

	protected override void Awake() 
	{
		base.Awake();

		firstButton.GetComponentInChildren<Text>().text = cutscenes[0];
		firstButton.GetComponent<Button>().onClick.AddListener(() => { launchCutscene(cutscenes[1]); });

		// Each further pair clones the first button, placed 50 × i units lower; the second pair,
		// at i = 2, sits 100 units below.
		for(int i=2;i<cutscenes.Length;i+=2)
		{
			Vector2 pos = firstButton.transform.localPosition;
			Quaternion rot = firstButton.transform.rotation;

			GameObject button = Instantiate (firstButton.gameObject, pos, rot);
			button.transform.SetParent (firstButton.transform.parent, false);

			pos.y -= 50 * i;
			button.transform.localPosition = pos;

			button.GetComponentInChildren<Text>().text = cutscenes[i];
			// Copied to a loop-local variable so each click handler keeps its own scene name.
			string sceneName = cutscenes[i+1];
			button.GetComponent<Button>().onClick.AddListener(() => { launchCutscene(sceneName); });
		}
	}

	void launchCutscene(string sceneName) 
	{
		FadeOut(null);
		SceneDataInjection.Set<CutsceneLoadNextScene.CutsceneTarget>("CutsceneTarget", CutsceneLoadNextScene.CutsceneTarget.CUTSCENE_DIALOG);
		SceneTransition.LoadScene(sceneName, true);
	}
}
