using Microsoft.Win32;

namespace VWChecker
{
    #region CUSTOM

    /// <summary>
    /// The licence store: named values under one key of the current user's registry.
    /// </summary>
    public class LicenseStore
    {
        #region VARIABLES
        private const string key_path = @"Software\VWChecker";
        #endregion

        #region METHODS
        /// <summary>
        /// Returns the value stored under the name, or null where there is none
        /// </summary>
        public string GetStoredValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(key_path))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        /// <summary>
        /// Reads a licence record: the same as GetStoredValue
        /// </summary>
        public string LoadValue(string name)
        {
            return GetStoredValue(name);
        }

        /// <summary>
        /// Stores the value under the name
        /// </summary>
        public void StoreValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(key_path))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Stores an activated licence under the name; true when it reads back the same
        /// </summary>
        public bool CheckStoredKey(string value, string name)
        {
            StoreValue(name, value);
            return GetStoredValue(name) == value;
        }
        #endregion
    }

    #endregion
}
