/*
 * Drives downloads, installs and uninstalls through the UpdateServer fixture and the singleton
 * InstallManager. mServer.Run passes a job lambda the download manager and a completion delegate.
 * The lambda wires the job's completed event to that delegate and starts the job. Run returns a
 * tuple: Item1 is the success flag and Item2 the event args, whose AllCommands holds one install
 * command per package. The tests then inspect each command's statuses, the SHA-256 of the
 * installed file and the command line recorded in its log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    [Collection(UpdateServer.Collection)]
    public class DownloadInstallTests
    {
        private readonly UpdateServer mServer;

        public DownloadInstallTests(UpdateServer server)
        {
            mServer = server;
        }

        [Fact]
        public void ConnPacksAreDownloadedCheckedAndInstalled()
        {
            // Each published package becomes one product of the matrix, which is why two commands
            // are expected below.
            var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { UpdateServer.ConnPackProduct(mServer.Publish("PackageA.msi")), UpdateServer.ConnPackProduct(mServer.Publish("PackageB.msi")) } };
            int progressEvents = 0;

            var result = mServer.Run((manager, completed) =>
            {
                var connPacks = new OnlineConnectivityPackageManager(manager, mServer.Configuration);
                // The progress event is only counted; the test requires at least one.
                connPacks.OnlineConnectivityPackageManagerJobProgressEvent += e => progressEvents++;
                connPacks.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                connPacks.DownloadAndInstall(false, false, matrix);
            });

            Assert.True(result.Item1);
            Assert.True(progressEvents > 0);
            Assert.Equal(2, result.Item2.AllCommands.Count);
            foreach (MultiFileInstallManagerCommand command in result.Item2.AllCommands.Values)
            {
                Assert.Equal(InstallResult.Completed, command.InstallStatus);
                Assert.Equal(MultiFileDownloadResult.Done, command.DownloadCommand.DownloadStatus);
                // The hash stored with the download item must equal the SHA-256 of the file
                // actually handed to the installer.
                Assert.Equal(command.DownloadCommand.UpdateItem.InstallableHashCode, UpdateServer.Sha256(command.MsiFilePath));
                // The log must record the exact command line: the package path, /qb for basic UI
                // and /lv for verbose logging into MsiLogFile.
                Assert.Contains("Command Line: /package " + command.MsiFilePath + " /qb /lv " + command.MsiLogFile, File.ReadAllText(command.MsiLogFile));
            }
        }

        [Fact]
        public void APackageWithoutAValidSignatureIsNotInstalled()
        {
            var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { UpdateServer.ConnPackProduct(mServer.Publish("Unsigned.msi")) } };

            var result = mServer.Run((manager, completed) =>
            {
                var connPacks = new OnlineConnectivityPackageManager(manager, mServer.Configuration);
                connPacks.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                connPacks.DownloadAndInstall(false, false, matrix);
            });

            // The job reports failure. The package is stopped at signature verification, and since
            // no log file exists, the installer never ran.
            Assert.False(result.Item1);
            MultiFileInstallManagerCommand unsigned = result.Item2.AllCommands.Values.Single();
            Assert.Equal(InstallResult.SignatureVerificationFailed, unsigned.InstallStatus);
            Assert.False(File.Exists(unsigned.MsiLogFile));
        }

        [Fact]
        public void AnInstallerThatExitsWithAnErrorIsReportedAsFailed()
        {
            // A script that exits non-zero plays the failing installer. It needs a POSIX shell and
            // chmod to be executable.
            string installer = Path.Combine(mServer.Folder, "Failing.sh");
            File.WriteAllText(installer, "#!/bin/sh\nexit 1603\n");
            System.Diagnostics.Process.Start("chmod", "+x " + installer).WaitForExit();
            var command = new MultiFileInstallManagerCommand { CommandID = Guid.NewGuid(), InstallCommand = InstallCommands.InstallEXE, MsiFilePath = installer };
            var done = new System.Threading.ManualResetEventSlim();
            // InstallManager is a shared singleton, so the handler reacts only to this command and
            // ignores other tests' completions.
            InstallManager.CommandCompleted completed = c => { if (c == command) done.Set(); };
            InstallManager installManager = InstallManager.GetInstance();
            // The unsigned script would otherwise fail signature verification rather than at run
            // time. The finally block restores the setting and removes the handler so later tests
            // see the singleton unchanged.
            bool verifyFileSignature = installManager.VerifyFileSignature;
            installManager.VerifyFileSignature = false;
            installManager.CommandCompletedEvent += completed;
            try
            {
                installManager.AddForInstallation(command);
                // The command is queued and runs asynchronously; the wait allows up to 60 seconds
                // for it to finish.
                Assert.True(done.Wait(60000));
                Assert.Equal(InstallResult.Failure, command.InstallStatus);
            }
            finally
            {
                installManager.CommandCompletedEvent -= completed;
                installManager.VerifyFileSignature = verifyFileSignature;
            }
        }

        /// <summary>
        /// What the machine holds marks the update server stand-in's tool hotfix recommended, as the
        /// software updates screen lists it, for the tool installed here; once ticked, the software
        /// updates job downloads and installs it, and the key its installer writes marks it installed.
        /// </summary>
        [Fact]
        public void ProductUpdatesAreDownloadedAndInstalled()
        {
            using (var machine = new TestMachine())
            {
                UpdateManagerSettingConfiguration settings = UpdateFilesTests.Settings(machine, mServer);
                using (UpdateXMLFileManager files = UpdateFilesTests.Check(settings, mServer, new List<UpdateXMLFileManagerStatusEventArgs>()))
                {
                    PCMProducts tool = files.PCMProduct.Products.Single();
                    // Seeding the tool's MSI GUID as installed is what lets the machine read mark
                    // its single hotfix recommended.
                    machine.SeedInstalled(tool.MsiGuid);
                    // ReadCurrentMachineSetting sets flags such as IsRecommended and IsInstalled
                    // on the loaded catalog objects in place, so the hotfix object is asserted
                    // directly.
                    new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(files.PCMProduct, files.SABProductConfiguration, files.GeneralProductUpdates, files.UpdateManagerUpdates, files.PCMConnPackDependecyMatrix, settings);
                    ProductHotFix hotfix = tool.PCMProductHotFixes.Single();
                    Assert.True(hotfix.IsRecommended);
                    // Only selected hotfixes are downloaded and installed by the job below.
                    hotfix.IsSelected = true;

                    var result = mServer.Run((manager, completed) =>
                    {
                        var updates = new RecommendedUpdatesManager(manager, new OnlineConnectivityPackageManager(manager, settings), settings);
                        updates.RecommendedUpdatesManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                        updates.DownloadAndInstall(false, files.PCMProduct, files.SABProductConfiguration, files.PCMConnPackDependecyMatrix, files.GeneralProductUpdates, files.UpdateManagerUpdates);
                    });

                    Assert.True(result.Item1);
                    MultiFileInstallManagerCommand command = result.Item2.AllCommands.Values.Single();
                    // The one command must carry the hotfix's own download item.
                    Assert.Equal(hotfix.PCMHotFix, command.DownloadCommand.UpdateItem);
                    Assert.Contains("/package " + command.MsiFilePath, File.ReadAllText(command.MsiLogFile));

                    // The key a hotfix installer writes below its product's hotfix registry path.
                    machine.Seed(tool.HotFixRegistryPath + "\\" + hotfix.HotFixID);
                    new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(files.PCMProduct, files.SABProductConfiguration, files.GeneralProductUpdates, files.UpdateManagerUpdates, files.PCMConnPackDependecyMatrix, settings);
                    Assert.True(hotfix.IsInstalled);
                }
            }
        }

        /// <summary>
        /// An installed connpack, the latest of its device type as what the machine holds marks
        /// it, is removed by its product code once ticked on the uninstall screen.
        /// </summary>
        [Fact]
        public void ConnPackUninstallRemovesTheProductByItsCode()
        {
            using (var machine = new TestMachine())
            {
                UpdateManagerDownloadItem item = mServer.Publish("PackageA.msi");
                // The package ID of the published item is seeded as installed, so the read below
                // finds the connpack on the machine.
                machine.SeedInstalled(item.MsiPackageID);
                var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { UpdateServer.ConnPackProduct(item, true) } };
                // Only the connpack matrix is read; the other catalogs are passed as null.
                new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(null, null, null, null, matrix, mServer.Configuration);

                var result = mServer.Run((manager, completed) =>
                {
                    var connPacks = new OnlineConnectivityPackageManager(manager, mServer.Configuration);
                    connPacks.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                    connPacks.UninstallAndDelete(matrix, false);
                });

                Assert.True(result.Item1);
                MultiFileInstallManagerCommand command = result.Item2.AllCommands.Values.Single();
                // Uninstall runs the installer with /x and the product code in braces, not a
                // package path.
                Assert.Contains("Command Line: /x {" + item.MsiPackageID + "} /qb /lv", File.ReadAllText(command.MsiLogFile));
            }
        }
    }
}
