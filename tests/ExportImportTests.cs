using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// Export of the chosen downloads of a connected machine to a folder, and import and install of
    /// that folder on a machine in offline installation mode.
    /// </summary>
    [Collection(UpdateServer.Collection)]
    public class ExportImportTests
    {
        /// <summary>Where the tool's hotfix is downloaded, below the spared folder or the offline source.</summary>
        private static readonly string HotfixDownload = Path.Combine("PCM_IEDPackages", "2.12", "Hotfix 1", "PCMHotfix", "PCMHotfix.msi");

        /// <summary>Where the connpack of device type IEDA is downloaded, below the spared folder.</summary>
        private static readonly string ConnPackDownload = Path.Combine("PCM_IEDTempDwnld", "IEDA", "1.0", "IEDA_ConnPack", "IEDA_ConnPack.msi");

        private readonly UpdateServer mServer;

        public ExportImportTests(UpdateServer server)
        {
            mServer = server;
        }

        /// <summary>Starts an export or import and waits for its completion event.</summary>
        private static ExportOrImportEventArgs Run(ExportOrImportUtility utility, System.Action start)
        {
            ExportOrImportEventArgs result = null;
            using (var done = new ManualResetEvent(false))
            {
                utility.ExportOrImportCompletedEvent += e => { result = e; done.Set(); };
                start();
                Assert.True(done.WaitOne(30000));
            }
            return result;
        }

        /// <summary>
        /// Marks what the machine holds, as the program does before it builds commands (the tool
        /// is installed, the hotfix downloaded when it lies where its download goes), and chooses
        /// the tool's hotfix on the recommended screen.
        /// </summary>
        private static void ChooseHotfix(PCMProductConfiguration pcm, IUpdateManagerConfiguration settings)
        {
            new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(pcm, null, null, null, null, settings);
            pcm.Products.Single().PCMProductHotFixes.Single().IsSelected = true;
        }

        /// <summary>
        /// On a machine with the tool installed and registered (its connpack mapping makes IEDA's
        /// connpack supported): checks the server, downloads the tool's hotfix (a copy) and, through
        /// the connpack download job, IEDA's connpack ticked for it; marks what the machine holds,
        /// as the main window does after each job, and exports both, ticked on the export screen,
        /// to the package folder.
        /// </summary>
        internal static void ExportDownloads(UpdateServer server, TestMachine machine, string package)
        {
            UpdateManagerSettingConfiguration settings = UpdateFilesTests.Settings(machine, server);
            machine.Seed(@"Software\DRAVEVIO\Products\PCM600", "Installed", "1");
            using (UpdateXMLFileManager files = UpdateFilesTests.Check(settings, server, new List<UpdateXMLFileManagerStatusEventArgs>()))
            {
                PCMProducts tool = files.PCMProduct.Products.Single();
                machine.SeedInstalled(tool.MsiGuid);
                string download = Path.Combine(settings.SparedFilesLocation, HotfixDownload);
                Directory.CreateDirectory(Path.GetDirectoryName(download));
                File.Copy(Path.Combine(UpdateFilesTests.StandIn, "Packages", "PCMHotfix.msi"), download);
                var machineState = new ReadCurrentMachineConfiguration();
                machineState.ReadCurrentMachineSetting(files.PCMProduct, null, null, null, files.PCMConnPackDependecyMatrix, settings);
                IEDProducts iedA = files.PCMConnPackDependecyMatrix.Products.Single(p => p.IEDType == "IEDA");
                iedA.IEDConnPack.Single().IsSelectedInConnPack = true;
                server.Run((manager, completed) =>
                {
                    var connPacks = new OnlineConnectivityPackageManager(manager, settings);
                    connPacks.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                    connPacks.DownloadAndInstall(true, false, files.PCMConnPackDependecyMatrix);
                });
                machineState.ReadCurrentMachineSetting(files.PCMProduct, null, null, null, files.PCMConnPackDependecyMatrix, settings);
                iedA.IsSelectedInExportUpdates = iedA.IEDConnPack.Single().IsSelectedInExportUpdates = tool.PCMProductHotFixes.Single().IsSelectedInExportUpdates = true;
                Directory.CreateDirectory(package);

                var export = new ExportOrImportUtility(settings) { DestinationFolderPath = package, SelectedScreenInUM = SelectedScreen.Expert };
                Assert.True(Run(export, () => export.Export(files.PCMProduct, files.SABProductConfiguration, files.PCMConnPackDependecyMatrix, files.GeneralProductUpdates, files.UpdateManagerUpdates)).IsExportOrImportSuccessful);
            }
        }

        /// <summary>
        /// On a machine in offline installation mode whose offline source is the package: loads
        /// the update files from it, chooses the hotfix there and imports it, installing through
        /// the given install manager.
        /// </summary>
        internal static ExportOrImportEventArgs Import(UpdateServer server, TestMachine machine, string package, MultiFileInstallManager manager = null, System.Action<bool, MultiFileInstallManagerCompletedEventArg> installed = null)
        {
            var settings = new UpdateManagerSettingConfiguration
            {
                IsOfflineInstalltionMode = true,
                OfflineServerPath = package,
                SparedFilesLocation = Path.Combine(machine.Folder, "imported"),
                LogFilesLocation = Path.Combine(machine.Folder, "log"),
                SelectedLanguages = new string[0],
            };
            using (var files = new UpdateXMLFileManager(settings, server.DownloadManager))
            using (var loaded = new ManualResetEvent(false))
            {
                files.UpdateXMlFileUpdateManagerStatusEvent += status => loaded.Set();
                files.CheckOfflineUpdates(true);
                Assert.True(loaded.WaitOne(30000));
                ChooseHotfix(files.PCMProduct, settings);

                RecommendedUpdatesManager updates = null;
                if (manager != null)
                {
                    updates = new RecommendedUpdatesManager(manager, null, settings);
                    updates.RecommendedUpdatesManagerDownloadInstallCompletedEvent += (success, e) => installed(success, e);
                }
                var import = new ExportOrImportUtility(settings, updates) { DestinationFolderPath = settings.SparedFilesLocation, SourceFolderPath = package, SelectedScreenInUM = SelectedScreen.RecommendedUpdates };
                return Run(import, () => import.ImportAndInstall(files.PCMProduct, files.SABProductConfiguration, files.PCMConnPackDependecyMatrix, files.GeneralProductUpdates, files.UpdateManagerUpdates));
            }
        }

        [Fact]
        public void AnExportedFolderIsImportedAndInstalled()
        {
            using (var machine = new TestMachine())
            {
                string package = Path.Combine(machine.Folder, "package");
                ExportDownloads(mServer, machine, package);
                ExportOrImportEventArgs imported = null;

                var installed = mServer.Run((manager, completed) => imported = Import(mServer, machine, package, manager, completed));

                Assert.True(File.Exists(Path.Combine(package, ConnPackDownload)));
                Assert.True(imported.IsExportOrImportSuccessful);
                Assert.Empty(imported.FailedItems);
                Assert.True(File.Exists(Path.Combine(machine.Folder, "imported", HotfixDownload)));
                Assert.True(installed.Item1);
                Assert.Contains("/package " + Path.Combine(package, HotfixDownload), File.ReadAllText(installed.Item2.AllCommands.Values.Single().MsiLogFile));
            }
        }
    }
}
