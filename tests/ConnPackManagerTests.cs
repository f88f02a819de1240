using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// The connpack manager screen's jobs: the installed versions of a connpack and the one active
    /// for a tool are read (Mono's registry gives key names in lower case), also for a connpack of
    /// an ungrouped group of the group map, and the version the
    /// user chooses is written to the connpack list the set-latest job also keeps, also for a tool the
    /// list does not hold yet.
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class ConnPackManagerTests
    {
        /// <summary>
        /// A tool with IEDA_ConnPack 1.0 and 2.0 installed (each version key also gets the given
        /// values) and 2.0 active in the connpack list.
        /// </summary>
        private static void Prepare(TestMachine machine, params string[] versionValues)
        {
            const string Package = @"Software\DRAVEVIO\Products\SA Connectivity Packages\IEDA_ConnPack\";
            machine.Seed(@"SOFTWARE\DRAVEVIO MV AG\IED Configurator\Products\Tool", "ProductName", "DNP3 OPC Server", "ProductVersion", "PCM600", "IsHidden", "0");
            foreach (string version in new[] { "1.0", "2.0" })
            {
                machine.Seed(Package + version, new[] { Definitions.IED_REL_VERSION_REGKEY, version }.Concat(versionValues).ToArray());
            }
            var tool = new ConnPackList("tool");
            tool.Add(new ConnPack("ieda_connpack", "2.0"));
            var list = new ProductList();
            list.Add(tool);
            Directory.CreateDirectory(Path.GetDirectoryName(machine.ListFile));
            ProductList.Serialize(machine.ListFile, list);
        }

        [Fact]
        public void TheChosenVersionBecomesTheToolsActiveVersion()
        {
            using (var machine = new TestMachine())
            {
                Prepare(machine);

                var manager = new ConnectivityPackageManager();
                manager.ReadCurrentInstallation(new ConnPackGroupVersionMapConfiguration { ConnPackGroups = new ConnPackGroup[0] }, null, "None");
                CompatibleIEDProductInstalled pack = manager.PCMConnPackConfiguration.PCMVersions.Single().IEDProduct.Single();
                Assert.Equal(new[] { "1.0", "2.0" }, pack.VersionInstalled);
                Assert.Equal("2.0", pack.ActiveVersion);

                var chosen = new Dictionary<string, ConnectivityPackageDetails> { { "ieda_connpack", new ConnectivityPackageDetails { ConnectivityPackageChangedVersion = "1.0" } } };
                manager.SetActiveConnPackList(new Dictionary<string, Dictionary<string, ConnectivityPackageDetails>> { { "tool", chosen }, { "newtool", chosen } }, "None");

                ConnPack active = ProductList.Deserialize(machine.ListFile).GetItemByName("tool").GetItemByName("ieda_connpack");
                Assert.Equal("1.0", active.Version);
                Assert.True(active.ForceOlderVersion);
                Assert.Equal("1.0", ProductList.Deserialize(machine.ListFile).GetItemByName("newtool").GetItemByName("ieda_connpack").Version);
            }
        }

        [Fact]
        public void AnUngroupedGroupListsItsInstalledVersionsAndTheActiveOne()
        {
            using (var machine = new TestMachine())
            {
                Prepare(machine, "Is64BitCompatible", "YES");

                var manager = new ConnectivityPackageManager();
                var group = new ConnPackGroup { IEDGroupName = "IED family A", SearchKeyWord = "ieda", DisplayOrder = 1, IsGrouped = false };
                manager.ReadCurrentInstallation(new ConnPackGroupVersionMapConfiguration { ConnPackGroups = new[] { group } }, null, "None");

                CompatibleIEDProductInstalled pack = manager.PCMConnPackConfiguration.PCMVersions.Single().IEDProduct.Single();
                Assert.Equal("IED family A", pack.IEDSeriesName);
                Assert.Equal(new[] { "1.0", "2.0" }, pack.VersionInstalled.OrderBy(version => version));
                Assert.Equal("2.0", pack.ActiveVersion);
            }
        }
    }
}
