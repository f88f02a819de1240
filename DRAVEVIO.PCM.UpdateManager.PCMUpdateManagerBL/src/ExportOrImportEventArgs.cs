/*
 * Describes the result of an export or import. ExportManagerSelectedItem records the outcome of a
 * single item, and ExportOrImportEventArgs gathers the failed ones in FailedItems next to overall
 * success, disk-space and path checks, size and progress details. Every member is a get/set
 * wrapper over its own field with no validation or logic, so consistency between the values rests
 * entirely on whoever fills them in.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// class provide transaction details
    /// </summary>
    public class ExportManagerSelectedItem
    {
        /// <summary>
        /// Success flag, error text and path are set independently. Nothing here clears Error when
        /// the flag becomes true, so readers should check IsExportSuccess before trusting the other
        /// two.
        /// </summary>
        private bool _isExportSuccess;
        private string _error;
        private string _exportedPath;
        public bool IsExportSuccess
        {
            get
            {
                return _isExportSuccess;
            }
            set
            {
                _isExportSuccess = value;
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }

        public string ExportedPath
        {
            get
            {
                return _exportedPath;
            }
            set
            {
                _exportedPath = value;
            }
        }
    }

    public class ExportOrImportEventArgs
    {
        /// <summary>
        /// Null until a caller assigns a list. The setter keeps the reference it is given, so later
        /// changes to that list show through this property.
        /// </summary>
        private List<ExportManagerSelectedItem> _failedItems;
        /// <summary>
        /// The boolean flags start false, so an instance left unfilled reports failure, no free
        /// disk space for either direction and an invalid export path.
        /// </summary>
        private bool _isExportOrImportSuccessful;
        private bool _isDiscSpaceAvailableForImport;
        private bool _isDiscSpaceAvailableForExport;
        private bool _isValidExportPath;
        private string _exportOrImportDrive;
        /// <summary>
        /// A long, so totals beyond the int limit of about 2.1 billion still fit. No unit is fixed
        /// by this class.
        /// </summary>
        private long _selectedFilesSize;
        private ProgressMode _progressType;
        private int _numberOfInstallables;
        public List<ExportManagerSelectedItem> FailedItems
        {
            get { return _failedItems; }
            set { _failedItems = value; }
        }

        public bool IsExportOrImportSuccessful
        {
            get
            {
                return _isExportOrImportSuccessful;
            }
            set
            {
                _isExportOrImportSuccessful = value;
            }
        }

        public bool IsDiscSpaceAvailableForImport
        {
            get
            {
                return _isDiscSpaceAvailableForImport;
            }
            set
            {
                _isDiscSpaceAvailableForImport = value;
            }
        }

        public bool IsDiscSpaceAvailableForExport
        {
            get
            {
                return _isDiscSpaceAvailableForExport;
            }
            set
            {
                _isDiscSpaceAvailableForExport = value;
            }
        }

        public bool IsValidExportPath
        {
            get
            { return _isValidExportPath; }
            set
            {
                _isValidExportPath = value;
            }
        }

        public string ExportOrImportDrive
        {
            get { return _exportOrImportDrive; }
            set { _exportOrImportDrive = value; }
        }

        public long SelectedFilesSize
        {
            get { return _selectedFilesSize; }
            set { _selectedFilesSize = value; }
        }

        public ProgressMode ProgressType
        {
            get { return _progressType; }
            set { _progressType = value; }
        }

        public int NumberOfInstallables
        {
            get { return _numberOfInstallables; }
            set { _numberOfInstallables = value; }
        }

    }
}
