/*
 * Builds the home screen view from a news-update configuration. Unlike the cached builders,
 * UIBuilderFactory creates a new instance of this builder for each Home request, and each call
 * here also makes a new UCHomeScreen, so no view state carries over between visits. The remaining
 * WPF overloads return an empty UserControl, and the WinForms overloads throw
 * NotImplementedException.
 */
using System;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    class HomeScreenUIBuilder : UIBuilder
    {
        private UpdateManager updateManager;
        public override UserControl BuildUserControl(UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override System.Windows.Controls.UserControl BuildUserControl(NewsUpdateConfiguration builderConfiguration, UpdateManager updateManager)
        {
            // A fresh control is made every time; no earlier home page is reused.
            UCHomeScreen homePage = new UCHomeScreen(builderConfiguration, updateManager);
            this.updateManager = updateManager;
            return homePage;
        }

        public override System.Windows.Controls.UserControl BuildUserControl (System.Collections.Generic.List<UpdateManagerConfiguration> builderConfigurations, UpdateManager updateManager)
        {
            return new UserControl();
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManager updateManager)
        {
            throw new NotImplementedException();
        }

        public override System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManagerConfiguration builderConfiguration, UpdateManager updateManager)
        {
            throw new NotImplementedException();
        }
    }
}
