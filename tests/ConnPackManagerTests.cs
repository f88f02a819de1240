using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    public class ConnPackManagerTests
    {
        /// <summary>
        /// The connpack manager screen (UC_ConnpackManager, WPF) finds the registry subkey of an IED
        /// library's version through Helper's mappings, keyed by the library names it compares
        /// with the texts SAB and OtherVersion.
        /// </summary>
        [Fact]
        public void TheScreensLibraryNamesKeyTheRegistryMappings()
        {
            var mappings = Helper.Get650670RegEntryMappings();

            Assert.Contains(Dyn_UpdateManagerUI.SAB, mappings.Keys);
            Assert.Contains(Dyn_UpdateManagerUI.OtherVersion, mappings.Keys);
        }
    }
}
