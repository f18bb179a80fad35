/*
 * Collects movement commands in the order they are recorded as a solution for the edited level,
 * and either serializes them to JSON or hands them to EditorSolutionStorage to write to a file.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InGameLevelEditor
{
    public class EditorSolution
    {
        private List<CharacterMovementQueue.Command> recordedCommands = new List<CharacterMovementQueue.Command>(10);
        /// <summary>
        /// Set only by Validate and not cleared anywhere in this class; recording more commands
        /// afterwards leaves it true.
        /// </summary>
        private bool validated = false;

        private EditorSolutionStorage storage;

        public bool Validated { get { return validated; } }

		#region Ctor

		public EditorSolution()
		{
            storage = new EditorSolutionStorage();
        }

		#endregion


		#region public

		public void RecordCommand(CharacterMovementQueue.Command command)
		{
            recordedCommands.Add(command);
        }

        public void Validate()
        {
            validated = true;
        }
        
        public void SaveLevelSolutionToFile(string solutionName, bool companyInternal = false)
        {
            storage.SaveSolution(recordedCommands, solutionName, companyInternal);
        }

        public string GetCurrentSolutionJSON()
        {
            return CommandSerializerToJSON.SaveToJSON(recordedCommands);
        }

        #endregion


    }
}
