using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// The silent install (UpdateManager.exe's -e/-Silent or request-file mode) against the update server
    /// stand-in, with the msiexec stand-in on PATH. Tool PCM600 is installed; the connpacks a test
    /// prepares have the registry entries their installers leave (the msiexec stand-in installs
    /// nothing), but no Windows Installer product, so a request file names them missing.
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class SilentInstallTests
    {
        private const string Products = @"Software\DRAVEVIO\Products\";

        private static readonly string Server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer");

        /// <summary>
        /// Seeds the machine and the settings, which point at the server folder; the given connpacks
        /// get the SA Connectivity Packages entry (version 1.0) that their installers leave.
        /// </summary>
        private static void Prepare(TestMachine machine, string server, params string[] installed)
        {
            UpdateServer.UseMsiexecStandIn();

            machine.Seed(Products + "PCM600", "Installed", "1", "Activated", "1");
            foreach (string connPack in installed)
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
                ServerAddress = new Uri(server).AbsoluteUri,
                SparedFilesLocation = Path.Combine(machine.Folder, "spared"),
                LogFilesLocation = Path.Combine(machine.Folder, "log")
            };
            Directory.CreateDirectory(settings.LogFilesLocation);
            Directory.CreateDirectory(Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager"));
            new UpdateManagerXMLSerializer().SerializeUpdateManagerSettingsConfig(settings, Path.Combine(machine.Folder, "DRAVEVIO", "UpdateManager", "UpdateManager.xml"));
        }

        /// <summary>Writes a request file naming the connpacks (version 1.0).</summary>
        private static string Request(TestMachine machine, params string[] connPacks)
        {
            string request = Path.Combine(machine.Folder, "request.xml");
            var items = new UpdateManagerItems { PCMVersion = "PCM600" };
            items.UMItems.AddRange(connPacks.Select(name => new UpdateManagerItem { Name = name, Version = "1.0" }));
            items.SerializeUmItemsInfo(items, request);
            return request;
        }

        /// <summary>Where the download of a connpack of the stand-in goes; msiexec writes its log beside it.</summary>
        private static string Package(TestMachine machine, string iedType)
        {
            return Path.Combine(machine.Folder, "spared", "PCM_IEDTempDwnld", iedType, "1.0", iedType + "_ConnPack", iedType + "_ConnPack.msi");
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
                Prepare(machine, Server, "IEDA_ConnPack", "IEDB_ConnPack");
                string request = Request(machine, "IEDA_ConnPack", "IEDB_ConnPack");

                int exitCode = SilentJob.Run(false, request);

                Assert.Equal(0, exitCode);
                UpdateManagerItems items = Read(request);
                Assert.Equal(new[] { "IEDA_ConnPack", "IEDB_ConnPack" }, items.UMItems.Select(i => i.Name).Distinct());
                Assert.All(items.UMItems, item => Assert.True(item.IsInstalled == true && item.IsActivated == true, item.Name));
                foreach (string iedType in new[] { "IEDA", "IEDB" })
                {
                    Assert.Contains("/package " + Package(machine, iedType), File.ReadAllText(Path.ChangeExtension(Package(machine, iedType), ".log")));
                }
            }
        }

        [Fact]
        public void ArgumentListInstallsTheConnPackWithoutAnEntryAndActivates()
        {
            using (var machine = new TestMachine())
            {
                Prepare(machine, Server, "IEDA_ConnPack");

                // The job ends with the "Activated" message, closed as a user would.
                int exitCode = SilentJob.Run(false, "-e", "PCM600", "IEDA_ConnPack", "IEDB_ConnPack");

                Assert.Equal(0, exitCode);
                Assert.Contains("/package " + Package(machine, "IEDB"), File.ReadAllText(Path.ChangeExtension(Package(machine, "IEDB"), ".log")));
                Assert.False(File.Exists(Package(machine, "IEDA")));
            }
        }

        [Fact]
        public void ArgumentListOnlyActivatesAConnPackWhoseNewestInstalledVersionIsPastTheToolsVersion()
        {
            using (var machine = new TestMachine())
            {
                // A copy of the server whose update file gives the tool IEDA_ConnPack 9.5 and names
                // its key as Mono's registry lists it (in lower case); 9.0 and 10.0 are installed.
                string server = Path.Combine(machine.Folder, "server");
                Directory.CreateDirectory(server);
                foreach (string file in Directory.GetFiles(Server))
                {
                    File.Copy(file, Path.Combine(server, Path.GetFileName(file)));
                }
                string matrix = Path.Combine(server, "ConnPack_IEDA.xml");
                File.WriteAllText(matrix, File.ReadAllText(matrix).Replace("<RegistryKey>IEDA_ConnPack<", "<RegistryKey>ieda_connpack<").Replace("<DedicatedConnPack>1.0<", "<DedicatedConnPack>9.5<"));
                string catalog = Path.Combine(server, "UpdateManagerXML.cat");
                File.WriteAllLines(catalog, File.ReadAllLines(catalog).Select(line => line.EndsWith(" ConnPack_IEDA.xml") ? "SHA256 " + UpdateServer.Sha256(matrix) + " ConnPack_IEDA.xml" : line));
                Prepare(machine, server);
                foreach (string version in new[] { "9.0", "10.0" })
                {
                    machine.Seed(Products + @"SA Connectivity Packages\IEDA_ConnPack\" + version, "ConnPackString", "IEDA_ConnPack " + version);
                }

                // Nothing is installed, so no progress window opens; the activation message is
                // closed as a user would.
                int exitCode = SilentJob.Run(true, "-e", "PCM600", "IEDA_ConnPack");

                Assert.Equal(0, exitCode);
                string log = string.Concat(Directory.GetFiles(Path.Combine(machine.Folder, "log"), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.DoesNotContain("Selected connpacks for installation", log);
            }
        }

        [Fact]
        public void RequestFileNamingAnUnknownConnPackReportsItNotInstalled()
        {
            using (var machine = new TestMachine())
            {
                Prepare(machine, Server, "IEDA_ConnPack", "IEDB_ConnPack");
                string request = Request(machine, "IEDX_ConnPack");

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
    /// Runs UpdateManager.exe's silent install mode in an application domain of its own, since the job ends by
    /// disposing the process's download and install managers. Message boxes are closed as a user
    /// would close them.
    /// </summary>
    public sealed class SilentJob : MarshalByRefObject
    {
        /// <summary>Returns the run's exit code; closeProgressWindow also closes the progress window.</summary>
        public static int Run(bool closeProgressWindow, params string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("silent install", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var job = (SilentJob)domain.CreateInstanceAndUnwrap(typeof(SilentJob).Assembly.FullName, typeof(SilentJob).FullName);
                return job.RunHere(closeProgressWindow, args);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public int RunHere(bool closeProgressWindow, string[] args)
        {
            using (new DialogCloser(closeProgressWindow))
            {
                return new RunUMToActiaveOrInstallMissingConnpacks().RunUpdateManager(args);
            }
        }
    }
}
