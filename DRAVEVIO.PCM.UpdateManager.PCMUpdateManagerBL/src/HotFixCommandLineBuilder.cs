/*
 * Builds the argument text for a hotfix run from the display option given to the constructor.
 */
using System.Text;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public class HotFixCommandLineBuilder
    {
        private HotFixInstallOption hotFixInstallOption;
        private HotFixDisplayOptions hotFixDisplayOption;      

        public HotFixCommandLineBuilder(HotFixInstallOption hotFixOption, HotFixDisplayOptions hotFixDisplayOption)
        {
            this.hotFixInstallOption = hotFixOption;
            this.hotFixDisplayOption = hotFixDisplayOption;
        }

        public string GetHotFixCommandLine()
        {
            StringBuilder commandLine = new StringBuilder();
            // Only the Quiet display option adds arguments; any other value returns an empty
            // string, so callers get no extra switches.
            if (this.hotFixDisplayOption == HotFixDisplayOptions.Quiet)
            {
                // The whole literal is appended as one fixed piece, spacing included, with nothing
                // before or after it.
                commandLine.Append("HOTFIXUNINSTALLDISPLAYLEVEL = a HOTFIXSILENT =1");
            }
            return commandLine.ToString();
        }
    }
}
