/*
 * Tests how Util.pwddec falls back on bad input, the proxy credentials file written for the
 * browser extension, and the line format SystemLog appends.
 */
using System;
using System.IO;
using SBCommon;
using Xunit;

namespace sekaibrowser.Tests
{
    public class UtilTests : TempLayout
    {
        [Fact]
        public void Pwddec_GivesEmptyForEmptyAndUndecryptableValues()
        {
            // pwddec returns "" rather than throwing in three cases: empty input, text that is not
            // Base64, and valid Base64 whose bytes don't decrypt.
            Assert.Equal("", Util.pwddec(""));
            Assert.Equal("", Util.pwddec("not base64!"));
            Assert.Equal("", Util.pwddec(Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
        }

        [Fact]
        public void UpdateProxyAuth_WritesUserThenPasswordForTheExtension()
        {
            // The folder is created first because UpdateProxyAuth writes into it.
            Config.ExtentionPath = Root + "extension\\sbauth\\1.0.0";
            Directory.CreateDirectory(Config.ExtentionPath);

            Util.UpdateProxyAuth("sk123456", "secret");

            // The user name goes on the first line and the password on the second, in plain text.
            Assert.Equal(new[] { "sk123456", "secret" }, File.ReadAllLines(Config.ExtentionPath + "\\ProxyAuth.txt"));
        }

        [Fact]
        public void SystemLog_AppendsDatedLinesWithLevelInTheLogFolder()
        {
            SystemLog.WriteLine(SystemLog.LOG_LEVEL.INFO, "start ssh connection.");
            SystemLog.WriteLine(new InvalidOperationException("接続失敗"));

            string[] lines = File.ReadAllLines(SystemLog.LogFilePath);
            // Each line reads "yyyy/MM/dd HH:mm:ss [LEVEL] message". The exception overload logs
            // at ERROR with the exception's full type name and message.
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2} \[INFO\] start ssh connection\.$", lines[0]);
            Assert.Contains("[ERROR] System.InvalidOperationException: 接続失敗", lines[1]);
        }
    }
}
