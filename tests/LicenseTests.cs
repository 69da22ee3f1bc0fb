/*
 * Tests the trial flow and its message boxes. A new product starts a 15-day trial and offers a
 * download. A trial warns when 3 days are left and is refused once it has ended. A record the
 * cipher can't decrypt is no licence. The device id matches only this machine, and the online
 * check on a trial passes silently.
 */
using System;
using CommonFiles;
using VMCommon;
using Xunit;

namespace VWChecker.Tests
{
    public class LicenseTests
    {
        const string Purchase = "License: Do you want to Download a License?";

        /// <summary>
        /// Stores a trial record that started the given number of days ago. The record is the start
        /// date and 15 joined by "$64Nvk25f36H", encrypted with that phrase, under the product's
        /// trial record name.
        /// </summary>
        static VWLicense TrialStartedDaysAgo(int days)
        {
            VWLicense license = Dialogs.NewProduct();
            string record = DateTime.Now.AddDays(-days).ToString() + "$64Nvk25f36H" + 15;
            new LicenseStore().StoreValue(productNameForReg.getstring(license.AppliactionName + "|" + license.ProductName), VMStringCipher.Encrypt(record, "$64Nvk25f36H"));
            return license;
        }

        [Fact]
        public void FirstUseStartsFifteenDayTrial()
        {
            VWLicense license = Dialogs.NewProduct();
            bool result = false;
            Assert.Equal(new[] { Purchase }, Dialogs.Answer(() => result = license.checkProductLicense()));
            Assert.True(result);
            Assert.Equal(VWLicense.licenseType.Trial, license.LicenseType);

            // The second check finds the record the first one stored, so it shows no message and
            // all 15 days remain.
            Assert.Empty(Dialogs.Answer(() => result = license.checkProductLicense()));
            Assert.True(result);
            Assert.Equal(15, license.No_of_days_left);
        }

        [Fact]
        public void TrialWarnsThreeDaysBeforeItEnds()
        {
            // 12 days into a 15-day trial leaves 15 − 12 = 3 days, the number the warning names.
            VWLicense license = TrialStartedDaysAgo(12);
            bool result = false;
            Assert.Equal(new[] { "License: Your License will expire in 3 days!", Purchase }, Dialogs.Answer(() => result = license.checkProductLicense()));
            Assert.True(result);
        }

        [Fact]
        public void ExpiredTrialIsRefused()
        {
            // 20 days is 5 past the 15-day trial, so the check returns false.
            VWLicense license = TrialStartedDaysAgo(20);
            bool result = true;
            Assert.Equal(new[] { "License: Trial License Expired!", Purchase }, Dialogs.Answer(() => result = license.checkProductLicense()));
            Assert.False(result);
        }

        [Fact]
        public void TrialRecordTheCipherDidNotMakeIsNoLicense()
        {
            VWLicense license = Dialogs.NewProduct();
            new LicenseStore().StoreValue(productNameForReg.getstring(license.AppliactionName + "|" + license.ProductName), "not a record");
            Assert.False(license.IsLicense());
        }

        [Fact]
        public void DeviceIdTiesTheLicenceToThisMachine()
        {
            VWLicense license = Dialogs.NewProduct();
            Assert.True(license.ValidateDeviceId(VMDeviceId.getDeviceId("1")));
            // Built the same way as getDeviceId, but the MAC address and machine name differ from
            // this machine's.
            string other = VMStringCipher.Encrypt("000000000000" + "6hb85LUSP84S" + "other-machine" + "6hb85LUSP84S" + Environment.UserName, "6hb85LUSP84S");
            Assert.False(license.ValidateDeviceId(other));
        }

        [Fact]
        public void OnlineCheckOnTrialPassesSilently()
        {
            VWLicense license = Dialogs.NewProduct();
            Assert.True(license.IsLicense());
            bool result = false;
            Assert.Empty(Dialogs.Answer(() => result = license.CheckOnlineStatus()));
            Assert.True(result);
        }
    }
}
