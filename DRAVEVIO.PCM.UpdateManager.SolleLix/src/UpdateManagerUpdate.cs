/*
 * One displayable row describing an update, with an identifier, name, version, size, status and
 * details. Each value raises PropertyChanged under its own property name only when it actually
 * changes, so a list bound to these rows refreshes cell by cell.
 */
using System;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    public class UpdateManagerUpdate : System.ComponentModel.INotifyPropertyChanged
    {
        private Guid _CommandID;

        /// <summary>
        /// Guid is compared by value, so assigning an identical identifier raises nothing.
        /// </summary>
        public Guid CommandID
        {
            get { return _CommandID; }
            set
            {
                if (value != _CommandID)
                {
                    _CommandID = value;
                    NotifyWhenPropertyChanged("CommandID");
                }
            }
        }
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set
            {
                // String != compares contents, so setting an equal string from another source
                // raises no event, while changing null to empty does raise one.
                if (_Name != value)
                {
                    _Name = value;
                    NotifyWhenPropertyChanged("Name");
                }
            }
        }
        private string _Version;

        public string Version
        {
            get { return _Version; }
            set
            {
                if (_Version != value)
                {
                    _Version = value;
                    NotifyWhenPropertyChanged("Version");
                }
            }
        }
        private string _Size;

        /// <summary>
        /// Size is held as text, so any formatting or units must be applied before it is set.
        /// </summary>
        public string Size
        {
            get { return _Size; }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    NotifyWhenPropertyChanged("Size");
                }
            }
        }
        private string _Status;

        public string Status
        {
            get { return _Status; }
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    NotifyWhenPropertyChanged("Status");
                }
            }
        }
        private string _UpdateDetails;

        public string UpdateDetails
        {
            get { return _UpdateDetails; }
            set
            {
                if (_UpdateDetails != value)
                {
                    _UpdateDetails = value;
                    NotifyWhenPropertyChanged("UpdateDetails");
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; handlers run synchronously on the caller's
        /// thread, so setters called off the UI thread notify from that thread.
        /// </summary>
        private void NotifyWhenPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }
}
