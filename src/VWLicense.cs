/*
 * Enforces per-machine licensing for a plug-in through one shared VWLicense instance that
 * License(applicationName, productName) creates and every other method reads back through
 * License(). The constructor splits the decrypted device id into three parts, which
 * ValidateDeviceId later compares with the device section of a stored license. checkProductLicense
 * runs validateProduct, which calls IsLicense: a license from LicenseStore is decrypted and
 * checked for device and product match, otherwise a dated trial record is created or read to count
 * remaining days; either path sets license_type, which validateProduct then turns into messages.
 * ActivateLicense asks the server named by the VWLICENSE_SERVER variable about a key and stores
 * either a full license or a limited-day record.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace VWChecker
{
    #region CUSTOM
    
    //Controls License Validation for Plug-ins.
    public class VWLicense
    {

        #region ENUMS
        /// <summary>
        /// Unknown is the first member and therefore also the default of license_type; Trial is set
        /// by the dated-record paths, Full and Batch by ValidateProductInfo, and Limited is only
        /// compared as a string against the server's version field.
        /// </summary>
        public enum licenseType
        {
            Unknown,
            Trial,
            Full,
            Batch,
            Limited
        }
        #endregion

        #region VARIABLES
        /// <summary>
        /// Length of a new trial record; replaced by the value read from a stored record in
        /// IsLicense or by the server's day count in ActivateLicense.
        /// </summary>
        private int total_days = 15;
        private string application_name;
        
        private string product_name;
        private string product_version;
        /// <summary>
        /// Three pieces of the decrypted device id, filled once in the constructor and matched
        /// piece by piece in ValidateDeviceId.
        /// </summary>
        private string device_part1;
        private string device_part2;
        private string device_part3;
        /// <summary>
        /// Set only in IsLicense from a stored trial record and may become negative once the record
        /// is older than its length, hence the clamp in No_of_days_left.
        /// </summary>
        private int days_left = 0;
        private string application_product_name;
        public static StringBuilder logStringBuilder = new StringBuilder();
        private bool fromBatch = false;
        private licenseType license_type;
        
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Private, so instances come only from License(applicationName, productName); any
        /// exception, such as a device id with fewer than three parts, is swallowed and leaves the
        /// later fields unset, with license_type still Unknown.
        /// </summary>
        VWLicense(string applicationName, string productName)
        {
            try
            {
                this.application_name = applicationName;
                product_name = productName;
                application_product_name = applicationName + "|" + productName;
                product_version = AppVersions.getVersion(applicationName + "|" + productName);

                // The same text serves as decryption key and as separator; the decrypted id must
                // hold at least three separated parts.
                string[] strappver = VMCommon.VMStringCipher.Decrypt(VMDeviceId.getDeviceId("1"), "6hb85LUSP84S").Split(new string[] { "6hb85LUSP84S" }, StringSplitOptions.None);
                device_part1 = strappver[0];
                device_part2 = strappver[1];
                device_part3 = strappver[2];
                license_type = licenseType.Unknown;
                fromBatch = false;
            }
            catch
            {
            }
        }
        #endregion

        #region PROPERTIES
        public bool FromBatch { get => fromBatch; set => fromBatch = value; }
        public string ApplicationProductName { get => application_product_name; set => application_product_name = value; }
        /// <summary>
        /// Negative counts read as 0, e.g. days_left of -2 returns 0.
        /// </summary>
        public int No_of_days_left
        {
            get
            {
                if (this.days_left > 0)
                    return this.days_left;
                else
                    return 0;
            }
        }
        public string AppliactionName { get => application_name; set => application_name = value; }
        public string ProductName { get => product_name; set => product_name = value; }
        public string ProductVersion { get => product_version; set => product_version = value; }
        #endregion

        #region METHODS
        public licenseType LicenseType { get => license_type; }
        /// <summary>
        /// Shared instance read by every member through License(), including instance methods, so
        /// they all act on this object.
        /// </summary>
        static VWLicense license;

        /// <summary>
        /// Creates Instance of VWLicense Class based on application name and product name - to be called from within the Plugin
        /// </summary>
        public static VWLicense License(string applicationName, string productName)
        {
            // The first call wins: later calls return the existing instance and ignore the names
            // passed in.
            if (license == null)
            {
                return license = new VWLicense(applicationName, productName);
            }
            else
            {
                return license;
            }
        }

        /// <summary>
        /// Returns the current Instance of VWLicense Class
        /// </summary>
        public static VWLicense License()
        {
            // Returns null until License(applicationName, productName) has run.
            return license;
        }

        /// <summary>
        /// first step in validating the license
        /// </summary>
        public bool checkProductLicense()
        {
            return validateProduct();
        }
        /// <summary>
        /// check for valid connection to license web url
        /// </summary>
        public bool CheckOnlineStatus()
        {
            // Only non-Full licenses are checked online; any exception, including a failed ping or
            // download, falls through to return true.
            licenseType licence_status = License().LicenseType;
            try
            {

                if (licence_status != licenseType.Full)
                {
                    System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping();
                    string host;
                    host = VMCommon.VMStringCipher.Decrypt("8TfNTel/2G3Sd7NR29aHUw==", "6hb85LUSP84S");
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    System.Net.NetworkInformation.PingOptions pingOptions = new System.Net.NetworkInformation.PingOptions();
                    // Sends a 32-byte zero buffer with a 1000 ms timeout; the server request is
                    // made only if the ping succeeds.
                    System.Net.NetworkInformation.PingReply reply = p.Send(host, timeout, buffer, pingOptions);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        System.Net.WebClient client = new System.Net.WebClient();
                        // The request string below is relative and is resolved against this base
                        // address.
                        client.BaseAddress = Environment.GetEnvironmentVariable("VWLICENSE_SERVER");
                        string url = License().AppliactionName
                            + "|" + License().ProductName;
                        string licensestatus = VMCommon.VMStringCipher.Decrypt(VMDeviceId.getDeviceId("1"), "6hb85LUSP84S");
                        // The path joins fields with "!" and carries the application|product pair,
                        // the current license type name and the decrypted device id.
                        string checkLicense = client.DownloadString("KeepMe!isPluginLicenseActive!appname_equal_" + url + "!and_productVersion_equal_" + licence_status + "!clientMacAddress_equal_" + licensestatus);
                        // The comparison ignores case, and only this reply makes the method return
                        // false, after two dialogs.
                        if (checkLicense.Equals("Full", StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show("No Internet Access", "License");
                            showPurchaseMessage();
                            return false;
                        }
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Checks if License is Batch, Trial, or Full
        /// </summary>
        bool validateProduct()
        {
            int status = 0;
            bool result;
            try
            {
                // IsLicense also assigns license_type, so it must run before either switch reads
                // the type.
                if (License().IsLicense())
                {
                    switch (License().LicenseType)
                    {
                        case licenseType.Trial:
                            {
                                status = License().No_of_days_left;
                                // Warnings appear only at exactly 3, 2 or 1 days; e.g. 5 days
                                // shows nothing, 2 days shows the warning and then the purchase
                                // dialog. A freshly created trial leaves days_left at 0, which
                                // also reaches the purchase dialog below.
                                if (status == 3)
                                {
                                    MessageBox.Show("Your License will expire in 3 days!", "License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                else if (status == 2)
                                {
                                    MessageBox.Show("Your License will expire in 2 days!", "License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                else if (status == 1)
                                {
                                    MessageBox.Show("Your License will expire in 1 day!", "License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                if (status < 4)
                                {
                                    showPurchaseMessage();
                                }
                                result = true;
                                break;
                            }
                        case licenseType.Full:
                        case licenseType.Batch:
                            {

                                result = true;
                                break;
                            }
                        // Reached for Unknown or Limited, which a successful IsLicense does not
                        // set in the shown paths.
                        default:
                            {
                                MessageBox.Show("Product License Expired!", "License");
                                result = false;
                                break;
                            }
                    }// SWITCH
                }
                else
                {
                    // Full or Batch here means a stored license had a None or Batch version field
                    // but named another application or product.
                    switch (License().LicenseType)
                    {
                        case licenseType.Trial:
                            {
                                // A Trial type with a false result means the dated record has run
                                // out or could not be read.
                                MessageBox.Show("Trial License Expired!", "License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                showPurchaseMessage();
                                result = false;
                                break;
                            }
                        case licenseType.Full:
                        case licenseType.Batch:
                            {
                                MessageBox.Show("License for Batch Processing Expired!", "License");
                                result = false;
                                break;
                            }
                        default:
                            {
                                MessageBox.Show("Product License Expired!", "License");
                                result = false;
                                break;
                            }
                    }// SWITCH
                }// IF
            }
            catch
            {
                // Any exception gives false without a dialog.
                return false;
            }
            return result;
        }

        /// <summary>
        /// Displays a dialog that gives an option to download a license from the website.
        /// </summary>
        public void showPurchaseMessage()
        {
            try
            {
                // Holds "application|product" from the constructor unless changed through
                // ApplicationProductName; it is compared against fixed names, two of which open
                // nothing and any unmatched name opens the general site.
                string appName = License().ApplicationProductName;
                if (MessageBox.Show("Do you want to Download a License?", "License", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (appName == "KeepMe")
                    {
                        try
                        {
                            // A failure to launch the page is swallowed here and in each branch
                            // below, so the dialog never throws.
                            System.Diagnostics.Process.Start("https://lormeto.com/KeepMe");
                        }
                        catch
                        {
                        }
                    }
                    else if (appName == "DiM_MultifileDrag")
                    {
                    }
                    else if (appName == "VWImporter")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://lormeto.com/VWImporter");
                        }
                        catch
                        {
                        }

                    }
                    else if (appName == "DiM_ALBaker")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://lormeto.com/DiM_ALBaker");
                        }
                        catch
                        {
                        }

                    }
                    else if (appName == "DiM_ObjExport")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://lormeto.com/DiM_ObjExport");
                        }
                        catch
                        {
                        }

                    }
                    else if (appName == "DiM_OutAxis")
                    {
                    }
                    else if (appName == "KeepIT")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://www.lormeto.com/KeepIT");
                        }
                        catch
                        {
                        }

                    }
                    else
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://www.lormeto.com");
                        }
                        catch
                        {
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check if License exists and is valid
        /// </summary>
        public bool IsLicense()
        {
            try
            {
                // ReadLicense runs again for the value to decrypt; the long key also splits the
                // text into [0] device info and [1] product info, mirroring the string built in
                // ActivateLicense.
                if (ReadLicense() != null)
                {
                    string[] stringlicense = VMCommon.VMStringCipher.Decrypt(ReadLicense(), "lN4AX29izdX5ItJsHR1H0qHkInd35d33VbbTaKWPjIb/B4DmHtah2jCQhQpfed6Pm+x/EF/tt9I=").Split(new string[] { "lN4AX29izdX5ItJsHR1H0qHkInd35d33VbbTaKWPjIb/B4DmHtah2jCQhQpfed6Pm+x/EF/tt9I=" }, StringSplitOptions.None);
                    bool allow = IsValidLicense(stringlicense);
                    return allow;
                }

                // With no stored license the trial record is used instead, kept under a name
                // derived from the application|product pair.
                LicenseStore decrip_lic = new LicenseStore();
                string enc_device_info = CommonFiles.productNameForReg.getstring(License().AppliactionName + "|" + License().ProductName);
                string decodedStr = decrip_lic.GetStoredValue(enc_device_info);
                // First run: stores "now" plus separator plus total_days (15 by default),
                // encrypted, and starts the trial without setting days_left.
                if (decodedStr == null)
                {
                    DateTime date_install = DateTime.Now;
                    string compdate = date_install.ToString() + "$64Nvk25f36H" + total_days;
                    decrip_lic.StoreValue(enc_device_info, VMCommon.VMStringCipher.Encrypt(compdate, "$64Nvk25f36H"));
                    license_type = licenseType.Trial;
                    return true;
                }

                string[] split_value = VMCommon.VMStringCipher.Decrypt(decodedStr, "$64Nvk25f36H").Split(new string[] { "$64Nvk25f36H" }, StringSplitOptions.None);
                // Example: record written 10 days ago with 15 days gives no_of_days 10 and
                // days_left 5, so true; Convert.ToInt32 rounds fractional days to the nearest
                // whole number. A date that fails to parse throws and ends in false.
                DateTime exp_date = Convert.ToDateTime(split_value[0]);
                TimeSpan m = DateTime.Now - exp_date;
                int no_of_days = Convert.ToInt32(m.TotalDays);
                total_days = Convert.ToInt32(split_value[1]);
                days_left = total_days - no_of_days;
                license_type = licenseType.Trial;
                // days_left of 0 or less means the trial is over, while license_type stays Trial
                // so validateProduct reports a trial expiry.
                if (days_left > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Reads from license store
        /// </summary>
        private string ReadLicense()
        {

            try
            {
                
                // The same application|product key that ActivateLicense passes to CheckStoredKey.
                string dir = License().AppliactionName + "|" + License().ProductName;
                return new LicenseStore().LoadValue(dir);
            }
            catch
            {
                
                
            }
            // Reached only when LoadValue throws; returns a fixed decrypted value instead of the
            // stored one.
            return VMCommon.VMStringCipher.Decrypt("9Wz6n7ZHpodoKBrrV9BUbA==", "6hb85LUSP84S");
        }
        bool IsValidLicense(string[] o)
        {

            // Short-circuits: a device mismatch skips ValidateProductInfo, so license_type keeps
            // its earlier value; fewer than two parts throws, which IsLicense catches as false.
            return ValidateDeviceId(o[0]) && ValidateProductInfo(o[1]);
        }
        /// <summary>
        /// Matches Device ID
        /// </summary>
        public bool ValidateDeviceId(string deviceInfo)
        {
            // The decrypted license device id must match all three constructor parts in order;
            // fewer than three parts throws to the caller.
            string[] allow = null;
            allow = VMCommon.VMStringCipher.Decrypt(deviceInfo, "6hb85LUSP84S").Split(new string[] { "6hb85LUSP84S" }, StringSplitOptions.None);
            if (allow[0] == device_part1 && allow[1] == device_part2 && allow[2] == device_part3)
                return true;
            return false;
        }

        private bool ValidateProductInfo(string o)
        {
            // The decrypted separator is both key and delimiter; the parts are [0] application,
            // [1] product, [2] version and [3] day count, the last read by GetLicenseDays.
            string separator = VMCommon.VMStringCipher.Decrypt("RvTBqECyMAymmzWTkW6LDQ==", "6hb85LUSP84S");
            string[] dParts = VMCommon.VMStringCipher.Decrypt(o, separator).Split(new string[] { separator }, StringSplitOptions.None);
            string decodeVersion = dParts[2];
            // The type is set before the name check, so a license for another product can still
            // leave Full or Batch behind.
            if (decodeVersion == "None")
            {
                this.license_type = licenseType.Full;
            }
            else if (decodeVersion == "Batch")
            {
                this.license_type = licenseType.Batch;
            }
            else
            {
                this.license_type = licenseType.Unknown;
            }
            if (dParts[0] == application_name && dParts[1] == product_name)
            {
                if (dParts[2] == "None")
                {
                    return true;
                }
                // Only the version values None and Batch are accepted.
                return dParts[2] == "Batch";
            }
            return false;
        }
        /// <summary>
        /// Returns the version field, index 2, of an encrypted product-info string in the same
        /// layout ValidateProductInfo reads.
        /// </summary>
        string GetLicenseVersion(string o)
        {
            string separator = VMCommon.VMStringCipher.Decrypt("RvTBqECyMAymmzWTkW6LDQ==", "6hb85LUSP84S");
            return VMCommon.VMStringCipher.Decrypt(o, separator).Split(new string[] { separator }, StringSplitOptions.None)[2];
        }

        /// <summary>
        /// Returns the day-count field, index 3, used for Limited activations; a string with fewer
        /// than four parts throws.
        /// </summary>
        string GetLicenseDays(string o)
        {
            string separator = VMCommon.VMStringCipher.Decrypt("RvTBqECyMAymmzWTkW6LDQ==", "6hb85LUSP84S");
            return VMCommon.VMStringCipher.Decrypt(o, separator).Split(new string[] { separator }, StringSplitOptions.None)[3];
        }

        public bool ActivateLicense(string licenseKey)
        {
            try
            {
                // The raw encrypted id goes into the stored license, while the decrypted form is
                // sent to the server.
                string param_deviceID = VMDeviceId.getDeviceId("1");
                string deviceInfo = VMCommon.VMStringCipher.Decrypt(param_deviceID, "6hb85LUSP84S");
                string url = License().AppliactionName
                + "|" + License().ProductName;
                System.Net.WebClient client = new System.Net.WebClient();
                client.BaseAddress = Environment.GetEnvironmentVariable("VWLICENSE_SERVER");
                string result = client.DownloadString("KeepMe!getProductVersion!productName_equal_" + url + "!and_licenseKey_equal_" + licenseKey + "!clientMacAddress_equal_" + deviceInfo);
                // A reply containing "Success" is expected to carry an encrypted payload after the
                // "^64Nvk25f36H" separator; replies of 29 characters or fewer are treated as
                // lacking one.
                if (result.Contains("Success"))
                {
                    if (result.Length <= 29)
                    {
                        MessageBox.Show("License Activation Failed!", "License: " + result);
                        return false;
                    }
                    result = result.Split(new string[] { "^64Nvk25f36H" }, StringSplitOptions.None)[1];
                    string version = GetLicenseVersion(result);
                    // Builds the license text IsLicense later decrypts: device id, long separator,
                    // product info, encrypted with that same long key.
                    string dv = VMCommon.VMStringCipher.Encrypt(param_deviceID
                        + "lN4AX29izdX5ItJsHR1H0qHkInd35d33VbbTaKWPjIb/B4DmHtah2jCQhQpfed6Pm+x/EF/tt9I="
                        + result, "lN4AX29izdX5ItJsHR1H0qHkInd35d33VbbTaKWPjIb/B4DmHtah2jCQhQpfed6Pm+x/EF/tt9I=");
                    LicenseStore lic_dev_info = new LicenseStore();
                    // Limited keys become a dated record like the trial one, e.g. a day field of
                    // "30" stores now with 30 days and sets Trial; a non-numeric day field throws
                    // and ends in false.
                    if (version == VWLicense.licenseType.Limited.ToString())
                    {
                        total_days = 0;
                        string string_license = CommonFiles.productNameForReg.getstring(url);
                        total_days = Convert.ToInt32(GetLicenseDays(result));
                        DateTime date_install = DateTime.Now;
                        string compdate = date_install.ToString() + "$64Nvk25f36H" + total_days;
                        lic_dev_info.StoreValue(string_license, VMCommon.VMStringCipher.Encrypt(compdate, "$64Nvk25f36H"));
                        license_type = licenseType.Trial;
                        return true;
                    }
                    // For Full and Batch the outcome is whatever LicenseStore.CheckStoredKey
                    // returns for the built license and key; any other version returns false.
                    if (version == VWLicense.licenseType.Full.ToString() || version == VWLicense.licenseType.Batch.ToString())
                    {
                        return lic_dev_info.CheckStoredKey(dv, url);
                    }
                    return false;
                }
                else if (result == "Invalid")
                {
                    MessageBox.Show("License Activation Failed!", "Invalid License Key!");
                    return false;
                }
                else if (result == "Used")
                {
                    MessageBox.Show("License Activation Failed!", "License Key already in use!");
                    return false;
                }
                else
                {
                    MessageBox.Show("License Activation Failed!", "License: " + result);
                    return false;
                }
            }
            catch
            {
                // Network, parsing or storage errors all end in false without a dialog.
                return false;
            }
        }
        #endregion
    }
    
    #endregion
}
