using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// The update-file check against the update server stand-in (stubs/UpdateServer, copied beside
    /// the tests and served from the engine tests' server folder), reached through BITS.
    /// </summary>
    [Collection(UpdateServer.Collection)]
    public class UpdateFilesTests
    {
        public static readonly string StandIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer");

        private readonly UpdateServer mServer;

        public UpdateFilesTests(UpdateServer server)
        {
            mServer = server;
        }

        /// <summary>
        /// Puts the stand-in on the server and returns the settings of a machine whose downloads go
        /// to machine.Folder/spared and whose tool has an empty shipped folder.
        /// </summary>
        public static UpdateManagerSettingConfiguration Settings(TestMachine machine, UpdateServer server)
        {
            string serverFolder = new Uri(server.Configuration.ServerAddress).LocalPath;
            foreach (string file in Directory.GetFiles(StandIn, "*", SearchOption.AllDirectories))
            {
                // Cutting StandIn's length plus the separator keeps the relative path, so
                // StandIn\sub\a.xml lands at serverFolder\sub\a.xml.
                string copy = Path.Combine(serverFolder, file.Substring(StandIn.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                // Overwriting lets each call restore the full tree, including files an earlier
                // test deleted or changed in the shared server folder.
                File.Copy(file, copy, true);
            }
            Directory.CreateDirectory(Path.Combine(machine.Folder, "tool", "bin"));
            Directory.CreateDirectory(Path.Combine(machine.Folder, "log"));
            machine.Seed(@"SOFTWARE\DRAVEVIO", "Path", Path.Combine(machine.Folder, "tool"));
            return new UpdateManagerSettingConfiguration
            {
                ServerAddress = server.Configuration.ServerAddress,
                SparedFilesLocation = Path.Combine(machine.Folder, "spared"),
                LogFilesLocation = Path.Combine(machine.Folder, "log"),
                SelectedLanguages = new string[0],
                SelectedDocumentationLanguages = new string[0],
                SelectedPreConfigurations = new string[0],
            };
        }

        /// <summary>Runs an online check and returns the loader (disposed by the caller).</summary>
        public static UpdateXMLFileManager Check(UpdateManagerSettingConfiguration settings, UpdateServer server, List<UpdateXMLFileManagerStatusEventArgs> statuses)
        {
            var files = new UpdateXMLFileManager(settings, server.DownloadManager);
            // The list's Add method is the handler, so statuses hold every event in arrival order
            // and Last() is the final one.
            files.UpdateXMlFileUpdateManagerStatusEvent += statuses.Add;
            files.CheckServerForUpdates();
            return files;
        }

        [Fact]
        public void CheckingTheServerLoadsTheMatrixAndTheProductConfiguration()
        {
            using (var machine = new TestMachine())
            {
                var statuses = new List<UpdateXMLFileManagerStatusEventArgs>();
                using (UpdateXMLFileManager files = Check(Settings(machine, mServer), mServer, statuses))
                {
                    // The matrix must list both IED types, in this order.
                    Assert.Equal(new[] { "IEDA", "IEDB" }, files.PCMConnPackDependecyMatrix.Products.Select(p => p.IEDType));
                    Assert.Equal("2.12", files.PCMProduct.Products.Single().Version);
                    Assert.Equal(UpdateManagerOnlineStatus.DownLoadComplete, statuses.Last().OnlineStatus);
                    // Besides loading objects, the check leaves the version file in the spared
                    // folder's Update Files subfolder.
                    Assert.True(File.Exists(Path.Combine(machine.Folder, "spared", "Update Files", "UpdateManagerFileVersion.xml")));
                }
            }
        }

        [Fact]
        public void AServerWithoutItsListCountsAsUnreachable()
        {
            using (var machine = new TestMachine())
            {
                UpdateManagerSettingConfiguration settings = Settings(machine, mServer);
                // Removing only the server's version list, with the other update files still
                // there, must make the whole source count as having no update files.
                File.Delete(Path.Combine(new Uri(settings.ServerAddress).LocalPath, "UpdateManagerFileVersion_v2.xml"));
                var statuses = new List<UpdateXMLFileManagerStatusEventArgs>();
                using (UpdateXMLFileManager files = Check(settings, mServer, statuses))
                {
                    Assert.Equal(UpdateManagerOnlineStatus.NoUpdateFilesInSource, statuses.Last().OnlineStatus);
                    // Nothing is loaded then: PCMProduct stays null.
                    Assert.Null(files.PCMProduct);
                }
            }
        }
    }
}
