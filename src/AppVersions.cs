using System;
using System.Linq;
using System.Reflection;

namespace VWChecker
{
    #region CUSTOM

    /// <summary>
    /// Versions of the applications that load the plug-ins.
    /// </summary>
    public static class AppVersions
    {
        #region METHODS
        /// <summary>
        /// Returns the version of the loaded assembly named as the application part of "application|product", or an empty string when none is loaded
        /// </summary>
        public static string getVersion(string applicationProductName)
        {
            string application_name = applicationProductName.Split('|')[0];
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == application_name);
            return assembly == null ? "" : assembly.GetName().Version.ToString();
        }
        #endregion
    }

    #endregion
}
