using System;
using System.Text;

namespace CommonFiles
{
    #region CUSTOM

    /// <summary>
    /// Names a product's trial record in the licence store.
    /// </summary>
    public static class productNameForReg
    {
        #region METHODS
        /// <summary>
        /// Returns the trial record's name for "application|product": always the same for a product, another for every other product, and never containing "|", so never the name of a licence record
        /// </summary>
        public static string getstring(string applicationProductName)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(applicationProductName));
        }
        #endregion
    }

    #endregion
}
