/*
 * Holds the string-keyed entries for a combo box and the entry currently selected in it. Assigning
 * either property raises PropertyChanged, so a bound view can refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// This class is used for binding the syncronization combo list in home page.
    /// </summary>
    public class ComboItem : INotifyPropertyChanged
    {
        private List<KeyValuePair<string, object>> _items = new List<KeyValuePair<string, object>>();

        private KeyValuePair<string, object> _selectedItem;

        public KeyValuePair<string, object> SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                this._selectedItem = value;
                // This is raised on every assignment, even when the new pair equals the old one,
                // because no equality check is made.
                NotifyPropertyChanged("SelectedItem");
            }
        }

        public List<KeyValuePair<string, object>> Items
        {
            get { return this._items; }
            set
            {
                this._items = value;
                // Only replacing the whole list notifies. Adding to or removing from the current
                // list raises nothing, because List<T> has no change events.
                NotifyPropertyChanged("Items");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #region NotifyProperty
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local first means that a handler unsubscribing between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion

    }
}
