using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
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
            var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { UpdateServer.ConnPackProduct(mServer.Publish("PackageA.msi")), UpdateServer.ConnPackProduct(mServer.Publish("PackageB.msi")) } };
            int progressEvents = 0;

            var result = mServer.Run((manager, completed) =>
            {
                var connPacks = new OnlineConnectivityPackageManager(manager, mServer.Configuration);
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
                Assert.Equal(command.DownloadCommand.UpdateItem.InstallableHashCode, UpdateServer.Sha256(command.MsiFilePath));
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

            Assert.False(result.Item1);
            MultiFileInstallManagerCommand unsigned = result.Item2.AllCommands.Values.Single();
            Assert.Equal(InstallResult.SignatureVerificationFailed, unsigned.InstallStatus);
            Assert.False(File.Exists(unsigned.MsiLogFile));
        }

        [Fact]
        public void ProductUpdatesAreDownloadedAndInstalled()
        {
            var general = new GeneralProductUpdatesConfiguration { Products = new[] { new OtherProducts { ProductTypeName = "Tools", Product = mServer.Publish("PackageA.msi"), IsSelected = true } } };

            var result = mServer.Run((manager, completed) =>
            {
                var updates = new RecommendedUpdatesManager(manager, new OnlineConnectivityPackageManager(manager, mServer.Configuration), mServer.Configuration);
                updates.RecommendedUpdatesManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                updates.DownloadAndInstall(false, new PCMProductConfiguration { Products = new PCMProducts[0] }, new SABProductConfiguration { Products = new SABProducts[0] },
                    new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts>() }, general, null);
            });

            Assert.True(result.Item1);
            MultiFileInstallManagerCommand command = result.Item2.AllCommands.Values.Single();
            Assert.Contains("/package " + command.MsiFilePath, File.ReadAllText(command.MsiLogFile));
        }

        [Fact]
        public void ConnPackUninstallRemovesTheProductByItsCode()
        {
            UpdateManagerDownloadItem item = mServer.Publish("PackageA.msi");
            var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { UpdateServer.ConnPackProduct(item, true) } };

            var result = mServer.Run((manager, completed) =>
            {
                var connPacks = new OnlineConnectivityPackageManager(manager, mServer.Configuration);
                connPacks.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                connPacks.UninstallAndDelete(matrix, false);
            });

            Assert.True(result.Item1);
            MultiFileInstallManagerCommand command = result.Item2.AllCommands.Values.Single();
            Assert.Contains("Command Line: /x {" + item.MsiPackageID + "} /qb /lv", File.ReadAllText(command.MsiLogFile));
        }
    }
}
