using Garvetra.DataStore;
using Garvetra.DataStoreService;
using System.IO;
using UnityEngine;

/// <summary>
/// Centralized data store requests for the game
/// </summary>
static class DataStoreService
{

    /// <summary>
    /// The data store for the game, which stores the game state
    /// </summary>
    /// <returns>The data store</returns>
    public static IDataStore GameState()
    {
        return Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "garvetraGame.bin"));
    }

    /// <summary>
    /// A datastore that keeps track of the last-synced timestamp between the client and server.
    /// </summary>
    /// <returns></returns>
    public static IDataStore GameStateLastSync()
    {
        return Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "garvetraGameLastSync.bin"));
    }

    /// <summary>
    /// The data store for the game statistics
    /// </summary>
    /// <returns></returns>
    public static IDataStore Stats()
    {
        return Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "garvetraStatistics.bin"));
    }

    /// <summary>
    /// The data store that stores the game configuration
    /// </summary>
    /// <returns>The data store</returns>
    public static IDataStore Config()
    {
        return Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "garvetraConfig.bin"));
    }
}
