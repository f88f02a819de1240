using System.IO;
using System.Xml.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    [Collection(TestMachine.Collection)]
    public class SettingsTests
    {
        /// <summary>
        /// A first start, with no settings file, writes the defaults with empty selection lists (the
        /// settings screen and the screens' change checks read them); a damaged file is repaired,
        /// saved and reported.
        /// </summary>
        [Fact]
        public void DefaultsAreWrittenAndADamagedSettingsFileIsRepairedSavedAndReported()
        {
            using (var machine = new TestMachine())
            using (var dialogs = new DialogCloser())
            {
                string file = Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager", "UpdateManager.xml");
                IUpdateManagerConfiguration defaults = new UpdateManagerBL().Configuration;
                Assert.True(File.Exists(file));
                Assert.Empty(defaults.SelectedLanguages);
                Assert.Empty(defaults.SelectedDocumentationLanguages);
                Assert.Empty(defaults.SelectedPreConfigurations);

                new XElement("UpdateConfiguration",
                    new XElement("ServerAddress", ""),
                    new XElement("SparedFilesLocation", Path.Combine(machine.Folder, "spared")),
                    new XElement("LogFilesLocation", Path.Combine(machine.Folder, "log"))).Save(file);

                var bl = new UpdateManagerBL();

                Assert.Equal("https://toolupdate.example", bl.Configuration.ServerAddress);
                XElement saved = XElement.Load(file);
                Assert.Equal("https://toolupdate.example", (string)saved.Element("ServerAddress"));
                // The proxy setting is written under the settings screen's name.
                Assert.Equal("NoProxy", (string)saved.Element("CurrentProxySetting"));
                Assert.True(Directory.Exists(Path.Combine(machine.Folder, "log", "OfflineInstall")));
                Assert.Single(dialogs.Shown);
            }
        }
    }
}
