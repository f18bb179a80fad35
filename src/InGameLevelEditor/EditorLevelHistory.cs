/*
 * Keeps an undo stack of cloned level states in which currentHistoryIndex always equals the entry
 * count minus one, and is -1 when the stack is empty.
 */
using System.Collections.Generic;


namespace InGameLevelEditor
{
    public class EditorLevelHistory
    {
        private List<LevelData.Level> history = new List<LevelData.Level>(20);
        private int currentHistoryIndex = -1;


        #region public methods

        public void DoHistory(LevelData.Level levelState)
        {
            if (levelState == null)
                return;

            var clonedLevel = levelState.Clone();
            history.Add(clonedLevel);
            currentHistoryIndex++;
        }

        /// <summary>
        /// The only remaining state can't be undone: with A, B, C (index 2), undo drops C and
        /// returns a clone of B; with only A it returns null and keeps A.
        /// </summary>
        public LevelData.Level UndoHistory()
        {
            if (currentHistoryIndex <= 0)
                return null;

            history.RemoveAt(currentHistoryIndex);
            currentHistoryIndex--;

            return history[currentHistoryIndex].Clone();
        }

        public void ClearHistory()
        {
            currentHistoryIndex = -1;
            history.Clear();
        }

        #endregion
    }
}
