/*
 * Runs a licence check from the command line. It builds the licence for the application and
 * product given as the first two arguments, then prints the check's result, type and days left,
 * and the online status. If a third argument is given, it activates that key.
 */
using System;
using VWChecker;

namespace Example
{
    /// <summary>
    /// Does a plug-in's part: Example.exe application product [licence key]
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Fewer than two arguments makes args[1] throw IndexOutOfRangeException.
            VWLicense license = VWLicense.License(args[0], args[1]);
            bool licensed = license.checkProductLicense();
            Console.WriteLine("checkProductLicense: " + licensed + ", LicenseType: " + license.LicenseType + ", No_of_days_left: " + license.No_of_days_left);
            Console.WriteLine("CheckOnlineStatus: " + license.CheckOnlineStatus());
            if (args.Length > 2)
            {
                Console.WriteLine("ActivateLicense: " + license.ActivateLicense(args[2]));
            }
        }
    }
}
