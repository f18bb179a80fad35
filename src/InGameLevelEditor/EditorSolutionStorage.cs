/*
 * Writes a list of movement commands as JSON into a levelSolutions folder under the application's
 * persistent data path, one file per solution name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;


namespace InGameLevelEditor
{
    public class EditorSolutionStorage
    {
        /// <summary>
        /// Recomputed on each access rather than stored.
        /// </summary>
        private string pathToSolutions { get { return Path.Combine(Application.persistentDataPath, "levelSolutions"); } }

        #region Ctor

        public EditorSolutionStorage()
        {
        }
        #endregion

        public void SaveSolution(List<CharacterMovementQueue.Command> commandsToSave, string solutionName, bool companyInternal)
        {
            string jsonSolutionData = CommandSerializerToJSON.SaveToJSON(commandsToSave);
            string pathToFile = Path.Combine(pathToSolutions, solutionName + ".json");
            // The folder is created if it does not exist yet; an existing file with the same name is
            // overwritten.
            Directory.CreateDirectory(pathToSolutions);
            File.WriteAllText(pathToFile, jsonSolutionData);

            // The flag only decides whether the full written path is logged; the file is written
            // either way.
            if (companyInternal)
            {
                Debug.LogFormat("Saved solution to: {0}", pathToFile);
            }
        }
    }
}
