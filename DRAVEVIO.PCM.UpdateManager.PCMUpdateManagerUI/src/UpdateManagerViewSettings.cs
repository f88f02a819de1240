namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// The view mode chosen in the settings: the advanced view also shows the uninstall screen.
    /// </summary>
    public enum UpdateManagerViewSettings
    {
        BasicSettingView,
        AdvanceSettingView
    }
}
