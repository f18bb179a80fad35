/*
 * The level the editor is working on, as data or as JSON.
 */
namespace InGameLevelEditor
{
	public interface IEditorCurrentLevelDataHandler
	{
		string GetCurrentLevelDataJSON();
		LevelData.Level GetCurrentLevelData();
	}
}
