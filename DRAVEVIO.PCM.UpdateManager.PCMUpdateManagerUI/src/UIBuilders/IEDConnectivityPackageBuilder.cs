/*
 * Builds the view for downloading and installing IED connectivity products from a
 * dependency-matrix configuration. The factory caches this builder, and the builder caches its
 * single UCDownloadAndInstallIEDProducts. The first single-configuration call creates the control.
 * Later calls reinitialise it when its settings changed or a rebuild is flagged, and otherwise
 * just refresh it. The list and parameterless overloads return an empty control, and the rest
 * throw.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    class IEDConnectivityPackageBuilder : UIBuilder
    {
        UpdateManager updateManager;
        UCDownloadAndInstallIEDProducts ucDownloadAndInstallIEDProducts = null;
        public override UserControl BuildUserControl(UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // The cast throws InvalidCastException for any other UpdateManagerConfiguration
            // subtype, so this overload accepts only PCMConnPackDependencyMatrixConfiguration.
            PCMConnPackDependencyMatrixConfiguration configuration = (PCMConnPackDependencyMatrixConfiguration)builderConfiguration;

            if (ucDownloadAndInstallIEDProducts == null)
            {
                ucDownloadAndInstallIEDProducts = new UCDownloadAndInstallIEDProducts(configuration, updateManager);
                this.updateManager = updateManager;
            }
            else if (ucDownloadAndInstallIEDProducts.HasSettingsChanged() || ucDownloadAndInstallIEDProducts.ReBuildModel)
            {
                // Here the change check takes no argument, so the control decides by itself
                // whether its settings differ.
                ucDownloadAndInstallIEDProducts.Reinitialize(configuration);
            }
            else
            {
                // The existing control is reused and only redrawn.
                ucDownloadAndInstallIEDProducts.RefreshUI();
            }
            return ucDownloadAndInstallIEDProducts;
        }

        public override UserControl BuildUserControl (System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override System.Windows.Controls.UserControl BuildUserControl(NewsUpdateConfiguration builderConfiguration, UpdateManager updateManager)
        {
            throw new System.NotImplementedException();
        }
        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManager updateManager)
        {
            throw new System.NotImplementedException();
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            throw new System.NotImplementedException();
        }
    }
}
