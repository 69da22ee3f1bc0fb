using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace VWChecker
{
    #region CUSTOM

    /// <summary>
    /// Identifies this machine, to tie a licence to it.
    /// </summary>
    public static class VMDeviceId
    {
        #region METHODS
        /// <summary>
        /// Returns this machine's id: its MAC address, machine name and user name joined by "6hb85LUSP84S", encrypted with the same. The library asks only for id "1".
        /// </summary>
        public static string getDeviceId(string id)
        {
            NetworkInterface network_interface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
            string mac_address = network_interface == null ? "" : network_interface.GetPhysicalAddress().ToString();
            return VMCommon.VMStringCipher.Encrypt(mac_address + "6hb85LUSP84S" + Environment.MachineName + "6hb85LUSP84S" + Environment.UserName, "6hb85LUSP84S");
        }
        #endregion
    }

    #endregion
}
