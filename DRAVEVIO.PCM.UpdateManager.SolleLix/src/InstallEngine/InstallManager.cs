/*
 * Runs queued install commands one at a time on a single background worker owned by a process-wide
 * singleton. Callers hand commands to AddForInstalltion, which marks them Queued and wakes the
 * worker. The worker dequeues each one, builds an msiexec, EXE or hotfix command line, checks the
 * package signature for install-type commands, starts the process and waits up to thirty minutes
 * for it. Progress and results go out through ReportInstallStatus and InstallCompleted, raised on
 * the worker thread. The queue object is the lock shared by producers and the worker, and the
 * disposed flag stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders;
using HotFixCommandLineBuilder = DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders.HotFixCommandLineBuilder;
using InstallResult = DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders.InstallResult;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.InstallEngine
{
    /// <summary>
    /// Manage the installation of Pg Control Updates.
    /// </summary>
    public partial class InstallManager : IDisposable
    {
        #region data section

        private readonly object syncLocker = new object();

        /// <summary>
        /// Only the bare program name is given, so msiexec is found by the system's executable
        /// search rather than a fixed path.
        /// </summary>
        private const string MsiExec = "msiexec";
        /// <summary>
        /// Certificate distinguished-name fragments in "CN=" and "L=" form.
        /// </summary>
        private const string DRAVEVIOTechnologyLTDSubject = "CN=DRAVEVIO Technology Ltd.";
        private const string DRAVEVIOAsOSubject = "CN=DRAVEVIO Lanvator Brown Lordano Ltd.";
        private const string DRAVEVIOOySubject = "CN=DRAVEVIO Oy";
        private const string DRAVEVIOAbSubject = "CN=DRAVEVIO AB";
        private const string DRAVEVIOSwitzlandLocation = "L=Zurich";
        private const char delimiter = ',';
        private const string HitchiDRAVEVIOPowerGrids = "CN=Draviria DRAVEVIO Power Grids Ltd";
        private const string DraviriaEnergyLtd = "CN=Draviria Energy Ltd";

        /// <summary>
        /// Event which is fired when there is a status change in the installer.
        /// </summary>
        #region event InstallStatusMessageHandler InstallStatus
        public event Action<InstallCommand, string> ReportInstallStatus;
        #endregion

        /// <summary>
        /// Event which is fired when the installation processed is completed.
        /// </summary>
        #region event InstallCompletedMessageHandler InstallCompleted
        public event Action<InstallCommand> InstallCompleted;
        #endregion

        /// <summary>
        /// The long-running consumer started by the constructor; Dispose waits on it, so it is the
        /// handle for knowing the loop has ended.
        /// </summary>
        private Task installTasks;
        private MsiDisplayOptions displayOption;
        /// <summary>
        /// Handed by reference to each MSI builder when a command runs. Its Count also sets the
        /// builders' logging flag, including for EXE installs.
        /// </summary>
        private HashSet<MsiLoggingOptions> logOption;
        private HashSet<ExeLoggingOptions> exeLogOption;
        /// <summary>
        /// The maximum amount of time that a single installation can take.
        /// 30 minutes.
        /// </summary>
        private const int COMMAND_EXECUTION_TIME = 1800000;
        private const int WAIT_TIME_MSECONDS = 1000;
        private const int ERROR_CODE_SUCCESS = 0;
        /// <summary>
        /// To hold the disposed value
        /// </summary>
        private bool disposed = false;

        private ExceptionHandler.ExceptionHandler errorHandler;

        private ExeDisplayOptions exeDisplayOption;
        private HotFixDisplayOptions hotFixDisplayOption;
        /// <summary>
        /// Pending commands in first-in, first-out order. It is also the monitor object for
        /// Wait/Pulse between AddForInstalltion and the worker, so every access must hold its lock.
        /// </summary>
        private Queue<InstallCommand> installQueue;

        /// <summary>
        /// The single install manager instance
        /// </summary>
        private static InstallManager manager;

        #endregion

        #region PublicProperty

        /// <summary>
        /// Gets or sets the display option (MSI Installations).
        /// </summary>
        public MsiDisplayOptions DisplayOption
        {
            get
            {
                return this.displayOption;
            }
            set
            {
                this.displayOption = value;
            }
        }

        /// <summary>
        /// Gets or sets the logging option (MSI Installations).
        /// </summary>
        public HashSet<MsiLoggingOptions> LogOption
        {
            get
            {
                return this.logOption;
            }
            // Replaces the whole set; the worker reads it as each command starts, so a new set
            // applies only to later commands. A null set makes the worker's Count check throw,
            // which ends the worker loop.
            set
            {
                this.logOption = value;
            }
        }

        /// <summary>
        /// Gets or sets the logging option (EXE Installations).
        /// </summary>
        public HashSet<ExeLoggingOptions> ExeLogOption
        {
            get
            {
                return this.exeLogOption;
            }
            set
            {
                this.exeLogOption = value;
            }
        }

        /// <summary>
        /// Display switch passed to the EXE command-line builder for InstallEXE commands, read when
        /// each such command is processed.
        /// </summary>
        public ExeDisplayOptions EXEDisplayOption
        {
            get
            {
                return this.exeDisplayOption;
            }
            set
            {
                this.exeDisplayOption = value;
            }
        }

        /// <summary>
        /// Gets or sets the HotFix display option.
        /// </summary>
        public HotFixDisplayOptions HotFixDisplayOption
        {
            get
            {
                return this.hotFixDisplayOption;
            }
            set
            {
                this.hotFixDisplayOption = value;
            }
        }
        #endregion

        /// <summary>
        /// Creates the single install manager instance
        /// </summary>
        static InstallManager()
        {
            // Creating the instance eagerly here means the background worker starts on first use
            // of the type, before GetInstance can return.
            manager = new InstallManager();
        }

        /// <summary>
        /// Constructor for InstallManager
        /// </summary>
        private InstallManager()
        {
            // Every field the worker reads is set before the task starts at the end; starting it
            // earlier could let the worker see a null queue and return at once.
            LogOption = new HashSet<MsiLoggingOptions>();
            installQueue=new Queue<InstallCommand>();
            ExeLogOption = new HashSet<ExeLoggingOptions>();
            errorHandler = new ExceptionHandler.ExceptionHandler();
            // Defaults are full UI for all three package kinds and verbose logging for MSI and
            // EXE.
            displayOption = MsiDisplayOptions.Full_UI;
            exeDisplayOption = ExeDisplayOptions.Full_UI;
            hotFixDisplayOption = HotFixDisplayOptions.Full_UI;
            this.LogOption.Add(MsiLoggingOptions.Verbose_Output_Logging);
            this.ExeLogOption.Add(ExeLoggingOptions.VerboseLoggingForInstallerAndUpgrades);
            // Runs the consumer loop on a thread-pool thread; the task ends only when disposed is
            // set or an exception escapes the loop.
            installTasks = Task.Factory.StartNew(() => ExecuteInstallation());
        }

        /// <summary>
        /// Gets the install manager instance
        /// </summary>
        /// <returns>The InstallManager instance</returns>
        public static InstallManager GetInstance()
        {
            return manager;
        }

        /// <summary>
        /// To define the destructor
        /// </summary>
        ~InstallManager()
        {
            try
            {
                this.disposed = true;
            }
            catch { }
        }

        /// <summary>
        /// Dispose this class instance and optionally its members
        /// </summary>
        public void Dispose()
        {
            // Setting the flag first lets the worker leave its loop. An idle worker sees it after
            // its next Wait timeout, and a busy one only after the current process exits or times
            // out, so the Wait below can block that long.
            this.disposed = true;
            installTasks.Wait();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Add to installation queue
        /// </summary>
        /// <param name="installCommand">The installCommand</param>
        ///  <returns>void</returns>        
        public void AddForInstalltion(InstallCommand installCommand)
        {
            // A null command is ignored without any report.
            if (installCommand != null)
            {
                // Monitor.Pulse must be called while owning the queue's lock, so enqueueing and
                // pulsing share this block. The pulse wakes the worker at once instead of leaving
                // it asleep until its wait interval ends.
                lock (this.installQueue)
                {
                    // Queued is set inside the lock, before the worker can dequeue the command and
                    // overwrite the status with a result.
                    installCommand.InstallStatus = InstallResult.Queued;
                    // enqueue the item
                    installQueue.Enqueue(installCommand);
                    // notify waiting thread
                    Monitor.Pulse(installQueue);
                }
            }
        }

        /// <summary>
        /// Execute all Installation tasks present in the queue
        /// </summary>
        /// <returns>void</returns>
        public void ExecuteInstallation()
        {
            // Declared outside the try so the catch can attach the exception to the command being
            // processed; it keeps its last value between iterations.
            InstallCommand currentInstall = null;
            try
            {
                // A null queue skips the loop and returns at once. The method is public, so a
                // direct call runs a second consumer on the calling thread, sharing the queue
                // under the same lock.
                if (this.installQueue != null)
                {
                    while (!disposed)
                    {
                        lock (this.installQueue)
                        {
                            if (this.installQueue.Count == 0)
                            {
                                // The timed wait releases the lock while sleeping. The timeout
                                // lets the loop recheck disposed even if no pulse arrives, and
                                // continue rechecks both the flag and the queue.
                                Monitor.Wait(this.installQueue,Constants.INSTALLATIONINITERVAL);
                                continue;
                            }
                            else
                            {
                                currentInstall = installQueue.Dequeue();
                            }

                        }
                        // Events are raised after the lock is released, so handlers and the
                        // install itself never block producers. Handlers run on this worker
                        // thread, and an exception from one goes to the catch below and ends the
                        // loop.
                        ReportInstallStatus?.Invoke(currentInstall, Dyn_UMEngineResource.UMPackageVerification);
                        MsiCommandLineBuilder mcb = null;
                        ExeCommandLineBuilder ecb = null;
                        HotFixCommandLineBuilder hcb = null;
                        // Starts as true, so commands that skip verification (Uninstall, Repair,
                        // UninstallHotFix) go straight to execution.
                        bool VerifyResult = true;
                        switch (currentInstall.InstallCommandType)
                        {
                            case InstallCommands.Install:
                                // The second argument is true when any MSI logging option is set;
                                // for example, the default one-item set holding
                                // Verbose_Output_Logging gives true.
                                mcb = new MsiCommandLineBuilder(MsiInstallOptions.Install, (this.LogOption.Count > 0));
                                ReportInstallStatus?.Invoke(currentInstall, Dyn_UMEngineResource.UMPackageVerification);

                                VerifyResult = VerifyDigitalSignature(currentInstall);
                                break;
                            case InstallCommands.Uninstall:                                    
                                mcb = new MsiCommandLineBuilder(MsiInstallOptions.Uninstall, (this.LogOption.Count > 0));
                                break;
                            case InstallCommands.Repair:                                    
                                mcb = new MsiCommandLineBuilder(MsiInstallOptions.RepairFiles, (this.LogOption.Count > 0));
                                break;
                            case InstallCommands.InstallHotFix:                                    
                                hcb = new HotFixCommandLineBuilder(HotFixInstallOption.Install, this.HotFixDisplayOption);
                                VerifyResult = VerifyDigitalSignature(currentInstall);
                                break;
                            case InstallCommands.UninstallHotFix:                                    
                                hcb = new HotFixCommandLineBuilder(HotFixInstallOption.Uninstall, this.HotFixDisplayOption);
                                break;
                            case InstallCommands.DownloadOnly:
                                break;
                            case InstallCommands.InstallEXE:
                                ecb = new ExeCommandLineBuilder(ExeInstallOption.Install, this.EXEDisplayOption, (this.LogOption.Count > 0));
                                VerifyResult = VerifyDigitalSignature(currentInstall);
                                break;
                            case InstallCommands.InstallMsiUpdate:
                                mcb = new MsiCommandLineBuilder(MsiInstallOptions.InstallUpdatePackage, (this.LogOption.Count > 0));
                                // For an MSI update, the caller's parameters pass through
                                // unchanged and the package path goes into UpdateFiles. The same
                                // path is also set as InstallFilePath below.
                                mcb.OptionalPrameters = currentInstall.Parameters ;
                                mcb.UpdateFiles.Add(currentInstall.MsiFilePath);
                                VerifyResult = VerifyDigitalSignature(currentInstall);
                                break;
                            default:
                                break;
                        }
                        
                        // A process is started whenever verification passes. A download-only
                        // package has no builder and nothing to run: it counts as installed.
                        if (currentInstall.InstallCommandType == InstallCommands.DownloadOnly)
                        {
                            currentInstall.InstallStatus = InstallResult.Successful;
                            ReportInstallStatus?.Invoke(currentInstall, Dyn_UMEngineResource.UMInstalled);
                            this.InstallCompleted?.Invoke(currentInstall);
                        }
                        else if(VerifyResult)
                        {
                            // Each branch sets UseShellExecute to false, so Start runs the named
                            // executable directly rather than through the shell.
                            ProcessStartInfo procStartInfo = new ProcessStartInfo();
                            if (mcb != null)
                            {
                                // Product code and log file come from the command, while display
                                // and logging options are the manager's values at this moment.
                                mcb.InstallFilePath = currentInstall.MsiFilePath;
                                mcb.LogFile = currentInstall.MsiLogFile;
                                mcb.ProductCode = currentInstall.MsiProductCode;
                                mcb.LoggingOptions = LogOption;
                                mcb.DisplayOptions = DisplayOption;
                                procStartInfo.FileName = MsiExec; // Always use msiexec regardless of install file extension
                                procStartInfo.Arguments = mcb.GetMsiCommandLine();
                                procStartInfo.UseShellExecute = false;
                            }
                            if (ecb != null)
                            {
                                // An EXE install runs the package itself with the builder's
                                // switches and logs to the command's MsiLogFile path.
                                ecb.LoggingOptions = ExeLogOption;
                                ecb.LogFile = currentInstall.MsiLogFile;
                                procStartInfo.FileName = currentInstall.MsiFilePath;
                                procStartInfo.Arguments = ecb.GetExeCommandLine();
                                procStartInfo.UseShellExecute = false;
                            }
                            // A hotfix package is run itself, with the builder's switches.
                            if (hcb != null)
                            {
                                procStartInfo.FileName = currentInstall.MsiFilePath;
                                procStartInfo.Arguments = hcb.GetHotFixCommandLine();
                                procStartInfo.UseShellExecute = false;
                            }
                            Process p = new Process();
                            p.StartInfo = procStartInfo;
                            // Start returns once the process is launched; the worker then blocks
                            // in WaitForExit, so only one package runs at a time.
                            p.Start();
                            ReportInstallStatus?.Invoke(currentInstall, Dyn_UMEngineResource.UmInstalling);
                            //wait for timeout before killing the process
                            if (!p.WaitForExit(COMMAND_EXECUTION_TIME))
                            {
                                // The timeout throws, so control leaves the while loop and goes to
                                // the catch block below. No further queued commands are processed
                                // in this call.
                                p.Kill();
                                currentInstall.InstallStatus = InstallResult.TransactionFailed;
                                ReportInstallStatus?.Invoke(currentInstall, "Uninstalling");
                                // Caught below, which stores this exception as the command's
                                // InstallException and sets its status to Failure before raising
                                // InstallCompleted.
                                throw new System.ApplicationException("Installation process has been stopped due to timeout from the software.");
                            }
                            else
                            {
                               // Only a zero exit code is a successful installation.
                               bool isInstalled = p.ExitCode == 0;
                               // For example, exit code 0 gives Successful with the UMInstalled
                               // message, while any other code, such as 1, gives Failure with the
                               // generic exception message.
                               currentInstall.InstallStatus = isInstalled ? InstallResult.Successful : InstallResult.Failure;
                               ReportInstallStatus?.Invoke(currentInstall, isInstalled ? Dyn_UMEngineResource.UMInstalled : Constants.INSTALLEXCEPTIONMESSAGE);

                               this.InstallCompleted?.Invoke(currentInstall);
                            }
                        }
                        else
                        {
                            // Failed verification (a missing file, a rejected signature or a check
                            // that threw) ends the command without starting any process.
                            currentInstall.InstallStatus = InstallResult.Failure;
                            ReportInstallStatus?.Invoke(currentInstall, Dyn_UMEngineResource.UMSignatureVerificationFailed);
                            this.InstallCompleted?.Invoke(currentInstall);
                        }
                        
                    }

                }
            }
            catch (Exception exc)
            {
                // currentInstall is null only if the failure came before the first dequeue. After
                // this block the method returns, ending this consumer loop.
                if (currentInstall != null)
                {
                    currentInstall.InstallStatus = InstallResult.Failure;
                    currentInstall.InstallException = exc;
                    ReportInstallStatus?.Invoke(currentInstall, Constants.INSTALLEXCEPTIONMESSAGE);
                    this.InstallCompleted?.Invoke(currentInstall);
                }
            }
        }     
        
        /// <summary>
        /// Verify the digital signature of the MSI package
        /// </summary>
        /// <param name="currentInstall"></param>
        /// <returns></returns>
        private bool VerifyDigitalSignature(InstallCommand currentInstall)
        {
            // Returns true only when the file exists and VerifyEmbeddedSignature accepts it. A
            // missing file returns false without logging, and any exception is logged at High
            // severity and also yields false, so a failed check never throws into the worker.
            string msiFilePath = currentInstall.MsiFilePath;
            
            try
            {
                if (File.Exists(msiFilePath))
                {
                    if (VerifyEmbeddedSignature(msiFilePath))
                    {
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                errorHandler.LogMessage(exc, Dyn_UMEngineResource.UMGenericDigitalSignatureExceptionMSG, Dyn_UMEngineResource.UMGenericDigitalSignatureException, ErrorSeverity.High);
            }
            return false;
        }
    }
}
