/*
 * Holds one entry for a checkable list, a name and a checked flag, for data binding, and raises
 * PropertyChanged only when a value actually changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// ViewModel for if you want a checked list in your application
    /// </summary>
    public class CheckedListVM : INotifyPropertyChanged
    {
        #region MyRegion

        private bool myIsChecked;
        public bool IsChecked
        {
            get
            {
                return myIsChecked;
            }
            set
            {
               // Equal values are skipped, so assigning the same state sends no notification to
               // bound views.
               if (myIsChecked != value)
                {
                    myIsChecked = value;
                    this.NotifyPropertyChanged("IsChecked");
                }
            }
        }
    
        private string myName;
        public string Name
        {
            get
            {
                return myName;
            }
            set
        {
                if (myName != value)
                {
                    myName = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Assigns the fields directly, so creating an item raises no PropertyChanged.
        /// </summary>
        public CheckedListVM(bool isSelected, string text)
        {
            this.myIsChecked = isSelected;
            this.myName = text;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both setters pass the name explicitly; CallerMemberName fills it in only when a caller
        /// leaves it out.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
