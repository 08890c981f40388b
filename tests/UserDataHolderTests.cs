/*
 * Tests the user settings store. LoadData reads the XML at Config.ConfigDatPath into
 * UserDataHolder.Data and adds a missing USEPROXY entry. SaveData persists changed fields, with
 * the password kept in its pwdenc form. A broken main file is recovered from a ".tmp" copy beside
 * it.
 */
using System;
using System.IO;
using Xunit;

namespace sekaibrowser.Tests
{
    public class UserDataHolderTests : TempLayout
    {
        /// <summary>
        /// Unclosed elements, so parsing this text fails.
        /// </summary>
        const string Broken = "<configuration><userSettings>";

        [Fact]
        public void LoadData_AddsMissingUseProxyAndSavesIt()
        {
            // The file holds only RADUSER, so USEPROXY is missing.
            File.WriteAllText(Config.ConfigDatPath,
                "<configuration><userSettings><sekaiburowser.Properties.Settings>"
                + "<setting name=\"RADUSER\" serializeAs=\"String\"><value>sk111</value></setting>"
                + "</sekaiburowser.Properties.Settings></userSettings></configuration>");

            UserDataHolder.LoadData();

            Assert.Equal(0, UserDataHolder.Data.USEPROXY);
            Assert.Equal("sk111", UserDataHolder.Data.RADUSER);
            // The file itself is checked, showing that LoadData saved the added USEPROXY entry
            // rather than only setting it in memory.
            Assert.Contains("name=\"USEPROXY\"", File.ReadAllText(Config.ConfigDatPath));
        }

        [Fact]
        public void SavedAccount_IsReadBackWithItsPassword()
        {
            CopyData("config.xml", Config.ConfigDatPath);
            UserDataHolder.LoadData();
            UserDataHolder.Data.RADUSER = "sk123456";
            // RADPASS holds the pwdenc output, never the plain text. The two asserts after the
            // reload confirm this.
            UserDataHolder.Data.RADPASS = Util.pwdenc("パスワード1");
            UserDataHolder.Data.SAVEINFO = 1;
            UserDataHolder.Data.USEPROXY = 1;
            UserDataHolder.SaveData();

            UserDataHolder.LoadData();

            Assert.Equal("sk123456", UserDataHolder.Data.RADUSER);
            Assert.NotEqual("パスワード1", UserDataHolder.Data.RADPASS);
            Assert.Equal("パスワード1", Util.pwddec(UserDataHolder.Data.RADPASS));
            Assert.Equal(1, UserDataHolder.Data.SAVEINFO);
            Assert.Equal(1, UserDataHolder.Data.USEPROXY);
        }

        [Fact]
        public void LoadData_RecoversFromTmpCopy_AndFailsWhenBothAreBad()
        {
            File.WriteAllText(Config.ConfigDatPath, Broken);
            // With no .tmp copy present, a broken main file makes LoadData throw.
            Assert.ThrowsAny<Exception>(() => UserDataHolder.LoadData());

            CopyData("config.xml", Config.ConfigDatPath + ".tmp");
            UserDataHolder.LoadData();

            Assert.Equal(0, UserDataHolder.Data.SELECTION);
            // After recovery the main file matches the .tmp copy byte for byte, so LoadData
            // replaced the broken file with it.
            Assert.Equal(File.ReadAllText(Config.ConfigDatPath + ".tmp"), File.ReadAllText(Config.ConfigDatPath));
        }
    }
}
