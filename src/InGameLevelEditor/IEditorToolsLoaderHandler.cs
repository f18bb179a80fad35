/*
 * Where the tools loader puts the palette's tool buttons and the tool hint (the editor view).
 */
namespace InGameLevelEditor
{
	public interface IEditorToolsLoaderHandler
	{
		EditorUI.ToolProxy AddTool(UnityEngine.Sprite sprite, EditorUI.ToolHandler toolPressedDelegate);
		void SetEditorHelperText(string text);
	}
}
