/*
 * Runs an in-game level editor and its test-play mode: grid taps place, select, link or remove
 * level entities, and a play mode drives the level's character with taps and flicks. Edits go to
 * the level data held by the EditorLevelController, and the level is reloaded only when an edit
 * set the levelChanged flag. When a new map is built, the level instantiator's events hand back a
 * fresh GridTool and the spawned character. A win in play mode marks the recorded run in the
 * EditorSolution as validated, which verifyBeforeSubmit requires before a level can be uploaded to
 * the community levels API. Start must run before any tap, since it creates the level controller,
 * tools loader and UI wiring that the handlers use.
 */
using UnityEngine;
using LevelData;
using TouchScript.Gestures;
using System;
using System.Collections.Generic;
using Garvetra;
using Garvetra.Unity.Extensions;
using Garvetra.ObjectCloneExtension;
using System.Diagnostics.Contracts;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using Online;
using UniRx;

namespace InGameLevelEditor
{
    /// <summary>
    /// Takes the UI's button callbacks through the explicit IEditorUIHandler members, and touch
    /// input through the tap and flick gestures hooked in OnEnable.
    /// </summary>
    public class EditorController : GarvetraBehaviour, IEditorUIHandler
    {
        /// <summary>
        /// The tool mode that decides what a tap on the grid does in HandleTapped.
        /// </summary>
        public enum EditorState
        {
            PLACE,
            SELECT,
            /// <summary>
            /// Entered only through the link button of a selected linkable entity; the selection is
            /// kept so the next tap can be linked to it.
            /// </summary>
            LINKING,
            REMOVE
        }

        /// <summary>
        /// Sub-mode of REMOVE: one tapped cell, or every entity of the tapped type.
        /// </summary>
        enum RemoveToolType
        {
            REMOVE,
            REMOVE_TYPE
        }

		/// <summary>
		/// Replaced with a new instance each time the instantiator reports a new map; it converts
		/// between world positions and grid cells.
		/// </summary>
		[System.NonSerialized]
		public IGridTool GridTool;
        /// <summary>
        /// The pending delayed exit from play mode; kept so a newer exit or a manual toggle can
        /// stop it, leaving only one scheduled exit at a time.
        /// </summary>
        Coroutine exitPlayModeCoroutine = null;

        #region Fields
        EditorState _editorState;
        LevelData.EntityType blockType;
        RemoveToolType removeToolType = RemoveToolType.REMOVE;
        FlickGesture flickGesture;
        TapGesture tapGesture;

        [SerializeField]
        EditorUI
            editorUI;
        /// <summary>
        /// Set when a submit attempt was turned back for a missing verified solution; the next win
        /// then reopens the submit UI. Cleared by that win or by any edit.
        /// </summary>
        bool displayReadyToSubmitNotification = false;
        /// <summary>
        /// Maps an entity type to the editor class built for a selected entity; types with no entry
        /// get no rotate, link or special buttons.
        /// </summary>
        Dictionary<LevelData.EntityType, Type> entityEditors = new Dictionary<LevelData.EntityType, Type>();
        EditorToolsLoader toolsLoader;
        EditorLevelController levelController;
        EditorSolution solution;
        /// <summary>
        /// Set by the selectedEntity setter for the current selection and invoked by the matching
        /// tool buttons.
        /// </summary>
        Action onRotateButtonPressed;
        Action onLinkButtonPressed;
        Action onSpecialButtonPressed;
        /// <summary>
        /// The link-capable editor of the current selection, used by the LINKING tap to finish a
        /// link; cleared when the selection is cleared.
        /// </summary>
        ILinkable linkableEntityEditor;
        /// <summary>
        /// Handed to the UI once in Start; its GridTool is swapped on each new map, so the UI
        /// follows map changes without being re-initialised.
        /// </summary>
        GridToolProxy gridToolProxy = new GridToolProxy();
        public MusicManagerDJ MusicDJ;

        LevelData.Entity _selectedEntity;
        LevelManager levelManager;
        LevelInstantiator levelInstantiator;
        CharacterMovementController movementController = new CharacterMovementController();
        CharacterMovementQueue movementQueue;
        public CameraAlignWithMap CameraMapAlign;
        /// <summary>
        /// Cleared when the character dies; fed to movementQueue.Playback when play mode is entered
        /// with _playbackMode set.
        /// </summary>
        List<CharacterMovementQueue.Command> recordedCommands = new List<CharacterMovementQueue.Command>(10);
        EntityTypes.Character character;
        bool _inPlayMode;
        bool _playbackMode;
        /// <summary>
        /// Reset at the start of each edit tap and set by the place and remove helpers; decides
        /// whether the tap reloads the level.
        /// </summary>
        bool levelChanged;
        public Transform LevelRootObject;
        /// <summary>
        /// Seconds since play mode was last entered or left; advanced only in play mode and used as
        /// the time stamp for queued and processed commands.
        /// </summary>
        float gamePlayTime = 0.0f;
        GameObject instantiatedMapGameObject;
        #endregion

        #region Properties
        /// <summary>
        /// Setting a mode also updates the helper text and the UI mode; PLACE, SELECT and REMOVE
        /// clear the selection, while LINKING keeps it because the link needs it.
        /// </summary>
        EditorState editorState
        {
            get {
                return _editorState;
            }
            set {
                
                _editorState = value;
                switch (value)
                {
                    case EditorState.PLACE: 
                        selectedEntity = null;
                        editorUI.SetEditorHelperText(EditorToolsLoader.GetEditorHelperString(blockType));
                        editorUI.SetEditorUIMode(value);
                        break;

                    case EditorState.REMOVE:
                        selectedEntity = null;
                        // Each entry into REMOVE starts with the single-cell tool, even if
                        // remove-by-type was active last time.
                        removeToolType = RemoveToolType.REMOVE;
                        editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_REMOVEMODE"));
                        editorUI.SetEditorUIMode(value);
                        break;

                    case EditorState.SELECT: 
                        selectedEntity = null;
                        editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_SELECTMODE"));
                        editorUI.SetEditorUIMode(value);
                        break;

                    case EditorState.LINKING:
                        editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_SELECTMODE_FINISHLINK"));
                        break;
                }
            }
        }

        /// <summary>
        /// Setting the selection rebuilds the tool buttons: all three are hidden first and only
        /// those the new entity's editor supports are turned back on.
        /// </summary>
        LevelData.Entity selectedEntity
        {
            get
            {
                return _selectedEntity;
            }
            set
            {

                _selectedEntity = value;
               
                editorUI.SetRotateButton(false);
                editorUI.SetLinkButton(false);
                editorUI.SetSpecialButton(false, string.Empty);

                // A null selection is how taps on empty cells and mode changes deselect.
                if (value != null)
                {
                    editorUI.ShowSelectionHighlight(_selectedEntity.X, _selectedEntity.Y);

                    Type editorType = null;
                    if (entityEditors.TryGetValue(_selectedEntity.Type, out editorType))
                    {
                        editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_SELECTMODE_MOREOPTIONS"));

                        // The editor is created with the selected entity as its constructor
                        // argument, so its tool actions work on that entity.
                        EntityEditorBase entityEditor = (EntityEditorBase)Activator.CreateInstance(editorType, selectedEntity);


                        // An editor can support several tools at once; each interface it
                        // implements enables its own button and callback.
                        if (entityEditor is IRotatable)
                        {
                            var rotateTool = (IRotatable)entityEditor;

                            editorUI.SetRotateButton(true);

                            onRotateButtonPressed = () =>
                            {
                                rotateTool.Rotate();
                            };
                        }

                        if (entityEditor is ILinkable)
                        {
                            editorUI.SetLinkButton(true);

                            linkableEntityEditor = (ILinkable)entityEditor;

                            onLinkButtonPressed = () =>
                            {
                                editorState = EditorState.LINKING;
                            };
                        }

                        if (entityEditor is ISpecial)
                        {
                            var specialTool = (ISpecial)entityEditor;

                            editorUI.SetSpecialButton(true, specialTool.GetActionDesriptionString());

                            onSpecialButtonPressed = () => {
                                specialTool.Action();
                                editorUI.SetEditorHelperText(specialTool.GetHelperText());
                            };
                        }
                    }
                }
                else
                {
                    // Outside SELECT mode the helper text is left as the mode setter made it.
                    if (editorState == EditorState.SELECT)
                    {
                        editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_SELECTMODE"));
                    }
                    editorUI.HideSelectionHighlight();

                    linkableEntityEditor = null;
                }
            }
        }
        #endregion


        #region EditorUIDelegates
        /// <summary>
        /// The mode is applied before the tool's block type; a null block type keeps the previous
        /// one, and the tool's texture is always shown as the selected tool.
        /// </summary>
        void IEditorUIHandler.ToolPressed(EditorState editorState, LevelData.EntityType? blockType, Texture2D tex)
        {
            this.editorState = editorState;

            if (blockType.HasValue)
            {
                this.blockType = blockType.Value;
            }

            editorUI.SetSelectedToolImage(tex);
        }

        void IEditorUIHandler.PlayButtonPressed()
        {
            togglePlayMode();
        }

        /// <summary>
        /// Undo leaves no selection, replaces the recorded solution with a new EditorSolution, and
        /// refreshes the diamond and star counters from the undone level.
        /// </summary>
        void IEditorUIHandler.Undo()
        {
            selectedEntity = null;
            levelController.UndoHistory();
            solution = new EditorSolution();
            updateDiamondsStars(levelController.GetCurrentLevelData());
        }
        /// <summary>
        /// Each mode button does nothing when its mode is already active, so pressing it again does
        /// not clear the selection or reset the remove sub-tool.
        /// </summary>
        void IEditorUIHandler.SelectModePressed()
        {
            if (editorState == EditorState.SELECT)
                return;

            editorState = EditorState.SELECT;
        }
        void IEditorUIHandler.RemoveModePressed()
        {
            if (editorState == EditorState.REMOVE)
                return;

            editorState = EditorState.REMOVE;
        }
        void IEditorUIHandler.PlaceModePressed()
        {
            if (editorState == EditorState.PLACE)
                return;

            editorState = EditorState.PLACE;
        }
        void IEditorUIHandler.LinkToolPressed()
        {
            // Only reachable through the link button, which the selection setter shows after
            // assigning this callback.
            onLinkButtonPressed();
        }
        void IEditorUIHandler.RotateToolPressed()
        {
            // The tool changes the entity data; the map is then reloaded so the change shows.
            onRotateButtonPressed();
            levelController.ReloadMap(true);
        }
        void IEditorUIHandler.SpecialToolPressed()
        {
            onSpecialButtonPressed();
            levelController.ReloadMap(true);
        }
        void IEditorUIHandler.RemoveTypeToolPressed()
        {
            // Stays in effect until REMOVE is entered again, which resets it to single-cell
            // removal.
            removeToolType = RemoveToolType.REMOVE_TYPE;
            editorUI.SetEditorHelperText(Translator.T("EDITOR_HELPERTEXT_REMOVETYPE"));
        }
        void IEditorUIHandler.RemoveAllToolPressed()
        {
            // Clears the whole map in one step.
            levelController.ClearMap();
        }


        void IEditorUIHandler.OpenMenuButtonPressed()
        {
            editorUI.ShowMenuDialog(visible: true, settingInitialState: false);
        }


        #region Menu Buttons

        void IEditorUIHandler.MenuQuitPressed()
        {
            editorUI.ShowMenuDialog(visible: false, settingInitialState: false);
        }

        /// <summary>
        /// The four sizes all keep a 2:3 width-to-height ratio; loadDefaultEditorState picks the
        /// highlighted button from the width alone.
        /// </summary>
        void IEditorUIHandler.MenuResizeMap6x9Pressed()
        {
            levelController.CreateMap(6, 9);
            editorUI.SetMapResizeButton6x9();
        }
        
        void IEditorUIHandler.MenuResizeMap8x12Pressed()
        {
            levelController.CreateMap(8, 12);
            editorUI.SetMapResizeButton8x12();
        }
        
        void IEditorUIHandler.MenuResizeMap10x15Pressed()
        {
            levelController.CreateMap(10, 15);
            editorUI.SetMapResizeButton10x15();
        }

        void IEditorUIHandler.MenuResizeMap12x18Pressed()
        {
            levelController.CreateMap(12, 18);
            editorUI.SetMapResizeButton12x18();
        }

        void IEditorUIHandler.MenuSaveLevelButtonPressed()
        {
            editorUI.ShowSaveUI(levelController.levelStorage.GetSaveLevelNameSuggestion());
        }

        void IEditorUIHandler.MenuSaveLevelButtonPressed(string levelName)
        {
            levelController.levelStorage.SaveLevelToFile(levelName);
        }

        void IEditorUIHandler.MenuLoadLevelButtonPressed()
        {
            editorUI.ShowLoadUI(levelController.levelStorage.GetLevelsNames());
        }

        void IEditorUIHandler.MenuLoadLevelButtonPressed(string levelName)
        {
            // History is cleared first so undo cannot step back into the level that was open
            // before loading.
            levelController.ClearHistory();
            levelController.levelStorage.LoadLevelFromFile(levelName);
            // Loading also resets tools, mode, play mode and menu state, as at start-up.
            loadDefaultEditorState();
        }
         
        void IEditorUIHandler.MenuUploadLevelPressed()
        {                                    
            // When the check fails it has already shown a notice and may have started play mode
            // for verification.
            if (verifyBeforeSubmit())
            {
                editorUI.ShowSubmitUI(levelController.levelStorage.GetSaveLevelNameSuggestion());
            }
        }
                
        /// <summary>
        /// Sends the level, its recorded solution and metadata to the community levels API and
        /// reports the outcome through one of the two callbacks.
        /// </summary>
        void IEditorUIHandler.MenuUploadLevelPressed(string levelName, Action OnComplete, Action OnError)
        {
            // Submit level call

            var levelData = levelController.GetCurrentLevelData();
            var levelDataJSON = LevelLoaderJSON.Save(levelData);
                        

            var solutionJSON = solution.GetCurrentSolutionJSON();

            // Metadata holds the map size and the counts of diamonds and stars. Example: an 8x12
            // map with 5 diamonds and 3 stars gives SizeX 8, SizeY 12, Diamonds 5, Stars 3.
            var levelMetadataJSON = new Boomlagoon.JSON.JSONObject();            
            levelMetadataJSON.Add("SizeX", levelData.MapSizeX);
            levelMetadataJSON.Add("SizeY", levelData.MapSizeY);
            levelMetadataJSON.Add("Diamonds", levelData.GetEntityCount(LevelData.EntityType.DIAMOND));
            levelMetadataJSON.Add("Stars", levelData.GetEntityCount(LevelData.EntityType.STAR));


            // The request runs as a UniRx observable; CatchIgnore logs the error and calls
            // OnError, then ends the sequence, so OnComplete is only called after a response
            // arrives.
            Community.CommunityLevelsAPI.AddNew(
                    Online.UserData.UserId,
                    Online.UserData.AuthToken,
                    levelName,
                    levelDataJSON,
                    solutionJSON,
                    levelMetadataJSON
                ).CatchIgnore((Exception exc) =>
                {
                    Debug.LogException(exc);
                    OnError();
                    return;
                }).Subscribe<string>((string resp) =>
                {           
                    Debug.LogFormat("Level uploaded: {0}", resp);
                    OnComplete();
                });
        }
                        
        void IEditorUIHandler.MenuMainMenuPressed()
        {
            // The flag is passed into the next scene so LevelSelection opens on its main menu.
            SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
            SceneTransition.LoadScene("LevelSelection");
        }

        void IEditorUIHandler.MenuFacebookLoginDialogLoginPressed()
        {
            // Login is only started from the logged-out status; in any other status the button
            // does nothing.
            if (GarvetraBehaviourSingleton<SyncManager>.Instance.OnlineStatus == SyncManager.OnlineStatusEnum.LOGGED_OUT)
            {
                GarvetraBehaviourSingleton<SyncManager>.Instance.FacebookLogin();
            }
        }

        #endregion
        #endregion

        #region Monobehaviour
        /// <summary>
        /// Runs before OnEnable, which relies on both gestures having been fetched here.
        /// </summary>
        void Awake()
        {
            GameInitialize.Initialize();

            flickGesture = GetComponent<FlickGesture>();
            tapGesture = GetComponent<TapGesture>();
            
           
            DG.Tweening.DOTween.Init();
            
            entityEditors.Add(LevelData.EntityType.TUNNEL, typeof(TunnelEditor));
            entityEditors.Add(LevelData.EntityType.PIPE, typeof(PipeEditor));
            entityEditors.Add(LevelData.EntityType.TELEPORTER, typeof(TeleporterEditor));
            // Both teleporter types share one editor class, so they get the same tools.
            entityEditors.Add(LevelData.EntityType.TELEPORTER_INSTANT, typeof(TeleporterEditor));
            entityEditors.Add(LevelData.EntityType.BARREL, typeof(BarrelEditor));
            entityEditors.Add(LevelData.EntityType.MINIGAME_STARTER, typeof(MinigameEditor));
            
        }

        void Start()
        {
            MusicDJ.Activate();

            // Online
            GarvetraBehaviourSingleton<Online.SyncManager>.Instance.OnOnlineStatusChanged += syncManager_OnOnlineStatusChanged;
            // Called once at once with the current status so the login and upload dialogs match it
            // from the start; the previous status passed in is not read by the handler.
            syncManager_OnOnlineStatusChanged(GarvetraBehaviourSingleton<Online.SyncManager>.Instance.OnlineStatus, Online.SyncManager.OnlineStatusEnum.LOGGED_OUT);

            GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotGame, 0f);
            SoundManager2D.Initialize();
            
            levelInstantiator = new LevelInstantiator(LevelRootObject);
            levelManager = new LevelManager(levelInstantiator);

            {
                GameSoundManager soundManager = GetComponentInChildren<GameSoundManager>();
                if (soundManager != null)
                {
                    soundManager.SetData(levelManager);
                }
                else
                {
                    Debug.LogError("No GameSoundManager was found in EditorController");
                }
            }
            
            // The instantiator handlers are attached before the level controller is made and the
            // first 8x12 map is created, so events raised while building it reach them.
            levelInstantiator.OnCreatedEntity += instantiator_OnCreatedEntity;
            levelInstantiator.OnNewMap += instantiator_OnNewMap;

            levelController = new EditorLevelController(levelManager, editorUI);
            levelController.OnLevelSaved = levelController_onLevelSaved;
            levelController.CreateMap(8, 12);

            // The callback shows every connection plus the entities with broken connections.
            toolsLoader = new EditorToolsLoader(editorUI, this, () =>
            {
                editorUI.ShowConnections(levelController.Connections.GetConnectionsList(), levelController.Connections.GetBrokenConnectionEntities());
            });

            editorUI.Init(this, gridToolProxy, levelController.levelStorage);

            // Puts the editor into PLACE with the block tool and out of play mode.
            loadDefaultEditorState();
        }

        /// <summary>
        /// Only LOGGED_IN shows the upload dialog; every other status shows the login dialog
        /// instead.
        /// </summary>
        void syncManager_OnOnlineStatusChanged(SyncManager.OnlineStatusEnum newState, SyncManager.OnlineStatusEnum prevState)
        {
            if (newState == SyncManager.OnlineStatusEnum.LOGGED_IN) {
                editorUI.SetFacebookLoginDialog(false);
				editorUI.SetUploadDialog(true);
			}
			else {
				editorUI.SetFacebookLoginDialog(true);
				editorUI.SetUploadDialog(false);
			}
        }


        /// <summary>
        /// A saved level starts with a new solution, so a run must be recorded again for it, and
        /// the counters are refreshed.
        /// </summary>
        void levelController_onLevelSaved()
        {
            solution = new EditorSolution();

            updateDiamondsStars(levelController.GetCurrentLevelData());
        }

        void OnDestroy()
        {
            MusicDJ.Deactivate();
            // The listener is only removed while the sync manager instance still exists.
            if (SyncManager.Instance != null)
                SyncManager.Instance.OnOnlineStatusChanged -= syncManager_OnOnlineStatusChanged;
        }
                
        /// <summary>
        /// Paired with OnDisable, so the gesture handlers are attached only while the component is
        /// enabled.
        /// </summary>
        void OnEnable()
        {
            flickGesture.Flicked += this.HandleFlicked;
            tapGesture.Tapped += this.HandleTapped;                        
        }
               
        /// <summary>
        /// In edit mode a tap is turned into a grid cell and handled by the current tool; in play
        /// mode it is turned into a movement input for the character.
        /// </summary>
        void HandleTapped(object sender, EventArgs e)
        {
            if (!_inPlayMode)
            {
                if (editorUI != null)
                {           
                    Vector2 screenPos = tapGesture.ScreenPosition;
                    
                    if (levelController.GetCurrentLevelData() == null)
                        return;
                                   
                    LevelData.Level levelData = levelController.GetCurrentLevelData();
                    
                    int x, y;
                   
					// Converts screen position to world space, then to grid coordinates through
					// the current map's GridTool.
					GridTool.GetGridCoord(Camera.main.ScreenToWorldPoint(screenPos.vec3()).vec2(), out x, out y);
                    
                    // Taps outside the map are ignored. Example: on an 8x12 map, x must be 0 to 7
                    // and y 0 to 11.
                    if (x < 0 || x >= levelData.MapSizeX || y < 0 || y >= levelData.MapSizeY)
                        return;

                    List<LevelData.Entity> entities = new List<LevelData.Entity>(1);
                    levelData.GetEntitiesAt(x, y, ref entities);
                   
                    LevelData.Entity tappedEntity = null;
                    // Only the first entity found on the cell takes part in the tool logic.
                    if (entities.Count > 0)
                        tappedEntity = entities[0];                  
                   
                    levelChanged = false;
                   
                    #region Editor state switch
                    switch (editorState)
                    {
                        case EditorState.PLACE:                                                       
                            if (tappedEntity != null)
                            {
                                // Tapping with the same type toggles it off. Example: with the
                                // block tool, tapping a block removes it, while tapping a diamond
                                // replaces it with a block.
                                if (tappedEntity.Type == blockType)
                                {
                                    // Tapped entity has the same type as the "current tool"
                                    // -> Remove the entity
                                    removeEntityAndItsConnection(tappedEntity, levelData);
                                }
                                else if (blockType == LevelData.EntityType.STAR && levelData.GetEntityCount(LevelData.EntityType.STAR) >= 3)
                                {
                                    // The star is refused (with its notice) and the piece stays.
                                    placeNewEntity(levelData, blockType, x, y);
                                }
                                else
                                {
                                    // Tapped entity is of different type than the "current tool"
                                    // -> Remove new placed entity, place a new one                               
                                    removeEntityAndItsConnection(tappedEntity, levelData);
                                    placeNewEntity(levelData, blockType, x, y);
                                }
                            }
                            else
                            {
                                // We did not hit any entites => Place entity
                                placeNewEntity(levelData, blockType, x, y);
                            }
                            break;
                        
                        case EditorState.SELECT:
                            // A tap on an empty cell sets the selection to null, which deselects.
                            selectedEntity = tappedEntity;
                            break;
                        
                        case EditorState.REMOVE:                            
                            if (tappedEntity == null)
                                break;

                            switch (removeToolType)
                            {
                                case RemoveToolType.REMOVE:                                                                        
                                    removeEntityAndItsConnection(tappedEntity, levelData);
                                    break;
                                
                                case RemoveToolType.REMOVE_TYPE:
                                    // Removes every entity of the tapped type, on any cell.
                                    removeEnitiesOfType(tappedEntity.Type, levelData);
                                    break;
                            }
                            break;
                                             
                        case EditorState.LINKING:  
                                    
                            if (this.selectedEntity != null)
                            {
                                // Finish link with an entity or exit
                                if (tappedEntity == null)
                                    return;

                                // Taps on the selected entity itself or on an entity of another
                                // type are ignored; only same-type entities can be linked.
                                if (object.ReferenceEquals(tappedEntity, selectedEntity))
                                    break;

                                if (tappedEntity.Type != this.selectedEntity.Type)
                                    break;   
                                                        

                                // When Link returns false the editor stays in LINKING for another
                                // try.
                                bool connected = linkableEntityEditor.Link(tappedEntity, levelData);
                                if (connected)
                                {
                                    linkableEntityEditor = null;
                                    selectedEntity = null;                                    
                                    levelController.ReloadMap(true);
                                    editorState = EditorState.SELECT;
                                }
                            }
                            else
                            {
                                throw new System.ArgumentNullException("This shouldn't be possible!");
                            }
                            break;
                    }
                    #endregion        
                                                                              
                    if (levelChanged)
                    {                        
                        // The edited data is handed back to the level controller only when a
                        // helper reported a change; any edit also drops a pending ready-to-submit
                        // prompt.
                        levelController.LoadLevel(levelData, true);
                        displayReadyToSubmitNotification = false;
                    }

                }
            }
            else
            {
                // PLAY MODE
                                
                if (character != null && !_playbackMode)
                {
                    // Taps are ignored while no character exists or during playback.
                    Vector2 screenPos = tapGesture.ScreenPosition;

					Vector2 characterGridPos = GridTool.GetGridPos(character.Position.x, character.Position.y);
					Vector2 characterPositionOnScreen = Camera.main.WorldToScreenPoint(characterGridPos).vec2();
                    // The input vector runs from the character's on-screen position to the tap, so
                    // its direction is relative to the character. Example: a tap to the right of
                    // the character gives a vector pointing right.
                    Vector2 screenVector = screenPos - characterPositionOnScreen;
                           
                    movementController.SendInput(screenVector);
                }                
            }
        }
        /// <summary>
        /// In play mode the flick vector is sent as movement input; in edit mode flicks do nothing.
        /// </summary>
        void HandleFlicked (object sender, EventArgs e)
        {
            if (_inPlayMode)
            {
                if (character != null && !_playbackMode)
                {
                    movementController.SendInput(flickGesture.ScreenFlickVector);
                }                                
            }
        }


        bool entityIsRotatable(LevelData.Entity entity)
        {
            if (entity.Type == LevelData.EntityType.BARREL ||
                entity.Type == LevelData.EntityType.PIPE ||
                entity.Type == LevelData.EntityType.TUNNEL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the per-type limits, then adds an entity with default extras at the cell and
        /// marks the level changed. Any entity already on that cell is left for the caller to
        /// remove.
        /// </summary>
        void placeNewEntity(LevelData.Level levelData, LevelData.EntityType entityType, int posX, int posY)
        {
            if (entityType == LevelData.EntityType.CHARACTER)
            {
                // Only one character is allowed
				List<LevelData.Entity> characters = new List<LevelData.Entity>(1);
				levelData.GetEntitiesByType(LevelData.EntityType.CHARACTER, ref characters);

                // Existing characters anywhere on the map are removed first, so only the new one
                // remains.
                for (int i = 0; i < characters.Count; i++)
                {
                    levelData.RemoveEntity(characters[i]);
                }               
            }

            else if (entityType == LevelData.EntityType.TARGET)
            {
                // Only one target is allowed
				List<LevelData.Entity> targets = new List<LevelData.Entity>(1);
                levelData.GetEntitiesByType(LevelData.EntityType.TARGET, ref targets);

                for (int i = 0; i < targets.Count; i++)
                {
                    levelData.RemoveEntity(targets[i]);
                }
            }

            else if (entityType == LevelData.EntityType.STAR)
            {
                // Up to 3 stars
                List<LevelData.Entity> stars = new List<LevelData.Entity>(3);
                levelData.GetEntitiesByType(LevelData.EntityType.STAR, ref stars);

                // With three stars present the new star is refused with a notice and levelChanged
                // stays false. Example: tapping an empty cell with the star tool when three stars
                // exist changes nothing.
                if (stars.Count >= 3)
                {
                    GarvetraBehaviourSingleton<NotificationManager>.Instance.HideAllNotifications();
                    GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification(Translator.T("EDITOR_NOTIFICATION_STARS_LIMIT_REACHED"));
                    return;
                }
            }


            LevelData.Entity entity = new LevelData.Entity();
            entity.Extras = EntityExtras.CreateDefault(entityType);
            entity.Type = entityType;
            entity.X = posX;
            entity.Y = posY;


            levelData.AddEntity(entity);

            levelChanged = true;
        }
        /// <summary>
        /// Clears the link pointing back from the removed entity's exit partner, then removes every
        /// entity on the removed entity's cell.
        /// </summary>
        void removeEntityAndItsConnection(LevelData.Entity removedEntity, LevelData.Level levelData)
        {                        
            RemoveExitPosFromConnectedEntity(levelData, removedEntity);

            levelData.RemoveEntitesAt(removedEntity.X, removedEntity.Y);
            levelChanged = true;
        }
        void removeEnitiesOfType(LevelData.EntityType type, LevelData.Level levelData)
        {
            // The entities are collected first and removed afterwards, one by one; each removal
            // also takes other entities on the same cell.
            List<LevelData.Entity> toDelete = new List<LevelData.Entity>();
            levelData.GetEntitiesByType(type, ref toDelete);

            for (int i = 0; i < toDelete.Count; i++)
            {
                removeEntityAndItsConnection(toDelete[i], levelData);
                levelChanged = true;
            }
            
        }
        /// <summary>
        /// Reads the entity's exit position and clears the ExitPosition of the tunnel or teleporter
        /// found there, so that partner no longer links back. With removeNested the partner's own
        /// partner is cleared first, one level deep only.
        /// </summary>
        public static void RemoveExitPosFromConnectedEntity(LevelData.Level levelData, LevelData.Entity entity, bool removeNested = false)
        {
            if (entity == null)
                return;

            if (entity.Extras == null)
                return;

            MapPosition? connection = EditorConnections.GetExitPosition(entity.Extras);

            if (connection != null)
            {     
                                
                List<LevelData.Entity> connectedEntities = new List<LevelData.Entity>();
                levelData.GetEntitiesAt(connection.Value.x, connection.Value.y, ref connectedEntities);

                // Only the first entity at the exit cell is changed, and only when it has tunnel
                // or teleporter extras.
                if (connectedEntities.Count > 0)
                {
                    if (removeNested)
                        RemoveExitPosFromConnectedEntity(levelData, connectedEntities[0], false);

                    if (connectedEntities[0].Extras is LevelData.TunnelExtras)
                    {
                        var extras = (LevelData.TunnelExtras)connectedEntities[0].Extras;
                        extras.ExitPosition = null;
                    }
                    else if (connectedEntities[0].Extras is LevelData.TeleporterExtras)
                    {
                        var extras = (LevelData.TeleporterExtras)connectedEntities[0].Extras;
                        extras.ExitPosition = null;
                    }
                }
            }
        }

        void OnDisable()
        {
            flickGesture.Flicked -= this.HandleFlicked;
            tapGesture.Tapped -= this.HandleTapped;          
        }

        /// <summary>
        /// Simulation runs only in play mode, with a fixed step; direct input processing is skipped
        /// during playback.
        /// </summary>
        void Update()
        {
            if (_inPlayMode)
            {
                gamePlayTime += Time.deltaTime;

                if (movementController != null && !_playbackMode)
                {
                    movementController.Update();
                }

                levelManager.Update(Time.deltaTime, useFixedStep: true);
            }
        }

        /// <summary>
        /// Runs after Update each frame, so the commands are processed against the play time
        /// advanced in this frame; it also runs outside play mode while a queue exists.
        /// </summary>
        void LateUpdate()
        {
            if (movementQueue != null)
            {
                movementQueue.Process(gamePlayTime);
            }
        }
        #endregion


        #region Instantiator event handlers

        /// <summary>
        /// Rebuilds the map-level objects for a new map: old graphics, the map mesh object, the
        /// camera target and the GridTool that taps and the instantiator use.
        /// </summary>
        void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
        {
            // ---- Clear map gfx objects ----
            character = null;
            // Clear map objects
            for (int i = 0; i < LevelRootObject.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same and
                // indexing through the children reaches every one.
                Destroy(LevelRootObject.GetChild(i).gameObject);
            }

            // Clear background
            if (instantiatedMapGameObject != null)
            {
                // The old map object is destroyed at once, before CreateMapObject assigns a new
                // one to the same field.
                DestroyImmediate(instantiatedMapGameObject);
                instantiatedMapGameObject = null;
            }

            // ---- Create inivisble mesh for viewport clipping, and initial touch detection for the map ----
            LevelManager.CreateMapObject(mapSizeX, mapSizeY, out instantiatedMapGameObject);

            // ---- Next frame, do costly map mesh optimization that would otherwise 2x the level loading time ----
            RunNextFrame(() => {
                    LevelManager.OptimizeMapObject(instantiatedMapGameObject);
                }
            );

            // CameraMapAlignment

            CameraMapAlign.MapSpriteTransform = instantiatedMapGameObject.transform;

            // ---- Reset gridTool: create a new one for the new level mesh ----

			GridTool = new global::GridTool(instantiatedMapGameObject);
            // The proxy and the instantiator both get the new GridTool, so the UI and entity
            // placement use the same grid as taps.
            gridToolProxy.GridTool = GridTool;

            levelInstantiator.GridTool = GridTool;

            levelInstantiator.SoundPlayer = new EntitySoundPlayer();
        }


        /// <summary>
        /// Only a character is tracked; its win, death and minigame events drive play-mode exit and
        /// validation.
        /// </summary>
        void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObject)
        {
            if (entity is EntityTypes.Character)
            {
                character = entity as EntityTypes.Character;                
                                                
                character.OnWin += character_OnWin;
                character.OnDie += character_OnDie;
                character.OnCollectedMinigame += character_OnCollectedMinigame;                
            }
        }

        void character_OnWin()
        {
            // Marks the recorded run as a working solution, which verifyBeforeSubmit checks.
            solution.Validate();

            // Only when a submit was turned back for verification: the win reopens the menu and
            // the submit UI right away.
            if (displayReadyToSubmitNotification)
            {
                                                
                GarvetraBehaviourSingleton<NotificationManager>.Instance.HideAllNotifications();
                GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification(Translator.T("EDITOR_NOTIFICATION_LEVELUPLOAD_READY"));    
            
                editorUI.ShowMenuDialog(visible: true, settingInitialState: false);
                editorUI.ShowSubmitUI(levelController.levelStorage.GetSaveLevelNameSuggestion());


                displayReadyToSubmitNotification = false;
            }

            // Anyway play mode needs to be exited
            if (exitPlayModeCoroutine != null)
            {
                StopCoroutine(exitPlayModeCoroutine);
            }

            // Play mode ends one second after the win; a previously scheduled exit is stopped
            // first.
            exitPlayModeCoroutine = this.RunAfter(
               dt: 1f,
               action: () =>
               {
                   setPlayMode(value: false);
               }
             );
        }

        void character_OnDie(AttackType attackType)
        {
            // A death discards the recorded commands and, unlike a win, does not validate the
            // solution.
            recordedCommands.Clear();

            if (exitPlayModeCoroutine != null)
            {
                StopCoroutine(exitPlayModeCoroutine);
            }

            exitPlayModeCoroutine = this.RunAfter(
               dt: 1f,
               action: () =>
               {
                    setPlayMode(value: false);
               }
             );
        }

        void character_OnCollectedMinigame (Entity obj)
        {
            Debug.Log("Time to start a minigame!");
        }
        #endregion


        /// <summary>
        /// Switches between play and edit mode. Any scheduled exit is stopped first, so a manual
        /// toggle during the one-second delay is not undone by it.
        /// </summary>
        void setPlayMode(bool value)
        {

            if (exitPlayModeCoroutine != null)
            {
                StopCoroutine(exitPlayModeCoroutine);
            }
           
            _inPlayMode = value;
            gamePlayTime = 0.0f;
            editorUI.SetPlayModeTint(value);

            if (_inPlayMode)
            {
                selectedEntity = null;
                editorUI.HideConnections();

                if (character != null)
                {
                    // Each entry into play mode builds a new movement queue at time 0 and a new
                    // solution, so only the current run is recorded.
                    movementQueue = new CharacterMovementQueue(0f, new CharacterMovementAdapter(character));
                    solution = new EditorSolution();

                    // Rolls from touch input are queued with the current play time and later
                    // processed in LateUpdate.
                    movementController.OnRoll = (MapDirection dir) =>
                    {
                        movementQueue.QueueRollCommand(dir, gamePlayTime);
                    };
                    movementQueue.OnCommandExecute = () =>
                    {
                    };
                                        
                    movementQueue.OnCommandQueued = (CharacterMovementQueue.Command cmd) =>
                    {
                        if (!_playbackMode)
                        {                            
                            // Each queued command is deep-copied into the solution unless the run
                            // is a playback.
                            solution.RecordCommand((CharacterMovementQueue.Command)cmd.DeepCopy());        
                        }
                    };
                    
                    if (_playbackMode)
                    {
                        movementQueue.Playback(recordedCommands);
                    }
                }
            }
            else 
            {
                // Exit play mode: Reinitialize and reload level to recording commands in queue from beginning
                            
                levelController.ReloadMap(false);            
                                
            }
        }
  
        #region Replay system
        public void ClearCommandsList()
        {
            recordedCommands.Clear();
        }
            
        #endregion
        
       
        LevelData.Level cloneLevelData(LevelData.Level levelData)
        {
            return (LevelData.Level)levelData.DeepCopy();
        }
        

        void togglePlayMode()
        {
            if (_inPlayMode)
            {
                setPlayMode(false);
            }
            else
            {
                setPlayMode(true);
            }
        }

        /// <summary>
        /// One list serves both queries; it is cleared in between so the star count starts from an
        /// empty list.
        /// </summary>
        void updateDiamondsStars(LevelData.Level levelData)
        {
           List<LevelData.Entity> entities = new List<LevelData.Entity>(5);
           levelData.GetEntitiesByType(LevelData.EntityType.DIAMOND, ref entities);
           editorUI.SetEditorDiamondCount(entities.Count);
           entities.Clear();
           levelData.GetEntitiesByType(LevelData.EntityType.STAR, ref entities);
           editorUI.SetEditorStarsCount(entities.Count);

            // Update UI counters
        }

        /// <summary>
        /// Resets tools, mode and play mode, closes the menu, and highlights the resize button for
        /// the loaded map.
        /// </summary>
        void loadDefaultEditorState()
        {
            blockType = LevelData.EntityType.BLOCK;
            removeToolType = RemoveToolType.REMOVE;
            editorState = EditorState.PLACE;
            setPlayMode(false);

            editorUI.ShowMenuDialog(visible: false, settingInitialState: true);

            LevelData.Level levelData = levelController.GetCurrentLevelData();
            int sizeX = levelData.MapSizeX;
            // Only the width is checked. Example: a 10-wide map highlights 10x15; a width other
            // than 6, 8, 10 or 12 shows the unknown-size state.
            if (sizeX == 6) editorUI.SetMapResizeButton6x9();
            else if (sizeX == 8) editorUI.SetMapResizeButton8x12();
            else if (sizeX == 10) editorUI.SetMapResizeButton10x15();
            else if (sizeX == 12) editorUI.SetMapResizeButton12x18();
            else editorUI.SetMapResizeButonUnknownSize();
        }
                      

        /// <summary>
        /// Checks that all tunnels have exits defined and shows a notification in case some do not have it and game cannot be exported.
        /// Additionally, checks if the solution was verified.
        /// </summary>
        /// <returns><c>true</c> if submit prerequisities are met, else.</returns>
        bool verifyBeforeSubmit()
        {            
            List<LevelData.Entity> levelEntities = levelController.GetCurrentLevelData().Entities;
            bool unlinkedEntityFound = false;

            // Every tunnel or teleporter without an exit counts as unlinked; one is enough to
            // block the upload.
            for (int i = 0; i < levelEntities.Count; i++)
            {
                LevelData.Entity entity = levelEntities[i];

                if (entity.Extras is LevelData.TunnelExtras)
                {
                    LevelData.TunnelExtras extras = (LevelData.TunnelExtras)entity.Extras;

                    MapPosition? exit = extras.ExitPosition;

                    if (exit == null)
                    {
                        unlinkedEntityFound = true;
                    }
                }
                else if (entity.Extras is LevelData.TeleporterExtras)
                {
                    LevelData.TeleporterExtras extras = (LevelData.TeleporterExtras)entity.Extras;

                    MapPosition? exit = extras.ExitPosition;

                    if (exit == null)
                    {
                        unlinkedEntityFound = true;
                    }
                }
            }

            // Display notification if there is at least one tunnel without a connected exit
            if (unlinkedEntityFound)
            {
                GarvetraBehaviourSingleton<NotificationManager>.Instance.HideAllNotifications();
                GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification(Translator.T("EDITOR_NOTIFICATION_UNLINKED_ENTITIES"));

                return false;
            }

            // Verify solution again
            if (!solution.Validated)
            {
                GarvetraBehaviourSingleton<NotificationManager>.Instance.HideAllNotifications();
                GarvetraBehaviourSingleton<NotificationManager>.Instance.DisplayNotification(Translator.T("EDITOR_NOTIFICATION_SOLUTION_NOT_VERIFIED"));
                editorUI.ShowMenuDialog(visible: false, settingInitialState: false);
                setPlayMode(true);
                displayReadyToSubmitNotification = true;
                return false;
            }

            
            // Reached only when every tunnel and teleporter has an exit and the solution is
            // validated.
            return true;
        }
    }
}
