using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    /// <summary>
    /// One builder per screen. Each override either builds a control, returns a placeholder (empty
    /// or null), or throws NotImplementedException, so a caller must use the overload that matches
    /// that screen.
    /// </summary>
    public abstract class UIBuilder
    {
        /// <summary>
        /// This method builds a WPF UserControl with default attributes
        /// </summary>
        /// <param name="updateManager">It has the object of update manager</param>
        public abstract System.Windows.Controls.UserControl BuildUserControl(UpdateManager updateManager);

        /// <summary>
        /// This method builds a WPF UserControl with the configuration provided by the update manager.
        /// </summary>
        /// <param name="builderConfiguration">UpdateManagerConfiguration File</param>
        /// <param name="updateManager">It has the object of update manager</param>
        public abstract System.Windows.Controls.UserControl BuildUserControl(UpdateManagerConfiguration builderConfiguration,
            UpdateManager updateManager);

        /// <summary>
        /// Used by screens whose model combines several configurations, such as export and
        /// recommended updates.
        /// </summary>
        public abstract System.Windows.Controls.UserControl BuildUserControl (List<UpdateManagerConfiguration>
            builderConfigurations, UpdateManager updateManager);

        /// <summary>
        /// Only the home screen builder implements this; the others throw it or return null.
        /// </summary>
        public abstract System.Windows.Controls.UserControl BuildUserControl (NewsUpdateConfiguration newsUpdates,
            UpdateManager updateManager);

        /// <summary>
        /// This method builds a WinForms UserControl with default attributes
        /// </summary>
        /// <param name="updateManager">It has the object of update manager</param>
        public abstract System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManager updateManager);

        /// <summary>
        /// This method builds a WinForms UserControl with the configuration provided by the update manager.
        /// </summary>
        /// <param name="builderConfiguration">UpdateManagerConfiguration File</param>
        /// <param name="updateManager">It has the object of update manager</param>
        public abstract System.Windows.Forms.UserControl BuildWinformsUserControl(UpdateManagerConfiguration builderConfiguration,
            UpdateManager updateManager);

        /// <summary>
        /// Does nothing by default; only builders whose controls react to option changes override
        /// it.
        /// </summary>
        public virtual void UpdateMangerOptionsChanged()
        {

        }
    }
}
