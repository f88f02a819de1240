using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.SolleLix;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// SolleLix.exe's engine without its window: installers matched with the update manager updates
    /// file in tests/data/SelfUpdate (its catalog in the wintrust stand-in format; it lists the
    /// sample packages PackageA/B.msi, signed with the test certificate, and Unsigned.msi) and
    /// installed through the msiexec stand-in.
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class SelfUpdateTests
    {
        private static readonly ResourceManager Texts = new ResourceManager("DRAVEVIO.PCM.UpdateManager.SolleLix.Dyn_UMEngineResource", typeof(UMUpdateEngine).Assembly);

        /// <summary>
        /// Writes the user's settings (spared files at tests/data/SelfUpdate), copies the packages
        /// into a folder, runs the engine on them with the msiexec stand-in first on PATH and waits
        /// until the batch is done.
        /// </summary>
        private static UMUpdateProgressVM Install(TestMachine machine, params string[] packages)
        {
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repository, "stubs", "msiexec")))
            {
                repository = Path.GetDirectoryName(repository.TrimEnd(Path.DirectorySeparatorChar));
            }
            string data = Path.Combine(repository, "tests", "data");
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

            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(repository, "stubs", "msiexec") + Path.PathSeparator + path);
            var progress = new UMUpdateProgressVM();
            var done = new ManualResetEventSlim();
            progress.PropertyChanged += (sender, e) => { if (progress.ProgressValue == 100) done.Set(); };
            try
            {
                new UMUpdateEngine().InstallUpdates(paths, progress);
                Assert.True(done.Wait(60000), "the batch did not complete");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            return progress;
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
