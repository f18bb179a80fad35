/*
 * The level editor scene ("Editor", opened from the main menu and the community screen): the main
 * camera fitted to the map, the EditorController with its tap and flick gestures and sound manager,
 * the level root, the "Connections" object the link lines go under, the GameHttpServer serving
 * the saved maps on the LAN, and the EditorUI canvas (helper texts, play/stop, undo, mode dial,
 * the place/select/remove panels, counters, and the menu dialog with its size markers and the
 * save, load, exit and upload dialogs), its buttons calling the UI_* handlers. The prefabs it
 * instantiates (tool button, map button, connection line) are built here too; art is blank.
 * Tool and map buttons are named after their icon or label ("Tool Block_Icon", "Map mylevel").
 */
using System.Reflection;
using Garvetra.Unity.Audio;
using InGameLevelEditor;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using static Host.Setup.UiKit;

namespace Host.Setup
{
	public static class EditorScene
	{
		public static void Register()
		{
			EngineStandIn.RegisterScene("Editor", Build);
		}

		static void Build()
		{
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			cameraObject.AddComponent<AudioListener>();
			CameraAlignWithMap align = cameraObject.AddComponent<CameraAlignWithMap>();

			new GameObject("Connections");
			new GameObject("GameHttpServer").AddComponent<GameHttpServer>();
			GameObject highlight = new GameObject("SelectionHighlight");
			highlight.SetActive(false);

			GameObject canvas = Ui(null, "EditorCanvas");
			canvas.AddComponent<Canvas>();
			EditorUI ui = canvas.AddComponent<EditorUI>();
			ui.SelectedObjectHighlightTrans = highlight.transform;
			ui.playmodeTint = Ui(canvas, "PlayModeTint");
			ui.editorTextHelper = Label(canvas, "HelperText");
			ui.editorTextHelper_PLAY = Label(canvas, "HelperTextPlay");
			ui.buttonPlay = ButtonTo(canvas, "PlayButton", ui, "UI_PlayButtonPressed");
			ui.buttonStop = ButtonTo(canvas, "StopButton", ui, "UI_PlayButtonPressed");
			ButtonTo(canvas, "UndoButton", ui, "UI_Undo");
			ButtonTo(canvas, "MenuButton", ui, "UI_MenuButtonPressed");
			ui.StarsCounterText = Label(canvas, "Stars");
			ui.DiamondsCounterText = Label(canvas, "Diamonds");
			ui.SelectedToolImage = Ui(canvas, "SelectedTool").AddComponent<RawImage>();
			ui.UIFont = Resources.Load<Font>("Fonts/UI");

			GameObject dial = Ui(canvas, "ModeDial");
			ui.SelectorPivotTrans = Ui(dial, "SelectorPivot").transform;
			ui.ModeLabelText = Label(dial, "ModeLabel");
			ButtonTo(dial, "PlaceModeButton", ui, "UI_MODE_PlacePressed");
			ButtonTo(dial, "SelectModeButton", ui, "UI_MODE_SelectPressed");
			ButtonTo(dial, "RemoveModeButton", ui, "UI_MODE_RemovePressed");

			ui.PlaceModeGO = Ui(canvas, "PlaceMode");
			ui.toolsPanelTransform = Ui(ui.PlaceModeGO, "Tools");
			ui.SelectModeGO = Ui(canvas, "SelectMode");
			ui.RotateButton = ButtonTo(ui.SelectModeGO, "RotateButton", ui, "UI_SELECTION_RotatePressed");
			ui.LinkButton = ButtonTo(ui.SelectModeGO, "LinkButton", ui, "UI_SELECTION_LinkPressed");
			ui.SpecialButton = ButtonTo(ui.SelectModeGO, "SpecialButton", ui, "UI_SELECTION_SpecialPressed");
			ui.SpecialButtonText = Label(ui.SpecialButton.gameObject, "Text");
			ui.RemoveModeGO = Ui(canvas, "RemoveMode");
			ButtonTo(ui.RemoveModeGO, "RemoveTypeButton", ui, "UI_REMOVE_RemoveTypePressed");
			ButtonTo(ui.RemoveModeGO, "RemoveAllButton", ui, "UI_REMOVE_RemoveAllPressed");

			BuildMenu(canvas, ui);

			ui.buttonToolPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject button = Ui(null, "ToolButton");
				button.AddComponent<Button>();
				Ui(button, "Icon").AddComponent<Image>();
				button.AddComponent<NamedAfterContent>();
				return button;
			});
			ui.buttonPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject button = Ui(null, "MapButton");
				button.AddComponent<Button>();
				Label(button, "Text");
				button.AddComponent<NamedAfterContent>();
				return button;
			});
			ui.editorConnectionPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject line = new GameObject("Connection");
				line.AddComponent<LineRenderer>();
				return line;
			});

			GameObject controllerObject = new GameObject("EditorController");
			controllerObject.AddComponent<FlickGesture>();
			controllerObject.AddComponent<TapGesture>();
			GameObject sounds = new GameObject("GameSoundManager");
			sounds.transform.SetParent(controllerObject.transform, false);
			sounds.AddComponent<GameSoundManager>().SoundData = SoundData();
			EditorController controller = controllerObject.AddComponent<EditorController>();
			SetField(controller, "editorUI", ui);
			controller.CameraMapAlign = align;
			controller.LevelRootObject = new GameObject("LevelRoot").transform;
			controller.MusicDJ = new MusicManagerDJ();
			SetField(controller.MusicDJ, "Musics", new[] { Resources.Load<AudioClip>("Music/Editor") });
		}

		/// <summary>The menu dialog: map sizes (each with its active marker), save, load, upload, exit and their dialogs.</summary>
		static void BuildMenu(GameObject canvas, EditorUI ui)
		{
			GameObject menu = Ui(canvas, "Menu");
			menu.AddComponent<CanvasGroup>();
			SetField(ui, "EditorMenuDialog", menu.AddComponent<EditorMenuDialog>());
			foreach (string size in new[] { "6x9", "8x12", "10x15", "12x18" })
			{
				Button button = ButtonTo(menu, "Size" + size, ui, "UI_MENUDIALOG_resize" + size);
				SetField(ui, "active" + size, Ui(button.gameObject, "Active"));
			}
			ButtonTo(menu, "SaveButton", ui, "UI_MENUDIALOG_saveButton");
			ButtonTo(menu, "LoadButton", ui, "UI_MENUDIALOG_loadButton");
			ButtonTo(menu, "UploadButton", ui, "UI_MENUDIALOG_UploadLevelPressed");
			ButtonTo(menu, "MainMenuButton", ui, "UI_MENUDIALOG_MainMenu");
			ButtonTo(menu, "CloseButton", ui, "UI_MENUDIALOG_quit");

			ui.saveDialogGo = Ui(menu, "SaveDialog");
			ui.levelSaveInputField = Ui(ui.saveDialogGo, "Name").AddComponent<InputField>();
			ButtonTo(ui.saveDialogGo, "Save", ui, "UI_SAVEDIALOG_saveButton");
			ButtonTo(ui.saveDialogGo, "Close", ui, "UI_SAVEDIALOG_quit");

			ui.loadDialogGo = Ui(menu, "LoadDialog");
			ui.mapsPanelTransform = Ui(ui.loadDialogGo, "Maps");
			ButtonTo(ui.loadDialogGo, "Close", ui, "UI_LOADDIALOG_quit");

			ui.exitDialogGo = Ui(menu, "ExitDialog");
			ButtonTo(ui.exitDialogGo, "Yes", ui, "UI_EXITDIALOG_Yes");
			ButtonTo(ui.exitDialogGo, "No", ui, "UI_EXITDIALOG_No");

			ui.afterSubmit = Ui(menu, "SubmitDialog");
			ui.uploadDialogGo = Ui(ui.afterSubmit, "UploadDialog");
			ui.uploadLevelInputField = Ui(ui.uploadDialogGo, "Name").AddComponent<InputField>();
			SetField(ui, "LevelSubmitButton", ButtonTo(ui.uploadDialogGo, "Upload", ui, "UI_UPLOADDIALOG_UploadPressed"));
			GameObject loading = Ui(ui.uploadDialogGo, "Loading");
			loading.SetActive(false);
			SetField(ui, "LoadingIndicator", loading);
			ButtonTo(ui.uploadDialogGo, "Close", ui, "UI_UPLOADDIALOG_quit");
			ui.FacebookDialogGo = Ui(ui.afterSubmit, "FacebookDialog");
			ButtonTo(ui.FacebookDialogGo, "Login", ui, "UI_MENUDIALOG_loginFacebookPressed");
			ButtonTo(ui.FacebookDialogGo, "Close", ui, "UI_MENUDIALOG_facebookDialog_quit");

			foreach (GameObject dialog in new[] { ui.saveDialogGo, ui.loadDialogGo, ui.exitDialogGo, ui.afterSubmit })
				dialog.SetActive(false);
		}

		static GameSoundManagerData SoundData()
		{
			GameSoundManagerData data = ScriptableObject.CreateInstance<GameSoundManagerData>();
			data.RollStart = new AudioUnit();
			data.RollEnd = new AudioUnit();
			data.WinEat = new AudioUnit();
			data.Die = new AudioUnit();
			data.Fire = new GameSoundManagerData.GameAudio();
			return data;
		}

		/// <summary>
		/// Names an instantiated tool or map button after its label or its icon's texture, so the
		/// host's commands can click it by name.
		/// </summary>
		class NamedAfterContent : MonoBehaviour
		{
			void Start()
			{
				Text label = GetComponentInChildren<Text>();
				Image icon = GetComponentInChildren<Image>();
				if (label != null)
					name = "Map " + label.text;
				else if (icon != null && icon.sprite != null && icon.sprite.texture != null)
					name = "Tool " + icon.sprite.texture.name.Replace("_Icon", "");
			}
		}

	}
}
