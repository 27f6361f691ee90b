using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Calratix.Utilities
{
    /// <summary>
    /// Keeps text encrypted on disk with AES: the file holds a random IV, then the cipher text
    /// </summary>
    public static class SecurityHelper
    {
        private const string Passphrase = "Calratix user file passphrase";

        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Calratix.Utilities");

        /// <summary>
        /// Encrypts the text and writes it to the file
        /// </summary>
        public static void EncryptToDisk(string filename, string data)
        {
            using (Aes aes = CreateAes())
            using (FileStream stream = File.Create(filename))
            {
                stream.Write(aes.IV, 0, aes.IV.Length);

                using (StreamWriter writer = new StreamWriter(new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write)))
                {
                    writer.Write(data);
                }
            }
        }

        /// <summary>
        /// Reads the file and returns its text decrypted
        /// </summary>
        /// <returns></returns>
        public static string DecryptFromDisk(string filename)
        {
            using (Aes aes = CreateAes())
            using (FileStream stream = File.OpenRead(filename))
            {
                byte[] iv = new byte[aes.IV.Length];
                stream.Read(iv, 0, iv.Length);
                aes.IV = iv;

                using (StreamReader reader = new StreamReader(new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Creates AES with a random IV and the key derived from the passphrase
        /// </summary>
        /// <returns></returns>
        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();

            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(Passphrase, Salt, 10000))
            {
                aes.Key = derived.GetBytes(32);
            }

            return aes;
        }
    }
}
