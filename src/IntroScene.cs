/*
 * Runs the game's first scene: Awake loads settings and translations and may apply a windowed size
 * from resolution.txt, then Start fades in and hands off to doneFadeIn. A PlayerPrefs flag lets
 * the intro cutscene play only on the first launch, while later launches open level selection with
 * its main menu.
 */
using System.Collections;
using System.IO;
using Garvetra.Unity.SceneTransition;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Concerned with transition first scene.
/// </summary>
public class IntroScene : MonoBehaviour
{
    private void Awake() {
        GameInitialize.InitializeSettings();
        GameInitialize.InitializeTranslator();

        // resolution
        try
        {
            // "1280x720" splits into "1280" and "720". With "1280 x 720" the split yields empty
            // entries and int.Parse throws, so the catch keeps the current resolution, as it also
            // does for a missing file.
            string[] resolution = File.ReadAllText("resolution.txt").Split(new char[] { ' ', 'x' });
            Screen.SetResolution(int.Parse(resolution[0]), int.Parse(resolution[1]), false);
        }
        catch (System.Exception)
        {
            
        }
    }

    void Start()
    {
        // doneFadeIn starts only from this callback, after the 3 second transition.
        SceneTransition.IntroFadeOut(
            Color.black,
            3f,
            () => StartCoroutine(doneFadeIn()));
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator doneFadeIn() {
        yield return new WaitForSeconds(0.8f);

        // Check whether we need to play Cutscene
        if (!PlayerPrefs.HasKey("AutoPlayCutscene"))
        {
            PlayerPrefs.SetInt("AutoPlayCutscene", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AutoPlayCutscene", 0);
        }
        bool playCutscene = PlayerPrefs.GetInt("AutoPlayCutscene") == 1;

        Color color = new Color(0f, 0f, 0f);

        if (playCutscene)
        {
            SceneDataInjection.Set(
                "CutsceneTarget", 
                CutsceneLoadNextScene.CutsceneTarget.GAME);
            SceneDataInjection.Set(
                "CutsceneGameCenterSignIn", 
                true);
            
            SceneTransition.LoadScene("CutsceneIntro",
                () => new SceneTransition.ColorTransitionType(color, FadeType.IN, 0.6f),
                () =>
                {
                    // Full initialization runs inside the second transition factory, just before
                    // its 0.2 second fade is returned.
                    GameInitialize.Initialize();
                    return new SceneTransition.ColorTransitionType(
                        color, 
                        FadeType.OUT, 
                        0.2f);
                },
                true);
        }
        else
        {
            SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
            SceneTransition.LoadScene("LevelSelection", true);
        }
    }
}
