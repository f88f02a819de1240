/*
 * Checks how update files that no longer match their catalog are handled. A local file changed
 * after a check is replaced by the server's copy on the next check. An offline source holding the
 * changed file loads only the other files. An exported package with a changed file is refused on
 * import. Each case changes a file by appending one space.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// Update files that don't match their catalog: a check of the server or of an offline source,
    /// and the import of an exported folder.
    /// </summary>
    [Collection(UpdateServer.Collection)]
    public class CatalogTests
    {
        private readonly UpdateServer mServer;

        public CatalogTests(UpdateServer server)
        {
            mServer = server;
        }

        [Fact]
        public void AFileThatDoesNotMatchTheCatalogIsRejected()
        {
            using (var machine = new TestMachine())
            {
                UpdateManagerSettingConfiguration settings = UpdateFilesTests.Settings(machine, mServer);
                var statuses = new List<UpdateXMLFileManagerStatusEventArgs>();
                string updateFiles = Path.Combine(settings.SparedFilesLocation, "Update Files");
                string local = Path.Combine(updateFiles, "PCMProductUpdates.xml");
                // The first check fills "Update Files" from the server. Only the files are needed,
                // so the returned manager is disposed at once.
                UpdateFilesTests.Check(settings, mServer, statuses).Dispose();
                // A trailing space keeps the XML well formed, so only the comparison with the
                // catalog can reject the file.
                File.AppendAllText(local, " ");
                string offline = Path.Combine(machine.Folder, "offline", "Update Files");
                Directory.CreateDirectory(offline);
                // The offline copy is taken now, while the local file is still the changed one,
                // before the next check restores it.
                foreach (string file in Directory.GetFiles(updateFiles))
                {
                    File.Copy(file, Path.Combine(offline, Path.GetFileName(file)));
                }

                // A later check replaces the changed local file with the server's.
                using (UpdateXMLFileManager files = UpdateFilesTests.Check(settings, mServer, statuses))
                {
                    Assert.Equal(File.ReadAllBytes(Path.Combine(UpdateFilesTests.StandIn, "PCMProductUpdates.xml")), File.ReadAllBytes(local));
                    Assert.NotNull(files.PCMProduct);
                }

                // An offline source with the changed file loads the other files only.
                settings.OfflineServerPath = Path.GetDirectoryName(offline);
                using (var files = new UpdateXMLFileManager(settings, mServer.DownloadManager))
                {
                    var done = new ManualResetEvent(false);
                    // Any status event ends the wait, because CheckOfflineUpdates reports its
                    // result through this event.
                    files.UpdateXMlFileUpdateManagerStatusEvent += status => done.Set();
                    files.CheckOfflineUpdates(true);
                    Assert.True(done.WaitOne(30000));
                    // The product file that was changed is not loaded, so PCMProduct stays null.
                    // The connpack matrix was copied unchanged and still yields its two products.
                    Assert.Null(files.PCMProduct);
                    Assert.Equal(2, files.PCMConnPackDependecyMatrix.Products.Count);
                }
            }
        }

        [Fact]
        public void AnExportedFolderWithAChangedFileIsRefused()
        {
            using (var machine = new TestMachine())
            using (var dialogs = new DialogCloser())
            {
                string package = Path.Combine(machine.Folder, "package");
                ExportImportTests.ExportDownloads(mServer, machine, package);
                // The copy is changed only after the export, so the package no longer matches what
                // was exported.
                File.AppendAllText(Path.Combine(package, "ExportPackage", "PCMProductUpdates.xml"), " ");

                ExportOrImportEventArgs imported = ExportImportTests.Import(mServer, machine, package);

                Assert.False(imported.IsExportOrImportSuccessful);
                // Refusal must leave nothing behind: no PCM_IEDPackages folder appears under the
                // import target.
                Assert.False(Directory.Exists(Path.Combine(machine.Folder, "imported", "PCM_IEDPackages")));
                // Exactly one dialog reports the refusal to the user.
                Assert.Single(dialogs.Shown);
            }
        }
    }
}
