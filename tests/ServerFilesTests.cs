/*
 * Checks that ServerList and Regions both parse the serverlist XML at Config.ServerlistPath into
 * node lists whose attributes are read by name. It also checks that each loader throws when the
 * file is absent.
 */
using System;
using Xunit;

namespace sekaibrowser.Tests
{
    public class ServerFilesTests : TempLayout
    {
        [Fact]
        public void ServerListAndRegions_LoadFromServerlistXml()
        {
            CopyData("serverlist.xml", Config.ServerlistPath);

            ServerList.LoadData();
            Regions.LoadData();

            Assert.Equal(2, Regions.RegionsNode.Count);
            Assert.Equal("日本", Regions.RegionsNode[0].Attributes.GetNamedItem("name").Value);
            Assert.Equal(5, ServerList.SettingsNode.Count);
            Assert.Equal("localhost", ServerList.SettingsNode[0].Attributes.GetNamedItem("host").Value);
            // Attributes stay strings: the port is "2222", not a number.
            Assert.Equal("2222", ServerList.SettingsNode[0].Attributes.GetNamedItem("port").Value);
            // The region attribute keeps the raw comma-separated text "1,2" and is not split.
            Assert.Equal("1,2", ServerList.SettingsNode[4].Attributes.GetNamedItem("region").Value);
        }

        [Fact]
        public void ServerListAndRegions_FailWithoutServerlistXml()
        {
            // The fresh layout has no serverlist file, so each loader must fail on its own.
            Assert.ThrowsAny<Exception>(() => ServerList.LoadData());
            Assert.ThrowsAny<Exception>(() => Regions.LoadData());
        }
    }
}
