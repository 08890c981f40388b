/*
 * Checks that Constants gives built-in defaults until LoadData reads the constants XML at
 * Config.ConstantDatPath. It also checks that the server-list and update URLs switch to registry
 * values under Constants.SETTINGS_REGKEY in the current-user hive when those values exist.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace sekaibrowser.Tests
{
    public class ConstantsTests : TempLayout
    {
        [Fact]
        public void Defaults_ThenConstXmlValuesAfterLoadData()
        {
            // These are read before any constants file is written into the fresh temporary layout.
            Assert.Equal("tunnel-account", Constants.SSHUSER);
            Assert.Equal(5555, Constants.LPORT);
            Assert.Equal("127.0.0.1", Constants.RHOST);
            Assert.Equal(3128, Constants.RPORT);

            // RHOST is left out and RPORT has no value attribute. LPORT is given as the text
            // "6666", so the check below shows that LoadData converts it to the int 6666.
            File.WriteAllText(Config.ConstantDatPath,
                "<constants><const name=\"SSHUSER\" value=\"other-account\"/><const name=\"LPORT\" value=\"6666\"/><const name=\"RPORT\"/></constants>");
            Constants.LoadData();

            Assert.Equal("other-account", Constants.SSHUSER);
            Assert.Equal(6666, Constants.LPORT);
            //項目が無い，または value が無い定数は既定値
            Assert.Equal("127.0.0.1", Constants.RHOST);
            Assert.Equal(3128, Constants.RPORT);
        }

        [Fact]
        public void RegistryValues_ReplaceServerListAndUpdateUrls()
        {
            // Passing false means no error is raised if the key is absent. Clearing the key first
            // makes the next two asserts see the built-in URLs.
            Registry.CurrentUser.DeleteSubKeyTree(Constants.SETTINGS_REGKEY, false);
            Assert.Equal("https://www.browser-provider.example/support/browser/serverlist.xml", Constants.serverlist_url);
            Assert.Equal("https://www.browser-provider.example/support/browser/app_update.xml", Constants.update_url);

            // Disposing the key writes the values before the properties are read again.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.SETTINGS_REGKEY))
            {
                key.SetValue("SERVERLIST", "file:///C:/stubs/server/serverlist.xml");
                key.SetValue("UPDATEFILE", "file:///C:/stubs/server/update.xml");
            }
            try
            {
                // The same property that returned the default a moment ago now returns the
                // registry value, so the URL is not fixed at its first read.
                Assert.Equal("file:///C:/stubs/server/serverlist.xml", Constants.serverlist_url);
                Assert.Equal("file:///C:/stubs/server/update.xml", Constants.update_url);
            }
            finally
            {
                // Removes the key so that later tests and the current user's own settings don't
                // pick up these URLs.
                Registry.CurrentUser.DeleteSubKeyTree(Constants.SETTINGS_REGKEY, false);
            }
        }
    }
}
