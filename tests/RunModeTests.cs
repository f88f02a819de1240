/*
 * Checks how UpdateManagerInstanceFactory turns command-line arguments into run-mode classes. It
 * also checks that a request path that does not exist shows a message and selects no mode. Finally
 * it starts the built assembly under mono with -sl and checks the connpack list file it writes.
 * The class belongs to the machine-state collection, so it runs one test at a time with other
 * tests that touch the registry and machine-wide files.
 */
using System.Diagnostics;
using System.IO;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManager;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// UpdateManager.exe: the run mode each argument form selects, and the built executable's -sl run.
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class RunModeTests
    {
        [Fact]
        public void TheFactoryPicksTheModeFromTheArguments()
        {
            // GetTempFileName creates an empty file, so the path exists; a lone existing file
            // argument selects the same mode as the -Silent -e form.
            string request = Path.GetTempFileName();
            try
            {
                Assert.IsType<RunUMToActiaveOrInstallMissingConnpacks>(UpdateManagerInstanceFactory.GetUMInstance(new[] { "-Silent", "-e", "PCM600", "A" }));
                Assert.IsType<RunUMToActiaveOrInstallMissingConnpacks>(UpdateManagerInstanceFactory.GetUMInstance(new[] { request }));
                Assert.IsType<RunUMToSetLatestConnpacks>(UpdateManagerInstanceFactory.GetUMInstance(new[] { "-sl", "PCM600" }));
                Assert.IsType<RunUpdateManagerAsAdmin>(UpdateManagerInstanceFactory.GetUMInstance(new[] { "-RunUMAdmin" }));
                Assert.IsType<RunUpdateManagerWithNoArgs>(UpdateManagerInstanceFactory.GetUMInstance(new string[0]));
                // A null argument array gives no instance, while an empty array selects the
                // no-arguments mode above.
                Assert.Null(UpdateManagerInstanceFactory.GetUMInstance(null));
            }
            finally
            {
                File.Delete(request);
            }
        }

        [Fact]
        public void AMissingRequestFileIsReportedAndSelectsNoMode()
        {
            // The DialogCloser closes the message box the factory shows, so the call does not wait
            // for a user, and records its text.
            using (var dialogs = new DialogCloser())
            {
                Assert.Null(UpdateManagerInstanceFactory.GetUMInstance(new[] { Path.Combine(Path.GetTempPath(), "missing-request.xml") }));
                // Each Shown entry is "caption: text", so EndsWith matches the message text
                // whatever the caption is.
                Assert.Contains(dialogs.Shown, shown => shown.EndsWith(Dyn_UpdateManagerResource.QATXMLMissing));
            }
        }

        [Fact]
        public void TheExecutableSetsTheLatestConnPacksOfATool()
        {
            // Disposing the TestMachine puts the connpack list file back and removes seeded keys,
            // so what the executable writes does not outlast the test.
            using (var machine = new TestMachine())
            {
                SetLatestConnPacksTests.SeedTool(machine);
                // Starts the assembly as a separate mono process, with its path quoted so spaces
                // survive, and passes -sl with the tool name sltool.
                var start = new ProcessStartInfo("mono", "\"" + typeof(UpdateManagerInstanceFactory).Assembly.Location + "\" -sl sltool") { UseShellExecute = false };

                using (Process run = Process.Start(start))
                {
                    Assert.True(run.WaitForExit(60000));
                    Assert.Equal(0, run.ExitCode);
                }

                // Reads the list file back and expects connpack slpack of tool sltool to be at
                // version "1.10".
                Assert.Equal("1.10", ProductList.Deserialize(machine.ListFile).GetItemByName("sltool").GetItemByName("slpack").Version);
            }
        }
    }
}
