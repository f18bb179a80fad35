/*
 * Drives the community levels screen. Each list toggle asks CommunityLevelsAPI for a list of
 * levels, and FetchLists clears the scroll content, locks the toggles and, once the observable
 * emits, adds one LevelItem row per returned level. A single CommunityLevelPopup is created in
 * Start and reused: clicking a row's play button fills it with that level, and its OnPlay callback
 * marks the level as played and loads it. Opening a dialog through fadeInDialog clears
 * escapeKeyExits until that dialog's fade-out completes, so Escape in Update only leaves the
 * screen while no dialog is open.
 */
using Garvetra.Unity.Extensions;
using Community;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Community
{
public class CommunityLevels : MonoBehaviour
{
    public RectTransform levelsParent;
    public GameObject levelPrefab;

    public ToggleGroup buttonToggleGroup;
    public Toggle buttonNewest;

    public Camera CameraUI;
    public GameObject CommunintyLevelPopupPrefab;
    /// <summary>
    /// Created once in Start and reused for every level clicked, so Start must run before any row's
    /// play button is pressed.
    /// </summary>
    GameObject communintyLevelPopupDialog;
    CommunityLevelPopup communintyLevelPopup;

    public GameObject LoadingIndicator;
    public MusicManagerDJ MusicDJ;

    public GameObject NoEnergyDialogPrefab;
    GameObject noEnergyDialog;

    public RectTransform AdminPanel;
    public RectTransform MyLevelsPanel;

    public Button CreateNewLevelButton;

    [SerializeField]
    VerticalLayoutGroup communityLevelsVerticalLayoutGroup;

    /// <summary>
    /// Cleared by fadeInDialog and set again by fadeInDialogFadeOutComplete; Update leaves the
    /// screen on Escape only while it is true.
    /// </summary>
    bool escapeKeyExits = true;

    void Awake()
    {
        // We need the GameInitializer, to initialize the game after a clean start.
        GameInitialize.Initialize();
    }

    void Start()
    {
        MusicDJ.Activate();

        // To be sure after a hot start.
        GameInitialize.Initialize();

        // Set toggles to initial state.
        buttonNewest.isOn = true;

        // Hide AdminPanel.
        AdminPanel.gameObject.SetActive(false);

        // Hide MyLevelsPanel.
        MyLevelsPanel.gameObject.SetActive(false);

        // Create Popup for level info
        communintyLevelPopupDialog = Instantiate(CommunintyLevelPopupPrefab);
        communintyLevelPopup = communintyLevelPopupDialog.GetComponent<CommunityLevelPopup>();
        communintyLevelPopup.SetCameras(CameraUI);
        communintyLevelPopup.OnQuit += communityLevelPopup_OnQuit;
        communintyLevelPopup.OnNoEnergy += communityLevelPopup_OnNoEnergy;

        float aspect = (float)Screen.width / Screen.height;
        // Spacing between rows depends on the screen aspect ratio. At aspect 0.75 the first factor
        // is zero, so spacing is -50. At aspect 0.5625 it is -0.1875 × 533.333 - 50, which is
        // -150.
        float spacingY = ((aspect - 0.75f) * (533.333f - 2133.33f * (aspect - 0.5625f))) - 50f;
        communityLevelsVerticalLayoutGroup.spacing = spacingY;

        CreateNewLevelButton.onClick.AddListener(UI_LaunchEditor);
    }

    void OnDestroy()
    {
        communintyLevelPopup.OnQuit -= communityLevelPopup_OnQuit;
        MusicDJ.Deactivate();
    }

    void communityLevelPopup_OnQuit()
    {
        // Fading out raises OnFadeOutComplete, which fadeInDialog hooked up, so Escape works again
        // afterward.
        communintyLevelPopup.FadeOut(null);
    }

    void communityLevelPopup_OnNoEnergy()
    {
        NoEnergyDialog noEnergyDialogComp = null;
        // The no-energy dialog is created and given the UI camera only on the first call. Later
        // calls reuse the same instance.
        if(noEnergyDialog == null)
        {
            noEnergyDialog = Instantiate(NoEnergyDialogPrefab);

            noEnergyDialogComp = noEnergyDialog.GetComponent<NoEnergyDialog>();
            noEnergyDialogComp.Setup(CameraUI);
        }
        else
        {
            noEnergyDialogComp = noEnergyDialog.GetComponent<NoEnergyDialog>();
        }

        fadeInDialog(noEnergyDialogComp);
    }



    // Level Type Selection

    public void UI_FetchUnapproved()
    {
        var observable = CommunityLevelsAPI.GetLevels(ListType.UNAPPROVED);
        FetchLists(observable);
    }

    public void UI_FetchTopRated(bool isOn)
    {
        // Toggle handlers run when a toggle turns on and when it turns off. Only the toggle
        // turning on fetches, so switching tabs starts one request.
        if (!isOn) return;

        var observable = CommunityLevelsAPI.GetLevels(ListType.TOP_RATED);
        FetchLists(observable);
    }

    public void UI_FetchTopDifficulty(bool isOn)
    {
        if (!isOn) return;

        var observable = CommunityLevelsAPI.GetLevels(ListType.TOP_DIFFICULTY);
        FetchLists(observable);
    }

    public void UI_FetchNewest(bool isOn)
    {
        if (!isOn) return;

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // Easter Egg: Unapproved (aka not approved yet). Show last Unapproved instead of Newest (AnyApproval). Shift
            var observable = CommunityLevelsAPI.GetLevels(ListType.UNAPPROVED);
            FetchLists(observable);
        }
        else
        {
            var observable = CommunityLevelsAPI.GetLevels(ListType.NEWEST);
            FetchLists(observable);
        }
    }

    public void UI_FetchRandom(bool isOn)
    {
        if (!isOn) return;

        var observable = CommunityLevelsAPI.GetLevelsRandom(20);
        FetchLists(observable);
    }

    public void UI_FetchMyLevels(bool isOn)
    {
        if (!isOn) return;

        string userId = Online.UserData.UserId;
        string authToken = Online.UserData.AuthToken;
        var observable = CommunityLevelsAPI.GetLevelsSelf(userId, authToken);
        // Own levels show each row's approval status and the panel for the player's own levels.
        FetchLists(observable, true, true);
    }

    public void UI_MainMenu()
    {
        // The LevelSelection scene reads this flag to open on its main menu. Escape in Update sets
        // the same flag.
        SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
        SceneTransition.LoadScene("LevelSelection", showLoadingIndicator: true);
    }

    public void UI_LaunchEditor()
    {
        SceneTransition.LoadScene("Editor", showLoadingIndicator: true);
    }


    private void FetchLists(IObservable<CommunityLevelsAPI.LevelsResponse> observable, bool showApprovalStatus = false, bool showMyLevelsPanel = false)
    {
        // The indicator stays visible and the toggles stay locked until onDone runs, on either
        // success or error.
        LoadingIndicator.SetActive(true);

        // Destroy existing childs
        for (int i = levelsParent.childCount - 1; i >= 0; i--)
        {
            // Children are destroyed from the last index down. Rows from the previous list vanish
            // before the new response adds its own.
            Destroy(levelsParent.GetChild(i).gameObject);
        }

        var toggles = buttonToggleGroup.GetComponentsInChildren<Toggle>();
        for(int i=0;i<toggles.Length;i++)
            toggles[i].interactable = false;

        // Shared by both the error path and the success path, so the screen is unlocked whichever
        // way the request ends.
        Action onDone = () =>
        {
            LoadingIndicator.SetActive(false);
            for (int i = 0; i < toggles.Length; i++)
                toggles[i].interactable = true;
        };

        MyLevelsPanel.gameObject.SetActive(showMyLevelsPanel);

        // On error the exception is logged and the UI unlocked. The stream then ends without a
        // value, so the Subscribe body does not run and the list stays empty.
        observable = observable.CatchIgnore((Exception err) => 
        {
            Debug.LogException(err);
            onDone();
        });

        observable.Subscribe((CommunityLevelsAPI.LevelsResponse resp) => 
        {
            onDone();
            for(int i=0;i<resp.Levels.Count;i++)
            {
                LevelInfo level = resp.Levels[i];

                GameObject item = Instantiate(levelPrefab);
                item.transform.SetParent(levelsParent);
                // SetParent keeps the world transform by default, so the scale is reset to one
                // under the layout parent.
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = item.transform.localPosition.vec2().vec3(0);

                bool playedBefore = PlayedBeforeDatabase.HasPlayedBefore(level.LevelId);

                LevelItem item_comp = item.GetComponent<LevelItem>();
                item_comp.LevelName.text = level.Name;
                item_comp.CreatorName.text = level.CreatorDisplayName;
                item_comp.Stats_PlayCount.text = level.Stats_PlayCount.ToString();
                // Average scores are mapped to a 0–1 fill; an average rating of 4 gives a fill of
                // 0.8.
                item_comp.SetRating(level.AvgRating / 5f);
                item_comp.SetDifficulty(level.AvgDifficulty / 5f);
                item_comp.SetPlayedBefore(playedBefore);

                if (showApprovalStatus)
                    item_comp.SetApprovalStatus(level.ApprovalStatus);
                else
                    item_comp.HideApprovalStatus();


                // Size and diamond fields are optional in the level's JSON. Any missing key leaves
                // that text as the prefab set it, and numbers are truncated to whole values.
                if (level.LevelInfoJson != null)
                {
                    if(level.LevelInfoJson.ContainsKey("SizeX") && level.LevelInfoJson.ContainsKey("SizeY"))
                    {
                        item_comp.SizeX.text = ((int)level.LevelInfoJson.GetNumber("SizeX")).ToString();
                        item_comp.SizeY.text = ((int)level.LevelInfoJson.GetNumber("SizeY")).ToString();
                    }

                    if(level.LevelInfoJson.ContainsKey("Diamonds"))
                    {
                        item_comp.Diamonds.text = ((int)level.LevelInfoJson.GetNumber("Diamonds")).ToString();
                    }
                }

                Online.FacebookProfilePictureCache.GetPicture(level.CreatorPictureURL)
                    .CatchIgnore((Exception ex2) =>
                    {
                        Debug.LogError("Profile picture couldn't be loaded");
                    })
                    .Subscribe((Texture2D picture) =>
                    {
                        // The picture can arrive after a later fetch has destroyed this row.
                        // Unity's null check on destroyed objects stops the texture from being set
                        // on it.
                        if(item_comp != null && item_comp.CreatorImage != null)
                            item_comp.CreatorImage.texture = picture;
                    });

                // level is declared inside the loop, so each button's closure opens its own level.
                item_comp.PlayButton.onClick.AddListener(() =>
                {
                    Debug.LogFormat("LevelId: {0}", level.LevelId); // Logged, because the level data may be corrupted.

                    communintyLevelPopup.Setup(level);
                    fadeInDialog(communintyLevelPopup);

                    // OnPlay is assigned rather than added, so only the level most recently opened
                    // in the popup is launched.
                    communintyLevelPopup.OnPlay = (LevelData.Level levelData, List<CharacterMovementQueue.Command> solutionData) =>
                    {
                        CommunityLevelData sceneData = new CommunityLevelData();
                        sceneData.LevelInfo = level;
                        sceneData.GameLevelData = levelData;
                        sceneData.Solution = solutionData;

                        // Marking happens before loading, so the next listing shows the
                        // played-before marker on this row.
                        PlayedBeforeDatabase.SetPlayedBefore(level.LevelId);

                        SceneTransition.LoadCommunityLevel(sceneData, false, true);
                    };
                });
            }

        });
    }

    void fadeInDialog(DialogBase dialog)
    {
        // Removing before adding keeps exactly one subscription even when the same dialog is faded
        // in many times.
        dialog.OnFadeOutComplete -= fadeInDialogFadeOutComplete;
        dialog.OnFadeOutComplete += fadeInDialogFadeOutComplete;
        dialog.FadeIn(null);

        escapeKeyExits = false;
    }

    void fadeInDialogFadeOutComplete()
    {
        escapeKeyExits = true;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // While a dialog is showing, Escape is ignored here.
            if(escapeKeyExits)
            {
                SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
                SceneTransition.LoadScene("LevelSelection", showLoadingIndicator: true);
            }
        }
    }
}

}
