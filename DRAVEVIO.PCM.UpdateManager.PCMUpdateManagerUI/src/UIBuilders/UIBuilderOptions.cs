namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    /// <summary>
    /// The screens of the main window; UIBuilderFactory gives one builder per value.
    /// </summary>
    public enum UIBuilderOptions
    {
        Home,
        SoftwareUpdates,
        IEDConnectivityPackage,
        ConnPackManager,
        Uninstall,
        UpdateManagerSettings,
        ExportConnectivityPackage
    }
}
