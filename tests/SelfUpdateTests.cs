using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.SolleLix;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// SolleLix.exe's engine without its window: installers matched with the update manager updates
    /// file in tests/data/SelfUpdate (its catalog in the wintrust stand-in format; it lists the
    /// sample packages PackageA/B.msi, signed with the test certificate, Unsigned.msi and a
    /// download-only ReleaseNotes.pdf) and
    /// installed through the msiexec stand-in; and the update manager's hand-off of its own
    /// updates to SolleLix.exe, with the update server stand-in.
    /// </summary>
    [Collection(UpdateServer.Collection)]
    public class SelfUpdateTests
    {
        private static readonly ResourceManager Texts = new ResourceManager("DRAVEVIO.PCM.UpdateManager.SolleLix.Dyn_UMEngineResource", typeof(UMUpdateEngine).Assembly);

        private readonly UpdateServer mServer;

        public SelfUpdateTests(UpdateServer server)
        {
            mServer = server;
        }

        /// <summary>
        /// Writes the user's settings (spared files at tests/data/SelfUpdate), copies the packages
        /// into a folder, runs the engine on them (the server put the msiexec stand-in first on
        /// PATH) and waits until the batch is done.
        /// </summary>
        private UMUpdateProgressVM Install(TestMachine machine, params string[] packages)
        {
            string data = mServer.Packages;
            string settingsFile = Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager", "UpdateManager.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            Directory.CreateDirectory(Path.Combine(machine.Folder, "log"));
            new UpdateManagerXMLSerializer().SerializeUpdateManagerSettingsConfig(
                new UpdateManagerSettingConfiguration { SparedFilesLocation = Path.Combine(data, "SelfUpdate"), LogFilesLocation = Path.Combine(machine.Folder, "log") }, settingsFile);

            string packageFolder = Path.Combine(machine.Folder, "packages");
            Directory.CreateDirectory(packageFolder);
            string[] paths = packages.Select(package => Path.Combine(packageFolder, package)).ToArray();
            foreach (string package in paths)
            {
                string source = Path.Combine(data, Path.GetFileName(package));
                if (File.Exists(source)) File.Copy(source, package); else File.WriteAllText(package, "not listed");
            }

            var progress = new UMUpdateProgressVM();
            var done = new ManualResetEventSlim();
            progress.PropertyChanged += (sender, e) => { if (progress.ProgressValue == 100) done.Set(); };
            new UMUpdateEngine().InstallUpdates(paths, progress);
            Assert.True(done.Wait(60000), "the batch did not complete");
            return progress;
        }

        /// <summary>
        /// A check of the server brings its update of the update manager (one that needs the update
        /// manager to restart) and the updates file SolleLix.exe matches installers with; once the
        /// software updates job has downloaded and installed the ticked update, the main window's
        /// call starts SolleLix.exe beside the update manager with the downloaded installer.
        /// </summary>
        [Fact]
        public void AnUpdateOfTheUpdateManagerIsHandedToSolleLix()
        {
            using (var machine = new TestMachine())
            {
                UpdateManagerSettingConfiguration settings = UpdateFilesTests.Settings(machine, mServer);
                using (UpdateXMLFileManager files = UpdateFilesTests.Check(settings, mServer, new List<UpdateXMLFileManagerStatusEventArgs>()))
                {
                    files.UpdateManagerUpdates.Products_V2.Single().IsSelectedInSoftwareUpdates = true;
                    RecommendedUpdatesManager updates = null;
                    var result = mServer.Run((manager, completed) =>
                    {
                        updates = new RecommendedUpdatesManager(manager, null, settings);
                        updates.RecommendedUpdatesManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                        updates.DownloadAndInstall(false, files.PCMProduct, files.SABProductConfiguration, files.PCMConnPackDependecyMatrix, files.GeneralProductUpdates, files.UpdateManagerUpdates);
                    });

                    string installer = result.Item2.AllCommands.Values.Single().MsiFilePath;
                    using (Process solleLix = updates.StartUpdateManagerUpdateEngine(result.Item2))
                    {
                        Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolleLix.exe"), solleLix.StartInfo.FileName);
                        Assert.Equal("\"" + installer + "\"", solleLix.StartInfo.Arguments);
                    }
                    Assert.True(File.Exists(installer));
                    Assert.Contains("<InstallableFileName>" + Path.GetFileName(installer) + "</InstallableFileName>", File.ReadAllText(Path.Combine(settings.SparedFilesLocation, "Update Files", "UpdateManagerSelfUpdates.xml")));
                }
            }
        }

        [Fact]
        public void ListedInstallersAreInstalledAndAnUnlistedOneIsReported()
        {
            using (var machine = new TestMachine())
            {
                UMUpdateProgressVM progress = Install(machine, "PackageA.msi", "PackageB.msi", "Unlisted.msi");

                Assert.Equal(new[] { "PackageA", "PackageB" }, progress.UpdateManagerUpdates.Select(row => row.Name));
                Assert.All(progress.UpdateManagerUpdates, row => Assert.Equal(Texts.GetString("UMInstalled"), row.Status));
                string packages = Path.Combine(machine.Folder, "packages");
                Assert.True(File.Exists(Path.Combine(packages, "PackageA.log")));
                Assert.True(File.Exists(Path.Combine(packages, "PackageB.log")));
                Assert.False(File.Exists(Path.Combine(packages, "Unlisted.log")));
                string log = File.ReadAllText(Directory.GetFiles(Path.Combine(machine.Folder, "log"), "PCMUMCM_*.log").Single());
                Assert.Contains("No entry in the update manager updates file for " + Path.Combine(packages, "Unlisted.msi"), log);
            }
        }

        [Fact]
        public void ADownloadOnlyPackageCountsAsInstalledAndAFailingInstallerAsFailed()
        {
            using (var machine = new TestMachine())
            {
                // The msiexec stand-in can't write PackageA's log where a folder stands, and fails.
                Directory.CreateDirectory(Path.Combine(machine.Folder, "packages", "PackageA.log"));

                UMUpdateProgressVM progress = Install(machine, "ReleaseNotes.pdf", "PackageA.msi");

                Assert.Equal(Texts.GetString("UMInstalled"), progress.UpdateManagerUpdates.Single(row => row.Name == "ReleaseNotes").Status);
                Assert.Equal(SolleLix.Constants.INSTALLEXCEPTIONMESSAGE, progress.UpdateManagerUpdates.Single(row => row.Name == "PackageA").Status);
            }
        }

        [Fact]
        public void AListedInstallerWithoutAValidSignatureIsNotInstalled()
        {
            using (var machine = new TestMachine())
            {
                UMUpdateProgressVM progress = Install(machine, "Unsigned.msi");

                Assert.Equal(Texts.GetString("UMSignatureVerificationFailed"), progress.UpdateManagerUpdates.Single().Status);
                Assert.False(File.Exists(Path.Combine(machine.Folder, "packages", "Unsigned.log")));
            }
        }
    }
}
