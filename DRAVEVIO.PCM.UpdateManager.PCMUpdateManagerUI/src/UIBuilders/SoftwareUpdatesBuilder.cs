using System.Collections.Generic;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    /// <summary>
    /// The recommended updates screen is built only from a list of configurations; the other WPF
    /// overloads give empty controls.
    /// </summary>
    class SoftwareUpdatesBuilder : UIBuilder
    {
        private UpdateManager updateManager;
        private UCRecommendedUpdatesMain ucRecommendedUpdates;

        /// <summary>
        /// This overload and the next return a new empty control but still record the update
        /// manager.
        /// </summary>
        public override UserControl BuildUserControl(UpdateManager updataManager)
        {
            // As of now Gui is not developed, so we cannot build the user control. Hence giving an empty control
            UserControl control = new UserControl();
            this.updateManager = updataManager;
            return control;
        }

        public override UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // As of now Gui is not developed, so we cannot build the user control. Hence giving an empty control
            UserControl control = new UserControl();
            this.updateManager = updateManager;
            return control;
        }

        public override UserControl BuildUserControl(List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            // First call creates the control; later calls reuse it.
            if (ucRecommendedUpdates == null)
            {
                ucRecommendedUpdates = new UCRecommendedUpdatesMain(builderConfigurations, updateManager);
                this.updateManager = updateManager;
            }
            else if (ucRecommendedUpdates.HasSettingsChanged(builderConfigurations) || ucRecommendedUpdates.ReBuildModel)
            {
                ucRecommendedUpdates.Reinitialize(builderConfigurations);
            }
            
            return ucRecommendedUpdates;
            
        }

        public override UserControl BuildUserControl(NewsUpdateConfiguration builderConfiguration, UpdateManager updateManager)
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

        /// <summary>
        /// Passes the option change on to the control. If the list overload has never run, the
        /// control is still null and there is nothing to notify.
        /// </summary>
        public override void UpdateMangerOptionsChanged()
        {
            if (ucRecommendedUpdates != null)
                ucRecommendedUpdates.UpdateManagerOptionsChanged();
        }
    }
}
