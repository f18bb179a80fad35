using System;

namespace Garvetra.Encryption
{
    public class XOR
    {
        private string codeword;

        public XOR (string codeword = "GARVETRA")
        {
            this.codeword = codeword;
        }

        static byte[] signature = { 65, 72, 79, 89, 69, 78, 67 };

        void crypt (byte[] bytes, int inputStart, ref byte[] outBytes, int outStart, int codewordIndex)
        {
            for (int i = inputStart; i < bytes.Length; i++)
            {
                // Calculating output byte array index
                int outI = i - inputStart + outStart;

                // If we somehow overflow the returned array then the codeword is broken
                if (outI >= outBytes.Length)
                {
                    break;
                }

                // Write the XORed byte
                outBytes [outI] = (byte)(bytes [i] ^ (byte)codeword [codewordIndex % this.codeword.Length]);

                // Stepping forward
                codewordIndex++;
            }
        }

        public byte[] Encrypt (byte[] bytes)
        {
            // Creating the result byte array
            byte[] outBytes = new byte[bytes.Length + signature.Length];

            // Copying the signature into result byte array
            Array.Copy (signature, outBytes, signature.Length);

            // Crypting the original bytes
            crypt (bytes, 0, ref outBytes, signature.Length, 0);

            return outBytes;
        }

        public byte[] Decrypt (byte[] bytes)
        {
            // Not-encrypted signature check
            if (!IsEncrypted (bytes))
            {
                throw new Exception ("Signature mismatch");
            }

            // Creating the result byte array
            byte[] outBytes = new byte[bytes.Length - signature.Length];
            // Skipping the signature

            // Actual decryption
            crypt (bytes, signature.Length, ref outBytes, 0, 0);

            return outBytes;
        }

        static public bool IsEncrypted (byte[] bytes)
        {
            if (bytes == null || bytes.Length < signature.Length)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (bytes [i] != signature [i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
