/*
 * Builds the export connectivity-package view and keeps it alive between calls. UIBuilderFactory
 * hands out one cached instance of this builder, so the single UCExportConnPacks held here is
 * created on the first list-configuration build. After that it is reinitialised when it reports
 * changed settings or a pending rebuild, and otherwise only refreshed. The other WPF overloads
 * return an empty UserControl, and the news and WinForms overloads throw NotImplementedException.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    class ExportManagerUIBuilder : UIBuilder
    {
        UpdateManager updateManager;
        UCExportConnPacks exportConnPacks = null;
        public override UserControl BuildUserControl(UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override System.Windows.Controls.UserControl BuildUserControl(System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            // The first call creates the control, and later calls reuse it so that its state
            // survives navigation.
            if (exportConnPacks == null)
            {
                exportConnPacks = new UCExportConnPacks(builderConfigurations, updateManager);
                this.updateManager = updateManager;
            }
            else if(exportConnPacks.HasSettingsChanged(builderConfigurations) || exportConnPacks.ReBuildModel)
            {
                // The settings differ from the list passed in, or the control asked for a rebuild,
                // so it is reloaded with the new list instead of being replaced.
                exportConnPacks.Reinitialize(builderConfigurations);
            }
            else
            {
                // Nothing has changed, so only the displayed data is refreshed.
                exportConnPacks.RefreshUI();
            }
            return exportConnPacks;
        }

        public override System.Windows.Controls.UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override System.Windows.Controls.UserControl BuildUserControl(NewsUpdateConfiguration newsUpdates, UpdateManager updateManager)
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
