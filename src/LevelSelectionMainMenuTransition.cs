using System.Collections;
using UnityEngine;

/// <summary>
/// The LevelSelection scene's controller; callers inject KEY_ShowMainMenu to open the scene on its main menu.
/// </summary>
public class LevelSelectionMainMenuTransition : MonoBehaviour
{
    public static string KEY_ShowMainMenu = "ShowMainMenu";

    public LevelSelection LevelSelection;
    public MainMenu MainMenu;
    public Camera CameraMain;
    public Camera CameraUI;
    /// <summary>The map's own buttons and counters, shown with the map only.</summary>
    public GameObject LevelSelectionUI;

    private bool mainMenuShown;

    void Awake()
    {
        mainMenuShown = SceneDataInjection.Get<bool>(KEY_ShowMainMenu, false);
        // Removed once read, so a later load of the scene without a fresh injection opens the map.
        SceneDataInjection.Remove(KEY_ShowMainMenu);

        MainMenu.OnShowLevelSelection += ShowLevelSelection;
        LevelSelection.OnShowMainMenu += ShowMainMenu;
        MainMenu.OnActivateDJ += LevelSelection.ActivateDJ;
        MainMenu.OnMiniGameFullyActive += mainMenu_OnMiniGameFullyActive;
        MainMenu.SetCameras(CameraMain, CameraUI);
    }

    IEnumerator Start()
    {
        // The map builds its lines and borders in its own Start; the opening waits for it.
        yield return null;

        if (mainMenuShown)
        {
            ShowMainMenu();
        }
        else
        {
            ShowLevelSelection();
        }
    }

    void OnDestroy()
    {
        MainMenu.OnShowLevelSelection -= ShowLevelSelection;
        LevelSelection.OnShowMainMenu -= ShowMainMenu;
        MainMenu.OnActivateDJ -= LevelSelection.ActivateDJ;
        MainMenu.OnMiniGameFullyActive -= mainMenu_OnMiniGameFullyActive;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mainMenuShown)
            {
                MainMenu.AndroidBackKey();
            }
            else
            {
                LevelSelection.AndroidBackKey();
            }
        }
    }

    public void ShowMainMenu()
    {
        mainMenuShown = true;
        LevelSelection.StopAutoScrolling();
        LevelSelection.SetHoldLevelButtonsOutOfScreen(true);
        LevelSelectionUI.SetActive(false);
        MainMenu.gameObject.SetActive(true);
        MainMenu.FadeIn();
        moveCameraUpAndDown();
    }

    public void ShowLevelSelection()
    {
        mainMenuShown = false;
        LevelSelection.StopMoveMaincameraUpDownSlowly();
        MainMenu.gameObject.SetActive(false);
        LevelSelectionUI.SetActive(true);
        LevelSelection.FadeInButtons();
        LevelSelection.StartAutoScrolling();
    }

    void moveCameraUpAndDown()
    {
        // Each move goes to the farther border; at its end the next one turns back.
        LevelSelection.MoveMainCameraUpAndDownSlowly(() =>
        {
            if (mainMenuShown)
            {
                moveCameraUpAndDown();
            }
        });
    }

    void mainMenu_OnMiniGameFullyActive(bool active)
    {
        // The map is hidden behind a running minigame, so the camera rests meanwhile.
        if (active)
        {
            LevelSelection.StopMoveMaincameraUpDownSlowly();
        }
        else if (mainMenuShown)
        {
            moveCameraUpAndDown();
        }
    }
}
