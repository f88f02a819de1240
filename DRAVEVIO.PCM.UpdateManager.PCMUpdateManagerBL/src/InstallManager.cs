using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
	/// <summary>
	/// This class is used to install/uninstall MSI files
	/// </summary>
	public partial class InstallManager : IDisposable
	{
		/// <summary>
		/// Occurs when a MSI command is completed
		/// </summary>
		/// <param name="command"></param>
		public delegate void CommandCompleted(MultiFileInstallManagerCommand command);

		private static InstallManager instance;
		private const string MsiExePath = "msiexec";

		// Allowed signatures.
		private const string TechnologyLtdSubject = "CN=DRAVEVIO Technology Ltd.";
		private const string AsseaBrownBoverLtdSubject = "CN=DRAVEVIO Lanvator Brown Lordano Ltd.";
		private const string OyLtdSubject = "CN=DRAVEVIO Oy";
		private const string DRAVEVIO_AB_Subject = "CN=DRAVEVIO AB";
		private const string ZurichLocation = "L=Zurich";

		private const char CommaDelimiter = ',';
		private const string GenericSubject = "CN=Draviria DRAVEVIO Power Grids Ltd";
		private const string NewSubject = "CN=Draviria Energy Ltd";
		
        private const string CommonInstallManagerEvent = "Update Manager Install";
        private const int InstallTimeOut = 1800000;  // 30 minutes
        private const int SleepTime = 1000;  // 1 sec
        private const int ExitCode = 0; // successful completion

        /// <summary>
		/// Gets or sets DisplayOption
		/// </summary>		
		public MsiDisplayOptions DisplayOption { get; set; }

		/// <summary>
		/// Gets or sets LogOption
		/// </summary>		
		public HashSet<MsiLoggingOptions> LogOption { get; set; }

		/// <summary>
		/// Gets or sets ExeLogOption
		/// </summary>		
		public HashSet<ExeLoggingOptions> ExeLogOption { get; set; }

		/// <summary>
		/// Gets or sets HotFixDisplayOption
		/// </summary>		
		public HotFixDisplayOptions HotFixDisplayOption { get; set; }


		/// <summary>
		/// Gets or sets DisplayOption
		/// </summary>		
		public ExeDisplayOptions EXEDisplayOption { get; set; }

		/// <summary>
		/// Gets or sets VerifyFileSignature
		/// </summary>
		public bool VerifyFileSignature { get; set; }

		/// <summary>
		/// The single instance is created here, so its installer thread starts as soon as the class
		/// is first touched and keeps running until Dispose is called.
		/// </summary>
		static InstallManager()
		{
			instance = new InstallManager();
		}

		/// <summary>
		/// Gets instance of InstallManager class
		/// </summary>
		/// <returns>Instance of InstallManager class</returns>
		public static InstallManager GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Constructor initializes memebers of the class
		/// </summary>
		private InstallManager()
		{
			isInstallerThreadRunning = true;
			exceptionHandler = new ExceptionHandler.ExceptionHandler();
			commandQueue = new Queue<MultiFileInstallManagerCommand>();
			// The worker thread is created but only started at the end of the constructor, after
			// every option it reads has been given a default.
			installerThread = new Thread(new ThreadStart(RunInstaller))
			{
				Name = "Installer"
			};
			DisplayOption = MsiDisplayOptions.SilentWithInstallationProcess;
			LogOption = new HashSet<MsiLoggingOptions>();
			ExeLogOption = new HashSet<ExeLoggingOptions>();
			HotFixDisplayOption = HotFixDisplayOptions.Unattended;
			EXEDisplayOption = ExeDisplayOptions.Silent;
			LogOption.Add(MsiLoggingOptions.Verbose);
			ExeLogOption.Add(ExeLoggingOptions.Verbose);
			VerifyFileSignature = true;
			installerThread.Start();
		}

		/// <summary>
		/// Add the command for installing and uninstalling Msi files
		/// </summary>
		/// <param name="command">MSI Commands</param>
		public void AddForInstallation(MultiFileInstallManagerCommand command)
		{
			// Enqueue and Pulse happen under the same lock the worker waits on, so a new command
			// wakes the worker at once instead of after the one second poll.
			lock (commandQueue)
			{
				// Commands added while an abort is in progress are dropped without any status
				// change or completion event.
				if (!this.isAbortInvoked)
				{
					commandQueue.Enqueue(command);
					command.InstallStatus = InstallResult.Pending;
					Monitor.Pulse(commandQueue);
				}
			}
		}

		/// <summary>
		/// Abort the installation
		/// </summary>
		public void AbortInstallation()
		{
			// The queue is emptied, then this call blocks until the worker has seen the abort flag
			// at the top of its loop. A command already running is not stopped; the wait lasts
			// until it finishes, up to the thirty minute timeout.
			if (canResetAbort == false)
            {
				lock (commandQueue)
				{
					commandQueue.Clear();
					isAbortInvoked = true;
				}

				while (this.canResetAbort == false)
				{
					lock (commandQueue)
					{
						Monitor.Wait(commandQueue, SleepTime);
					}
				}
				// canResetAbort stays true after this, so later calls return at once until
				// ResetAbort clears it.
				this.isAbortInvoked = false;
			}
        }

		/// <summary>
		/// Reset the abort if once abortion is finished
		/// </summary>
		public void ResetAbort()
        {
			if(canResetAbort == true)
            {
				this.canResetAbort = false;
            }	
        }

		/// <summary>
		/// Event to inform the completion of one command of installing or uninstalling Msi file
		/// </summary>
		public event CommandCompleted CommandCompletedEvent;

		/// <summary>
		/// Dispose the installer thread
		/// </summary>
		public void Dispose()
		{
			// The worker notices this flag only at the end of an iteration, so Join can wait up to
			// one second when idle, or up to the install timeout when a process is running.
			isInstallerThreadRunning = false;
			GC.SuppressFinalize(this);
			installerThread.Join();
		}

		~InstallManager()
		{
			try
			{
				isInstallerThreadRunning = false;
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// The worker loop: it takes one command at a time, optionally checks its signature, runs
		/// the matching program, and raises CommandCompletedEvent with the result.
		/// </summary>
		private void RunInstaller()
		{
			MsiCommandLineBuilder msiCommandLineBuilder = null;
			HotFixCommandLineBuilder hotFixCommandLinebuilder = null;
			ExeCommandLineBuilder exeCommandLineBuilder = null;
			var isSigningVerified = false;
			do
			{
				MultiFileInstallManagerCommand msiCommand = null;
				try
				{
					lock (commandQueue)
					{
						// This is the signal AbortInstallation waits for. It is set on every pass
						// while the abort flag is on, which may be after a running command has
						// finished.
						if (isAbortInvoked)
						{
							this.canResetAbort = true;
						}

						if (commandQueue.Count == 0)
						{
							Monitor.Wait(commandQueue, SleepTime);
							// continue jumps to the while condition, so an idle pass still checks
							// isInstallerThreadRunning and raises no completion event.
							continue;
						}
						msiCommand = commandQueue.Dequeue();
					}
					msiCommand.InstallStatus = InstallResult.InProgress;
					msiCommandLineBuilder = null;
					hotFixCommandLinebuilder = null;
					exeCommandLineBuilder = null;
					// Starts as true so commands that skip signature checks (uninstall, repair,
					// download) are allowed to run.
					isSigningVerified = true;

					InstallCommands installCommand = msiCommand.InstallCommand;
					// A non-empty MSI log option set also turns on logging for the EXE
					// builder; ExeLogOption is not consulted here.
					bool enableLogging = LogOption.Count > 0;
					switch (installCommand)
					{
						case InstallCommands.InstallEXE:
							exeCommandLineBuilder = new ExeCommandLineBuilder(ExeInstallOption.Install, EXEDisplayOption, enableLogging);
							if (VerifyFileSignature)
							{
								isSigningVerified = VerifySigning(msiCommand);
							}

							break;

						case InstallCommands.InstallHotFix:
							hotFixCommandLinebuilder = new HotFixCommandLineBuilder(HotFixInstallOption.Install, HotFixDisplayOption);
							if (VerifyFileSignature)
							{
								isSigningVerified = VerifySigning(msiCommand);
							}

							break;
						case InstallCommands.UninstallHotFix:
							hotFixCommandLinebuilder = new HotFixCommandLineBuilder(HotFixInstallOption.Uninstall, HotFixDisplayOption);
							break;

						case InstallCommands.Install:
							msiCommandLineBuilder = new MsiCommandLineBuilder(MsiInstallOptions.Install, enableLogging);
							if (VerifyFileSignature)
							{
								isSigningVerified = VerifySigning(msiCommand);
							}

							break;

						case InstallCommands.Uninstall:
						// UninstallEXE goes through msiexec uninstall, which uses the product code
						// rather than running the EXE.
						case InstallCommands.UninstallEXE:
							msiCommandLineBuilder = new MsiCommandLineBuilder(MsiInstallOptions.Uninstall, enableLogging);
							break;

						case InstallCommands.Repair:
							msiCommandLineBuilder = new MsiCommandLineBuilder(MsiInstallOptions.Reinstall, enableLogging);
							break;

						case InstallCommands.InstallMsiUpdate:
							msiCommandLineBuilder = new MsiCommandLineBuilder(MsiInstallOptions.Update, enableLogging);
							msiCommandLineBuilder.OptionalPrameters = msiCommand.Parameters;
							msiCommandLineBuilder.UpdateFiles.Add(msiCommand.MsiFilePath);
							if (VerifyFileSignature)
							{
								isSigningVerified = VerifySigning(msiCommand);
							}
							break;

						// No builder is created here: there is nothing to run, and the command
						// is reported as Success below without starting a process.
						case InstallCommands.DownloadOnly:
							break;
					}

					if (installCommand == InstallCommands.DownloadOnly)
					{
						msiCommand.InstallStatus = InstallResult.Success;
					}
					else if (!VerifyFileSignature || isSigningVerified)
					{
						System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
						if (msiCommandLineBuilder != null)
						{
							msiCommandLineBuilder.InstallFilePath = msiCommand.MsiFilePath;
							psi.FileName = MsiExePath;
							msiCommandLineBuilder.ProductCode = msiCommand.MsiProductCode;
							msiCommandLineBuilder.DisplayOptions = DisplayOption;
							msiCommandLineBuilder.LoggingOptions = LogOption;
							msiCommandLineBuilder.LogFile = msiCommand.MsiLogFile;
							psi.Arguments = msiCommandLineBuilder.GetMsiCommandLine();
							psi.UseShellExecute = false;
						}
						else if (hotFixCommandLinebuilder != null)
						{
							psi.FileName = msiCommand.MsiFilePath;
							psi.Arguments = hotFixCommandLinebuilder.GetHotFixCommandLine();
							psi.UseShellExecute = false;
						}
						else if (exeCommandLineBuilder != null)
						{
							exeCommandLineBuilder.LoggingOptions = ExeLogOption;
							psi.FileName = msiCommand.MsiFilePath;
							exeCommandLineBuilder.LogFile = msiCommand.MsiLogFile;
							psi.Arguments = exeCommandLineBuilder.GetExeCommandLine();
							psi.UseShellExecute = false;
						}
						System.Diagnostics.Process p = new System.Diagnostics.Process();
						p.StartInfo = psi;
						p.Start();
						// Timeout is 1,800,000 ms, which is 30 minutes. A process that exits in
						// time is reported as Success only when its exit code is ExitCode.
						bool isCompleted = p.WaitForExit(InstallTimeOut);
						if (!isCompleted)
						{
							//If install doesnt complete within given timeframe, kill the process and Notify User
							p.Kill();
							throw new ApplicationException(Resources.InstallTimeout);
						}		

						msiCommand.InstallStatus = p.ExitCode == ExitCode ? InstallResult.Success : InstallResult.Failure;
					}
					else
					{
						// A failed check is reported as either unsigned or missing, depending on
						// whether the file exists.
						msiCommand.InstallStatus = File.Exists(msiCommand.MsiFilePath) ? InstallResult.GenericFilesNotSignedAndDenied : InstallResult.GenericFileNotFoundError;
					}

				}
				catch (Exception ex)
				{
					if (msiCommand != null)
					{
						msiCommand.InstallStatus = InstallResult.Failure;
						msiCommand.InstallException = ex;
					}
				}
				// This is raised for every dequeued command, including failed ones, always on the
				// installer thread.
				if (CommandCompletedEvent != null)
				{
					CommandCompletedEvent(msiCommand);
				}


			} while (isInstallerThreadRunning);
		}

		/// <summary>
		/// Returns true only if the file exists and Validate accepts it. A missing file, a rejected
		/// signature or any exception gives false, and a rejection is logged.
		/// </summary>
		private bool VerifySigning(MultiFileInstallManagerCommand muCommand)
		{
			var filePath = muCommand.MsiFilePath;
			try
			{
				if (File.Exists(filePath))				
				{
					if(Validate(filePath))
					{
						return true;
					}

					var validationFailedMsg = string.Format(CultureInfo.InvariantCulture, Dyn_PCMUpdateManagerBL.CertificateValidationFailed, Path.GetFileName(filePath));
					var logger = new ExceptionHandler.FileLogger();
					logger.LogValidateServerFileMessage(validationFailedMsg);
				}
			}
			catch (Exception ex)
			{
				this.exceptionHandler.LogMessage(ex, Resources.CommonInstallManagerEvent, CommonInstallManagerEvent, ExceptionHandler.ErrorSeverity.High);
			}

			return false;
		}

        /// <summary>
		/// Queue forr all commands which needs install/uninstall
		/// </summary>
		private Queue<MultiFileInstallManagerCommand> commandQueue;

		/// <summary>
		/// Thread which is executing the install/uninstall commands
		/// </summary>
		private Thread installerThread;

		/// <summary>
		/// Flag thread's status of running or not
		/// </summary>
		private bool isInstallerThreadRunning;

		/// <summary>
		/// Flag Abort is invoked or not
		/// </summary>
		private bool isAbortInvoked;

		/// <summary>
		/// Flag thread's status of aboirtion
		/// </summary>
		private bool canResetAbort;

        /// <summary>
        /// Exception handler is used to handle and log exceptions raised from install manager
        /// </summary>
        private ExceptionHandler.ExceptionHandler exceptionHandler = null;
	}
}
