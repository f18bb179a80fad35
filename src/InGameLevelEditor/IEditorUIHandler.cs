/*
 * The editor view's button presses, handed to the controller (EditorController).
 */
namespace InGameLevelEditor
{
	/// <summary>
	/// Declares the view's button and menu presses the editor controller handles. ToolPressed
	/// carries the chosen editor state, an optional block type and a texture. Other members cover
	/// the edit modes, the tools and the menu actions. Save, load and upload each come as a
	/// parameterless overload and as an overload taking a level name.
	/// </summary>
	public interface IEditorUIHandler
	{
		void ToolPressed(EditorController.EditorState editorState, LevelData.EntityType? blockType, UnityEngine.Texture2D tex);
		void PlayButtonPressed();
		void Undo();
		void SelectModePressed();
		void RemoveModePressed();
		void PlaceModePressed();
		void LinkToolPressed();
		void RotateToolPressed();
		void SpecialToolPressed();
		void RemoveTypeToolPressed();
		void RemoveAllToolPressed();
		void OpenMenuButtonPressed();
		void MenuQuitPressed();
		void MenuResizeMap6x9Pressed();
		void MenuResizeMap8x12Pressed();
		void MenuResizeMap10x15Pressed();
		void MenuResizeMap12x18Pressed();
		void MenuSaveLevelButtonPressed();
		void MenuSaveLevelButtonPressed(string levelName);
		void MenuLoadLevelButtonPressed();
		void MenuLoadLevelButtonPressed(string levelName);
		void MenuUploadLevelPressed();
		/// <summary>
		/// The named upload adds callbacks for completion and for error.
		/// </summary>
		void MenuUploadLevelPressed(string levelName, System.Action OnComplete, System.Action OnError);
		void MenuMainMenuPressed();
		void MenuFacebookLoginDialogLoginPressed();
	}
}
