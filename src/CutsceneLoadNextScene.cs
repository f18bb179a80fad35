using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TouchScript;
using UnityEngine.SceneManagement;

public class CutsceneLoadNextScene : MonoBehaviour {

	public enum CutsceneTarget {
		DEFAULT,
		LEVELSELECTION,
		MAINMENU,
		CUTSCENE_DIALOG,
        GAME
	}

	public GameObject SkipButton;
	private CutsceneSkip skip;
	GameObject button;

	public float WaitTime = 10f;
	public string NextLevelName = string.Empty;

	public bool isEndOfStory = true;
	public string VideoToPlay = string.Empty;

	void Awake() {
		if(VideoToPlay.Length == 0) {
			StartCoroutine(WaitForAnimationEnd());
		}
	}

	void Start(){
		if(VideoToPlay.Length > 0) {
#if UNITY_IOS || UNITY_ANDROID || UNITY_EDITOR || UNITY_STANDALONE
			Handheld.PlayFullScreenMovie(VideoToPlay, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);

			Run.NextFrame(() => LoadNextScene()); // Stuff will be destroyed. Load next scene immediately.
#endif
		}
	}

	void OnEnable(){
		TouchManager.Instance.TouchesBegan += touchscript_TouchesBegan;

		if(VideoToPlay.Length == 0) {
			skip = Instantiate(SkipButton).GetComponent<CutsceneSkip>();
			skip.OnSkipCutscene += SkipCutscene;

			button = skip.transform.Find("Button").gameObject;
			button.SetActive(false);
		}
	}

	void touchscript_TouchesBegan (object sender, TouchScript.TouchEventArgs e)
	{
		if(VideoToPlay.Length == 0) {
			if(!button.activeSelf) {
				button.SetActive(true);
				StartCoroutine(HideButtonAfterTime(2f));
			}
		}
	}

	void OnDisable(){
		if(TouchManager.Instance != null) {
			TouchManager.Instance.TouchesBegan -= touchscript_TouchesBegan;
		}

		if(VideoToPlay.Length == 0) {
			if(skip.OnSkipCutscene != null) {
				skip.OnSkipCutscene -= SkipCutscene;
			}
		}
	}

	void SkipCutscene()
	{
		LoadNextScene();
	}

	IEnumerator WaitForAnimationEnd() {
		yield return new WaitForSeconds(WaitTime);
		LoadNextScene();
	}

	void LoadNextScene() {
		var target = SceneDataInjection.Get<CutsceneTarget>("CutsceneTarget", CutsceneTarget.LEVELSELECTION);

		SceneDataInjection.Remove("CutsceneGameCenterSignIn");

		if(isEndOfStory) {

			SceneDataInjection.Remove("CutsceneTarget");

			switch(target) {
			case CutsceneTarget.DEFAULT:
				SceneTransition.LoadScene(NextLevelName, showLoadingIndicator: true);
				break;
            case CutsceneTarget.GAME:
                SceneTransition.LoadScene("Game", showLoadingIndicator: true);
                break;
			case CutsceneTarget.LEVELSELECTION:
				SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, false);
				SceneTransition.LoadScene("LevelSelection", showLoadingIndicator: true);
				break;
			case CutsceneTarget.MAINMENU:
				SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
				SceneTransition.LoadScene("LevelSelection", showLoadingIndicator: true);
				break;
			case CutsceneTarget.CUTSCENE_DIALOG:
				SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
				SceneDataInjection.Set<bool>(MainMenu.KEY_ShowCutsceneDialog, true);
				SceneTransition.LoadScene("LevelSelection", showLoadingIndicator: true);
				break;
			}
			
		}
		else {
			SceneTransition.ColorLoadScene(NextLevelName, Color.black, 0.5f);
		}
	}

	IEnumerator HideButtonAfterTime(float time) {
		yield return new WaitForSeconds(time);
		button.SetActive(false);
	}
}
