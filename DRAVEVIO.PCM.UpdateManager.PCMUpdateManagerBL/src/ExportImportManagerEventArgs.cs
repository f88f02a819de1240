/*
 * Holds progress data for an event in an EventArgs subclass. Each property only reads or writes
 * its own field with no checks, so a receiver sees exactly what the sender set.
 */
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public class ExportImportManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Starts at 0. The setter takes any int, so nothing keeps progress within a percentage
        /// range.
        /// </summary>
        private int m_progress =0;
        private ProgressMode _progressMode;
        /// <summary>
        /// Time remaining and exported size are strings, so they carry text as the sender formatted
        /// it and stay null until set.
        /// </summary>
        private string _timeRemaining;
        private string _destinationFolderPath;
        private int _totalFilesCount;
        private string _totalExportedFilesSize;

        public int Progress
        {
            get { return m_progress; }
            set { m_progress = value; }
        }

        public ProgressMode ProgressMode
        {
            get
            {
                return _progressMode;
            }
            set
            {
                _progressMode = value;
            }
        }

        public string TimeRemaining
        {
            get { return _timeRemaining; }
            set { _timeRemaining = value; }
        }

        public string DestinationFolderPath
        {
            get { return _destinationFolderPath; }
            set { _destinationFolderPath = value; }
        }

        public int TotalFilesCount
        {
            get { return _totalFilesCount; }
            set { _totalFilesCount = value; }
        }
        public string TotalExportedFilesSize
        {
            get { return _totalExportedFilesSize; }
            set { _totalExportedFilesSize = value; }
        }
    }
}
