/*
 * Holds the level the editor currently shows as one shared reference, replaced by Set and null
 * until Set is first called; other parts reach it through IEditorCurrentLevelDataHandler, which
 * can also serialize it to JSON.
 */
using UnityEngine;

namespace InGameLevelEditor
{
    public class EditorCurrentLevel: IEditorCurrentLevelDataHandler
    {
        private LevelData.Level currentLevelData;


        #region interface methods

        string IEditorCurrentLevelDataHandler.GetCurrentLevelDataJSON()
		{
            return LevelLoaderJSON.Save(currentLevelData);
        }

        LevelData.Level IEditorCurrentLevelDataHandler.GetCurrentLevelData()
		{
            return this.currentLevelData;
        }
        #endregion


        public LevelData.Level GetCurrentLevelData()
        {
            return currentLevelData;
        }

        /// <summary>
        /// Returns a clone, so edits to the copy leave the held level untouched, unlike the other
        /// getters, which hand out the live object.
        /// </summary>
        public LevelData.Level GetCurrentLevelDataCopy()
        {
            return currentLevelData.Clone();
        }

        public void Set(LevelData.Level currentLevelData)
        {
            this.currentLevelData = currentLevelData;
        }

    }
}
