/*
 * Loads a level into the editor (a level read from a file goes through it).
 */
namespace InGameLevelEditor
{
	public interface IEditorLevelLoader
	{
		void LoadLevel(LevelData.Level levelToLoad);
	}
}
