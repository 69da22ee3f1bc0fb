using System;
using System.Security.Cryptography;
using System.Text;

namespace VMCommon
{
    #region CUSTOM

    /// <summary>
    /// Encrypts and decrypts strings with AES; key and IV are derived from the pass phrase.
    /// </summary>
    public static class VMStringCipher
    {
        #region VARIABLES
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("VWChecker.VMStringCipher");
        private static readonly Encoding strict_utf8 = new UTF8Encoding(false, true);
        #endregion

        #region METHODS
        /// <summary>
        /// Encrypts text with the pass phrase and returns it as Base64
        /// </summary>
        public static string Encrypt(string text, string passPhrase)
        {
            using (Aes aes = CreateAes(passPhrase))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Decrypts Base64 text that Encrypt made with the same pass phrase; throws for any other text
        /// </summary>
        public static string Decrypt(string text, string passPhrase)
        {
            using (Aes aes = CreateAes(passPhrase))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return strict_utf8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        /// <summary>
        /// AES with key and IV derived from the pass phrase
        /// </summary>
        private static Aes CreateAes(string passPhrase)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(passPhrase, salt, 1000))
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
            }
            return aes;
        }
        #endregion
    }

    #endregion
}
