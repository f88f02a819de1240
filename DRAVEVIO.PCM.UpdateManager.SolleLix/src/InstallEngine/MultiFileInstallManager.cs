using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders;
using DRAVEVIO.PCM.UpdateManager.SolleLix.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.InstallEngine
{

	/// <summary>
	/// This class provides all required operations to install multiple msi files in sequence and to provide progress information multi file install.
	/// This class used the InstallManager class to install single msi file
	/// </summary>
	public class MultiFileInstallManager:IDisposable
	{
		#region Variables and Properties

		readonly object m_lock;
		readonly object m_lock_status;
		readonly object m_lock_task;
		const int MaxProgress = 100;
		const int ProgressInterval = 1000;
		// Joined with the system's separator: the catalog is opened by native code and its members
		// are matched by file name.
		private static readonly string MetaDataFile = System.IO.Path.Combine("Update Files", "UpdateManagerSelfUpdates.xml");
		private static readonly string ConfigurationCatFile = System.IO.Path.Combine("Update Files", "UpdateManagerXML.cat");

		bool  IsStopEventProcessingTask;

		int currentProgress;
		List<InstallCommand> installCommands;
		Queue<InstallCommand> completedCommands;
		MultiFileInstallCommandEventArgs installEventArgs;
		UpdateManagerUpdatesConfiguration updatesConfiguration;
		InstallManager installManager;
		AutoResetEvent progressEvent;
		Task monitorTask;
		Task progressTask;
		UMUpdateProgressVM progressViewModel;
		ExceptionHandler.ExceptionHandler exceptionHandler;
		UpdateManagerSettingConfiguration updateManagerConfiguration;


		/// <summary>
		/// Complete Event for File Install, This event is fired when msi file installtion is complete
		/// </summary>
		public event Action<MultiFileInstallCommandEventArgs> InstallComplete;

		/// <summary>
		/// Complete Event for Multiple File Install, This event is fired when Multi file installation is completed
		/// </summary>
		public event Action<MultiFileInstallCommandEventArgs> MultiFileInstallComplete;

		/// <summary>
		/// Progress event for the updates installtion, This fires continuous installation progress event
		/// </summary>
		public event Action<int, string> InstallProgress;

		#endregion


		#region Public methods
		/// <summary>
		/// Initialization of all required properties to install msi updates
		/// </summary>
		/// <param name="umProgressViewModel"></param>
		/// <param name="configuration"></param>
		public MultiFileInstallManager(UMUpdateProgressVM umProgressViewModel, UpdateManagerSettingConfiguration configuration)
		{
			m_lock = new object();
			m_lock_status = new object();
			m_lock_task = new object();
			installEventArgs = new MultiFileInstallCommandEventArgs();
			progressEvent = new AutoResetEvent(false);
			exceptionHandler = new ExceptionHandler.ExceptionHandler();

			updateManagerConfiguration = configuration;
			exceptionHandler.LogFolder = configuration.LogFilesLocation;
			new UpdateManagerXMLSerializer();
			updatesConfiguration = RetriveUpdateFilesDetails();
			progressViewModel = umProgressViewModel;
			installManager = InstallManager.GetInstance();
			installCommands = new List<InstallCommand>();
			completedCommands = new Queue<InstallCommand>();
			// The monitor task starts before any command exists. It sleeps on m_lock until
			// Handle_UpdateInstallComplete pulses it or the wait times out.
			monitorTask = Task.Factory.StartNew(new Action(MonitorInstallJobs));
			PerformInstallProgressEvents(true);
		}

		UpdateManagerUpdatesConfiguration RetriveUpdateFilesDetails()
		{
			UpdateManagerUpdatesConfiguration updateManagerUpdatesConfiguration = null;
			try
			{
				if (updateManagerConfiguration != null)
				{
					string targetPath = string.Empty;
					// Offline mode reads the catalogue from the offline server path. Otherwise it
					// reads from the spared files location.
					targetPath = updateManagerConfiguration.IsOfflineInstalltionMode ? updateManagerConfiguration.OfflineServerPath : updateManagerConfiguration.SparedFilesLocation;
					string updatesConfigurationFile = System.IO.Path.Combine(targetPath, MetaDataFile);

					// The signed catalogue file is handed to the deserializer along with the
					// metadata XML.
					CryptCatalogInfo catalogInfo = new CryptCatalogInfo(System.IO.Path.Combine(targetPath, ConfigurationCatFile));

					if (System.IO.File.Exists(updatesConfigurationFile))
					{
						UpdateManagerXMLSerializer xMLSerializer = new UpdateManagerXMLSerializer();
						updateManagerUpdatesConfiguration = xMLSerializer.DeserializeUMUpdatesConfig(updatesConfigurationFile, catalogInfo);
					}
				}
			}
			catch (Exception ex)
			{
				exceptionHandler.LogMessage(ex, "MultiFileInstallManager.RetriveUpdateFilesDetails", "Failed to read the update files details: " + ex.Message, ErrorSeverity.Medium);
			}

			// Returns null when there is no configuration, the metadata file is absent, or reading
			// fails. After that every prepared command is null.
			return updateManagerUpdatesConfiguration;
		}

		/// <summary>
		/// This method registration/unregistration installation complete and progress event handler
		/// </summary>
		/// <param name="bRegister"></param>
		void PerformInstallProgressEvents(bool bRegister)
		{
			if (bRegister)
			{
				// These handlers run on the install manager's side. The shared state they touch is
				// guarded by m_lock and m_lock_status.
				installManager.ReportInstallStatus += new Action<InstallCommand, string>(ReportInstallStatus);
				installManager.InstallCompleted += new Action<InstallCommand>(Handle_UpdateInstallComplete);
			}
			else
			{
				installManager.ReportInstallStatus -= new Action<InstallCommand, string>(ReportInstallStatus);
				installManager.InstallCompleted -= new Action<InstallCommand>(Handle_UpdateInstallComplete);
			}
		}
		void Handle_UpdateInstallComplete(InstallCommand completedCommand)
		{
			lock (m_lock)
			{
				// Enqueue before Pulse, so the woken monitor already sees the new count. The
				// percentage in FireCompleteEvent reads the same count.
				completedCommands.Enqueue(completedCommand);
				installEventArgs.CompletedCommand = completedCommand;
				Monitor.Pulse(m_lock);
				FireCompleteEvent();
				OnInstallComplete(installEventArgs);
			}
		}

		/// <summary>
		/// this method will update the Install progress
		/// </summary>
		/// <param name="command"></param>
		/// <param name="status"></param>
		private void ReportInstallStatus(InstallCommand command, string status)
		{
			IEnumerable<UpdateManagerUpdate> lstUpdates;
			installEventArgs.CurrentCommand = command;
			// This query is lazy. It runs when Count is evaluated inside the status lock.
			lstUpdates = progressViewModel.UpdateManagerUpdates.Where(c => c.CommandID == command.CommandID);
			lock (m_lock_status)
			{
				if (lstUpdates.Count() > 0)
				{
					// Only the first row with a matching CommandID gets the new status.
					lstUpdates.ElementAtOrDefault(0).Status = status;
				}
			}
		}

		/// <summary>
		/// This method creates Install command item from the list of msi files input and add the installcommand items into Command list to installtion
		/// </summary>
		/// <param name="args">Msi Files Path List</param>
		public void InstallUpdates(string[] args)
        {
            try
            {
                if (args != null)
                {
                    if (args.Length > 0)
                    {
                        // Replaces any rows from an earlier batch, so the view shows only this
                        // batch.
                        progressViewModel.UpdateManagerUpdates = new ObservableCollection<UpdateManagerUpdate>();
                        // Shares the list reference, so AllCommands also sees the commands added
                        // below.
                        installEventArgs.AllCommands = installCommands;

                        string filePath;
                        InstallCommand command;

                        for (int i = 0; i < args.Length; i += 1)
                        {
                            filePath = args[i];
                            command = PrepareInstallSeetings(filePath);
                            // A path with no entry in the updates file is reported there and
                            // not installed.
                            if (command == null)
                            {
                                continue;
                            }
                            installCommands.Add(command);
                            // The row is there before its command is queued, so a command that
                            // ends at once still finds it for its status.
                            progressViewModel.UpdateManagerUpdates.Add(PrepareUpdatItem(command));
                            // Each command is queued on the install manager in argument order, so
                            // packages install in the order given.
                            installManager.AddForInstalltion(command);
                        }

                        // Set only after the loop, so the total counts every command queued for
                        // this batch.
                        installEventArgs.TotalUpdatesCount = installCommands.Count;

                        // The progress task starts only after all commands are queued. This keeps
                        // the denominator in FireCompleteEvent fixed.
                        progressTask = Task.Factory.StartNew(new Action(MonitorProgressMessages));
                    }
                }
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "MultiFileInstallManager.InstallUpdates", "Failed to prepare the updates for installation", ErrorSeverity.Medium);
            }
        }

		/// <summary>
		/// This method will control the Progress bar
		/// </summary>
		void MonitorProgressMessages()
		{
			try
			{
				int waitTimeout = ProgressInterval;

				do
				{
					// True means a completion signalled progressEvent. False means the wait timed
					// out and progress creeps up by one.
					if (progressEvent.WaitOne(waitTimeout))
					{
						FireProgressEvent(currentProgress, GetStatus(installEventArgs));
					}
					else
					{
						// The timed creep stops at 99. Only the completion-based percentage can
						// bring the bar to 100.
						if (currentProgress < 99)
						{
							lock (m_lock_task)
							{ 
                                currentProgress += 1; 
                            }
							FireProgressEvent(currentProgress, GetStatus(installEventArgs));
						}
					}
					// The timeout grows by 1000 ms each pass (1000, 2000, 3000 ms...), so the
					// creep slows the longer the batch runs.
					waitTimeout += ProgressInterval;

				} while (currentProgress < MaxProgress);
			}
			catch (Exception ex)
			{
				exceptionHandler.LogMessage(ex, "MultiFileInstallManager.MonitorProgressMessages", "Failed to report the install progress: " + ex.StackTrace, ErrorSeverity.Medium);
			}
		}

		/// <summary>
		/// this method will update the progress status
		/// </summary>
		void FireCompleteEvent()
		{
			// The percentage comes from completed over total commands. For example, 2 of 5 gives
			// round(0.4 * 100) = 40.
			int updatePercent = (int)Math.Round(((double)completedCommands.Count / (double)installCommands.Count) * MaxProgress);

			UpdateProgressPercent(updatePercent);
			// Wakes MonitorProgressMessages so it reports the new value at once instead of waiting
			// for its timeout.
			progressEvent.Set();
		}

		/// <summary>
		/// This method stores the current progress percent
		/// </summary>
		/// <param name="updatePercent"></param>
		void UpdateProgressPercent(int updatePercent)
		{
			lock (m_lock_task)
			{
				currentProgress = (updatePercent < 0) ? 0 : updatePercent;
				currentProgress = (updatePercent > MaxProgress) ? MaxProgress : updatePercent;
			}
		}

		/// <summary>
		/// This method set progress bar status message
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		string GetStatus(MultiFileInstallCommandEventArgs e)
		{
			string resultStatus = string.Empty;
			lock (m_lock_status)
			{
				if (e != null)
				{
					if (e.CurrentCommand != null)
					{
						// A status message is shown only once some command has reported status.
						// Before that the text is empty.
						return Dyn_UMEngineResource.UMUpdateInstallProgress;
					}
				}
			}
			return resultStatus;
		}

		/// <summary>
		/// Monitor has to be wait to proceed up on every 60 sec and check the completed commands queue for further requests
		/// </summary>
		public void MonitorInstallJobs()
		{
			try
			{
				while (!IsStopEventProcessingTask)
				{
					lock (m_lock)
					{
						if (completedCommands.Count == 0)
						{
							// Waits up to 60000 ms per pass. A Pulse from
							// Handle_UpdateInstallComplete wakes it early, and continue rechecks
							// the stop flag before waiting again.
							Monitor.Wait(m_lock, 60000);
							continue;
						}
					}
					// The batch counts as finished when every queued command has come back through
					// Handle_UpdateInstallComplete; the total is set once all are queued. The
					// event is raised once.
					if (installEventArgs.TotalUpdatesCount == completedCommands.Count)
					{
						OnInstallationComplete(installEventArgs);
						break;
					}
				}
			}
			catch (Exception e)
			{
				exceptionHandler.LogMessage(e, "MultiFileInstallManager.MonitorInstallJobs", "Failed to monitor the install jobs", ErrorSeverity.Medium);
			}
		}

		/// <summary>
		/// This method initializes the UpdateManagerUpdate values from the source InstallCommand instance
		/// </summary>
		/// <param name="installCommand"></param>
		/// <returns></returns>
		UpdateManagerUpdate PrepareUpdatItem(InstallCommand installCommand)
		{
			UpdateManagerUpdate updateManagerUpdate = null;
			try
			{
				if (installCommand != null)
				{
					if (installCommand.DownloadItem != null)
					{
						updateManagerUpdate = new UpdateManagerUpdate();
						updateManagerUpdate.Name = installCommand.FileName;
						updateManagerUpdate.Version = installCommand.Version;
						updateManagerUpdate.Size = string.Format("{0}", installCommand.DownloadItem.Size);
						updateManagerUpdate.CommandID = installCommand.DownloadItem.DownloadID;
						updateManagerUpdate.Status = "Pending";
					}
				}
			}
			catch
			{
				throw;
			}
			return updateManagerUpdate;
		}

		/// <summary>
		/// This method initializes the installcommand from the UpdateManagerMsiUpdate xml file for the corresponding product
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		InstallCommand PrepareInstallSeetings(string filePath)
		{
			InstallCommand installCommand = null;

			UpdateManagerDownloadItem downloadItem;
			UpdateType type;

			UMUpdate resultVal = null;
			try
			{
				if (updatesConfiguration != null)
				{
					if (updatesConfiguration.Products_V2 != null)
					{
						if (updatesConfiguration.Products_V2.Count() > 0)
						{
							// Catalogue entries match on file name only, ignoring directory and
							// case. If several match, the first one wins.
							var results = updatesConfiguration.Products_V2.Where(b =>string.Equals(b.Product.InstallableFileName, System.IO.Path.GetFileName(filePath), StringComparison.CurrentCultureIgnoreCase));
							if (results.Count() > 0)
							{
								resultVal = results.FirstOrDefault();
							}
						}
					}
				}
				if (resultVal != null)
				{
					installCommand = new InstallCommand();
					downloadItem = resultVal.Product;
					installCommand.MsiFilePath = filePath;
					installCommand.FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
					installCommand.InstallDirectory = System.IO.Path.GetDirectoryName(filePath);
					installCommand.Version = resultVal.Version;
					installCommand.CommandID = downloadItem.DownloadID;
					type = resultVal.Product.Type;
					installCommand.DownloadItem = downloadItem;

					switch (type)
					{
						case UpdateType.Msi:
							installCommand.InstallCommandType = InstallCommands.InstallMsi;
							// For MSI packages the product code is the package ID written as a
							// string.
							installCommand.MsiProductCode = string.Format("{0}", downloadItem.MsiPackageID);
							break;
						case UpdateType.Hotfix:
							installCommand.InstallCommandType = InstallCommands.InstallHotfix;
							break;
						case UpdateType.DownloadOnly:
							installCommand.InstallCommandType = InstallCommands.DownloadOnly;
							break;
						case UpdateType.EXE:
							installCommand.InstallCommandType = InstallCommands.InstallExe;
							break;
						case UpdateType.MsiUpdate:
							installCommand.InstallCommandType = InstallCommands.InstallMsiUpdate;
							break;
						// Any unlisted update type is treated as download only.
						default:
							installCommand.InstallCommandType = InstallCommands.DownloadOnly;
							break;
					}
					CreateInstallLogFileForUpdate(installCommand);
				}
				else
				{
					exceptionHandler.LogMessage(null, "MultiFileInstallManager.PrepareInstallSeetings", "No entry in the update manager updates file for " + filePath, ErrorSeverity.Medium);
				}
			}
			catch (Exception ex)
			{
				exceptionHandler.LogMessage(ex, "MultiFileInstallManager.PrepareInstallSeetings", "Failed to prepare the install command", ErrorSeverity.Medium);
			}
			// Returns null when no catalogue entry matches the file (logged) or preparation
			// throws. The exception is logged, not rethrown.
			return installCommand;
		}
		/// <summary>
		/// This method created Install log file contains install messages
		/// </summary>
		/// <param name="installCommand"></param>
		void CreateInstallLogFileForUpdate(InstallCommand installCommand)
		{

			string msiLogFile = System.IO.Path.Combine(installCommand.InstallDirectory, System.IO.Path.GetFileNameWithoutExtension(installCommand.MsiFilePath) + ".log");

			if (System.IO.File.Exists(msiLogFile))
			{
				System.IO.File.Delete(msiLogFile);
			}

			installCommand.MsiLogFile = msiLogFile;
		}

		/// <summary>
		/// This method fires the single file install complete event
		/// </summary>
		/// <param name="fileInstallCompletedEventArgs"></param>
		void OnInstallComplete(MultiFileInstallCommandEventArgs fileInstallCompletedEventArgs)
		{
			// With no subscribers the per-install event is skipped. The completion is still queued
			// and counted.
			if (InstallComplete != null)
			{
				InstallComplete(fileInstallCompletedEventArgs);
			}
		}

		/// <summary>
		/// This method will complete Install event
		/// </summary>
		/// <param name="fileInstallCompletedEventArgs"></param>
		void OnInstallationComplete(MultiFileInstallCommandEventArgs fileInstallCompletedEventArgs)
		{
			if (MultiFileInstallComplete != null)
			{
				MultiFileInstallComplete(fileInstallCompletedEventArgs);
				// The install manager handlers are detached only after a batch-complete subscriber
				// has been called.
				PerformInstallProgressEvents(false);

			}
		}
		/// <summary>
		/// This method will update the Progress
		/// </summary>
		/// <param name="uiProgress"></param>
		/// <param name="status"></param>
		void FireProgressEvent(int uiProgress, string status)
		{
			if (InstallProgress != null)
			{
				InstallProgress(uiProgress, status);
			}
		}

		#endregion

		#region Destructor and IDisposable implementation

		public void Dispose()
		{
			installManager.Dispose();
			// Disposes the install manager first, then sets the stop flag. The monitor may sit in
			// Monitor.Wait for up to 60 s before it sees the flag, so Wait can block that long.
			IsStopEventProcessingTask = true;
			monitorTask.Wait();

			GC.SuppressFinalize(this);
		}

		~MultiFileInstallManager()
		{
			// The finalizer only sets the stop flag and does not wait for the monitor task.
			IsStopEventProcessingTask = true;
		}

		#endregion
	}
}
