/*
 * Holds the data for one install step of an update: its identity, the package and file locations,
 * the outcome of running it, and hotfix and rollup details. Each value sits in a private field
 * behind a get/set property with no checks, conversion or side effects, so every property returns
 * whatever a caller last assigned. Nothing here runs an install or computes a value.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public class InstallCommand
    {
        #region private fields
        /// <summary>
        /// No constructor is declared, so each field starts at its type default until assigned:
        /// CommandID is Guid.Empty, InstallStartTime is DateTime.MinValue, InstallOrder is 0, and
        /// both flags are false. Every string, array, dictionary, exception and RSA provider field
        /// starts as null.
        /// </summary>
        private Guid m_CommandID;
        private string m_Version;
        private UpdateManagerDownloadItem m_DownloadItem;
        private InstallCommands mI_InstallCommands;
        private InstallResult m_InstallStatus;
        private string m_MsiFilePath;
        private string m_InstallDirectory;
        private string m_FileName;
        private string m_MsiProductCode;
        private DateTime m_InstallStartTime;
        /// <summary>
        /// Kept apart from m_InstallStatus: assigning an exception leaves the status as it was, so
        /// a caller recording a failure must set both.
        /// </summary>
        private Exception m_InstallException;
        private string m_MsiLogFile;
        /// <summary>
        /// The property hands back the same provider instance it was given. This class never
        /// disposes it, so the code that supplies it controls its lifetime.
        /// </summary>
        private RSACryptoServiceProvider m_RSAServiceProvider;
        private bool mI_IsRollUp;
        /// <summary>
        /// Arrays are reference types, so the getter returns the stored array itself. A caller that
        /// changes its elements changes what this command holds.
        /// </summary>
        private string[] m_RollUpHotFixIDs;
        private string m_HotFixID;
        private string m_HotFixRegistryPath;
        private bool m_ContainsUMUpdate;
        /// <summary>
        /// Any int is accepted, including negatives and values already used by other commands.
        /// Nothing in this class sorts or compares commands by this value.
        /// </summary>
        private int m_InstallOrder;
        /// <summary>
        /// The getter returns the stored dictionary itself, not a copy, so entries added or removed
        /// by any holder are seen by all. The field is null until a dictionary is assigned.
        /// </summary>
        private Dictionary<string, string> m_Parameters;
        
        #endregion
        #region public properties

        /// <summary>
        /// No uniqueness is enforced. Two commands can share an ID, and an unassigned command
        /// reports Guid.Empty.
        /// </summary>
        public Guid CommandID
        {
            get { return m_CommandID; }
            set { m_CommandID = value; }
        }
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        public UpdateManagerDownloadItem DownloadItem
        {
            get { return m_DownloadItem; }
            set { m_DownloadItem = value; }
        }

        public InstallCommands InstallCommandType
        {
            get { return mI_InstallCommands; }
            set { mI_InstallCommands = value; }
        }

        /// <summary>
        /// This will species whether the install is success or fail and also what
        /// action should be taken
        /// </summary>
        public InstallResult InstallStatus
        {
            get { return m_InstallStatus; }
            set { m_InstallStatus = value; }
        }

        /// <summary>
        /// The msi file path that has to be installed
        /// </summary>
        public string MsiFilePath
        {
            get { return m_MsiFilePath; }
            set { m_MsiFilePath = value; }
        }

        /// <summary>
        /// Directory where the install o referacen files will be copied
        /// </summary>
        public string InstallDirectory
        {
            get { return m_InstallDirectory; }
            set { m_InstallDirectory = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public string MsiProductCode
        {
            get { return m_MsiProductCode; }
            set { m_MsiProductCode = value; }
        }

        /// <summary>
        /// Start time when the install process was started
        /// </summary>
        public DateTime InstallStartTime
        {
            get { return m_InstallStartTime; }
            set { m_InstallStartTime = value; }
        }

        /// <summary>
        /// In case msi execution thrown any exception then that Exception referance will 
        /// be stored in this property
        /// </summary>
        public Exception InstallException
        {
            get { return m_InstallException; }
            set { m_InstallException = value; }
        }

        /// <summary>
        /// Gets set the log file for current installCommand.
        /// </summary>
        public string MsiLogFile
        {
            get { return m_MsiLogFile; }
            set { m_MsiLogFile = value; }
        }
        public RSACryptoServiceProvider RSAServiceProvider
        {
            get
            {
                return this.m_RSAServiceProvider;
            }
            set
            {
                this.m_RSAServiceProvider = value;
            }
        }
        public bool IsRollUp
        {
            get { return mI_IsRollUp; }
            set { mI_IsRollUp = value; }
        }
        /// <summary>
        /// Read together with IsRollUp, but the two are set independently. The array may be null or
        /// filled whatever the flag says.
        /// </summary>
        public string[] RollUpHotFixIDs
        {
            get { return m_RollUpHotFixIDs; }
            set { m_RollUpHotFixIDs = value; }
        }
        public string HotFixID
        {
            get { return m_HotFixID; }
            set { m_HotFixID = value; }
        }
        public string HotFixRegistryPath
        {
            get { return m_HotFixRegistryPath; }
            set { m_HotFixRegistryPath = value; }
        }
        public bool ContainsUMUpdate
        {
            get { return m_ContainsUMUpdate; }
            set { m_ContainsUMUpdate = value; }
        }

        /// <summary>
        /// Gets and Sets the sequence in which the install will happen
        /// </summary>
        public int InstallOrder
        {
            get { return m_InstallOrder; }
            set { m_InstallOrder = value; }
        }

        public Dictionary<string, string> Parameters
        {
            get { return m_Parameters; }
            set { m_Parameters = value; }
        }
        #endregion

    }
}
