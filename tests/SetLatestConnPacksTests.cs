/*
 * Checks ConfigurationManager on a machine prepared by SeedTool. ActivateLatestConnPacks must
 * raise a package in the product list file to the highest version in the registry.
 * SetLatestConnPacks given a tool the registry lacks must leave that file byte for byte unchanged,
 * log the invalid-tool text and show one dialog. Each test reads the list file back through
 * ProductList.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// The -sl job: ConfigurationManager.SetLatestConnPacks with a tool and two versions of one
    /// package seeded in Mono's registry, and the IED-type mapping with its catalog in the
    /// tool's offline folder (HKLM\SOFTWARE\DRAVEVIO Path\bin).
    /// </summary>
    [Collection(TestMachine.Collection)]
    public class SetLatestConnPacksTests
    {
        private const string Products = @"Software\DRAVEVIO\Products\";
        /// <summary>
        /// A mapping document with no mappings; its hash goes into the catalog written beside it.
        /// </summary>
        private const string Mapping = "<ConnpackIEDTypeMappingConfig><FileVersion>1</FileVersion><ConnpackIEDTypeMappingList/></ConnpackIEDTypeMappingConfig>";

        /// <summary>Writes a catalog in the wintrust stand-in's format listing the files.</summary>
        private static void WriteCatalog(string catalog, params string[] files)
        {
            using (var sha = SHA256.Create())
            {
                // One line per file: "SHA256 ", the hash as lowercase two-digit hex bytes, a space
                // and the bare file name, so a 32-byte hash gives 64 hex characters.
                File.WriteAllLines(catalog, files.Select(f => "SHA256 " + string.Concat(sha.ComputeHash(File.ReadAllBytes(f)).Select(b => b.ToString("x2"))) + " " + Path.GetFileName(f)));
            }
        }

        /// <summary>Seeds tool "sltool" with package "slpack" 1.2 and 1.10 and its offline folder; the list holds only an older entry.</summary>
        internal static void SeedTool(TestMachine machine)
        {
            machine.Seed(Products + "sltool", "Installed", "1", "Activated", "1");
            machine.Seed(Products + @"SA Connectivity Packages\slpack\1.2", "ConnPackString", "slpack 1.2");
            // Seeding 1.10 beside 1.2 tells a version order from a string order: ordinally "1.2"
            // sorts after "1.10", but as versions 10 > 2, so the test expects 1.10.
            machine.Seed(Products + @"SA Connectivity Packages\slpack\1.10", "ConnPackString", "slpack 1.10");
            string bin = Path.Combine(machine.Folder, "tool", "bin");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, Definitions.ConnPackVersionIEDTypeFileName), Mapping);
            // The catalog is written after the mapping file because it hashes that file's current
            // bytes.
            WriteCatalog(Path.Combine(bin, Definitions.UpdateCatalogFileName), Path.Combine(bin, Definitions.ConnPackVersionIEDTypeFileName));
            machine.Seed(@"SOFTWARE\DRAVEVIO", "Path", Path.Combine(machine.Folder, "tool"));

            var list = new ProductList();
            list.Add(new ConnPackList("sltool"));
            Directory.CreateDirectory(Path.GetDirectoryName(machine.ListFile));
            // The list gets the tool with no packages; each test adds the entries it needs.
            ProductList.Serialize(machine.ListFile, list);
        }

        [Fact]
        public void ActivationTakesTheHighestInstalledVersion()
        {
            using (var machine = new TestMachine())
            {
                SeedTool(machine);
                ProductList list = ProductList.Deserialize(machine.ListFile);
                // The list starts at 1.2, the lower installed version, so the assertion shows
                // activation replaced it.
                list.GetItemByName("sltool").Add(new ConnPack("slpack", "1.2"));
                ProductList.Serialize(machine.ListFile, list);
                // Both status lists start empty; the test checks only the list file, not what
                // lands in them.
                var status = new Dictionary<string, List<string>> { { Definitions.NOTDEPLOYED, new List<string>() }, { Definitions.DPLOYED, new List<string>() } };

                new ConfigurationManager().ActivateLatestConnPacks("sltool", new List<string> { "slpack" }, status);

                Assert.Equal("1.10", ProductList.Deserialize(machine.ListFile).GetItemByName("sltool").GetItemByName("slpack").Version);
            }
        }

        [Fact]
        public void UnknownToolLeavesTheListAndLogsInvalidToolName()
        {
            using (var machine = new TestMachine())
            using (var dialogs = new DialogCloser())
            {
                SeedTool(machine);
                // The raw bytes are kept to prove the job left the list file untouched.
                byte[] before = File.ReadAllBytes(machine.ListFile);
                string log = Path.Combine(new FileLogger().LogFolder, "PCMUMCM_" + System.DateTime.Now.ToString("yyyyMMdd") + ".log");
                // The day's log may already hold lines from earlier tests, so its length is noted
                // and reading starts there; with no file yet it starts at 0.
                long logLength = File.Exists(log) ? new FileInfo(log).Length : 0;

                new ConfigurationManager().SetLatestConnPacks("notatool");

                Assert.Equal(before, File.ReadAllBytes(machine.ListFile));
                // The expected text is read from the component's resources rather than written out
                // here.
                string invalidToolName = new ResourceManager(ResourceKeyConstants.COMPONENT_NAME, typeof(ConfigurationManager).Assembly).GetString("mInvalidToolName");
                using (var reader = new StreamReader(log))
                {
                    reader.BaseStream.Seek(logLength, SeekOrigin.Begin);
                    Assert.Contains(invalidToolName, reader.ReadToEnd());
                }
                // Exactly one dialog must have been shown during the job.
                Assert.Single(dialogs.Shown);
            }
        }
    }
}
