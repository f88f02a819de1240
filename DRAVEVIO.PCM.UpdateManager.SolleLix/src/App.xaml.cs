/*
 * Starts the update manager: when launched with command-line arguments it hands them to the update
 * engine for installation, otherwise it shuts the application down at once.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The named semaphore handle is created or opened for the rest of OnStartup and
            // released when this block ends.
            using (Semaphore semaphore = new Semaphore(1, 1, "Global\\UpdateManager"))
            {
                if (e != null)
                {
                    if (e.Args != null)
                    {
                        if (e.Args.Length > 0)
                        {
                            UMUpdateEngine umUpdateEngine = new UMUpdateEngine();
                            umUpdateEngine.InstallUM(e.Args);
                            return;
                        }
                    }
                }
                Current.Shutdown();
            }
        }
    }
}
