using System;
using System.Diagnostics;
using System.IO;
using WLTServer.Command;
using WLTServer.Core.Helper;
using Xunit;

namespace WLTServer.Tests
{
    public class HelperTests
    {
        [Fact]
        public void LogGoesToTheDayFileAndOldFilesAreRemoved()
        {
            string folder = Path.Combine(Path.GetTempPath(), "WebAdmLog" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, "2000-01-01.log");
            string recent = Path.Combine(folder, "recent.log");
            File.WriteAllText(old, "old");
            // Age is set by last-write time: 10 days is past the 3-day limit given to the
            // listener, 2 days is not.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
            File.WriteAllText(recent, "recent");
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-2));

            SimpleLogTraceListener listener = new SimpleLogTraceListener(folder, 3);
            Trace.Listeners.Add(listener);
            try
            {
                LogHelper.WriteLog("错误", "错误信息:", "boom");
                // The null part becomes empty, giving the double space checked below.
                LogHelper.WriteLogs("350006", new[] { null, "BindDbName", "timeout" });
            }
            finally
            {
                // Removed in finally so later traces do not go to a folder this test deletes.
                Trace.Listeners.Remove(listener);
            }

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // The day file is named by today's date as yyyy-MM-dd.
            string text = File.ReadAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
            Assert.Contains("错误 错误信息: boom", text);
            Assert.Contains("350006  BindDbName timeout", text);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InfoRefusesWithoutAuthorizationOrRegistration()
        {
            var settings = ConfigManager.Configuration.AppSettings.Settings;
            WindowHelper helper = new WindowHelper();
            Assert.Equal("500007", helper.Info);

            string[] keys = { "AuthorizationId", "AuthorizationSerial", "InstallPath", "OuterServerAddress", "InnerServerAddress" };
            try
            {
                foreach (string key in keys)
                {
                    // Empty values still count as missing, so Info stays "500007".
                    settings.Add(key, "");
                }
                Assert.Equal("500007", helper.Info);
                settings["AuthorizationId"].Value = "id";
                settings["AuthorizationSerial"].Value = "serial";
                settings["InstallPath"].Value = @"D:\web";
                // Id, serial and path set, outer address missing: "500027".
                Assert.Equal("500027", helper.Info);
                settings["OuterServerAddress"].Value = "out";
                Assert.Equal("1", helper.Info);
                settings["InnerServerAddress"].Value = "in";

                // 注册服务器的替身总是拒绝
                Assert.False(PublicClass.RegisteredStatus);
                // With both addresses set the registration check is reached; it refuses, giving
                // "2".
                Assert.Equal("2", helper.Info);
            }
            finally
            {
                // Keys are removed so the shared configuration is left as it was found.
                foreach (string key in keys)
                {
                    settings.Remove(key);
                }
            }
        }
    }
}
