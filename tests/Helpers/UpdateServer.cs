using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// Tests that run the download and install engine share its process-wide parts (the BITS
    /// download manager and the install manager) and run one at a time.
    /// </summary>
    [CollectionDefinition(UpdateServer.Collection, DisableParallelization = true)]
    public class UpdateServerCollection : ICollectionFixture<UpdateServer>
    {
    }

    /// <summary>
    /// An update server in a temporary folder reached by a file:// URL (the ServerAddress setting),
    /// the settings pointing at it, the msiexec stand-in first on PATH, and the engine's
    /// process-wide managers, disposed at the end as the program disposes them.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        public const string Collection = "Download and install engine";

        public UpdateServer()
        {
            Packages = Path.Combine(UseMsiexecStandIn(), "tests", "data");

            Folder = Path.Combine(Path.GetTempPath(), "um-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "server"));
            File.WriteAllText(Path.Combine(Folder, "server", "UpdateServer.catalog"), "SHA256 " + Sha256(Path.Combine(Packages, "PackageA.msi")) + " PackageA.msi\n");
            Configuration = new UpdateManagerSettingConfiguration
            {
                ServerAddress = new Uri(Path.Combine(Folder, "server")).AbsoluteUri,
                SparedFilesLocation = Path.Combine(Folder, "spared"),
                LogFilesLocation = Path.Combine(Folder, "log"),
                CurrentProxySetting = ProxySettings.NoProxy
            };
            Directory.CreateDirectory(Configuration.LogFilesLocation);
            DownloadManager = MultiFileDownloadManager.GetInstance(Configuration);
        }

        public string Folder { get; }

        /// <summary>The committed sample packages (PackageA/B signed with the test certificate).</summary>
        public string Packages { get; }

        public IUpdateManagerConfiguration Configuration { get; }

        public MultiFileDownloadManager DownloadManager { get; }

        /// <summary>
        /// Puts a sample package on the server under a new remote folder and describes it as the
        /// update files do.
        /// </summary>
        public UpdateManagerDownloadItem Publish(string package)
        {
            var item = new UpdateManagerDownloadItem
            {
                DownloadID = Guid.NewGuid(),
                MsiPackageID = Guid.NewGuid(),
                Type = UpdateType.Msi,
                Name = package,
                RemoteFilePath = "packages/" + Guid.NewGuid().ToString("N"),
                InstallableFileName = package,
                Size = 1
            };
            Directory.CreateDirectory(Path.Combine(Folder, "server", item.RemoteFilePath));
            File.Copy(Path.Combine(Packages, package), Path.Combine(Folder, "server", item.RemoteFilePath, package));
            item.InstallableHashCode = Sha256(Path.Combine(Packages, package));
            return item;
        }

        /// <summary>A connpack device type whose one connpack is chosen for install, or for uninstall.</summary>
        public static IEDProducts ConnPackProduct(UpdateManagerDownloadItem item, bool forUninstall = false)
        {
            return new IEDProducts
            {
                IEDType = item.Name,
                TypeDataIntegrationType = IEDTypeDataIntegrationType.Tightly,
                Variants = new IEDVariants[0],
                IEDConnPack = new[]
                {
                    new IEDConnPack { Version = "1.0", ConnPack = item, IsSupported = true, IsSelectedInConnPack = !forUninstall, IsSelectedInUninstall = forUninstall }
                }
            };
        }

        /// <summary>
        /// Starts a job on a new MultiFileInstallManager and waits for its completion event; the
        /// job gets the manager and a handler for its (success, arguments) completion.
        /// </summary>
        public Tuple<bool, MultiFileInstallManagerCompletedEventArg> Run(Action<MultiFileInstallManager, Action<bool, MultiFileInstallManagerCompletedEventArg>> job)
        {
            Tuple<bool, MultiFileInstallManagerCompletedEventArg> result = null;
            using (var completed = new ManualResetEvent(false))
            using (var manager = new MultiFileInstallManager(InstallManager.GetInstance(), DownloadManager, Configuration))
            {
                job(manager, (success, e) => { result = Tuple.Create(success, e); completed.Set(); });
                Assert.True(completed.WaitOne(60000), "the job ended without its completion event");
            }
            return result;
        }

        /// <summary>Puts the msiexec stand-in first on PATH; returns the repository's folder.</summary>
        public static string UseMsiexecStandIn()
        {
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repository, "stubs", "msiexec")))
            {
                repository = Path.GetDirectoryName(repository.TrimEnd(Path.DirectorySeparatorChar));
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(repository, "stubs", "msiexec") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            return repository;
        }

        public static string Sha256(string file)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
            }
        }

        public void Dispose()
        {
            InstallManager.GetInstance().Dispose();
            DownloadManager.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
