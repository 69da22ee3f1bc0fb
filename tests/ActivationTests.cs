/*
 * Tests licence activation against a licence server found through the VWLICENSE_SERVER environment
 * variable on a free loopback port. A refused key shows one message, returns false and leaves the
 * trial in place. A server that can't be reached returns false without any message. Dispose clears
 * the variable and kills the server process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace VWChecker.Tests
{
    public class ActivationTests : IDisposable
    {
        readonly string server = "http://127.0.0.1:" + FreePort() + "/";
        Process stand_in;

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, which is read back and released
        /// so the server can listen on it.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VWLICENSE_SERVER", null);
            if (stand_in != null)
            {
                stand_in.Kill();
            }
        }

        [Fact]
        public void StandInServerRefusesKeys()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseServer.exe");
            stand_in = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + server) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the server's first line so that activation isn't tried before it listens.
            Assert.StartsWith("Licence server stand-in listening", stand_in.StandardOutput.ReadLine());
            Environment.SetEnvironmentVariable("VWLICENSE_SERVER", server);
            VWLicense license = Dialogs.NewProduct();
            Assert.True(license.IsLicense());

            foreach (string key in new[] { "ABCD-1234", "" })
            {
                bool result = true;
                Assert.Equal(new[] { "Invalid License Key!: License Activation Failed!" }, Dialogs.Answer(() => result = license.ActivateLicense(key)));
                Assert.False(result);
                // The server prints one line per request, so the next line is this key's request,
                // including for the empty key.
                string request = stand_in.StandardOutput.ReadLine();
                Assert.Contains("productName=VWCheckerTests|" + license.ProductName + " and_licenseKey=" + key + " clientMacAddress=", request);
            }
            Assert.True(license.IsLicense());
            Assert.Equal(VWLicense.licenseType.Trial, license.LicenseType);
        }

        [Fact]
        public void UnreachableServerRefusesSilently()
        {
            // No server is started in this test, so nothing listens on the chosen port.
            Environment.SetEnvironmentVariable("VWLICENSE_SERVER", server);
            VWLicense license = Dialogs.NewProduct();
            bool result = true;
            Assert.Empty(Dialogs.Answer(() => result = license.ActivateLicense("ABCD-1234")));
            Assert.False(result);
        }
    }
}
