/*
 * Chooses the backing for each store. By default it is a file-backed PersistentFileStore; after
 * SetUseInMemoryService it is an InMemoryDataStore whose snapshots live in a static dictionary
 * keyed by path. In memory mode each Get returns a new instance that loads the latest snapshot
 * saved under that path, so data passes between instances only through Save.
 */
using System.Collections.Generic;
using Garvetra.DataStore;

namespace Garvetra.DataStoreService
{
    public static class DataStoreService
    {
        private static bool useInMemoryService = false;
        private static Dictionary<string, byte[]> inMemoryBytes = new Dictionary<string, byte[]> ();

        public static void SetUseInMemoryService (bool useInMemory = true)
        {
            useInMemoryService = useInMemory;
        }

        /// <summary>
        /// Drops every in-memory snapshot; stores already returned keep their own values.
        /// </summary>
        public static void ResetInMemoryService ()
        {
            lock (inMemoryBytes)
            {
                inMemoryBytes.Clear ();
            }
        }

        public static IDataStore Get (string filePath)
        {
            if (useInMemoryService)
            {
                InMemoryDataStore inMemoryStore = new InMemoryDataStore ();
                inMemoryStore.saveLoadPlug = new InMemoryDataStorePlug (filePath);
                inMemoryStore.Load ();
                return inMemoryStore;
            }
            return new PersistentFileStore (filePath);
        }

        private class InMemoryDataStorePlug : InMemoryDataStore.SaveLoadPlug
        {
            private readonly string filePath;

            public InMemoryDataStorePlug (string filePath)
            {
                this.filePath = filePath;
            }

            /// <summary>
            /// Overwrites any earlier snapshot for the same path.
            /// </summary>
            public void Saved (byte[] data)
            {
                lock (inMemoryBytes)
                {
                    inMemoryBytes [filePath] = data;
                }
            }

            /// <summary>
            /// Returns null when nothing was saved under this path, which InMemoryDataStore.Load
            /// treats as no data.
            /// </summary>
            public byte[] Load ()
            {
                lock (inMemoryBytes)
                {
                    byte[] bytes = null;
                    inMemoryBytes.TryGetValue (filePath, out bytes);
                    return bytes;
                }
            }
        }
    }
}
