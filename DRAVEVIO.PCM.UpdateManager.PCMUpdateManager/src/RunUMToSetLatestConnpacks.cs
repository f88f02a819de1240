/*
 * Passes args[1] to ConfigurationManager.SetLatestConnPacks and returns 0 with no validation. The
 * factory picks this class only for exactly two arguments starting with -sl, so args[1] exists.
 */
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    internal class RunUMToSetLatestConnpacks : IRunUpdateManager
    {
        public override int RunUpdateManager(string[] args)
        {
            new ConfigurationManager().SetLatestConnPacks(args[1]);
            return 0;
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
