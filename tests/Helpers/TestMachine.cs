using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// Tests that touch Mono's machine registry (/etc/mono/registry) or the machine-wide data folder
    /// (/usr/share/DRAVEVIO) run one at a time in this collection.
    /// </summary>
    [CollectionDefinition(TestMachine.Collection, DisableParallelization = true)]
    public class TestMachineCollection
    {
    }

    /// <summary>
    /// A temporary folder that is also the user's local application data folder (XDG_DATA_HOME),
    /// and HKLM keys seeded for one test. Dispose removes the seeded keys and values, restores
    /// the environment, removes the folder, and removes what the test added to the machine-wide
    /// DRAVEVIO data folder (the connpack list file is put back as it was).
    /// </summary>
    public sealed class TestMachine : IDisposable
    {
        public const string Collection = "Machine state";

        private readonly List<string> mCreatedKeys = new List<string>();
        private readonly List<Tuple<string, string, object>> mOldValues = new List<Tuple<string, string, object>>();
        private readonly string mOldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string mMachineData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DRAVEVIO");
        private readonly HashSet<string> mMachineEntries = new HashSet<string>();
        private readonly string mListFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Definitions.CONFIGFILENAME);
        private readonly byte[] mOldList;

        public TestMachine()
        {
            Folder = Path.Combine(Path.GetTempPath(), "um-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            if (Directory.Exists(mMachineData))
            {
                mMachineEntries.UnionWith(Directory.GetFileSystemEntries(mMachineData, "*", SearchOption.AllDirectories));
            }
            mOldList = File.Exists(mListFile) ? File.ReadAllBytes(mListFile) : null;
        }

        /// <summary>The connpack list file the set-latest job writes.</summary>
        public string ListFile
        {
            get { return mListFile; }
        }

        public string Folder { get; }

        /// <summary>Creates the HKLM key (and any missing parents) and sets string values on it.</summary>
        public void Seed(string keyPath, params string[] namesAndValues)
        {
            // The shortest missing part of the path is what Dispose deletes.
            string[] parts = keyPath.Split('\\');
            for (int count = 1; count <= parts.Length; count++)
            {
                string prefix = string.Join("\\", parts, 0, count);
                if (Registry.LocalMachine.OpenSubKey(prefix) == null)
                {
                    mCreatedKeys.Add(prefix);
                    break;
                }
            }

            bool isOwnKey = mCreatedKeys.Exists(created => keyPath.StartsWith(created, StringComparison.OrdinalIgnoreCase));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    if (!isOwnKey)
                    {
                        mOldValues.Add(Tuple.Create(keyPath, namesAndValues[i], key.GetValue(namesAndValues[i])));
                    }
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        /// <summary>Lists the product code under HKLM Uninstall, as Windows Installer does for an installed product.</summary>
        public void SeedInstalled(Guid productCode)
        {
            Seed(Definitions.RegUninstallPath + Definitions.PathDelimiter + productCode.ToString("B").ToUpperInvariant());
        }

        public void Dispose()
        {
            foreach (var old in mOldValues)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(old.Item1, true))
                {
                    if (old.Item3 == null)
                    {
                        key.DeleteValue(old.Item2, false);
                    }
                    else
                    {
                        key.SetValue(old.Item2, old.Item3);
                    }
                }
            }
            mCreatedKeys.Reverse();
            foreach (string key in mCreatedKeys)
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", mOldDataHome);
            Directory.Delete(Folder, true);
            if (mOldList != null)
            {
                File.WriteAllBytes(mListFile, mOldList);
            }
            if (Directory.Exists(mMachineData))
            {
                // Files and folders the test made there go; the longest paths first.
                var made = new List<string>(Directory.GetFileSystemEntries(mMachineData, "*", SearchOption.AllDirectories));
                made.Sort((a, b) => b.Length.CompareTo(a.Length));
                foreach (string entry in made.FindAll(entry => !mMachineEntries.Contains(entry)))
                {
                    if (File.Exists(entry)) File.Delete(entry); else Directory.Delete(entry, true);
                }
                if (mMachineEntries.Count == 0 && Directory.GetFileSystemEntries(mMachineData).Length == 0)
                {
                    Directory.Delete(mMachineData);
                }
            }
        }
    }
}
