/*
 * View model for an update progress view that holds a progress value, a status text, two
 * visibility flags and a collection of update rows, raising PropertyChanged so bound controls
 * refresh when these values change.
 */
using System;
using System.Collections.ObjectModel;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    public class UMUpdateProgressVM : System.ComponentModel.INotifyPropertyChanged
    {
        private int progressValue;

        
        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                // Setting the same value again raises no event, whereas PanelVisibility and
                // GridVisibilty below raise on every set.
                if (value != progressValue)
                {
                    progressValue = value;
                    NotifyWhenPropertyChanged("ProgressValue");
                }
            }
        }
        private string status;

        
        public string Status
        {
            get { return status; }
            set
            {
                if (value != status)
                {
                    status = value;
                    NotifyWhenPropertyChanged("Status");
                }
            }
        }
        private ObservableCollection<UpdateManagerUpdate> _UpdateManagerUpdates;

        /// <summary>
        /// Replacing the collection raises no PropertyChanged, so only additions and removals
        /// inside it reach bindings, through the collection's own change events.
        /// </summary>
        public ObservableCollection<UpdateManagerUpdate> UpdateManagerUpdates
        {
            get { return _UpdateManagerUpdates; }
            set { _UpdateManagerUpdates = value; }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyWhenPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        private Boolean _IsPanelVisible;

        public bool PanelVisibility
        {
            get { return _IsPanelVisible; }
            set { _IsPanelVisible = value; NotifyWhenPropertyChanged("PanelVisibility"); }
        }
        private bool _IsGridVisible;

        /// <summary>
        /// The name passed to NotifyWhenPropertyChanged must match the property name exactly,
        /// spelling included, or bound controls are not refreshed.
        /// </summary>
        public bool GridVisibilty
        {
            get { return _IsGridVisible; }
            set { _IsGridVisible = value; NotifyWhenPropertyChanged("GridVisibilty"); }
        }

    }
}
