/*
 * Records, per level id, whether the player has started a community level, in a store file under
 * the persistent data path. Null ids are ignored on read and on write.
 */
using Garvetra.DataStore;
using Garvetra.DataStoreService;
using System.IO;
using UnityEngine;

namespace Community
{
    public static class PlayedBeforeDatabase
    {
        public static bool HasPlayedBefore(string levelId)
        {
            if (levelId == null) return false;
            var store = getDataStore();
            // True only when a value exists for the id and it is true.
            return store.HasValue(levelId) && (bool)store.GetValue(levelId);
        }

        public static void SetPlayedBefore(string levelId)
        {
            if (levelId == null) return;
            var store = getDataStore();
            store.SetValue(levelId, true);
            // Saved on every set, without waiting for the save to finish.
            store.SaveAsync();
        }

        static IDataStore getDataStore()
        {
            return Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "communityLevelsPlayedBefore.bin"));
        }
    }
}
