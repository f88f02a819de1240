namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    // This enumeration is for network status when application is launched.
    // It is independent of ViewModel implementation that the app uses.
    public enum NewtworkStatus
    {
        Connected,           // Online - Has a network connection to web URL

        Disconnected,        // No network connection to the web URL

        Offline,             // User set the application to offline from the main dialog earlier

        Available = Connected,
        InternetConnected = Connected,
        NotConnected = Disconnected,
        InternetNotConnected = Disconnected
    }
}
