/*
 * Runs the level editor's on-screen UI. Button callbacks are forwarded to the IEditorUIHandler
 * given to Init. The handler drives the display back through public setters and the two handler
 * interfaces, which build tool buttons and draw connection lines. Init must run before any UI_
 * callback, ShowConnections or ShowSelectionHighlight, because uiHandler, gridTool and the
 * connections parent stay null until then. Dialog panels are shown and hidden only through
 * SetActive. Instantiated list buttons and connection lines are tracked in lists so they can be
 * destroyed before each rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Garvetra.Unity;
using Garvetra.Unity.Localization;

namespace InGameLevelEditor
{
	public class EditorUI : MonoBehaviour, IEditorConnectionsDisplayHandler, IEditorToolsLoaderHandler
	{
		#region Public fields

		public GameObject playmodeTint;

		/// <summary>
		/// editorTextHelper receives SetEditorHelperText; SetPlayModeTint swaps it for
		/// editorTextHelper_PLAY while play mode is shown.
		/// </summary>
		public Text editorTextHelper;
		public Text editorTextHelper_PLAY;

		public Button buttonPlay;
		public Button buttonStop;

		/// <summary>
		/// buttonPrefab makes entries in the load list; buttonToolPrefab makes tool buttons and
		/// needs a Button on its root and an Image on itself or a child.
		/// </summary>
		public GameObject buttonPrefab;
		public GameObject buttonToolPrefab;

		public GameObject mapsPanelTransform;
		public GameObject toolsPanelTransform;

		public GameObject loadDialogGo;
		public GameObject saveDialogGo;
		public GameObject exitDialogGo;
		/// <summary>
		/// afterSubmit is the upload panel that ShowSubmitUI opens and UI_UPLOADDIALOG_quit closes.
		/// </summary>
		public GameObject afterSubmit;
		public GameObject uploadDialogGo;
		public GameObject FacebookDialogGo;

		public InputField levelSaveInputField;
		public InputField uploadLevelInputField;

		public Font UIFont;

		/// <summary>
		/// SetEditorUIMode rotates this pivot to a different Z angle for each editor mode.
		/// </summary>
		public Transform SelectorPivotTrans;

		public Text ModeLabelText;
		public Text StarsCounterText;
		public Text DiamondsCounterText;

		/// <summary>
		/// Must carry a LineRenderer; ShowConnections creates one instance per connection.
		/// </summary>
		public GameObject editorConnectionPrefab;

		public GameObject SelectModeGO;
		public GameObject PlaceModeGO;
		public GameObject RemoveModeGO;

		public RawImage SelectedToolImage;

		public Button RotateButton;
		public Button LinkButton;
		public Button SpecialButton;
		public Text SpecialButtonText;

		public Transform SelectedObjectHighlightTrans;

		/// <summary>
		/// Shown while an upload is in progress and hidden again by either upload callback.
		/// </summary>
		[SerializeField]
		private GameObject LoadingIndicator;

		/// <summary>
		/// Disabled while an upload is running so it can't be submitted twice. It is re-enabled on
		/// error, or when ShowSubmitUI opens the panel again.
		/// </summary>
		[SerializeField]
		private Button LevelSubmitButton;

		[SerializeField]
		private EditorMenuDialog EditorMenuDialog;
		#endregion
		#region Private fields

		/// <summary>
		/// Parent for connection lines, looked up by name in Init; ShowConnections needs it to
		/// exist.
		/// </summary>
		private GameObject _connectionsRoot;

		/// <summary>
		/// Owns the line objects ShowConnections creates; HideConnections destroys them and empties
		/// the list.
		/// </summary>
		private List<GameObject> _connectionObjects = new List<GameObject>();

		/// <summary>
		/// Entries of the load list; DestroyButtonInstances removes them before a rebuild and after
		/// a level is picked.
		/// </summary>
		private List<GameObject> _buttons = new List<GameObject> ();

		IEditorUIHandler uiHandler;

		IGridTool gridTool;
		ILevelStorageListener levelStorage;

		/// <summary>
		/// Kept so the next mode switch can kill a rotation still running before it starts a new
		/// one on the same transform.
		/// </summary>
		Tweener selectorTweener;

		#endregion

		#region Public methods

		public delegate void ToolHandler();



		/// <summary>
		/// Returned by AddTool so the caller can chain SetTitle onto the new tool button.
		/// </summary>
		public class ToolProxy
		{
			Font _font;
			Button _button;

			public ToolProxy(Font font, Button button)
			{
				_font = font;
				_button = button;
			}


			public ToolProxy SetTitle(string title)
			{
				// When the button already has children, the first child is taken to hold the Text
				// and only its string is replaced. Otherwise a new label is built once: 45 by 45,
				// centred, grey, size 14, in the proxy's font.
				if(_button.transform.childCount>0)
					_button.transform.GetChild (0).GetComponent<Text> ().text = title;
				else
				{
					GameObject labelGO = new GameObject ();
					labelGO.transform.SetParent (_button.transform);

					Text labelTxt = labelGO.AddComponent<Text> ();

					// SetParent keeps the world transform, so scale and local position are reset
					// to put the label at the button's centre at unit size.
					labelGO.transform.localScale = Vector3.one;
					labelGO.transform.localPosition = Vector3.zero;

					labelGO.GetComponent<RectTransform> ().sizeDelta = new Vector2 (45, 45);

					labelTxt.text = title;
					labelTxt.font = _font;
					labelTxt.fontSize = 14;
					labelTxt.color = new Color (0.3f, 0.3f, 0.3f);


					labelTxt.alignment = TextAnchor.MiddleCenter;
				}

				// Returning the proxy lets further calls be chained.
				return this;
			}

			 
		}

		private bool uploadOrFacebookisOpen;


		[SerializeField] private GameObject active6x9;
		[SerializeField] private GameObject active8x12;
		[SerializeField] private GameObject active10x15;
		[SerializeField] private GameObject active12x18;

		ToolProxy IEditorToolsLoaderHandler.AddTool(Sprite sprite, ToolHandler toolPressedDelegate)
		{
			GameObject bGo = Instantiate (buttonToolPrefab);
			// Passing false keeps the prefab's local layout inside the tools panel.
			bGo.transform.SetParent(toolsPanelTransform.transform, false);


			// GetComponentInChildren checks the root first, so an Image on the root itself wins
			// over one on a child.
			Image spriteImg = bGo.GetComponentInChildren<Image> ();
			spriteImg.sprite = sprite;


			Button b = bGo.GetComponent<Button> ();
			b.onClick.AddListener(() => {
				
				// The delegate is only called on click, so a null delegate throws then, not here.
				toolPressedDelegate();
			});


			return new ToolProxy (UIFont, b);
		}

		void IEditorToolsLoaderHandler.SetEditorHelperText(string text)
		{
			SetEditorHelperText(text);
		}

		void IEditorConnectionsDisplayHandler.ShowConnections(List<EditorConnections.Connection> connections, List<LevelData.Entity> brokenConnectionEntities)
		{
			ShowConnections(connections, brokenConnectionEntities);
		}

		void IEditorConnectionsDisplayHandler.HideConnections()
		{
			HideConnections();
		}

		public void Init(IEditorUIHandler uiHandler, IGridTool gridTool, ILevelStorageListener levelStorage)
		{
			this.uiHandler = uiHandler;
			this.gridTool = gridTool;
			this.levelStorage = levelStorage;

			// GameObject.Find only returns active objects, so the Connections object must be
			// active when Init runs.
			_connectionsRoot = GameObject.Find ("Connections");
		}

		Button instantiateMapsPanelButton()
		{
			GameObject go = Instantiate(buttonPrefab);
			// Recorded so DestroyButtonInstances can remove the button later.
			_buttons.Add (go);
			go.transform.SetParent(mapsPanelTransform.transform);

			// After SetParent keeps the world position, z is set to 0 and scale to 1 so the entry
			// lies in the panel plane at normal size.
			go.transform.localPosition = new Vector3 (go.transform.localPosition.x, go.transform.localPosition.y, 0);
			go.transform.localScale = new Vector3 (1f, 1f, 1f);


			return go.GetComponent<Button>();
		}

		void levelLoadButtonPressed(string levelName)
		{
			// The list is cleared before the dialog closes and the chosen name is passed on.
			DestroyButtonInstances ();

			loadDialogGo.SetActive (false);
			uiHandler.MenuLoadLevelButtonPressed (levelName);
		}

		void DestroyButtonInstances()
		{
			foreach(var go in _buttons)
			{
				Destroy (go);
			}

			_buttons.Clear ();
		}

		public void ShowSaveUI(string suggestedName)
		{
			saveDialogGo.SetActive (true);

			levelSaveInputField.text = suggestedName;
		}


		public void ShowLoadUI(List<string> mapNamesList)
		{
			loadDialogGo.SetActive (true);

			// Clears old entries so reopening the dialog doesn't duplicate them.
			DestroyButtonInstances ();
	        

			for (int i = 0; i < mapNamesList.Count; i++) 
			{
				// Copied into a variable inside the loop so each click lambda captures its own
				// name and not the shared loop state.
				string levelName = mapNamesList [i];

				Button b = instantiateMapsPanelButton ();
				b.onClick.AddListener (()=>
					{
						this.levelLoadButtonPressed(levelName);
					});

				b.transform.GetComponentInChildren<Text> ().text = levelName;
			}
		}

		public void ShowSubmitUI(string suggestedName)
		{
			afterSubmit.SetActive (true);
			LevelSubmitButton.interactable = true;
			uploadLevelInputField.text = suggestedName;
		}

		public void SetEditorHelperText(string text)
		{
			editorTextHelper.text = text;
		}

		public void HideConnections()
		{
			// Destroy only takes effect at the end of the frame, but the list is emptied at once,
			// so later calls never touch these objects again.
			for (int i = _connectionObjects.Count-1; i>=0; i--) 
			{
				Destroy (_connectionObjects[i]);
			}

			_connectionObjects.Clear ();
		}

		public void ShowConnections(List<EditorConnections.Connection> connections, List<LevelData.Entity> brokenConnectionEntities)
		{
			// Old lines are removed first, so repeated calls redraw and don't stack.
			HideConnections ();

			for (int i = 0; i < connections.Count; i++) 
			{
				GameObject connectionGo = Instantiate (editorConnectionPrefab, Vector3.zero, Quaternion.identity);
				connectionGo.transform.SetParent(_connectionsRoot.transform);

				LineRenderer line = connectionGo.GetComponent<LineRenderer> (); 

				// Each connection becomes one two-point line from entity1's grid cell to entity2's
				// cell, using gridTool's world positions.
				Vector3 pos1 = gridTool.GetGridPos(connections[i].entity1.X, connections[i].entity1.Y);
				Vector3 pos2 = gridTool.GetGridPos(connections[i].entity2.X, connections[i].entity2.Y);

				// Whatever depth GetGridPos returns is overridden, so both ends share z = -9.
				pos1.z = -9f;
				pos2.z = -9f;

				line.SetPosition (0, pos1);
				line.SetPosition (1, pos2);

				_connectionObjects.Add (connectionGo);
			}
		}

		public void SetEditorUIMode(EditorController.EditorState state)
		{
			// Each case kills any running tween, then rotates the selector over 0.2 seconds with
			// an OutBack overshoot (Z 0 for place, -29 for select, -59 for remove). It shows only
			// that mode's panel and sets the localized label. Any other state leaves the UI
			// unchanged.
			switch (state) 
			{
			case EditorController.EditorState.PLACE:

				if (selectorTweener != null)
					selectorTweener.Kill ();
					
				selectorTweener = SelectorPivotTrans.DOLocalRotate (new Vector3 (0,0,0), 0.2f).SetEase (Ease.OutBack);

				PlaceModeGO.SetActive (true);
				SelectModeGO.SetActive(false);
				RemoveModeGO.SetActive (false);

				ModeLabelText.text = Translator.T ("EDITOR_MODE_PLACE");
				break;
			case EditorController.EditorState.SELECT:

				if (selectorTweener != null)
					selectorTweener.Kill ();

				selectorTweener = SelectorPivotTrans.DOLocalRotate (new Vector3 (0,0,-29), 0.2f).SetEase (Ease.OutBack);


				PlaceModeGO.SetActive (false);
				SelectModeGO.SetActive(true);
				RemoveModeGO.SetActive (false);

				ModeLabelText.text = Translator.T ("EDITOR_MODE_SELECT");
				break;
			case EditorController.EditorState.REMOVE:

				if (selectorTweener != null)
					selectorTweener.Kill ();

				selectorTweener = SelectorPivotTrans.DOLocalRotate (new Vector3 (0,0,-59), 0.2f).SetEase (Ease.OutBack);

				PlaceModeGO.SetActive (false);
				SelectModeGO.SetActive(false);
				RemoveModeGO.SetActive (true);

				ModeLabelText.text = Translator.T ("EDITOR_MODE_REMOVE");
				break;
			}
		}

		public void SetPlayModeTint(bool tintActive)
		{
			playmodeTint.SetActive(tintActive);

			// Play mode swaps the helper text and shows Stop in place of Play; turning it off
			// restores the reverse.
			if (tintActive) 
			{
				editorTextHelper.gameObject.SetActive (false);
				editorTextHelper_PLAY.gameObject.SetActive (true);
				buttonPlay.gameObject.SetActive (false);
				buttonStop.gameObject.SetActive (true);
			} 
			else 
			{
				editorTextHelper.gameObject.SetActive (true);
				editorTextHelper_PLAY.gameObject.SetActive (false);
				buttonPlay.gameObject.SetActive (true);
				buttonStop.gameObject.SetActive (false);
			}
		}

		public void SetSelectedToolImage(Texture2D texture)
		{
			SelectedToolImage.texture = texture;
		}

		public void SetEditorStarsCount(int stars)
		{
			// The total is fixed at 3, so 2 stars shows as "2/3".
			StarsCounterText.text = stars.ToString () + "/" + 3.ToString ();
		}

		public void SetEditorDiamondCount(int diamonds)
		{
			DiamondsCounterText.text = diamonds.ToString();
		}

		public void ShowSelectionHighlight(int x, int y)
		{
			SelectedObjectHighlightTrans.gameObject.SetActive (true);

			// x and y are grid coordinates; gridTool turns them into a world position for the
			// highlight.
			Vector3 position = gridTool.GetGridPos (x, y);

			SelectedObjectHighlightTrans.position = position;
		}

		public void HideSelectionHighlight()
		{
			SelectedObjectHighlightTrans.gameObject.SetActive (false);
		}

		public void SetRotateButton(bool interactable)
		{
			RotateButton.interactable = interactable;
		}

		public void SetLinkButton(bool interactable)
		{
			LinkButton.interactable = interactable;
		}

		public void SetSpecialButton(bool active, string text)
		{
			SpecialButton.gameObject.SetActive (active);
			// The text is updated even when the button is hidden.
			SpecialButtonText.text = text;
		}

		public void ShowMenuDialog(bool visible, bool settingInitialState = false)
		{
	        // For the initial state, fade sounds are muted for this one fade. They are turned back
	        // on afterwards in every case, so later calls play sounds.
	        if (settingInitialState)
	        {
	            EditorMenuDialog.PlayFadeSounds = false;
	        }

	        if (visible)
			{
				EditorMenuDialog.FadeIn ();
			}
			else
			{
				EditorMenuDialog.FadeOut ();
			}

	        EditorMenuDialog.PlayFadeSounds = true;
	    }

		public void SetFacebookLoginDialog(bool visible)
		{
			FacebookDialogGo.SetActive (visible);
		}

	    public void SetUploadDialog(bool visible)
	    {
	        uploadDialogGo.SetActive(visible);
	    }

		/// <summary>
		/// Each resize setter leaves exactly one size indicator active; the unknown-size variant
		/// turns all four off.
		/// </summary>
		public void SetMapResizeButton6x9()
	    {
			active6x9.SetActive(true);
			active8x12.SetActive(false);
			active10x15.SetActive(false);
			active12x18.SetActive(false);
		}

		public void SetMapResizeButton8x12()
		{
			active6x9.SetActive(false);
			active8x12.SetActive(true);
			active10x15.SetActive(false);
			active12x18.SetActive(false);
		}

		public void SetMapResizeButton10x15()
		{
			active6x9.SetActive(false);
			active8x12.SetActive(false);
			active10x15.SetActive(true);
			active12x18.SetActive(false);
		}

		public void SetMapResizeButton12x18()
		{
			active6x9.SetActive(false);
			active8x12.SetActive(false);
			active10x15.SetActive(false);
			active12x18.SetActive(true);
		}

		public void SetMapResizeButonUnknownSize()
		{
			active6x9.SetActive(false);
			active8x12.SetActive(false);
			active10x15.SetActive(false);
			active12x18.SetActive(false);
		}
	    
		#endregion

		#region UIcallbacks

		public void UI_MENUDIALOG_UploadLevelPressed()
		{

			// Calls the handler overload without arguments; the upload dialog's own button uses
			// the overload that takes a name and callbacks.
			uiHandler.MenuUploadLevelPressed ();

		}


	    public void UI_UPLOADDIALOG_UploadPressed()
	    {

	        string levelName = uploadLevelInputField.text;

	        if (levelName == string.Empty)
	        {
				// Any notification already shown under the same tag is hidden first, so repeated
				// empty submits show one message, not a stack of them.
				NotificationManager.Instance.HideNotificationTag("editorEmptyLevelName", true);
				NotificationManager.Instance.DisplayNotification (Translator.T ("EDITOR_NOTIFICATION_EMPTY_LEVEL_NAME"), "editorEmptyLevelName");
	            return;
	        }

	        // The loading state is set before the handler call, so a callback that fires at once
	        // still finds it set.
	        LoadingIndicator.SetActive(true);
	        LevelSubmitButton.interactable = false;

	        uiHandler.MenuUploadLevelPressed(levelName,()=>{
	            NotificationManager.Instance.DisplayNotification(Translator.T ("EDITOR_NOTIFICATION_LEVELUPLOAD_COMPLETE"));
				LoadingIndicator.SetActive(false);
	            // On success the upload panel closes; on error it stays open with submit enabled
	            // again so the user can retry.
	            UI_UPLOADDIALOG_quit ();
	        }, ()=>{
	            NotificationManager.Instance.DisplayNotification(Translator.T ("EDITOR_NOTIFICATION_LEVELUPLOAD_ERROR"));
	            LoadingIndicator.SetActive(false);
	            LevelSubmitButton.interactable = true;
	        });
	    }

		public void UI_PlayButtonPressed()
		{
			uiHandler.PlayButtonPressed ();
		}

		public void UI_Undo()
		{
			uiHandler.Undo ();
		}
		public void UI_MODE_SelectPressed()
		{
			uiHandler.SelectModePressed ();
		}
		public void UI_MODE_RemovePressed()
		{
			uiHandler.RemoveModePressed ();
		}
		public void UI_MODE_PlacePressed()
		{
			uiHandler.PlaceModePressed ();
		}

		public void UI_SELECTION_LinkPressed()
		{
			uiHandler.LinkToolPressed ();
		}
		public void UI_SELECTION_RotatePressed()
		{
			uiHandler.RotateToolPressed ();
		}
		public void UI_SELECTION_SpecialPressed()
		{
			uiHandler.SpecialToolPressed ();
		}

		public void UI_REMOVE_RemoveTypePressed()
		{
			uiHandler.RemoveTypeToolPressed ();
		}
		public void UI_REMOVE_RemoveAllPressed()
		{
			uiHandler.RemoveAllToolPressed ();
		}

		public void UI_MenuButtonPressed()
		{
			uiHandler.OpenMenuButtonPressed ();
		}

		public void UI_MENUDIALOG_quit()
		{
			uiHandler.MenuQuitPressed ();
		}

		public void UI_MENUDIALOG_resize6x9()
		{
			uiHandler.MenuResizeMap6x9Pressed ();
		}
		public void UI_MENUDIALOG_resize8x12()
		{
			uiHandler.MenuResizeMap8x12Pressed ();
		}
		public void UI_MENUDIALOG_resize10x15()
		{
			uiHandler.MenuResizeMap10x15Pressed ();
		}
		public void UI_MENUDIALOG_resize12x18()
		{
			uiHandler.MenuResizeMap12x18Pressed ();
		}


		/// <summary>
		/// Asks the handler without a name; the actual level is picked later through
		/// levelLoadButtonPressed.
		/// </summary>
		public void UI_MENUDIALOG_loadButton()
		{
			uiHandler.MenuLoadLevelButtonPressed ();
		}
		public void UI_MENUDIALOG_saveButton()
		{
			uiHandler.MenuSaveLevelButtonPressed ();
		}
		public void UI_MENUDIALOG_MainMenu()
		{
			// Opens only a confirmation; the handler is told to leave only when UI_EXITDIALOG_Yes
			// is pressed.
			exitDialogGo.SetActive (true);
		}

		public void UI_EXITDIALOG_Yes()
		{
			uiHandler.MenuMainMenuPressed ();
		}

		public void UI_EXITDIALOG_No()
		{
			exitDialogGo.SetActive (false);
		}

		public void UI_SAVEDIALOG_saveButton()
		{
			// The field text is passed as it stands, and the dialog closes right after the handler
			// call returns.
			uiHandler.MenuSaveLevelButtonPressed (levelSaveInputField.text);
			saveDialogGo.SetActive(false);
		}

	    public void UI_SAVEDIALOG_quit()
	    {
	        saveDialogGo.SetActive(false);
	    }

	    public void UI_LOADDIALOG_quit()
	    {
	        loadDialogGo.SetActive(false);
	    }

	    public void UI_UPLOADDIALOG_quit()
	    {
	        afterSubmit.SetActive(false);
	    }

		public void UI_MENUDIALOG_loginFacebookPressed()
		{
			uiHandler.MenuFacebookLoginDialogLoginPressed ();
		}

	    public void UI_MENUDIALOG_facebookDialog_quit()
	    {
	        afterSubmit.SetActive(false);
	    }

		#endregion
	}
}
