using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    [Collection(UpdateServer.Collection)]
    public class SoftwareUpdatesTests
    {
        private readonly UpdateServer mServer;

        public SoftwareUpdatesTests(UpdateServer server)
        {
            mServer = server;
        }

        /// <summary>
        /// The software updates screen marks a connectivity package it lists as selected in the
        /// recommended updates; its download and install takes it from there.
        /// </summary>
        [Fact]
        public void ConnPackSelectedInTheSoftwareUpdatesIsInstalled()
        {
            IEDProducts product = UpdateServer.ConnPackProduct(mServer.Publish("PackageA.msi"));
            product.IEDConnPack[0].IsSelectedInConnPack = false;
            product.IEDConnPack[0].IsRecommended = true;
            product.IEDConnPack[0].IsSelectedInRecommended = true;

            var result = mServer.Run((manager, completed) =>
            {
                var updates = new RecommendedUpdatesManager(manager, new OnlineConnectivityPackageManager(manager, mServer.Configuration), mServer.Configuration);
                updates.RecommendedUpdatesManagerDownloadInstallCompletedEvent += (success, e) => completed(success, e);
                updates.DownloadAndInstall(false, new PCMProductConfiguration { Products = new PCMProducts[0] }, new SABProductConfiguration { Products = new SABProducts[0] },
                    new PCMConnPackDependencyMatrixConfiguration { Products = new List<IEDProducts> { product } }, new GeneralProductUpdatesConfiguration(), null);
            });

            Assert.True(result.Item1);
            MultiFileInstallManagerCommand command = result.Item2.AllCommands.Values.Single();
            Assert.Contains("/package " + command.MsiFilePath, File.ReadAllText(command.MsiLogFile));
        }
    }
}
