/*
 * Builds the argument string for a hotfix installer: /passive when the display option is Silent,
 * otherwise an empty string, with no trailing space. The stored install option plays no part in
 * the result.
 */
using System.Linq;
using System.Text;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;


namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public class HotFixCommandLineBuilder
    {
        private HotFixInstallOption _hotFixInstallOption;
        private HotFixDisplayOptions _displayOptions;

        public HotFixCommandLineBuilder(HotFixInstallOption hotFixOption, HotFixDisplayOptions hotFixDisplayOption)
        {
            _hotFixInstallOption = hotFixOption;
            _displayOptions = hotFixDisplayOption;
        }
        public string GetHotFixCommandLine()
        {
            StringBuilder strbldr = new StringBuilder();          
            if (_displayOptions == HotFixDisplayOptions.Silent)
            {
                strbldr.Append("/passive");
            }
            

            return strbldr.ToString();
        }

    }
}
