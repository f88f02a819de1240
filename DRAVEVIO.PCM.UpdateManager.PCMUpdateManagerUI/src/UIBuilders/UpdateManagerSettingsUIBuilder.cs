/*
 * Builds the Update Manager settings view. Only the single-configuration overload produces a
 * control: it casts the argument to UpdateManagerSettingConfiguration and passes its settings, the
 * update file information from the manager's XMlFileManager, and the manager itself to a new
 * UCUpdateManagerSettings. Every other overload returns null, so callers must use that overload.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    class UpdateManagerSettingsUIBuilder : UIBuilder
    {
        private UpdateManager updateManager;
        public override UserControl BuildUserControl(UpdateManager updateManager)
        {
            return null;
        }

        public override UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // A new control is made per call, and the factory also makes a new builder per
            // request, so nothing is reused. A wrong configuration type throws
            // InvalidCastException, and a null updateManager throws NullReferenceException at the
            // XMlFileManager access.
            UCUpdateManagerSettings updateManagerSettings = new UCUpdateManagerSettings(((UpdateManagerSettingConfiguration)builderConfiguration).UpdateManagerSettings, updateManager.XMlFileManager.UpdateFileInformation, updateManager);
            this.updateManager = updateManager;
            return updateManagerSettings;
        }

        public override System.Windows.Controls.UserControl BuildUserControl (System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            return null;
        }

        public override System.Windows.Controls.UserControl BuildUserControl(NewsUpdateConfiguration builderConfiguration, UpdateManager updateManager)
        {
            return null;
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManager updateManager)
        {
            return null;
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            return null;
        }
    }
}
