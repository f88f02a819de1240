/*
 * Process-wide factory that maps a UIBuilderOptions value to a UIBuilder. The single factory comes
 * from GetBuilderFactoryInstance and is created lazily on the first call. Its fields hold one
 * builder each for software updates, IED packages, the package manager, uninstall and export; each
 * is made on first request and returned again afterwards, so the views those builders cache also
 * persist. Home and settings builders are created new on each request. An option with no case
 * raises BuilderException.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    public class UIBuilderFactory
    {
        #region Data Members

        /// <summary>
        /// Set on the first GetBuilderFactoryInstance call and kept for the life of the process.
        /// </summary>
        private static UIBuilderFactory uiBuilderFactory;

        private UIBuilder softwareUpdatesBuilder;

        private UIBuilder exportManagerUIBuilder;

        private UIBuilder downloadIEDProductsUIBuilder;

        private UIBuilder connPackManagerUIBuilder;

        private UIBuilder uninstallBuilder;

        #endregion

        /// <summary>
        /// Prevent Construction
        /// </summary>
        private UIBuilderFactory()
        {

        }

        /// <summary>
        /// This special method ensures that we create only one global common instance of the UIBuilderFactory
        /// </summary>
        /// <returns></returns>
        public static UIBuilderFactory GetBuilderFactoryInstance()
        {
            // The first call creates the instance, and every later call returns that same object.
            if(uiBuilderFactory == null)
            {
                uiBuilderFactory = new UIBuilderFactory();
            }
            return uiBuilderFactory;
        }

        /// <summary>
        /// This method provides UI Builder Objects by creating concrete objects.
        /// </summary>
        /// <param name="buildOptions"></param>
        /// <returns></returns>
        public UIBuilder GetUIBuilder(UIBuilderOptions buildOptions)
        {
            UIBuilder uiBuilder = null;
            switch (buildOptions)
            {
                case UIBuilderOptions.Home:
                    // Not cached, so each Home request gets a new builder.
                    uiBuilder = new HomeScreenUIBuilder();
                    break;
                case UIBuilderOptions.SoftwareUpdates:
                    // Created once, so later SoftwareUpdates requests return the same builder, and
                    // an UpdateMangerOptionsChanged call reaches the control it already built.
                    if (softwareUpdatesBuilder == null)
                    {
                        softwareUpdatesBuilder = new SoftwareUpdatesBuilder();
                    }
                    uiBuilder = softwareUpdatesBuilder;
                    break;
                case UIBuilderOptions.IEDConnectivityPackage:
                    if (downloadIEDProductsUIBuilder == null)
                    {
                        downloadIEDProductsUIBuilder = new IEDConnectivityPackageBuilder();
                    }
                    uiBuilder = downloadIEDProductsUIBuilder;
                    break;
                case UIBuilderOptions.ConnPackManager:
                    if (connPackManagerUIBuilder == null)
                    {
                        connPackManagerUIBuilder = new ManageConnPackBuilder();
                    }
                    uiBuilder = connPackManagerUIBuilder;
                    break;
                case UIBuilderOptions.Uninstall:
                    if (uninstallBuilder == null)
                    {
                        uninstallBuilder = new UninstallBuilder();
                    }
                    uiBuilder = uninstallBuilder;
                    break;
                case UIBuilderOptions.UpdateManagerSettings:
                    // Not cached, like Home, so each settings request yields a new builder and
                    // therefore a new settings control.
                    uiBuilder = new UpdateManagerSettingsUIBuilder();
                    break;
                case UIBuilderOptions.ExportConnectivityPackage:
                    if (exportManagerUIBuilder == null)
                    {
                        exportManagerUIBuilder = new ExportManagerUIBuilder();
                    }
                    uiBuilder = exportManagerUIBuilder;
                    break;
                default:
                    // Any value without a case ends here, so a new option needs its own case
                    // before it can be requested.
                    throw new BuilderException("Invalid UI type. Please check logs for more information.");
            }
            return uiBuilder;
        }
    }
}
