/*
 * Tests UpdateStorageManager's check age, its manifest date parsing and its download against a
 * local HttpListener reached through the SoftwareUpdateUrl registry value. The download test runs
 * three cases in order. An older local manifest is replaced, an equal-dated one is kept but its
 * write time refreshed, and an unreachable URL leaves no file.
 */
namespace UpdateLibrary.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Intel.Overclocking.SDK.UpdateStorage;
    using Microsoft.Win32;
    using Xunit;

    public class UpdateStorageManagerTests : TemporaryDataFolder
    {
        /// <summary>
        /// Binds port 0 so the system assigns an unused loopback port, reads it, and releases it
        /// for the listener.
        /// </summary>
        private static Int32 FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Int32 port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void DaysSinceLastUpdateCheck_ReadsWriteTimeOfLocalManifest()
        {
            // With no Update.xml in the fresh folder, the manager reports 9999 days.
            Assert.Equal(9999, UpdateStorageManager.Instance.DaysSinceLastUpdateCheck());
            File.Copy(SampleManifest, LocalUpdateFile);
            // Backdating the write time by three days must give 3, so the age comes from the
            // file's write time, not its content.
            File.SetLastWriteTime(LocalUpdateFile, DateTime.Now.AddDays(-3));
            Assert.Equal(3, UpdateStorageManager.Instance.DaysSinceLastUpdateCheck());
        }

        [Theory]
        [InlineData("<UpgradePackage ProductName=\"P\" Date=\"2026-11-30\" Version=\"1.0\" Platform=\"X\" />", 2026)]
        [InlineData("<Root />", 1)]
        [InlineData("<Root><UpgradePackage ProductName=\"P\" Date=\"2026-11-30\" /><UpgradePackage ProductName=\"P\" Date=\"2026-11-30\" /></Root>", 1)]
        public void ProcessUpdateFile_NeedsExactlyOneUpgradePackage(String manifest, Int32 year)
        {
            // Only the manifest with a single UpgradePackage yields its date's year; zero or two
            // packages give year 1, that of DateTime's default.
            Assert.Equal(year, new UpdateStorageManager().ProcessUpdateFile(new MemoryStream(Encoding.UTF8.GetBytes(manifest))).Year);
        }

        [Fact]
        public void DownloadLatestUpdateFile_SavesNewerManifestElseTouchesLocalFile()
        {
            byte[] served = File.ReadAllBytes(SampleManifest);
            String url = "http://127.0.0.1:" + FreePort() + "/";
            using (HttpListener listener = new HttpListener())
            using (RegistryKey applicationKey = Registry.CurrentUser.CreateSubKey("Software\\Intel\\XTU"))
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task.Run(() =>
                {
                    // Exactly two requests are served, one for each download call aimed at this
                    // listener.
                    for (int request = 0; request < 2; request++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.OutputStream.Write(served, 0, served.Length);
                        context.Response.Close();
                    }
                });
                applicationKey.SetValue("SoftwareUpdateUrl", url + "Update.xml");
                try
                {
                    File.WriteAllText(LocalUpdateFile, "<UpgradePackage Date=\"2026-01-01\" />");
                    Assert.True(UpdateStorageManager.Instance.DownloadLatestUpdateFile());
                    Assert.Equal(served, File.ReadAllBytes(LocalUpdateFile));

                    String sameDate = "<UpgradePackage Date=\"2026-11-30\" />";
                    File.WriteAllText(LocalUpdateFile, sameDate);
                    // Setting the write time five days back means the zero-day result after the
                    // call proves the file was touched though its content stayed.
                    File.SetLastWriteTime(LocalUpdateFile, DateTime.Now.AddDays(-5));
                    Assert.True(UpdateStorageManager.Instance.DownloadLatestUpdateFile());
                    Assert.Equal(sameDate, File.ReadAllText(LocalUpdateFile));
                    Assert.Equal(0, UpdateStorageManager.Instance.DaysSinceLastUpdateCheck());

                    File.Delete(LocalUpdateFile);
                    // A fresh port with no listener makes the download fail; the method still
                    // returns true and creates no file.
                    applicationKey.SetValue("SoftwareUpdateUrl", "http://127.0.0.1:" + FreePort() + "/Update.xml");
                    Assert.True(UpdateStorageManager.Instance.DownloadLatestUpdateFile());
                    Assert.False(File.Exists(LocalUpdateFile));
                }
                finally
                {
                    // Removing the value in finally clears the test URL from the registry even
                    // when an assertion fails.
                    applicationKey.DeleteValue("SoftwareUpdateUrl");
                }
            }
        }
    }
}
