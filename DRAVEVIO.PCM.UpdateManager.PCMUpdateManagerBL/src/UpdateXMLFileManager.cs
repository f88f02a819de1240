/*
 * Keeps a set of XML update configurations loaded, taking them from an update server over BITS,
 * from an offline source folder or from the shipped folder, and copying what it uses into a local
 * Update Files folder. The public check methods run a load pass on a thread-pool thread. Each pass
 * deserializes an update file list, then the product configurations and the connpack dependency
 * matrix it names, each checked against a catalog, and stores them in fields that the properties
 * expose. Downloads are handed to the download manager in batches. Its completion events are
 * queued to a worker thread, which releases the waiting pass once every command of the batch has
 * completed.
 */
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.BITS;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using File = System.IO.File;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Loads the update configuration files from the update server, the offline source or the local directories
    /// </summary>
    public partial class UpdateXMLFileManager : IDisposable
    {
        #region Private constants
        /// <summary>
        /// Shipped xml file name reference
        /// </summary>
        private const string sFileVersionXMLName = "UpdateManagerFileVersion.xml";
        /// <summary>
        /// Shipped xml backup file name reference
        /// </summary>
        private const string sFileVersionXMLBacupName = "UpdateManagerFileVersionBackup.xml";
        /// <summary>
        /// UpdateManager updates XML file name
        /// </summary>
        private const string sUpdateManagerXMLName = "UpdateManagerUpdates.xml";
        /// <summary>
        /// Updated files directory name reference
        /// </summary>
        private const string sUpdateFilesDirectory = @"Update Files";
        /// <summary>
        /// VERIFY ISSUER VALIDATION
        /// </summary>
        private const string VerificationIssuer = "CN=VeriSign";
        /// <summary>
        /// Xml file extension
        /// </summary>
        private const string sXMLExtension = @"*.xml";
        /// <summary>
        /// BITS timeout value in milliseconds
        /// </summary>
        private const int iBITSTimeout = 60000;
        /// <summary>
        /// Represents the string for Not Defined
        /// </summary>
        private const string sNotDefined = "Not defined";
        /// <summary>
        /// Time in milliseconds the processing thread waits for a completed download
        /// </summary>
        private const int iQueueWaitTime = 1000;
        #endregion
        /// <summary>
        /// Guards DownloadQueue. The completion handler enqueues and pulses under it, and
        /// ProcessRequest waits on it, so both sides must use this same object.
        /// </summary>
        private object downloadLock;
        /// <summary>
        /// Only created when the download manager reports BITS as accessible. It stays null
        /// otherwise, which Dispose checks before joining.
        /// </summary>
        private Thread downloadthread;
        //Thread flag to stop the processing of the download queue
        private Boolean stopProcessing;
        // download queue
        private Queue<MultiFileDownloadCommand> DownloadQueue;
        //thread blocking main thread until download completion
        private ManualResetEvent ResetEvent;
        #region Private members
        /// <summary>
        /// Current configuration information, the configuration files are loaded based on the values in this file
        /// </summary>
        private IUpdateManagerConfiguration currentConfigurationValue;
        /// <summary>
        /// Deserializes every XML file this class loads. Each call gets the catalog the file is
        /// checked against, which is null when GetCatalog found no readable catalog.
        /// </summary>
        private UpdateManagerXMLSerializer xmlSerializer;
        /// <summary>
        /// SparedFilesLocation joined with the Update Files folder, for example Data becomes
        /// Data\Update Files. Server downloads and copies from the offline source land here, and
        /// the constructor creates the folder when it is missing.
        /// </summary>
        private string localDirectory;
        /// <summary>
        /// Folder from Helper.GetOfflineDirectoryPath that holds the shipped files. It is separate
        /// from the offline source folder that LoadOfflineUpdates builds from OfflineServerPath,
        /// and it is the fallback when neither the server nor the local files are used.
        /// </summary>
        private string offlineDirectory;
        private MultiFileDownloadManager downloadManager;
        /// <summary>
        /// Commands of the batch currently handed to the download manager, keyed by DownloadID.
        /// ProcessRequest compares its count with that of interFaceJobMap to decide when the whole
        /// batch is finished, so it must be filled before MultiDownloadItems starts the batch.
        /// </summary>
        private Dictionary<Guid, MultiFileDownloadCommand> jobMap;
        /// <summary>
        /// Commands whose completion the worker thread has processed for the current batch. It is
        /// cleared together with jobMap at the start and end of each batch, so counts from an
        /// earlier batch never carry over.
        /// </summary>
        private Dictionary<Guid, MultiFileDownloadCommand> interFaceJobMap;
        /// <summary>
        /// The update file list in use. It is replaced whenever a list is loaded, and
        /// CopyConfigFilesInteral reads it to decide which shipped files to copy.
        /// </summary>
        private UpdateManagerUpdateFilesConfiguration_v2 UpdateFilesConfig;
        private GeneralProductUpdatesConfiguration GeneralProductUpdatesConfiguration;
        private UpdateManagerUpdatesConfiguration UpdateManagerUpdateConfig;
        /// <summary>
        /// Built from the connpack files named in the update list. GetUFsFilesToBeUpdated compares
        /// connpack versions against it, and while it is null every existing connpack file is
        /// treated as outdated.
        /// </summary>
        private PCMConnPackDependencyMatrixConfiguration DependencyMatrixConfigValue;
        private PCMProductConfiguration PCMProductConfigValue;
        /// <summary>
        /// True after ApplyUpdateListAndReportOnline loaded the shipped files, false after
        /// SerializeConfigFileAndCopyLocally loaded a server list. The offline source paths leave
        /// it unchanged. It is exposed as IsLoadedFromShippedXml.
        /// </summary>
        private bool isConfigLoadedFromSharedLocaation;
        private SABProductConfiguration SABProductConfigValue;
        private ConnPackGroupVersionMapConfiguration ConnPackGroupVersionMapConfigValue;
        private ConnpackIEDTypeMappingConfiguration ConnpackVerIEDTypeMappingValue;
        private NewsUpdateConfiguration NewsUpdateConfigValue;
        /// <summary>
        /// Represents the file path of news update configuration xml file
        /// </summary>
        public string NewsUpdateConfigFilePath { get; set; }

        /// <summary>
        /// Logs into the configured log folder. Most failures inside the load passes are logged
        /// here and reported through the status events instead of reaching the caller.
        /// </summary>
        private DRAVEVIO.PCM.UpdateManager.ExceptionHandler.ExceptionHandler eh;

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentConfiguration">Current configuration, the configuration files are loaded based on the values in it</param>
        /// <param name="downloadManager">Download manager used for the BITS downloads</param>
        public UpdateXMLFileManager(IUpdateManagerConfiguration currentConfiguration, MultiFileDownloadManager downloadManager)
        {
            // The catch only rethrows, so a failure such as a folder that cannot be created
            // reaches the caller unchanged. The worker thread starts last, so a failure in any
            // earlier step leaves no thread running.
            try
            {
                this.currentConfigurationValue = currentConfiguration;

                localDirectory = Path.Combine(this.currentConfigurationValue.SparedFilesLocation, sUpdateFilesDirectory);
                
                if (!Directory.Exists(localDirectory))
                {
                    Directory.CreateDirectory(localDirectory);
                }
                //Set the offline updates directory path
                this.offlineDirectory = Helper.GetOfflineDirectoryPath();

                this.downloadManager = downloadManager;
                eh = new DRAVEVIO.PCM.UpdateManager.ExceptionHandler.ExceptionHandler();
                // Set before anything can be logged, so every later LogMessage writes to the
                // configured folder.
                eh.LogFolder = this.currentConfigurationValue.LogFilesLocation;
                //Create object for xml serializer
                this.xmlSerializer = new UpdateManagerXMLSerializer();
                // The lock, both job maps, the queue and the reset event are created before the
                // worker thread starts, because ProcessRequest uses them from its first iteration.
                downloadLock = new object();
                jobMap = new Dictionary<Guid, MultiFileDownloadCommand>();
                interFaceJobMap = new Dictionary<Guid, MultiFileDownloadCommand>();
                DownloadQueue = new Queue<MultiFileDownloadCommand>();
                // Created unsignaled. Each batch resets it again before starting and then waits
                // until ProcessRequest sets it.
                ResetEvent = new ManualResetEvent(false);
                // initialize the thread..
                if (downloadManager.IsBitsAccessible)
                {
                    // Without BITS no thread is created. The download methods return false before
                    // they would wait on ResetEvent in that case, so nothing blocks waiting for a
                    // thread that does not exist.
                    downloadthread = new Thread(new ThreadStart(ProcessRequest));
                    stopProcessing = false;
                    downloadthread.Start();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region UpdateFileInformation Property
        /// <summary>
        /// Gets the UpdateFileInformation which contains all the file version informations installed on this computer, like newly installed or upgraded files
        /// </summary>
        public UpdateManagerUpdateFilesConfiguration_v2 UpdateFileInformation
        {
            get
            {
                // Null until the first list has been loaded. Each load pass replaces the
                // reference, so a caller holding an earlier object keeps the older data.
                return this.UpdateFilesConfig;
            }
        }
        #endregion
        #region GeneralProductUpdates Property
        /// <summary>
        /// Gets the GeneralProductUpdates
        /// </summary>
        public GeneralProductUpdatesConfiguration GeneralProductUpdates
        {
            get
            {
                // Set only when a list names a GeneralProduct file that deserializes. A failed
                // load leaves the previous value in place.
                return this.GeneralProductUpdatesConfiguration;
            }
        }
        #endregion
        #region UpdateManagerUpdates Property
        /// <summary>
        /// Gets the UpdateManagerUpdate
        /// </summary>
        public UpdateManagerUpdatesConfiguration UpdateManagerUpdates
        {
            get
            {
                // Set only from an UpdateManagerFile entry that deserializes. Otherwise it keeps
                // its previous value, which may be null.
                return this.UpdateManagerUpdateConfig;
            }
        }
        #endregion
        #region PCMConnPackDependecyMatrix Property
        /// <summary>
        /// Gets the PCMConnPackDependecyMatrix
        /// </summary>
        public PCMConnPackDependencyMatrixConfiguration PCMConnPackDependecyMatrix
        {
            // Null until a load pass has deserialized the connpack files. A failed matrix load
            // keeps the previous matrix.
            get { return this.DependencyMatrixConfigValue; }
        }
        #endregion
        #region PCMProduct Property
        /// <summary>
        /// Gets the PCMProduct
        /// </summary>
        public PCMProductConfiguration PCMProduct
        {
            // Comes from the PCMProduct entry of the last list that loaded it. It is null until
            // then.
            get { return this.PCMProductConfigValue; }
        }

        #endregion

        #region SABProductConfiguration Property
        /// <summary>
        /// Gets the SAB Product
        /// </summary>
        public SABProductConfiguration SABProductConfiguration
        {
            // Comes from the SABProduct entry of the last list that loaded it. It is null until
            // then.
            get { return this.SABProductConfigValue; }
        }
        #endregion

        #region ConnPackGroupVersionMap Property
        /// <summary>
        /// Gets the ConnPackGroupVersionMap Configuration
        /// </summary>
        public ConnPackGroupVersionMapConfiguration ConnPackGroupVersionMap
        {
            // Comes from the ConnPackGroupVersionMap entry of the last list that loaded it. It is
            // null until then.
            get { return this.ConnPackGroupVersionMapConfigValue; }
        }

        #endregion ConnPackGroupVersionMap

        /// <summary>
        /// News configuration from the last list that named a NewsUpdateFile entry.
        /// NewsUpdateConfigFilePath is set alongside it to the file it came from.
        /// </summary>
        public NewsUpdateConfiguration NewsUpdateConfig
        {
            get { return NewsUpdateConfigValue; }
        }

        #region IsLoadedFromShippedXml Property
        /// <summary>
        /// gets a value indicating whether any of the config files are loaded from the shared location. 
        /// </summary> 
        public bool IsLoadedFromShippedXml
        {
            get
            {
                return isConfigLoadedFromSharedLocaation;
            }
        }
        #endregion IsLoadedFromShippedXml

        #region ConnpackVerIEDTypeMapping Property
        /// <summary>
        /// gets a value for the ConnpackVerIEDTypeMapping.
        /// </summary> 
        public ConnpackIEDTypeMappingConfiguration ConnpackVerIEDTypeMapping
        {
            // Besides a ConnPackGroupIEDMap entry in a list, LoadUpdateFileConfigurations fills
            // this from the dependency configuration in the shipped folder whenever it is still
            // null.
            get { return this.ConnpackVerIEDTypeMappingValue; }
        }

        #endregion ConnpackVerIEDTypeMapping
        #region Events

        /// <summary>
        /// Handlers of these events run on the thread doing the load pass. That is a thread-pool
        /// thread when AsynchCheckServerForUpdates or CheckOfflineUpdates started the pass.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Previous version uses the same camel case name")]
        public delegate void UpdateXMlFileUpdateManagerStatus(UpdateXMLFileManagerStatusEventArgs status);

        /// <summary>
        /// Fires when a big operation has been performed and the XMLFileManager has updated all the needed data
        /// </summary>
        public event UpdateXMlFileUpdateManagerStatus UpdateXMlFileUpdateManagerStatusEvent;

        /// <summary>
        /// Raised with true when a pass begins and with false from the pass's finally block, so a
        /// handler sees the matching false even when the pass failed.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Previous version uses the same camel case name")]
        public delegate void UpdateXMlFileFreezeMainUI(Boolean freeze);

        /// <summary>
        /// Fires to say whether the main UI should be frozen
        /// </summary>
        public event UpdateXMlFileFreezeMainUI UpdateXMlFileFreezeMainUIEvent;

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Previous version uses the same camel case name")]
        public delegate void UpdateXMlFileStatusReport(String message);

        /// <summary>
        /// Receives texts from Dyn_PCMUpdateManagerBL at each stage of a pass, for example
        /// XMLSerCheckingForUpdates when a check starts.
        /// </summary>
        public event UpdateXMlFileStatusReport UpdateXMlFileStatusReportEvent;

        #endregion
        #region Methods
        /// <summary>
        /// Starts CheckServerForUpdates through the delegate's BeginInvoke and returns at once. The
        /// pass runs on a thread-pool thread, and CheckServerForUpdatesCallBack ends the call. The
        /// catch only sees failures to queue the call; it reports them as no update files, logs
        /// them and rethrows.
        /// </summary>
        public void AsynchCheckServerForUpdates()
        {
            try
            {
                Action methodDelegate = this.CheckServerForUpdates;
                methodDelegate.BeginInvoke(new AsyncCallback(this.CheckServerForUpdatesCallBack), null);
            }
            catch (Exception localE)
            {
                if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
                {
                    UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(true, UpdateManagerOnlineStatus.NoUpdateFilesInSource, UpdateManagerOfflineStatus.NoLocalUpdateFiles);
                    this.UpdateXMlFileUpdateManagerStatusEvent(args);
                }
                this.eh.LogMessage(localE, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerForCheckServerForUpdates, ErrorSeverity.ShowStopper);
                throw localE;
            }
        }

        /// <summary>
        /// Checks the update server for new update files and loads them. The catalog and the update
        /// file list are downloaded first; the list replaces the local one, the local files that no
        /// longer match the new catalog are removed, and the files missing or changed are
        /// downloaded and loaded. When the server cannot be reached, or its list cannot be read,
        /// the shipped update files are loaded instead. Runs on the caller's thread; the status
        /// events are raised on it.
        /// </summary>
        public void CheckServerForUpdates()
        {
            try
            {
                // The UI is frozen before any check and released in the finally block, so every
                // exit unfreezes it, including the early return on the server path.
                if (this.UpdateXMlFileFreezeMainUIEvent != null)
                {
                    this.UpdateXMlFileFreezeMainUIEvent(true);
                }
                if (this.UpdateXMlFileStatusReportEvent != null)
                {
                    this.UpdateXMlFileStatusReportEvent(Dyn_PCMUpdateManagerBL.XMLSerCheckingForUpdates);
                }

                // Both files lie in localDirectory. The first is the list kept from earlier
                // checks; the second is where the server copy of the list is downloaded.
                string localConfigFile = Path.Combine(localDirectory, sFileVersionXMLName);
                string serverConfigFile = Path.Combine(localDirectory, Resources.sUPdateFileName);
                bool isCorrupt = false;
                // The && skips the list download when the probe fails, and both must succeed for
                // the server path to be taken.
                if (this.IsUpdateServerReachable() && this.IsupdateConfigFilesFromServer())
                {
                    // The catalog arrives in the same download as the list. If it is missing or
                    // unreadable, GetCatalog returns null and that null is passed on to every
                    // deserialization.
                    CryptCatalogInfo catalog = this.GetCatalog(Path.Combine(localDirectory, Resources.cat_UpdateFileName));
                    if (File.Exists(localConfigFile))
                    {
                        // The files of the last check that still match the new catalog are kept
                        // and loaded; FileCopy moves the new list into place.
                        bool isLoaded = false;
                        this.FileCopy(serverConfigFile, localConfigFile, catalog, ref isLoaded, ref isCorrupt);
                    }
                    else
                    {
                        // With no earlier list there is nothing to compare, so the downloaded list
                        // is moved into place and the status reports ConnectedLatest.
                        this.ApplyUpdateListAndReportOnline(true, serverConfigFile, localConfigFile);
                    }

                    // Only FileCopy sets isCorrupt, when the new list cannot be deserialized. By
                    // then it has deleted both list files, so the pass falls back to the shipped
                    // files.
                    if (!isCorrupt)
                    {
                        // In both branches above the downloaded copy has been moved onto
                        // localConfigFile, so the delete inside finds nothing and the list is read
                        // from localConfigFile. With downloadAll false, only missing or changed
                        // files are downloaded.
                        this.SerializeConfigFileAndCopyLocally(serverConfigFile, localConfigFile, false, catalog);
                        return;
                    }
                }

                // No server or no readable list from it: the shipped files are loaded, and copied
                // to the local folder where it lacks them.
                this.ApplyUpdateListAndReportOnline(false, null, null);
                // UpdateLocalConfiguration leaves UpdateFilesConfig unchanged when the shipped
                // list is missing, so this guard can still see a list from an earlier pass.
                if (this.UpdateFilesConfig != null)
                {
                    this.CopyConfigFilesInteral();
                }
            }
            catch (Exception localE)
            {
                // Unlike AsynchCheckServerForUpdates, this path does not rethrow. The exception is
                // reported as no update files and logged, so EndInvoke in the callback does not
                // see it.
                if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
                {
                    UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(true, UpdateManagerOnlineStatus.NoUpdateFilesInSource, UpdateManagerOfflineStatus.NoLocalUpdateFiles);
                    this.UpdateXMlFileUpdateManagerStatusEvent(args);
                }
                this.eh.LogMessage(localE, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerForCheckServerForUpdates, ErrorSeverity.ShowStopper);
            }
            finally
            {
                if (this.UpdateXMlFileFreezeMainUIEvent != null)
                {
                    this.UpdateXMlFileFreezeMainUIEvent(false);
                }
            }
        }

        /// <summary>
        /// Completes a call started by AsynchCheckServerForUpdates. EndInvoke is called for each
        /// BeginInvoke, and it is where an exception that escaped the pass would be rethrown.
        /// </summary>
        private void CheckServerForUpdatesCallBack(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            if (result != null)
            {
                Action action = result.AsyncDelegate as Action;
                if (action != null)
                {
                    action.EndInvoke(result);
                }
            }
        }

        /// <summary>
        /// Starts LoadOfflineUpdates on a thread-pool thread with the flag passed through, and
        /// returns at once. True loads the offline source without comparing it; false loads
        /// whichever of the offline and local lists is newer. Only a failure to queue the call
        /// reaches the catch, which reports an invalid offline source, logs and rethrows.
        /// </summary>
        public void CheckOfflineUpdates(Boolean loadRemoteSourceNoCompare)
        {
            try
            {
                Action<Boolean> methodDelegate = this.LoadOfflineUpdates;
                methodDelegate.BeginInvoke(loadRemoteSourceNoCompare, new AsyncCallback(this.CheckOfflineUpdatesCallBack), null);
            }
            catch (Exception localE)
            {
                if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
                {
                    UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(false, UpdateManagerOnlineStatus.NotConnected, UpdateManagerOfflineStatus.InvalidOfflineSource);
                    this.UpdateXMlFileUpdateManagerStatusEvent(args);
                }
                this.eh.LogMessage(localE, Resources.UEUpdateXMLFileManagerOffSync, Resources.UEUpdateXMLFileManagerOffSyncForCheckOffsetUpdates, ErrorSeverity.ShowStopper);
                throw localE;
            }
        }

        /// <summary>
        /// Same completion as CheckServerForUpdatesCallBack, for the Action&lt;Boolean&gt; delegate
        /// that CheckOfflineUpdates started.
        /// </summary>
        private void CheckOfflineUpdatesCallBack(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            if (result != null)
            {
                Action<Boolean> action = result.AsyncDelegate as Action<Boolean>;
                if (action != null)
                {
                    action.EndInvoke(result);
                }
            }
        }

        /// <summary>
        /// Disposes this object
        /// </summary>
        public void Dispose()
        {
            // ProcessRequest checks this flag once per iteration and waits at most iQueueWaitTime
            // while idle. Join therefore waits for the rest of the current one-second wait plus
            // the current iteration.
            stopProcessing = true; //Stop the thread processing.
            if (downloadthread != null)
            {
                downloadthread.Join();
            }
        }

        #region SerializeConfigFiles Methods

        /// <summary>
        /// Loads the downloaded update files configuration and downloads the update files that changed
        /// </summary>
        /// <param name="sourceFile">File that is deleted first</param>
        /// <param name="destFile">Update files configuration to load</param>
        /// <param name="downloadAll">True to download all the update files</param>
        /// <param name="cryptCatalog">Catalog used for the signature checking</param>
        private void SerializeConfigFileAndCopyLocally(String sourceFile, String destFile, bool downloadAll, CryptCatalogInfo cryptCatalog)
        {
            UpdateManagerUpdateFilesConfiguration_v2 UpdateFileConfigRoot = null;

            // Removes the downloaded copy of the list. The caller has already moved it onto
            // destFile, and File.Delete does not throw for a missing file.
            File.Delete(sourceFile);
            // Marks the configuration as coming from the server before anything is loaded, so
            // IsLoadedFromShippedXml reads false even if the following steps throw.
            this.isConfigLoadedFromSharedLocaation = false;
            // Deserialization failures here are not caught. They reach CheckServerForUpdates,
            // which reports no update files and logs them.
            UpdateFileConfigRoot = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(destFile, cryptCatalog);
            // The files are downloaded and reloaded before UpdateFilesConfig is assigned here. The
            // version checks inside compare the new list with the configurations already held in
            // the fields.
            this.UpdateConfigFilesFromServer(UpdateFileConfigRoot, cryptCatalog, downloadAll);
            this.UpdateFilesConfig = UpdateFileConfigRoot;

            if (this.UpdateXMlFileStatusReportEvent != null)
            {
                this.UpdateXMlFileStatusReportEvent(Dyn_PCMUpdateManagerBL.XMLSerUpdateComplete);
            }

            if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
            {
                // On this server path the offline part of the status is always NoLocalUpdateFiles.
                UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(true, UpdateManagerOnlineStatus.DownLoadComplete, UpdateManagerOfflineStatus.NoLocalUpdateFiles);
                this.UpdateXMlFileUpdateManagerStatusEvent(args);
            }
        }


        /// <summary>
        /// Gets the catalog for the given catalog file path
        /// </summary>
        /// <param name="catalogFilePath"></param>
        /// <returns>The catalog or null if it could not be read</returns>
        private CryptCatalogInfo GetCatalog(String catalogFilePath)
        {
            // A missing catalog is logged at Normal severity and is not treated as an error. The
            // caller continues with a null catalog.
            if (!File.Exists(catalogFilePath))
            {
                this.eh.LogMessage(null, Resources.UECatalogFilePath, string.Format(CultureInfo.InvariantCulture, Resources.UECouldnotFindTheCatalogFilePath, catalogFilePath), ErrorSeverity.Normal);
                return null;
            }

            // Any failure reading the catalog, whatever its type, is logged with the same message
            // as a missing file and also yields null.
            try
            {
                return new CryptCatalogInfo(catalogFilePath);
            }
            catch (Exception localXe)
            {
                this.eh.LogMessage(localXe, Resources.UECatalogFilePath, string.Format(CultureInfo.InvariantCulture, Resources.UECouldnotFindTheCatalogFilePath, catalogFilePath), ErrorSeverity.Normal);
                return null;
            }
        }


        /// <summary>
        /// Copies the missing update files from the offline directory to the local directory
        /// </summary>
        /// <returns>True if any file was copied</returns>
        private Boolean CopyConfigFilesInteral()
        {
            // Copies from offlineDirectory only when the local file is missing and the shipped one
            // exists. An existing local file is never overwritten, so downloaded files survive a
            // fallback to the shipped list.
            Boolean isAnyFileCopied = false;
            try
            {
                // Connpack files and product configuration files are handled in two loops with the
                // same rule. UpdateFilesConfig must be non-null, which CheckServerForUpdates
                // checks before calling.
                foreach (ConnPackUpdateFileInformation InfoFile2 in this.UpdateFilesConfig.ConnPackUpdateFiles)
                {
                    //Full name for the local location
                    string localFilePath = Path.Combine(localDirectory, InfoFile2.Name);
                    //If the file exists in the local location don't copy it
                    if (File.Exists(localFilePath) == false)
                    {
                        //This path is the offline location file path
                        string offlineFilePath = Path.Combine(offlineDirectory, InfoFile2.Name);

                        if (File.Exists(offlineFilePath) == true)
                        {
                            // File.Copy without overwrite. The existence check above keeps it from
                            // meeting an existing target.
                            File.Copy(offlineFilePath, localFilePath);
                            isAnyFileCopied = true;
                        }
                    }
                }

                UpdateFileInformation[] updatedFiles = this.UpdateFilesConfig.UpdateFiles;

                for (int f = 0; f < updatedFiles.Length; f++)
                {
                    UpdateFileInformation OtherFiles = updatedFiles[f];
                    //Full name for the local location
                    string localFilePath = Path.Combine(localDirectory, OtherFiles.Name);

                    if (File.Exists(localFilePath) == false)
                    {
                        //File name for the offline location
                        string offlineFilePath = Path.Combine(offlineDirectory, OtherFiles.Name);
                        if (File.Exists(offlineFilePath) == true)
                        {
                            File.Copy(offlineFilePath, localFilePath);
                            isAnyFileCopied = true;
                        }
                    }

                }
            }
            catch (Exception localEx)
            {
                // One failure stops the copying of all remaining files. Files already copied stay,
                // and the result still says whether any were copied.
                this.eh.LogMessage(localEx, Resources.UEInternalUpdateFilesCopy, Resources.UEInternalUpdateFilesCopy, ErrorSeverity.ShowStopper);
            }
            return isAnyFileCopied;
        }


        /// <summary>
        /// Adds the connpack file to the list and deletes it when its version differs from the dependency matrix
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="sourceList"></param>
        /// <param name="absoluteFileName"></param>
        private void ValidateVersion(ConnPackUpdateFileInformation sourceItem, List<ConnPackUpdateFileInformation> sourceList, String absoluteFileName)
        {
            // Only the first product with the same IEDType is checked. Example: the matrix has
            // type A at FileVersion 3.0 and the new list has A at 3.1, so the entry is queued and
            // the local file deleted. With 3.0 in both, or with no product of type A, the local
            // file is kept and nothing is downloaded for it.
            foreach (IEDProducts sets in this.DependencyMatrixConfigValue.Products)
            {
                if (sets.IEDType == sourceItem.IEDType)
                {
                    if (sets.FileVersion != sourceItem.Version)
                    {
                        sourceList.Add(sourceItem);
                        // Because the file is deleted before its download,
                        // LoadConnPackDependencyMatrix later finds it only if the download
                        // produced it again.
                        File.Delete(absoluteFileName);
                        return;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sets up the list for the rest of CheckServerForUpdates. With isNewUpdate true it moves
        /// sourcePath onto destintionPath, which must not exist because File.Move does not
        /// overwrite, and it reports ConnectedLatest. Otherwise the paths are ignored, the shipped
        /// files are loaded and NoUpdateFilesInSource is reported. Both cases raise
        /// XMLSerWorkOffline and a status whose offline part is NoLocalUpdateFiles.
        /// </summary>
        private void ApplyUpdateListAndReportOnline(bool isNewUpdate, string sourcePath, string destintionPath)
        {
            UpdateManagerOnlineStatus UpdateManagerOnlineStatus = UpdateManagerOnlineStatus.NoUpdateFilesInSource;
            if (isNewUpdate)
            {
                File.Move(sourcePath, destintionPath);
                UpdateManagerOnlineStatus = UpdateManagerOnlineStatus.ConnectedLatest;
            }
            else
            {
                // Set before loading, so IsLoadedFromShippedXml reads true even when
                // UpdateLocalConfiguration throws.
                this.isConfigLoadedFromSharedLocaation = true;
                this.UpdateLocalConfiguration();
            }
            if (this.UpdateXMlFileStatusReportEvent != null)
            {
                this.UpdateXMlFileStatusReportEvent(Dyn_PCMUpdateManagerBL.XMLSerWorkOffline); // Indicates that work offline click
            }
            if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
            {
                UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(true, UpdateManagerOnlineStatus, UpdateManagerOfflineStatus.NoLocalUpdateFiles);
                this.UpdateXMlFileUpdateManagerStatusEvent(args);
            }

        }

        #endregion
        #region LoadConfigFilesFromSource Methods

        /// <summary>
        /// Loads the update files configuration from the source file and moves it to the destination
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destFile"></param>
        /// <param name="crptCatalog"></param>
        /// <param name="isLoaded">Set to whether all the configuration files were loaded</param>
        /// <param name="isCorrupt">Set to true when the source file could not be read</param>
        private void FileCopy(string sourceFile, string destFile, CryptCatalogInfo crptCatalog, ref bool isLoaded, ref bool isCorrupt)
        {
            // With no downloaded list, nothing is loaded and neither flag changes, so the caller
            // goes on to load the existing destFile.
            if (File.Exists(sourceFile))
            {
                UpdateManagerUpdateFilesConfiguration_v2 UpdateFileConfigRoot = null;
                try
                {
                    UpdateFileConfigRoot = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(sourceFile, crptCatalog);
                }
                catch (Exception ex)
                {
                    // A list that cannot be read deletes both the new list and the kept one, so
                    // the next check finds no local list and takes the plain move path.
                    isCorrupt = true;
                    this.eh.LogMessage(ex, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerForFileCopy, ErrorSeverity.ShowStopper);
                    File.Delete(sourceFile);
                    File.Delete(destFile);
                }
                if (UpdateFileConfigRoot != null)
                {
                    // The new list is loaded against the files still held locally from earlier
                    // checks. With deleteInvalidFiles true, each file that fails to deserialize is
                    // deleted, so GetUMFilesToBeUpdated later sees it as missing and downloads it
                    // again. The fields loaded here are what IsupdateVersionChecked compares
                    // against.
                    this.UpdateFilesConfig = UpdateFileConfigRoot;
                    bool deleteInvalidFiles = true;
                    isLoaded = this.LoadConfigFilesAndMatrix(localDirectory, UpdateFileConfigRoot, crptCatalog, deleteInvalidFiles);
                    // The old list is deleted first because File.Move does not overwrite an
                    // existing destination.
                    File.Delete(destFile);
                    File.Move(sourceFile, destFile);
                }
            }
        }

        /// <summary>
        /// Loads the update configuration from the offline source, or compares it with the local one
        /// </summary>
        /// <param name="loadRemoteSourceNoCompare">True to load the offline source without comparing</param>
        private void LoadOfflineUpdates(Boolean loadRemoteSourceNoCompare)
        {
            try
            {
                if (this.UpdateXMlFileFreezeMainUIEvent != null)
                {
                    this.UpdateXMlFileFreezeMainUIEvent(true);
                }
                if (this.UpdateXMlFileStatusReportEvent != null)
                {
                    this.UpdateXMlFileStatusReportEvent(Dyn_PCMUpdateManagerBL.XMLSerCheckingForUpdates);
                }

                // The offline source is OfflineServerPath joined with the Update Files folder, for
                // example Updates becomes Updates\Update Files. It is separate from the shipped
                // offlineDirectory.
                string offlineSourceDirectory = Path.Combine(this.currentConfigurationValue.OfflineServerPath, sUpdateFilesDirectory);
                string offlineConfigFile = Path.Combine(offlineSourceDirectory, sFileVersionXMLName);
                string offlineCatalogFile = Path.Combine(offlineSourceDirectory, Resources.cat_UpdateFileName);
                // Read even when the offline list is missing. A null result is passed on
                // unchanged.
                CryptCatalogInfo offlineCatalog = GetCatalog(offlineCatalogFile);

                if (File.Exists(offlineConfigFile))
                {
                    // With loadRemoteSourceNoCompare the source is loaded where it lies. Nothing
                    // is copied to localDirectory, no files are deleted, and the status reports
                    // the latest offline source.
                    if (loadRemoteSourceNoCompare)
                    {
                        UpdateManagerUpdateFilesConfiguration_v2 offlineConfig = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(offlineConfigFile, offlineCatalog);
                        bool deleteInvalidFiles = false;
                        this.UpdateFilesConfig = offlineConfig;
                        this.LoadConfigFilesAndMatrix(offlineSourceDirectory, offlineConfig, offlineCatalog, deleteInvalidFiles);
                        this.ReportOfflineStatus(UpdateManagerOfflineStatus.WorkingLatestOfflineSource, this.currentConfigurationValue.OfflineServerPath, Dyn_PCMUpdateManagerBL.XMLSerUpdateCompleteOffline);
                        return;
                    }

                    // Compares against the local list when one exists, otherwise against the
                    // shipped list in offlineDirectory.
                    if (File.Exists(Path.Combine(localDirectory, sFileVersionXMLName)))
                    {
                        this.CompareOfflineWithLocalConfig(localDirectory, offlineSourceDirectory);
                    }
                    else
                    {
                        this.CompareOfflineWithLocalConfig(offlineDirectory, offlineSourceDirectory);
                    }
                }
                else
                {
                    // With no offline list, the pass falls back to the local list or else to the
                    // shipped one, without deleting invalid files. It then reports the offline
                    // source as invalid.
                    string localConfigFile = Path.Combine(localDirectory, sFileVersionXMLName);
                    string localCatalogFile = Path.Combine(localDirectory, Resources.cat_UpdateFileName);
                    CryptCatalogInfo localCatalog = GetCatalog(localCatalogFile);

                    if (File.Exists(localConfigFile))
                    {
                        UpdateManagerUpdateFilesConfiguration_v2 localConfig = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(localConfigFile, localCatalog);
                        bool deleteInvalidFiles = false;
                        this.UpdateFilesConfig = localConfig;
                        this.LoadConfigFilesAndMatrix(localDirectory, localConfig, localCatalog, deleteInvalidFiles);
                    }
                    else
                    {
                        string shippedConfigFile = Path.Combine(offlineDirectory, sFileVersionXMLName);
                        CryptCatalogInfo shippedCatalog = GetCatalog(Path.Combine(offlineDirectory, Resources.cat_UpdateFileName));
                        UpdateManagerUpdateFilesConfiguration_v2 shippedConfig = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(shippedConfigFile, shippedCatalog);
                        bool deleteInvalidFiles = false;
                        this.UpdateFilesConfig = shippedConfig;
                        this.LoadConfigFilesAndMatrix(offlineDirectory, shippedConfig, shippedCatalog, deleteInvalidFiles);
                    }

                    // Reported after loading, so subscribers see the invalid-source status with
                    // the fallback configuration already in place.
                    this.ReportOfflineStatus(UpdateManagerOfflineStatus.InvalidOfflineSource, null, Dyn_PCMUpdateManagerBL.XMLSerInvalidOffline);
                    this.eh.NewMessage(null, Resources.UEUpdateXMLFileManagerOffSync, Resources.UEUpdateXMLFileManagerOffSyncNoOfflineFiles, ErrorSeverity.ShowStopper, false, true);
                }
            }
            catch (Exception localE)
            {
                // Any failure is reported as not connected with an invalid offline source, then
                // logged and not rethrown. This includes a version string that System.Version
                // cannot parse during the comparison.
                if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
                {
                    UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(false, UpdateManagerOnlineStatus.NotConnected, UpdateManagerOfflineStatus.InvalidOfflineSource);
                    this.UpdateXMlFileUpdateManagerStatusEvent(args);
                }
                this.eh.LogMessage(localE, Resources.UEUpdateXMLFileManagerOffSync, Resources.UEUpdateXMLFileManagerOffSyncForCheckOffsetUpdates, ErrorSeverity.ShowStopper);
            }
            finally
            {
                if (this.UpdateXMlFileFreezeMainUIEvent != null)
                {
                    this.UpdateXMlFileFreezeMainUIEvent(false);
                }
            }
        }

        /// <summary>
        /// Compares the offline source configuration with the local one and loads the newer of both
        /// </summary>
        /// <param name="localConfigDirectory">Directory of the local configuration</param>
        /// <param name="offlineSourceDirectory">Directory of the offline source configuration</param>
        private void CompareOfflineWithLocalConfig(string localConfigDirectory, string offlineSourceDirectory)
        {
            // localConfigDirectory is either localDirectory or the shipped offlineDirectory. Each
            // list is checked against the catalog of its own folder.
            string localConfigFile = Path.Combine(localConfigDirectory, sFileVersionXMLName);
            string offlineConfigFile = Path.Combine(offlineSourceDirectory, sFileVersionXMLName);
            string localCatalogFile = Path.Combine(localConfigDirectory, Resources.cat_UpdateFileName);
            CryptCatalogInfo localCatalog = GetCatalog(localCatalogFile);
            string offlineCatalogFile = Path.Combine(offlineSourceDirectory, Resources.cat_UpdateFileName);
            CryptCatalogInfo offlineCatalog = GetCatalog(offlineCatalogFile);

            UpdateManagerUpdateFilesConfiguration_v2 localConfig = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(localConfigFile, localCatalog);
            UpdateManagerUpdateFilesConfiguration_v2 offlineConfig = this.xmlSerializer.DeserializeUpdateFile_v2InformationConfig(offlineConfigFile, offlineCatalog);
            // System.Version throws for strings that are not two to four numeric parts, which ends
            // the pass in the caller's catch. Parts compare numerically and a missing part counts
            // as lower, so 1.10 is above 1.9 and 1.2 is below 1.2.0.
            Version localVersion = new Version(localConfig.FileVersion);
            int compareResult = new Version(offlineConfig.FileVersion).CompareTo(localVersion);

            bool useOfflineSource;
            // Example: offline 2.1 against local 2.0 gives compareResult 1 and the offline source
            // wins. 2.0 against 2.1 gives -1 and the local list wins. Equal list versions fall
            // through to the per-file comparison below.
            if (compareResult > 0)
            {
                useOfflineSource = true;
            }
            else if (compareResult < 0)
            {
                useOfflineSource = false;
            }
            else
            {
                // Both flags start true. The first local product file whose offline counterpart
                // differs decides: a higher offline version clears only isEqual, a lower one
                // clears both. The loop is driven by localConfig, so offline entries without a
                // local counterpart are never looked at.
                bool isOfflineNewer = true;
                bool isEqual = true;

                foreach (UpdateFileInformation updateInfo in localConfig.UpdateFiles)
                {
                    IEnumerable<UpdateFileInformation> offlineFiles = from updateFiles in offlineConfig.UpdateFiles
                                                                      where updateFiles.ProductType == updateInfo.ProductType
                                                                      select updateFiles;

                    // Exactly one offline entry of the same ProductType must exist. None or
                    // several mean the local list is used.
                    if (offlineFiles.Count() != 1)
                    {
                        isOfflineNewer = false;
                        isEqual = false;
                        break;
                    }

                    // Example: local PCMProduct 4.2 with offline 4.3 breaks with isOfflineNewer
                    // still true. Offline 4.1 breaks with the local list chosen. 4.2 in both moves
                    // on to the next file.
                    UpdateFileInformation offlineFile = offlineFiles.Single();
                    Version localFileVersion = new Version(updateInfo.Version);
                    Version offlineFileVersion = new Version(offlineFile.Version);

                    if (offlineFileVersion > localFileVersion)
                    {
                        isEqual = false;
                        break;
                    }
                    if (offlineFileVersion < localFileVersion)
                    {
                        isOfflineNewer = false;
                        isEqual = false;
                        break;
                    }
                }

                // The connpack files are compared only when every product file matches. A tie in
                // all of them ends with the offline source chosen.
                if (isEqual)
                {
                    isOfflineNewer = this.IsOfflineConnPackNewer(localConfigDirectory, localConfig, offlineSourceDirectory, offlineConfig);
                }
                useOfflineSource = isOfflineNewer;
            }

            if (useOfflineSource)
            {
                // deleteInvalidFiles is false on both sides, so a failed load never removes files
                // from the offline source or from the local or shipped folder. Only
                // CopySourceFilesToLocal writes, and only after the offline source was chosen.
                bool deleteInvalidFiles = false;
                this.UpdateFilesConfig = offlineConfig;
                this.LoadConfigFilesAndMatrix(offlineSourceDirectory, offlineConfig, offlineCatalog, deleteInvalidFiles);
                // Loading reads from the offline source folder. The copy afterwards makes
                // localDirectory hold the same list and files for later passes.
                this.CopySourceFilesToLocal(offlineSourceDirectory);
                this.ReportOfflineStatus(UpdateManagerOfflineStatus.WorkingLatestOfflineSource, this.currentConfigurationValue.OfflineServerPath, Dyn_PCMUpdateManagerBL.XMLSerUpdateCompleteOffline);
            }
            else
            {
                bool deleteInvalidFiles = false;
                // The kept configuration is loaded from localConfigDirectory, and the offline
                // source is reported as outdated.
                this.UpdateFilesConfig = localConfig;
                this.LoadConfigFilesAndMatrix(localConfigDirectory, localConfig, localCatalog, deleteInvalidFiles);
                this.ReportOfflineStatus(UpdateManagerOfflineStatus.WorkingOutDateOfflineSource, this.currentConfigurationValue.SparedFilesLocation, Dyn_PCMUpdateManagerBL.XMLSerOutdatedOfflineSource);
            }
        }

        /// <summary>
        /// Compares the connpack file versions of the offline source with the local ones
        /// </summary>
        /// <returns>True if the offline connpack files are newer or equal</returns>
        private Boolean IsOfflineConnPackNewer(String localConfigDirectory, UpdateManagerUpdateFilesConfiguration_v2 localConfig, String offlineSourceDirectory, UpdateManagerUpdateFilesConfiguration_v2 offlineConfig)
        {
            // Starts true, so all-equal connpack versions count as offline newer. Entries are
            // matched by IEDType, exactly one offline entry is required, and the first difference
            // decides. Example: local type B at 1.5 with offline at 1.6 returns true; offline at
            // 1.4 returns false.
            bool isOfflineNewer = true;

            foreach (ConnPackUpdateFileInformation connPackInfo in localConfig.ConnPackUpdateFiles)
            {
                IEnumerable<ConnPackUpdateFileInformation> offlineFiles = offlineConfig.ConnPackUpdateFiles.Where(updateFile => updateFile.IEDType == connPackInfo.IEDType);

                if (offlineFiles.Count() != 1)
                {
                    isOfflineNewer = false;
                    break;
                }

                ConnPackUpdateFileInformation offlineFile = offlineFiles.Single();
                // Connpack versions also go through System.Version, so a malformed one throws to
                // the catch of LoadOfflineUpdates.
                Version localVersion = new Version(connPackInfo.Version);
                Version offlineVersion = new Version(offlineFile.Version);

                if (offlineVersion > localVersion)
                {
                    break;
                }
                if (offlineVersion < localVersion)
                {
                    isOfflineNewer = false;
                    break;
                }
            }
            return isOfflineNewer;
        }


        /// <summary>
        /// Copies the xml files and the catalog of the given directory to the local directory
        /// </summary>
        /// <param name="sourceDirectory"></param>
        private void CopySourceFilesToLocal(string sourceDirectory)
        {
            try
            {
                // Takes every *.xml file in the source folder, not only those named in its list,
                // and overwrites the local ones.
                string[] xmlFiles = Directory.GetFiles(sourceDirectory, sXMLExtension);

                // File name and Path for the catalog
                string sourceCatalogFile = Path.Combine(sourceDirectory, Resources.cat_UpdateFileName);

                try
                {
                    for (int i = 0; i < xmlFiles.Length; i++)
                    {
                        string filename = xmlFiles[i];
                        string localXmlFile = Path.Combine(localDirectory, Path.GetFileName(filename));
                        File.Copy(filename, localXmlFile, true);
                    }

                    // The catalog is copied after the XML files and only if it is present. Without
                    // it, the next load from localDirectory gets a null catalog from GetCatalog.
                    if (File.Exists(sourceCatalogFile))
                    {
                        string localCatFile = Path.Combine(localDirectory, Path.GetFileName(sourceCatalogFile));
                        File.Copy(sourceCatalogFile, localCatFile, true);
                    }
                }
                catch (Exception ex)
                {
                    this.eh.LogMessage(ex, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerforWorkingUpdateFiles, ErrorSeverity.ShowStopper);

                    // remove the partly copied files
                    string[] localFiles = Directory.GetFiles(localDirectory, sXMLExtension);
                    // Deletes every XML file in localDirectory, including the local list and files
                    // that were not part of this copy, so the next pass finds no local list. The
                    // catalog is left in place.
                    for (int i = 0; i < localFiles.Length; i++)
                    {
                        File.Delete(localFiles[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when listing the source folder fails or the cleanup itself throws.
                // Nothing more is copied or removed after that.
                this.eh.LogMessage(ex, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerforCopyOfflineFiles, ErrorSeverity.ShowStopper);
            }
        }

        /// <summary>
        /// Reports the offline status
        /// </summary>
        /// <param name="statusOfWork"></param>
        /// <param name="DisplayPath"></param>
        /// <param name="updateFileStatusReport"></param>
        private void ReportOfflineStatus(UpdateManagerOfflineStatus statusOfWork, string DisplayPath, string updateFileStatusReport)
        {
            // On these offline paths the online part is always NotConnected and the first argument
            // false. Only the offline status and the text differ.
            if (this.UpdateXMlFileStatusReportEvent != null)
            {
                this.UpdateXMlFileStatusReportEvent(updateFileStatusReport);
            }

            if (this.UpdateXMlFileUpdateManagerStatusEvent != null)
            {
                UpdateXMLFileManagerStatusEventArgs args = new UpdateXMLFileManagerStatusEventArgs(false, UpdateManagerOnlineStatus.NotConnected, statusOfWork);
                this.UpdateXMlFileUpdateManagerStatusEvent(args);
            }
        }


        /// <summary>
        /// Loads the configuration files and the connpack dependency matrix of the given directory
        /// </summary>
        /// <param name="localDirectory">directory of the configuration files</param>
        /// <param name="source">update files configuration</param>
        /// <param name="crptCatalog">catalog used for the signature checking</param>
        /// <param name="deleteInvalidFiles">True to delete the files that could not be loaded</param>
        /// <returns>True if all files were loaded</returns>
        private Boolean LoadConfigFilesAndMatrix(String localDirectory, UpdateManagerUpdateFilesConfiguration_v2 source, CryptCatalogInfo crptCatalog, Boolean deleteInvalidFiles)
        {
            Boolean isLoaded = false;
            // Both loads always run, so the matrix is loaded even when a product file failed. The
            // result is true only when both report every file loaded.
            isLoaded = this.LoadUpdateFileConfigurations(localDirectory, source, crptCatalog, deleteInvalidFiles);
            isLoaded = this.LoadConnPackDependencyMatrix(localDirectory, source, crptCatalog, deleteInvalidFiles) & isLoaded;
            return isLoaded;
        }

        /// <summary>
        /// Loads the product configuration files of the given directory
        /// </summary>
        /// <returns>True if all files were loaded</returns>
        private Boolean LoadUpdateFileConfigurations(String directory, UpdateManagerUpdateFilesConfiguration_v2 source, CryptCatalogInfo crptCatalog, Boolean deleteInvalidFiles)
        {
            // Starts true and turns false for any missing or unreadable file. The loop carries on,
            // so one bad file does not stop the others from loading.
            Boolean isLoaded = true;

            foreach (UpdateFileInformation updateFile in source.UpdateFiles)
            {
                //document path
                string absoluteFileName = Path.Combine(directory, updateFile.Name);

                // A missing file only clears isLoaded. The field for its type keeps whatever an
                // earlier load put there.
                if (File.Exists(absoluteFileName) == false)
                {
                    isLoaded = false;
                }
                else
                {
                    try
                    {
                        // Each type writes one field, and a type not listed here is skipped
                        // without changing isLoaded. A later entry of the same type overwrites an
                        // earlier one.
                        switch (updateFile.ProductType)
                        {
                            case UpdateManagerConfigurationType.GeneralProduct:
                                this.GeneralProductUpdatesConfiguration = this.xmlSerializer.DeserializeGeneralProductUpdatesConfig(absoluteFileName, crptCatalog);
                                break;
                            case UpdateManagerConfigurationType.PCMProduct:
                                this.PCMProductConfigValue = this.xmlSerializer.DeserializePCMProductConfig(absoluteFileName, crptCatalog);
                                break;
                            case UpdateManagerConfigurationType.SABProduct:
                                this.SABProductConfigValue = this.xmlSerializer.DeserializeSABProductUpdatesConfig(absoluteFileName, crptCatalog);
                                break;
                            case UpdateManagerConfigurationType.ConnPackGroupVersionMap:
                                this.ConnPackGroupVersionMapConfigValue = this.xmlSerializer.DeserializeConnPackGroupVersionMapConfig(absoluteFileName, crptCatalog);
                                break;
                            case UpdateManagerConfigurationType.ConnPackGroupIEDMap:
                                this.ConnpackVerIEDTypeMappingValue = this.xmlSerializer.DeserializeConnpackVerIEDTypeMappingConfig(absoluteFileName, crptCatalog);
                                break;
                            case UpdateManagerConfigurationType.NewsUpdateFile:
                                this.NewsUpdateConfigValue = this.xmlSerializer.DeserializeNewsUpdatesConfiguration(absoluteFileName, crptCatalog);
                                this.NewsUpdateConfigFilePath = absoluteFileName;
                                break;
                            case UpdateManagerConfigurationType.UpdateManagerFile:
                                this.UpdateManagerUpdateConfig = this.xmlSerializer.DeserializeUMUpdatesConfig(absoluteFileName, crptCatalog);
                                break;
                        }
                    }
                    catch (Exception exDeserializeException)
                    {
                        isLoaded = false;
                        if (deleteInvalidFiles)
                        {
                            // Deleting the unreadable file lets the server path treat it as
                            // missing and download it again. The offline paths pass false, so
                            // their source folders stay untouched.
                            File.Delete(absoluteFileName);
                        }
                        string sErrorMessage = String.Format(Resources.UEUpdateXMLFileManagerForDeserializeException, updateFile.Name);
                        eh.LogMessage(exDeserializeException, Resources.UEUpdateXMLFileManager, sErrorMessage, ErrorSeverity.ShowStopper);
                    }
                }
            }

            // Fallback for the connpack-to-IEDType mapping: when no list entry has set it, it is
            // read from the dependency configuration in offlineDirectory with that folder's own
            // catalog. This read is outside the try, so a failure here goes to the caller instead
            // of clearing isLoaded.
            string dependencyConfigFile = Path.Combine(offlineDirectory, Resources.DependencyconfigFile);
            this.ConnpackVerIEDTypeMappingValue = this.ConnpackVerIEDTypeMappingValue ?? this.xmlSerializer.DeserializeConnpackVerIEDTypeMappingConfig(dependencyConfigFile, this.GetCatalog(Path.Combine(offlineDirectory, Resources.catDepenConfigFile)));

            return isLoaded;
        }

        /// <summary>
        /// Loads the connpack dependency matrix from the connpack files of the given directory
        /// </summary>
        /// <returns>True if all files were loaded</returns>
        private Boolean LoadConnPackDependencyMatrix(String directory, UpdateManagerUpdateFilesConfiguration_v2 source, CryptCatalogInfo crptCatalog, Boolean deleteInvalidFiles)
        {
            Boolean isLoaded = true;
            // Paths of the connpack files that exist. The matrix is built from all of them in one
            // deserialization call.
            List<string> PackStreamList = new List<string>();

            foreach (ConnPackUpdateFileInformation updateFile in source.ConnPackUpdateFiles)
            {
                string absoluteFileName = Path.Combine(directory, updateFile.Name);
                if (File.Exists(absoluteFileName))
                {
                    PackStreamList.Add(absoluteFileName);
                }
                else
                {
                    // A missing connpack file only clears isLoaded. The matrix is still built from
                    // the files that are there.
                    isLoaded = false;
                }
            }

            try
            {
                // The matrix is replaced only on success; on failure the previous matrix stays in
                // place.
                DependencyMatrixConfigValue = xmlSerializer.DeserializePCMConnPackDependencyMatrixConfig(PackStreamList.ToArray(), crptCatalog);
            }
            catch (Exception ex)
            {
                isLoaded = false;
                // One failure deletes every connpack file named in the list, not only the
                // unreadable one, so a server pass downloads them all again. The log entry is
                // written only in this deleting case.
                if (deleteInvalidFiles)
                {
                    foreach (ConnPackUpdateFileInformation updateInfo in source.ConnPackUpdateFiles)
                    {
                        File.Delete(Path.Combine(directory, updateInfo.Name));
                    }
                    eh.LogMessage(ex, Resources.UEUpdateXMLFileManagerOffSync, Resources.DependentMatrixConfigFile, ErrorSeverity.ShowStopper);
                }
            }
            return isLoaded;
        }


        /// <summary>
        /// Loads the update files configuration and the configuration files from the offline directory
        /// </summary>
        private void UpdateLocalConfiguration()
        {
            String shippedListPath = Path.Combine(offlineDirectory, sFileVersionXMLName);
            String shippedCatalogPath = Path.Combine(offlineDirectory, Resources.cat_UpdateFileName);

            // Everything here is read from offlineDirectory and checked against its single
            // catalog.
            CryptCatalogInfo shippedCatalog = GetCatalog(shippedCatalogPath);
            if (File.Exists(shippedListPath))
            {
                // Not inside a try, so a list that cannot be read reaches the catch of
                // CheckServerForUpdates.
                UpdateManagerUpdateFilesConfiguration_v2 updateFileConfigRoot = xmlSerializer.DeserializeUpdateFile_v2InformationConfig(shippedListPath, shippedCatalog);
                this.UpdateFilesConfig = updateFileConfigRoot;

                // Same type switch as LoadUpdateFileConfigurations, but missing files are skipped
                // without any flag and there is no fallback for the connpack mapping.
                foreach (UpdateFileInformation updateInfo in updateFileConfigRoot.UpdateFiles)
                {
                    string configFilePath = Path.Combine(offlineDirectory, updateInfo.Name);
                    if (File.Exists(configFilePath))
                    {
                        try
                        {
                            switch (updateInfo.ProductType)
                            {
                                case UpdateManagerConfigurationType.GeneralProduct:
                                    GeneralProductUpdatesConfiguration = xmlSerializer.DeserializeGeneralProductUpdatesConfig(configFilePath, shippedCatalog);
                                    break;
                                case UpdateManagerConfigurationType.PCMProduct:
                                    PCMProductConfigValue = xmlSerializer.DeserializePCMProductConfig(configFilePath, shippedCatalog);
                                    break;
                                case UpdateManagerConfigurationType.SABProduct:
                                    SABProductConfigValue = xmlSerializer.DeserializeSABProductUpdatesConfig(configFilePath, shippedCatalog);
                                    break;
                                case UpdateManagerConfigurationType.ConnPackGroupVersionMap:
                                    ConnPackGroupVersionMapConfigValue = xmlSerializer.DeserializeConnPackGroupVersionMapConfig(configFilePath, shippedCatalog);
                                    break;
                                case UpdateManagerConfigurationType.ConnPackGroupIEDMap:
                                    ConnpackVerIEDTypeMappingValue = xmlSerializer.DeserializeConnpackVerIEDTypeMappingConfig(configFilePath, shippedCatalog);
                                    break;
                                case UpdateManagerConfigurationType.NewsUpdateFile:
                                    NewsUpdateConfigValue = xmlSerializer.DeserializeNewsUpdatesConfiguration(configFilePath, shippedCatalog);
                                    this.NewsUpdateConfigFilePath = configFilePath;
                                    break;
                                case UpdateManagerConfigurationType.UpdateManagerFile:
                                    UpdateManagerUpdateConfig = xmlSerializer.DeserializeUMUpdatesConfig(configFilePath, shippedCatalog);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Unreadable shipped files are always deleted here. A later fallback
                            // therefore finds them missing, and CopyConfigFilesInteral has nothing
                            // to copy for them.
                            File.Delete(configFilePath);
                            string sErrorMessage = string.Format(Resources.CorruptMsg, updateInfo.Name);
                            eh.LogMessage(ex, Resources.UEUpdateXMLFileManagerOffSync, sErrorMessage, ErrorSeverity.ShowStopper);
                        }
                    }
                }

                List<string> PackStreamList = new List<string>();

                foreach (ConnPackUpdateFileInformation connPackFile in updateFileConfigRoot.ConnPackUpdateFiles)
                {
                    string thisConfigPath = Path.Combine(offlineDirectory, connPackFile.Name);
                    if (File.Exists(thisConfigPath))
                    {
                        PackStreamList.Add(thisConfigPath);
                    }
                }
                try
                {
                    // On failure every listed shipped connpack file is deleted, and the previously
                    // loaded matrix stays in place.
                    DependencyMatrixConfigValue = xmlSerializer.DeserializePCMConnPackDependencyMatrixConfig(PackStreamList.ToArray(), shippedCatalog);
                }
                catch (Exception ex)
                {
                    foreach (ConnPackUpdateFileInformation updateInfo in updateFileConfigRoot.ConnPackUpdateFiles)
                    {
                        File.Delete(Path.Combine(offlineDirectory, updateInfo.Name));
                    }
                    eh.LogMessage(ex, Resources.UEUpdateXMLFileManagerOffSync, Resources.DependentMatrixConfigFile, ErrorSeverity.ShowStopper);
                }
            }
            else
            {
                // Without a shipped list nothing is loaded and the fields keep their earlier
                // values. Only the log entry records it.
                this.eh.LogMessage(null, Resources.UEUpdateXMLFileManagerOffSync, Resources.UMNoUpdatesAreAvailableInTheServer, ErrorSeverity.ShowStopper);
            }
        }

        /// <summary>
        /// Checks whether the loaded configuration has another version than the given one
        /// </summary>
        /// <param name="configuration">loaded configuration</param>
        /// <param name="currentVersion">version of the loaded configuration</param>
        /// <param name="newVersion">version of the update file</param>
        /// <returns>True if there is no loaded configuration or the versions differ</returns>
        private Boolean IsVersionChanged(UpdateManagerConfiguration configuration, String currentVersion, String newVersion)
        {
            // Uses plain string inequality, not a version comparison: 1.2 against 1.2 is
            // unchanged, while 1.2 against 1.2.0 counts as changed. A missing configuration always
            // counts as changed, so its file is downloaded again.
            if (configuration != null)
            {
                return currentVersion != newVersion;
            }
            return true;
        }

        /// <summary>
        /// Checks whether the update file has another version than the loaded configuration
        /// </summary>
        /// <param name="updateFile"></param>
        /// <returns>True if the update file needs to be updated</returns>
        private Boolean IsupdateVersionChecked(UpdateFileInformation updateFile)
        {
            bool isChanged = false;

            // Compares each type with the field its configuration was loaded into. A type without
            // a case keeps isChanged false, so an existing file of that type is downloaded again
            // only when downloadAll is set.
            switch (updateFile.ProductType)
            {
                case UpdateManagerConfigurationType.GeneralProduct:
                    isChanged = IsVersionChanged(this.GeneralProductUpdatesConfiguration, this.GeneralProductUpdatesConfiguration == null ? null : this.GeneralProductUpdatesConfiguration.FileVersion, updateFile.Version);
                    break;
                case UpdateManagerConfigurationType.PCMProduct:
                    isChanged = IsVersionChanged(this.PCMProductConfigValue, this.PCMProductConfigValue == null ? null : this.PCMProductConfigValue.FileVersion, updateFile.Version);
                    break;
                case UpdateManagerConfigurationType.SABProduct:
                    isChanged = IsVersionChanged(this.SABProductConfigValue, this.SABProductConfigValue == null ? null : this.SABProductConfigValue.FileVersion, updateFile.Version);
                    break;
                case UpdateManagerConfigurationType.ConnPackGroupVersionMap:
                    isChanged = IsVersionChanged(this.ConnPackGroupVersionMapConfigValue, this.ConnPackGroupVersionMapConfigValue == null ? null : this.ConnPackGroupVersionMapConfigValue.FileVersion, updateFile.Version);
                    break;
                case UpdateManagerConfigurationType.ConnPackGroupIEDMap:
                    // Gives the same result as IsVersionChanged: null counts as changed, otherwise
                    // the strings are compared.
                    if (this.ConnpackVerIEDTypeMappingValue == null)
                    {
                        isChanged = true;
                    }
                    else
                    {
                        isChanged = this.ConnpackVerIEDTypeMappingValue.FileVersion != updateFile.Version;
                    }
                    break;
                case UpdateManagerConfigurationType.NewsUpdateFile:
                    isChanged = IsVersionChanged(this.NewsUpdateConfigValue, this.NewsUpdateConfigValue == null ? null : this.NewsUpdateConfigValue.FileVersion, updateFile.Version);
                    break;
                case UpdateManagerConfigurationType.UpdateManagerFile:
                    isChanged = IsVersionChanged(this.UpdateManagerUpdateConfig, this.UpdateManagerUpdateConfig == null ? null : this.UpdateManagerUpdateConfig.FileVersion, updateFile.Version);
                    break;
            }
            return isChanged;
        }
        #endregion


        #region DownloadFiles

        /// <summary>
        /// Downloads the catalog and the update files configuration from the server
        /// </summary>
        /// <returns>True if the files were downloaded</returns>
        private bool IsupdateConfigFilesFromServer()
        {
            bool isUpdateFilesAvailable = false;

            // Checked before subscribing, because without BITS there is no worker thread to set
            // ResetEvent.
            if (!this.downloadManager.IsBitsAccessible)
            {
                return false;
            }

            // The handler is subscribed only for this batch and removed in the finally block, so
            // completions outside a batch do not reach the queue.
            downloadManager.MutltiFileCompletedEvent += new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);
            // Clearing both maps first keeps counts from an earlier batch from matching this one
            // too early.
            jobMap.Clear();
            interFaceJobMap.Clear();
            try
            {
                // Index 0 is the catalog and index 1 is the update file list. Both are downloaded
                // in one BITS job, so a finished download means both arrived.
                String[] remoteNames = new String[2];
                String[] localNames = new String[2];

                remoteNames[0] = Resources.cat_UpdateFileName;
                localNames[0] = Path.Combine(localDirectory, Resources.cat_UpdateFileName);

                remoteNames[1] = Resources.sUPdateFileName;
                localNames[1] = Path.Combine(localDirectory, Resources.sUPdateFileName);

                // Both files go into one command, so jobMap has one entry and ProcessRequest sets
                // the event on the first completion.
                MultiFileDownloadCommand multiFileCommand = GetFiletoDownload(remoteNames, localNames);

                jobMap.Add(multiFileCommand.UpdateItem.DownloadID, multiFileCommand);
                // The event is reset before the jobs start, so a batch that completes at once is not
                // missed.
                ResetEvent.Reset();
                downloadManager.MultiDownloadItems(jobMap);
                // Waits without a time limit until ProcessRequest has seen the command complete.
                ResetEvent.WaitOne();

                // Only a Done result counts. Any other result returns false, and
                // CheckServerForUpdates falls back to the shipped files.
                if (multiFileCommand.DownloadStatus == MultiFileDownloadResult.Done)
                {
                    isUpdateFilesAvailable = true;
                }
            }
            finally
            {
                downloadManager.MutltiFileCompletedEvent -= new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);

                jobMap.Clear();

                interFaceJobMap.Clear();
            }

            return isUpdateFilesAvailable;
        }


        /// <summary>
        /// Checks whether the update server can be reached by downloading the update file from it
        /// </summary>
        /// <returns>True if the update file could be downloaded</returns>
        private bool IsUpdateServerReachable()
        {
            string[] localNames;
            string[] remoteNames;
            MultiFileDownloadCommand multiFileCommand;

            // The server path comes from the registry value when both the key and the value exist.
            // Otherwise it comes from the FileVersionUpdateWebPath resource.
            RegistryKey serverKey = Registry.LocalMachine.OpenSubKey(Resources.sUpdateServerRegistryKey);
            string update_Xml_Path;
            if (serverKey == null || serverKey.GetValue(Resources.sUpdateServerRegistryValue) == null)
            {
                update_Xml_Path = Resources.FileVersionUpdateWebPath;
            }
            else
            {
                update_Xml_Path = serverKey.GetValue(Resources.sUpdateServerRegistryValue).ToString();
            }
            string localFileName = Path.Combine(localDirectory, Resources.sUPdateFileName);

            // Check if BITS is accessible.
            if (!this.downloadManager.IsBitsAccessible)
            {
                return false;
            }

            // register for completed event
            downloadManager.MutltiFileCompletedEvent += new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);
            jobMap.Clear();
            interFaceJobMap.Clear();

            try
            {
                // prepare files...
                remoteNames = new String[1];
                localNames = new String[1];

                // The list file name and the server path are formatted into one remote name, so
                // the probe fetches the list from the chosen server.
                remoteNames[0] = string.Format(Resources.sUpdateServerFileFormat, Resources.sUPdateFileName, update_Xml_Path);
                localNames[0] = localFileName;

                // prepare download command..
                multiFileCommand = GetFiletoDownload(remoteNames, localNames);
                jobMap.Add(multiFileCommand.UpdateItem.DownloadID, multiFileCommand);

                ResetEvent.Reset();
                downloadManager.MultiDownloadItems(jobMap);

                // Waits up to iBITSTimeout, 60000 ms. On timeout the download is cancelled, and
                // the finally block still unsubscribes and clears the maps before false is
                // returned.
                if (!ResetEvent.WaitOne(iBITSTimeout))
                {
                    downloadManager.CancelDownLoad(multiFileCommand);
                    return false;
                }

                if (multiFileCommand.DownloadStatus == MultiFileDownloadResult.Done)
                {
                    // The probe copy is deleted at once, because IsupdateConfigFilesFromServer
                    // fetches the list again. Only the fact that it arrived matters here.
                    if (File.Exists(localFileName))
                    {
                        File.Delete(localFileName);
                        if (this.UpdateXMlFileStatusReportEvent != null)
                        {
                            this.UpdateXMlFileStatusReportEvent(Dyn_PCMUpdateManagerBL.XMLSerCheckingForUpdates);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception localE)
            {
                this.eh.LogMessage(localE, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerforCheckInternetSerError, ErrorSeverity.ShowStopper);
            }
            finally
            {
                downloadManager.MutltiFileCompletedEvent -= new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);

                jobMap.Clear();

                interFaceJobMap.Clear();
            }

            // Only a failed probe gets here: the server counts as not reachable, so the later
            // downloads, which wait without a time limit, are not started.
            return false;
        }

        /// <summary>
        /// Downloads the files the new list needs, then reloads everything from localDirectory. The
        /// two list builders delete outdated local files as a side effect, so they must run before
        /// the downloads. When nothing needs downloading, nothing is reloaded here and the
        /// configurations FileCopy loaded earlier stay as they are.
        /// </summary>
        private void UpdateConfigFilesFromServer(UpdateManagerUpdateFilesConfiguration_v2 source, CryptCatalogInfo cat, Boolean downloadAll)
        {
            MultiFileDownloadCommand multiFileCommand;
            string absoluteFileName;
            List<UpdateFileInformation> UMUpdateFilesLst = GetUMFilesToBeUpdated(source, downloadAll);
            List<ConnPackUpdateFileInformation> UFsFilesList = GetUFsFilesToBeUpdated(source, downloadAll);

            if (UMUpdateFilesLst.Count > 0 || UFsFilesList.Count > 0)
            {
                downloadManager.MutltiFileCompletedEvent += new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);
                jobMap.Clear();
                interFaceJobMap.Clear();

                foreach (UpdateFileInformation updateFile in UMUpdateFilesLst)
                {
                    //document path
                    absoluteFileName = Path.Combine(localDirectory, updateFile.Name);

                    // One command per file, so jobMap.Count equals the number of files and
                    // ProcessRequest releases the wait only after each has completed. Example: two
                    // product files and one connpack file give three commands.
                    multiFileCommand = GetFiletoDownload(updateFile.Name, absoluteFileName);

                    jobMap.Add(multiFileCommand.UpdateItem.DownloadID, multiFileCommand);
                }

                foreach (ConnPackUpdateFileInformation updateFile in UFsFilesList)
                {
                    //document path
                    absoluteFileName = Path.Combine(localDirectory, updateFile.Name);

                    multiFileCommand = GetFiletoDownload(updateFile.Name, absoluteFileName);

                    jobMap.Add(multiFileCommand.UpdateItem.DownloadID, multiFileCommand);
                }

                ResetEvent.Reset();
                downloadManager.MultiDownloadItems(jobMap);
                // Waits without a time limit until ProcessRequest has counted every command of the
                // batch.
                ResetEvent.WaitOne();

                downloadManager.MutltiFileCompletedEvent -= new MultiFileDownloadManager.MutltiFileCompletedEventHandler(this.downloadManager_MutltiFileCompletedEvent);
                jobMap.Clear();
                interFaceJobMap.Clear();
                Boolean deleteInvalidFiles = true;
                // deleteInvalidFiles true removes downloaded files that fail to deserialize, so
                // the next check downloads them again.
                LoadConfigFilesAndMatrix(localDirectory, source, cat, deleteInvalidFiles);
            }
        }
        #endregion
        #region DownloadHelperMethods

        /// <summary>
        /// Gets the update files that are missing locally or have to be updated; the outdated local files are deleted
        /// </summary>
        /// <param name="source"></param>
        /// <param name="downloadAll">True to update all the existing files</param>
        /// <returns></returns>
        private List<UpdateFileInformation> GetUMFilesToBeUpdated(UpdateManagerUpdateFilesConfiguration_v2 source, Boolean downloadAll)
        {
            UpdateFileInformation[] fileInfo = source.UpdateFiles;
            List<UpdateFileInformation> updateFilesList = new List<UpdateFileInformation>();

            for (int f = 0; f < fileInfo.Length; f++)
            {
                UpdateFileInformation updateFile = fileInfo[f];

                //document path
                string absoluteFileName = Path.Combine(localDirectory, updateFile.Name);

                // Existing files are queued and deleted before the download when downloadAll is
                // set or their type's loaded version differs. Missing files are always queued.
                // Example: list version 5.1 for PCMProduct with 5.0 loaded queues the file and
                // deletes the local copy; with 5.1 loaded the file is kept.
                if (File.Exists(absoluteFileName))
                {
                    bool isUpdate2 = downloadAll ? true : IsupdateVersionChecked(updateFile);
                    if (isUpdate2)
                    {
                        updateFilesList.Add(updateFile);
                        File.Delete(absoluteFileName);
                        continue;
                    }
                }
                else
                {
                    updateFilesList.Add(updateFile);
                }
            }
            return updateFilesList;
        }

        /// <summary>
        /// Connpack counterpart of GetUMFilesToBeUpdated. Missing files are always queued; existing
        /// ones are either checked through ValidateVersion or deleted and queued.
        /// </summary>
        private List<ConnPackUpdateFileInformation> GetUFsFilesToBeUpdated(UpdateManagerUpdateFilesConfiguration_v2 source, Boolean downloadAll)
        {
            ConnPackUpdateFileInformation[] fileInfo2 = source.ConnPackUpdateFiles;
            List<ConnPackUpdateFileInformation> UFsFilesLst = new List<ConnPackUpdateFileInformation>();

            for (int f = 0; f < fileInfo2.Length; f++)
            {
                ConnPackUpdateFileInformation UFsFiles = fileInfo2[f];

                //document path
                string absoluteFileName = Path.Combine(localDirectory, UFsFiles.Name);

                if (File.Exists(absoluteFileName))
                {
                    bool canCompareWithMatrix = false;
                    // Connpack versions can only be checked against a loaded dependency matrix.
                    // Without one, or with downloadAll true, every existing connpack file is deleted
                    // and downloaded again.
                    if (downloadAll == false)
                    {
                        if (DependencyMatrixConfigValue != null)
                        {
                            canCompareWithMatrix = true;
                        }
                    }
                    if (canCompareWithMatrix == true)
                    {
                        // ValidateVersion both queues and deletes when the version differs, so the
                        // loop moves on without the add and delete below.
                        ValidateVersion(UFsFiles, UFsFilesLst, absoluteFileName);
                        continue;
                    }
                    UFsFilesLst.Add(UFsFiles);
                    File.Delete(absoluteFileName);
                }
                else
                {
                    UFsFilesLst.Add(UFsFiles);
                }
            }
            return UFsFilesLst;
        }


        /// <summary>
        /// Create a multiFileCommand object for a given file here.
        /// </summary>
        /// <param name="srcFiles"></param>
        /// <param name="destFiles"></param>
        /// <returns></returns>
        private MultiFileDownloadCommand GetFiletoDownload(string srcFiles, string destFiles)
        {
            // Each command gets a new Guid, which is its key in jobMap and interFaceJobMap.
            MultiFileDownloadCommand multiFileCmd = new MultiFileDownloadCommand();

            // prepare the object with informatio about the file to be downloaded
            multiFileCmd.UpdateItem = new UpdateManagerDownloadItem();
            multiFileCmd.UpdateItem.DownloadID = Guid.NewGuid();
            multiFileCmd.UpdateItem.Type = UpdateType.SoftwarePackageDownload;
            multiFileCmd.DownloadPriority = JobPriority.Foreground;

            // contains information about the files to be downloaded
            multiFileCmd.DownloadFilesMap = new Dictionary<string, string>();

            // adding source and destination mapping
            srcFiles = srcFiles.Replace(Resources.sWWWRoot, Resources.sfileRoot);
            // The sWWWRoot part of the name is replaced with sfileRoot before it becomes the
            // source key. The destination is stored unchanged.
            multiFileCmd.DownloadFilesMap.Add(srcFiles, destFiles);

            return multiFileCmd;
        }


        /// <summary>
        /// Create a multiFileCommand object for the given files here.
        /// </summary>
        /// <param name="namesArray">source files</param>
        /// <param name="pathArray">destination files</param>
        /// <returns></returns>
        private MultiFileDownloadCommand GetFiletoDownload(string[] namesArray, string[] pathArray)
        {
            // Pairs namesArray[i] with pathArray[i], so pathArray must be at least as long as
            // namesArray. The replaced names are written back into namesArray itself, and a
            // repeated source name throws from Dictionary.Add.
            int counter = 0;
            MultiFileDownloadCommand multiFileCmd = new MultiFileDownloadCommand();

            // prepare the object with informatio about the file to be downloaded
            multiFileCmd.UpdateItem = new UpdateManagerDownloadItem();
            multiFileCmd.UpdateItem.DownloadID = Guid.NewGuid();
            multiFileCmd.UpdateItem.Type = UpdateType.SoftwarePackageDownload;
            multiFileCmd.DownloadPriority = JobPriority.Foreground;

            // contains information about the files to be downloaded
            multiFileCmd.DownloadFilesMap = new Dictionary<string, string>();

            // adding source and destination mapping
            for (; counter < namesArray.Length; counter++)
            {
                namesArray[counter] = namesArray[counter].Replace(Resources.sWWWRoot, Resources.sfileRoot);
                multiFileCmd.DownloadFilesMap.Add(namesArray[counter], pathArray[counter]);
            }

            return multiFileCmd;
        }

        /// <summary>
        /// This event will be triggered when the multiple files are downloaded.
        /// </summary>
        /// <param name="multiFileCommand"></param>
        private void downloadManager_MutltiFileCompletedEvent(MultiFileDownloadCommand multiFileCommand)
        {
            // Runs on whatever thread the download manager raises the event on. It only enqueues
            // the command and pulses, so ProcessRequest wakes at once instead of waiting out its
            // one-second wait.
            try
            {
                lock (downloadLock)
                {
                    DownloadQueue.Enqueue(multiFileCommand);
                    Monitor.Pulse(downloadLock);
                }
            }
            catch (Exception ex)
            {
                this.eh.LogMessage(ex, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerFormultiFileCompletedDownload, ErrorSeverity.ShowStopper);
            }
        }

        /// <summary>
        /// This is a Thread , responsible for processing the Download Completed Queue for all the BITS download requests.
        /// </summary>
        private void ProcessRequest()
        {
            try
            {
                // stopProcessing is read at the top of each iteration, so the loop ends within one
                // wait period after Dispose sets it.
                while (!stopProcessing)
                {
                    Object theLock = downloadLock;
                    Boolean lockTaken = false;
                    try
                    {
                        Monitor.Enter(theLock, ref lockTaken);
                        if (DownloadQueue.Count == 0)
                        {
                            // Wait releases the lock while waiting and takes it back on return.
                            // The continue then runs the finally block, which releases the lock
                            // before the flag is checked again.
                            Monitor.Wait(downloadLock, iQueueWaitTime);
                            continue;
                        }
                        MultiFileDownloadCommand multiFileCommand = DownloadQueue.Dequeue();
                        // Any exception here, such as a DownloadID already in the map, leaves the
                        // loop through the outer catch, which logs it and ends the thread.
                        interFaceJobMap.Add(multiFileCommand.UpdateItem.DownloadID, multiFileCommand);
                        // The event is set once the number of processed commands reaches the batch
                        // size. Example: a batch of three sets it on the third completion, and a
                        // batch of one on the first.
                        if (interFaceJobMap.Count == jobMap.Count)
                        {
                            ResetEvent.Set();
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(theLock);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                this.eh.LogMessage(ex, Resources.UEUpdateXMLFileManager, Resources.UEUpdateXMLFileManagerforProcessRequest, ErrorSeverity.ShowStopper);
            }
        }

        #endregion
        #endregion
    }
}
