/*
 * Builds the uninstall view from a dependency-matrix configuration. Because the factory reuses a
 * single instance of this builder, one UCUninstall is kept across calls. The first call constructs
 * the control. Later calls run Initialize with the new configuration only while its ReBuildModel
 * flag is false, and otherwise return it unchanged. The list, news and WinForms overloads throw
 * NotImplementedException, and the parameterless overload returns an empty control.
 */
using System.Windows.Controls;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    public class UninstallBuilder : UIBuilder
    {
        UpdateManager updateManager;
	
        UCUninstall uninstall;

        public override UserControl BuildUserControl (UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override UserControl BuildUserControl (UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // The cast throws InvalidCastException for any other configuration type.
            PCMConnPackDependencyMatrixConfiguration configuration = (PCMConnPackDependencyMatrixConfiguration)builderConfiguration;

            // If the object has not yet been initialized,
            if (uninstall == null)
            {
                uninstall = new UCUninstall(configuration, updateManager);
                this.updateManager = updateManager;
            }
            else                  // if it has;
            {
                // The condition is inverted compared with the other cached builders:
                // reinitialisation is skipped whenever ReBuildModel is set.
                if (!uninstall.ReBuildModel)
                    uninstall.Initialize(configuration);
            }
            return uninstall;
        }

        public override UserControl BuildUserControl (System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            throw new System.NotImplementedException ();
        }

        public override UserControl BuildUserControl (NewsUpdateConfiguration newsUpdates, UpdateManager updateManager)
        {
            throw new System.NotImplementedException ();
        }
        
        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManager updateManager)
        {
            throw new System.NotImplementedException();
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            throw new System.NotImplementedException ();
        }
    }
}
