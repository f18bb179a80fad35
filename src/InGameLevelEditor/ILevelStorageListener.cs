/*
 * The saved levels' names and the name suggested for the next save (the editor's level storage).
 */
using System.Collections.Generic;

namespace InGameLevelEditor
{
	public interface ILevelStorageListener
	{
		List<string> GetLevelsNames();
		string GetSaveLevelNameSuggestion();
	}
}
