using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// The silent install (006's -e/-Silent or request-file mode) against the update server
    /// stand-in, with the msiexec stand-in on PATH. Tool PCM600 is installed; connpack IEDA_ConnPack
    /// 1.0 and IEDB_ConnPack 1.0 have the registry entries their installers leave (the msiexec
    /// stand-in installs nothing), but no Windows Installer product, so a request file names them
    /// missing.
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class SilentInstallTests
    {
        private const string Products = @"Software\DRAVEVIO\Products\";

        private static readonly string Server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer");

        /// <summary>Seeds the machine and the settings; returns a request file naming the connpacks (version 1.0).</summary>
        private static string Prepare(TestMachine machine, params string[] connPacks)
        {
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repository, "stubs", "msiexec")))
            {
                repository = Path.GetDirectoryName(repository.TrimEnd(Path.DirectorySeparatorChar));
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(repository, "stubs", "msiexec") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            machine.Seed(Products + "PCM600", "Installed", "1", "Activated", "1");
            foreach (string connPack in new[] { "IEDA_ConnPack", "IEDB_ConnPack" })
            {
                machine.Seed(Products + @"SA Connectivity Packages\" + connPack + @"\1.0", "ConnPackString", connPack + " 1.0");
            }
            // The tool's shipped folder holds the IED type mapping with its catalog.
            string bin = Path.Combine(machine.Folder, "tool", "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in new[] { "ConnPackVersionIEDTypeMapping.xml", "UpdateManagerXML.cat" })
            {
                File.Copy(Path.Combine(Server, file), Path.Combine(bin, file));
            }
            machine.Seed(@"SOFTWARE\DRAVEVIO", "Path", Path.Combine(machine.Folder, "tool"));

            var settings = new UpdateManagerSettingConfiguration
            {
                ServerAddress = new Uri(Server).AbsoluteUri,
                SparedFilesLocation = Path.Combine(machine.Folder, "spared"),
                LogFilesLocation = Path.Combine(machine.Folder, "log")
            };
            Directory.CreateDirectory(settings.LogFilesLocation);
            Directory.CreateDirectory(Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager"));
            new UpdateManagerXMLSerializer().SerializeUpdateManagerSettingsConfig(settings, Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager", "UpdateManager.xml"));

            string request = Path.Combine(machine.Folder, "request.xml");
            var items = new UpdateManagerItems { PCMVersion = "PCM600" };
            items.UMItems.AddRange(connPacks.Select(name => new UpdateManagerItem { Name = name, Version = "1.0" }));
            items.SerializeUmItemsInfo(items, request);
            return request;
        }

        private static UpdateManagerItems Read(string request)
        {
            return (UpdateManagerItems)new UpdateManagerItems().DeserializeUmItemsInfo(request);
        }

        [Fact]
        public void RequestFileWithTwoMissingConnPacksEndsInstalledActivatedAndRewritten()
        {
            using (var machine = new TestMachine())
            {
                string request = Prepare(machine, "IEDA_ConnPack", "IEDB_ConnPack");

                int exitCode = SilentJob.Run(false, request);

                Assert.Equal(0, exitCode);
                UpdateManagerItems items = Read(request);
                Assert.Equal(new[] { "IEDA_ConnPack", "IEDB_ConnPack" }, items.UMItems.Select(i => i.Name).Distinct());
                Assert.All(items.UMItems, item => Assert.True(item.IsInstalled == true && item.IsActivated == true, item.Name));
                foreach (string iedType in new[] { "IEDA", "IEDB" })
                {
                    string package = Path.Combine(machine.Folder, "spared", "PCM_IEDTempDwnld", iedType, "1.0", iedType + "_ConnPack", iedType + "_ConnPack.msi");
                    Assert.Contains("/package " + package, File.ReadAllText(Path.ChangeExtension(package, ".log")));
                }
            }
        }

        [Fact]
        public void ArgumentListWithOneInstalledConnPackInstallsOnlyTheOther()
        {
            using (var machine = new TestMachine())
            {
                machine.Seed(Products + @"SA Connectivity Packages\IEDA_ConnPack\1.0", "ProductVersion", "1.0");
                var matrix = new PCMConnPackDependencyMatrixConfiguration { Products = new System.Collections.Generic.List<IEDProducts>() };
                foreach (string file in new[] { "ConnPack_IEDA.xml", "ConnPack_IEDB.xml" })
                {
                    using (Stream stream = File.OpenRead(Path.Combine(Server, file)))
                    {
                        matrix.Products.Add((IEDProducts)new XmlSerializer(typeof(IEDProducts)).Deserialize(stream));
                    }
                }

                var arguments = new ArgumentsManager(new[] { "-Silent", "-e", "PCM600", "IEDA_ConnPack", "IEDB_ConnPack" }, new ExceptionHandler.ExceptionHandler(), matrix);

                Assert.Equal("PCM600", arguments.PCMVersion);
                Assert.Equal(new[] { "IEDA_ConnPack", "IEDB_ConnPack" }, arguments.ConnpacksToBeActivated);
                Assert.Equal(new[] { "IEDB_ConnPack" }, arguments.ConnpacksToBeInstalled);
            }
        }

        [Fact]
        public void RequestFileNamingAnUnknownConnPackReportsItNotInstalled()
        {
            using (var machine = new TestMachine())
            {
                string request = Prepare(machine, "IEDX_ConnPack");

                // The window tells that there is nothing to install; it is closed as a user would.
                int exitCode = SilentJob.Run(true, request);

                Assert.Equal(1, exitCode);
                UpdateManagerItem item = Read(request).UMItems.First();
                Assert.Equal("IEDX_ConnPack", item.Name);
                Assert.NotEqual(true, item.IsInstalled);
                Assert.NotEqual(true, item.IsActivated);
                // The engine found no installer for it, and the job logged so.
                string log = string.Concat(Directory.GetFiles(Path.Combine(machine.Folder, "log"), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.Contains("No connpacks to install", log);
            }
        }
    }

    /// <summary>
    /// Runs the silent install as 006 does (InstallConnpacksFromPCM, then the progress window's
    /// message loop) in an application domain of its own, since the job ends by disposing the
    /// process's download and install managers.
    /// </summary>
    public sealed class SilentJob : MarshalByRefObject
    {
        /// <summary>Returns the job's exit code; closeWindows closes each window it shows.</summary>
        public static int Run(bool closeWindows, params string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("silent install", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var job = (SilentJob)domain.CreateInstanceAndUnwrap(typeof(SilentJob).Assembly.FullName, typeof(SilentJob).FullName);
                return job.RunHere(closeWindows, args);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public int RunHere(bool closeWindows, string[] args)
        {
            using (closeWindows ? new DialogCloser() : null)
            using (var job = new InstallConnpacksFromPCM(args))
            {
                job.DownloadInstallAndActivateConnpacks();
                if (job.ProgressForm != null)
                {
                    // A job that never ends is closed after two minutes, as a user would.
                    using (new System.Threading.Timer(state => job.ProgressForm.BeginInvoke((Action)job.ProgressForm.Close), null, 120000, System.Threading.Timeout.Infinite))
                    {
                        Application.Run(job.ProgressForm);
                    }
                }
                return job.ExitCode;
            }
        }
    }
}
