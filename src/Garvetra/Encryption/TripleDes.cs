/*
 * Wraps the platform TripleDES with a key and an IV both derived from one string, for whole-buffer
 * encryption and decryption.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Garvetra.Encryption
{
    public class TripleDes
    {
        private TripleDES tripleDes;

        public TripleDes (string key)
        {
            tripleDes = TripleDES.Create ();
            tripleDes.Key = getKeyBytes (key);
            int inputBlockSize = tripleDes.BlockSize / 8;
            // The IV is the key left-padded with 'A' to the block size in bytes (64 bits / 8 = 8)
            // and cut to 8 characters: "abc" gives "AAAAAabc", and a longer key gives its first 8
            // characters.
            tripleDes.IV = Encoding.ASCII.GetBytes (key.PadLeft (inputBlockSize, 'A').Substring (0, inputBlockSize));
        }

        /// <summary>
        /// Pads with '0' or truncates to 16 ASCII characters, giving a 16-byte key: "abc" becomes
        /// "abc0000000000000".
        /// </summary>
        static private byte[] getKeyBytes (string key)
        {
            int keyBlockSize = 16;
            return Encoding.ASCII.GetBytes (key.PadRight (keyBlockSize, '0').Substring (0, keyBlockSize));
        }

        // Call this to check keys before hand
        static public bool IsWeakKey (string key)
        {
            return TripleDES.IsWeakKey (getKeyBytes (key));
        }

        /// <summary>
        /// Each call makes a fresh transform over the same key and IV, so every buffer is encrypted
        /// independently from the start.
        /// </summary>
        public byte[] Encrypt (byte[] bytes)
        {
            byte[] encrypted;
            using (ICryptoTransform encryptor = tripleDes.CreateEncryptor ())
            {
                encrypted = encryptor.TransformFinalBlock (bytes, 0, bytes.Length);
            }
            return encrypted;
        }

        public byte[] Decrypt (byte[] bytes)
        {
            byte[] decrypted;
            using (ICryptoTransform decryptor = tripleDes.CreateDecryptor ())
            {
                decrypted = decryptor.TransformFinalBlock (bytes, 0, bytes.Length);
            }
            return decrypted;
        }
    }
}
