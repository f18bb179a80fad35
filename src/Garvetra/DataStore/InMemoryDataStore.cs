/*
 * Keeps key/value pairs in a lock-guarded Hashtable and makes a snapshot only on demand. Save
 * serializes the table with BinaryFormatter, XOR-encrypts it and keeps the result in savedBytes,
 * also handing it to the optional saveLoadPlug. Load reverses this: it first takes bytes from the
 * plug when the plug returns any, and otherwise reuses the last snapshot. Nothing touches disk, so
 * the plug is the only way a snapshot outlives the instance, and it must be assigned before Save
 * or Load for it to take part.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Garvetra.Encryption;
using UnityEngine;

namespace Garvetra.DataStore
{
    public class InMemoryDataStore : IDataStore
    {
        /// <summary>
        /// Encrypted snapshot from the last Save or plug Load; null until one of them provides
        /// bytes.
        /// </summary>
        private byte[] savedBytes;
        private readonly XOR encryption;
        private Hashtable values = new Hashtable ();
        private object valuesLock = new object();
        private object savedBytesLock = new object();

        public InMemoryDataStore()
        {
            encryption = new XOR ("ENCRYPTION_KEY_PLACEHOLDER");
        }

        #region IDataStore implementation
        public void SetValue (string key, object value)
        {
            lock (valuesLock)
            {
                // Hashtable.Add throws on an existing key, so the old entry is dropped first and
                // the net effect is an overwrite.
                if (values.ContainsKey (key))
                {
                    values.Remove (key);
                }
                values.Add (key, value);
            }
        }

        public object GetValue (string key)
        {
            lock(valuesLock)
            {
                // The Hashtable indexer returns null for a missing key, so a lookup of an absent
                // key gives null rather than throwing.
                return values [key];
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

        public void Clear ()
        {
            lock (valuesLock)
            {
                // A fresh table replaces the old one; the saved snapshot stays as it is until the
                // next Save.
                values = new Hashtable ();
            }
        }
        public void Save ()
        {
            using (MemoryStream stream = new MemoryStream ())
            {
                BinaryFormatter bf = new BinaryFormatter ();
                lock(valuesLock)
                {
                    bf.Serialize (stream, values);
                }
                byte[] bytes = stream.ToArray ();
                lock (savedBytesLock)
                {
                    savedBytes = encryption.Encrypt (bytes);
                    if (saveLoadPlug != null)
                    {
                        saveLoadPlug.Saved (savedBytes);
                    }
                }
            }
        }

        public void SaveAsync ()
        {
            // In memory so just save the bytes
            Save ();
        }

        public void Load ()
        {
            if (saveLoadPlug != null)
            {
                // A null from the plug means nothing was stored for it, and the existing snapshot
                // is kept.
                byte[] memoryBytes = saveLoadPlug.Load ();
                if (memoryBytes != null)
                {
                    lock (savedBytesLock)
                    {
                        savedBytes = memoryBytes;
                    }
                }
            }
            lock (savedBytesLock)
            {
                // With no snapshot at all, Load returns and the current values stay as they are.
                if (savedBytes == null)
                {
                    return;
                }
            }

            byte[] bytes;
            lock (savedBytesLock)
            {
                // XOR.Decrypt throws when the bytes lack its signature, so a snapshot it did not
                // produce makes Load throw.
                bytes = encryption.Decrypt (savedBytes);
            }
            using (MemoryStream stream = new MemoryStream (bytes))
            {
                BinaryFormatter bf = new BinaryFormatter ();
                values = (Hashtable)bf.Deserialize (stream);
            }
        }
        #endregion

        public SaveLoadPlug saveLoadPlug;

        public interface SaveLoadPlug
        {
            void Saved(byte[] data);
            byte[] Load();
        }
    }
}
