/*
 * Builds the connectivity-package manager view from a PCMConnPackManagerConfiguration. The factory
 * keeps one instance of this builder, which in turn keeps one UCConnPackManagerMain. The first
 * call constructs that control, and every later call reinitialises it with the given
 * configuration, with no change check. The other WPF overloads return an empty control, and the
 * news and WinForms overloads throw.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    class ManageConnPackBuilder : UIBuilder
    {
        /// <summary>
        /// Created on the first configured build and returned on every later one.
        /// </summary>
        private UCConnPackManagerMain ucConnPackManager;
        private UpdateManager updateManager;

        public override UserControl BuildUserControl(UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // The cast throws InvalidCastException for any other configuration subtype.
            PCMConnPackManagerConfiguration configuration = (PCMConnPackManagerConfiguration)builderConfiguration;

            // If the object has not yet been initialized,
            if (ucConnPackManager == null)
            {
                ucConnPackManager = new UCConnPackManagerMain(configuration, updateManager);
                this.updateManager = updateManager;
            }
            //if it has;
            else
            {
                // The control is reloaded on every call, even when nothing changed, so each visit
                // reflects the configuration passed in.
                ucConnPackManager.Reinitialize(configuration);
            }
            return ucConnPackManager;
        }

        public override System.Windows.Controls.UserControl BuildUserControl (System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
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
