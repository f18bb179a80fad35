/*
 * Saves and loads editor levels as JSON files in a savedMaps folder under the application's
 * persistent data path, and creates that folder on construction. Saving reads the level through
 * IEditorCurrentLevelDataHandler and serializes it. Loading deserializes a file and hands the
 * level to IEditorLevelLoader. Both remember the last name used, which is offered back as a
 * save-name suggestion, and the folder listing supplies the names available for loading.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace InGameLevelEditor
{
    public class EditorLevelStorage : ILevelStorageListener
    {
        private string pathToMaps;

        private IEditorCurrentLevelDataHandler currentLevelDataHandler;
        private IEditorLevelLoader levelLoader;

        /// <summary>
        /// Empty until the first save or load; it is set before the file operation, so it changes
        /// even if that operation throws.
        /// </summary>
        private string suggestedLevelName = string.Empty;


        #region interface methods

        List<string> ILevelStorageListener.GetLevelsNames()
        {
            return GetLevelsNames();
        }

        string ILevelStorageListener.GetSaveLevelNameSuggestion()
        {
            return GetSaveLevelNameSuggestion();
        }

        #endregion



        public EditorLevelStorage(IEditorCurrentLevelDataHandler currentLevelDataHandler, IEditorLevelLoader levelLoader)
        {
            pathToMaps = GetMapsPath();
            this.currentLevelDataHandler = currentLevelDataHandler;
            this.levelLoader = levelLoader;
            Directory.CreateDirectory(pathToMaps);
        }

        public static string GetMapsPath()
        {
            return Path.Combine(Application.persistentDataPath, "savedMaps");
        }

        #region Methods
        public string GetSaveLevelNameSuggestion()
        {
            return suggestedLevelName;
        }

        public List<string> GetLevelsNames()
        {
            // Lists only the folder's top level; a file is kept when its extension, lowercased, is
            // .json, so Map1.JSON appears as Map1 while Map1.txt is skipped.
            string[] levelsFilesNames = Directory.GetFiles(pathToMaps);

            List<string> levelsNames = new List<string>(levelsFilesNames.Length);

            foreach (var fileName in levelsFilesNames)
            {
                var ext = Path.GetExtension(fileName).ToLower();

                if (ext == ".json")
                {
                    var onlyFileName = Path.GetFileNameWithoutExtension(fileName);
                    levelsNames.Add(onlyFileName);
                }
            }
            return levelsNames;
        }

        public void SaveLevelToFile(string levelName)
        {
            suggestedLevelName = levelName;

            var currentLevelData = currentLevelDataHandler.GetCurrentLevelData();
            string jsonLevelData = LevelLoaderJSON.Save(currentLevelData);

            // The name is used as given with .json appended, and an existing file of that name is
            // overwritten.
            File.WriteAllText(Path.Combine(pathToMaps, levelName + ".json"), jsonLevelData);
        }

        public void LoadLevelFromFile(string levelName)
        {
            suggestedLevelName = levelName;

            string jsonLevelData = File.ReadAllText(Path.Combine(pathToMaps, levelName + ".json"));
            var levelToLoad = LevelLoaderJSON.Load(jsonLevelData);

            // Goes through the loader interface, which on the controller loads the level and
            // records it in the undo history.
            levelLoader.LoadLevel(levelToLoad);
        }
        #endregion
    }
}
