/*
 * Persists a Hashtable of key/value pairs to one XOR-encrypted file and keeps the previous write
 * next to it as a backup. The constructor loads at once; SetValue, GetValue and the others only
 * touch the table in memory until Save or SaveAsync serializes it with BinaryFormatter. Both save
 * paths record the serialized bytes in latestBytes and hand them to save. Under a static lock
 * shared by all instances, save moves the current file to the backup name and writes the new one.
 * Load tries the main file, then the backup, and falls back to an empty table.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Garvetra.Encryption;
using UnityEngine;

namespace Garvetra.DataStore
{
    public class PersistentFileStore : IDataStore
    {
        private readonly string filePath;
        private Hashtable values;
        private readonly XOR encryption;
        private object valuesLock = new object ();
        /// <summary>
        /// Static, so file writes and backup moves from every instance, and from every thread-pool
        /// save, run one at a time.
        /// </summary>
        private static object fileLock = new object ();
        // The bytes of the newest save; an older one that comes later is not written over them
        private volatile byte[] latestBytes;

        public PersistentFileStore (string FileName)
        {
            // Setting up paths
            this.filePath = FileName;
            encryption = new XOR ("ENCRYPTION_KEY_PLACEHOLDER");

            // Load
            Load ();
        }

        /// <summary>
        /// Backup path: "save.dat" becomes "save.dat.old".
        /// </summary>
        string filePathBackup {
            get {
                return filePath + ".old";
            }
        }

        #region IDataStore implementation

        public void SetValue (string key, object value)
        {
            lock (valuesLock)
            {
                if (values.ContainsKey (key))
                {
                    values.Remove (key);
                }
                values.Add (key, value);
            }
        }

        public void Clear ()
        {
            lock (valuesLock)
            {
                values = new Hashtable ();
            }
        }

        public bool HasValue (string key)
        {
            lock (valuesLock)
            {
                return values.ContainsKey (key);
            }
        }

        public void RemoveValue (string key)
        {
            lock (valuesLock)
            {
                if (values.ContainsKey (key))
                {
                    values.Remove (key);
                }
            }
        }

        public object GetValue (string key)
        {
            lock (valuesLock)
            {
                return values [key];
            }
        }

        /// <summary>
        /// Serialization happens on the calling thread while the table is locked, so later edits
        /// cannot leak into this snapshot; only encryption and file work move to the thread pool.
        /// </summary>
        public virtual void SaveAsync ()
        {
            lock (valuesLock)
            {
                // Get the bytes
                using (MemoryStream stream = new MemoryStream ())
                {
                    BinaryFormatter bf = new BinaryFormatter ();
                    // Save the data
                    try
                    {
                        bf.Serialize (stream, values);
                    }
                    catch (Exception e)
                    {
                        // For some reason we can't serialize into message from exception is logged.
                        Debug.LogErrorFormat ("Can not serialize: {0}", e.Message);
                        // The file on disk keeps the last good save
                        return;
                    }
                    // Get data in an array and save it in async
                    ThreadPool.QueueUserWorkItem (saveAsync, latestBytes = stream.ToArray ());
                }
            }
        }

        /// <summary>
        /// Takes the same snapshot as SaveAsync but writes on the calling thread while still
        /// holding valuesLock. Exceptions from the file write reach the caller, unlike the async
        /// path, which logs them.
        /// </summary>
        public virtual void Save ()
        {
            lock (valuesLock)
            {
                // Get the bytes
                using (MemoryStream stream = new MemoryStream ())
                {
                    BinaryFormatter bf = new BinaryFormatter ();
                    // Save the data
                    try
                    {
                        bf.Serialize (stream, values);
                    }
                    catch (Exception e)
                    {
                        // For some reason we can't serialize into message from exception is logged.
                        Debug.LogErrorFormat ("Can not serialize: {0}", e.Message);
                        // The file on disk keeps the last good save
                        return;
                    }
                    // Get data in an array and save it
                    save (latestBytes = stream.ToArray ());
                }
            }
        }

        /// <summary>
        /// Thread-pool entry point; a failing write is logged instead of escaping the worker
        /// thread.
        /// </summary>
        private void saveAsync (object binaryBytesData)
        {
            try
            {
                save (binaryBytesData);
            }
            catch (Exception ex)
            {
                Debug.LogException (ex);
            }
        }

        private void save (object binaryBytesData)
        {
            byte[] bytes = (byte[])binaryBytesData;
            lock (fileLock)
            {
                // This compares references, not contents: if a newer Save or SaveAsync has
                // replaced latestBytes, this older snapshot is dropped. Example: SaveAsync queues
                // A, then Save writes B; when A's worker runs, latestBytes is B, so A returns
                // without overwriting.
                if (bytes != latestBytes)
                {
                    return;
                }
                // encrypt the bytes
                bytes = encryption.Encrypt (bytes);
                // Save file
                storeBackup ();
                File.WriteAllBytes (filePath, bytes);
            }
        }

        /// <summary>
        /// Makes the backup the main file, deleting any main file first because File.Move fails
        /// when the target exists. Returns false when there is no backup.
        /// </summary>
        private bool restoreBackup ()
        {
            if (File.Exists (filePathBackup))
            {
                Debug.LogWarningFormat ("Renaming the backup file to be the default file. {0} {1}", filePathBackup, filePath);
                if (File.Exists (filePath))
                {
                    File.Delete (filePath);
                }
                File.Move (filePathBackup, filePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the current file to the backup name just before a write, so a write that fails
        /// partway still leaves the previous save recoverable through restoreBackup.
        /// </summary>
        private void storeBackup ()
        {
            if (File.Exists (filePath))
            {
                if (File.Exists (filePathBackup))
                {
                    File.Delete (filePathBackup);
                }
                File.Move (filePath, filePathBackup);
            }
        }

        public virtual void Load ()
        {
            // When neither file exists, this starts from an empty table. When only the backup
            // exists, restoreBackup promotes it to the main file before reading.
            if (!File.Exists (filePath) && !restoreBackup ())
            {
                lock (valuesLock)
                {
                    values = new Hashtable ();
                }
                return;
            }

            // Try to load the actual file
            try
            {
                loadFromFile ();
            }
            catch (Exception e)
            {
                // Load file error.
                if (restoreBackup ())
                {
                    Debug.LogWarningFormat ("Couldn't load the main file, restored backup: {0}", e.Message);
                    try
                    {
                        loadFromFile ();
                    }
                    catch (Exception e2)
                    {
                        Debug.LogErrorFormat ("Couldn't load {0} after backup restore: {1}", filePath, e2.Message);
                        lock (valuesLock)
                        {
                            values = new Hashtable ();
                        }
                    }
                }
                else
                {
                    Debug.LogErrorFormat ("Couldn't load {0} and got no backup: {1}", filePath, e.Message);
                    lock (valuesLock)
                    {
                        values = new Hashtable ();
                    }
                }
            }
        }

        /// <summary>
        /// Throws on a missing file, a missing XOR signature or bad serialized data; Load's catch
        /// handles all of these.
        /// </summary>
        private void loadFromFile ()
        {
            // Read the bytes
            byte[] bytes = File.ReadAllBytes (filePath);
            // Decrypt
            bytes = encryption.Decrypt (bytes);
            using (MemoryStream stream = new MemoryStream (bytes))
            {
                lock (valuesLock)
                {
                    BinaryFormatter bf = new BinaryFormatter ();
                    values = (Hashtable)bf.Deserialize (stream);
                }
            }
        }
        #endregion
    }
}
