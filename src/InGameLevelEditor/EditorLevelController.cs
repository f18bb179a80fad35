/*
 * Drives loading of levels into the editor and keeps the current level, the undo history, file
 * storage and entity connections in step. Every change goes through LoadLevel, which loads the
 * level into the LevelManager and stores it as current. It can then push a clone onto the history
 * and raise OnLevelSaved, and it always rebuilds and shows the connections. Storage gets this
 * object as its level loader, so levels read from files also pass through LoadLevel and are
 * recorded in history, while undo loads the previous state without recording it again.
 */
using System;
using UnityEngine;

namespace InGameLevelEditor
{
    public class EditorLevelController : IEditorLevelLoader
    {
		#region Fields

		private LevelManager levelManager;

        public Action OnLevelSaved;

        private EditorCurrentLevel levelCurrent;
        private EditorLevelHistory levelHistory;

        public EditorLevelStorage levelStorage;

        public EditorConnections Connections;

        private IEditorConnectionsDisplayHandler connectionsDisplayHandler;
        /// <summary>
        /// Picked once per controller and passed to the instantiator before every load, so reloads
        /// and undos through this controller all receive the same seed.
        /// </summary>
        private int randomSeed = UnityEngine.Random.Range(0, 100000);

        #endregion

        public EditorLevelController(LevelManager levelManager, IEditorConnectionsDisplayHandler connectionsDisplayHandler)
        {
            this.levelManager = levelManager;
            this.connectionsDisplayHandler = connectionsDisplayHandler;
            levelCurrent = new EditorCurrentLevel();
            levelHistory = new EditorLevelHistory();
            levelStorage = new EditorLevelStorage(levelCurrent, this);
            Connections = new EditorConnections();
        }


        void IEditorLevelLoader.LoadLevel(LevelData.Level levelToLoad)
        {
            LoadLevel(levelToLoad, true);
        }

		#region Methods

		public void ClearMap()
        {
            var currentMapData = levelCurrent.GetCurrentLevelData();
            if(currentMapData != null)
            {
                CreateMap(currentMapData.MapSizeX, currentMapData.MapSizeY, true);
            }
        }

		/// <summary>
		/// Keeps the current level's entities at the new size unless createEmpty is set or no level
		/// is loaded yet; for example, CreateMap(8, 6) over a loaded level keeps its entities,
		/// while ClearMap passes the current size with createEmpty true to get an empty map.
		/// </summary>
		public void CreateMap(int x, int y, bool createEmpty = false)
        {
            LevelData.Level MapLevelData;
            LevelData.Level currentMapData = levelCurrent.GetCurrentLevelData();

            if (currentMapData != null && !createEmpty)
            {
                MapLevelData = new LevelData.Level(x,y, currentMapData.Entities);
            }
            else
            {
                MapLevelData = new LevelData.Level(x,y);
            }

            LoadLevel(MapLevelData);
        }

        public void LoadLevel(LevelData.Level levelToLoad, bool saveAfterLoading = true)
        {
            levelManager.Instantiator.SetRandomSeed(randomSeed);
            levelManager.Load(levelToLoad);
            levelCurrent.Set(levelToLoad);

            if (saveAfterLoading)
            {
                levelHistory.DoHistory(levelToLoad);
                OnLevelSaved.Invoke();
            }

            // Connections are rebuilt and displayed on every load, including undo and reloads that
            // skip the history.
            Connections.MakeConnections(levelToLoad);
            connectionsDisplayHandler.ShowConnections(Connections.GetConnectionsList(), Connections.GetBrokenConnectionEntities());
        }

        public void ReloadMap(bool saveMapAfterLoading)
        {
            if (levelCurrent.GetCurrentLevelData() != null)
            {
                LoadLevel(levelCurrent.GetCurrentLevelData(), saveMapAfterLoading);
            }
        }

        public void ClearHistory()
        {
            levelHistory.ClearHistory();
        }

        public LevelData.Level GetCurrentLevelData()
        {
            return levelCurrent.GetCurrentLevelData();
        }

        public void UndoHistory()
        {
            LevelData.Level undoneLevelData = levelHistory.UndoHistory();
            if (undoneLevelData != null)
            {
                this.LoadLevel(undoneLevelData, false);
            }
        }

        #endregion


	}
}
