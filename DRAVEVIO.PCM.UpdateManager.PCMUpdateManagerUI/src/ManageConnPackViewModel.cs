namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;

    public class ManageConnPackViewModel : DataGridTreeViewModel
    {
        /// <summary>
        /// Gets or sets current active connpack
        /// </summary>
        public ObservableCollection<string> ActiveConnpacks
        {
            get => this.activeConnpacks;
            set
            {
                // Replacing the collection notifies bindings; adding to or removing from it also
                // refreshes ComboBoxVisibility through the collection's own events.
                if (this.activeConnpacks != null)
                {
                    this.activeConnpacks.CollectionChanged -= this.OnActiveConnpacksChanged;
                }

                this.activeConnpacks = value;
                if (value != null)
                {
                    value.CollectionChanged += this.OnActiveConnpacksChanged;
                }

                this.NotifyPropertyChanged(nameof(this.ActiveConnpacks));
                this.NotifyPropertyChanged(nameof(this.ComboBoxVisibility));
            }
        }

        private ObservableCollection<string> activeConnpacks = new ObservableCollection<string>();

        private void OnActiveConnpacksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged(nameof(this.ComboBoxVisibility));
        }

        /// <summary>
        /// Gets or sets selected connpack
        /// </summary>
        public string SelectedConnpack
        {
            get => this.selectedConnpack;
            set
            {
                this.selectedConnpack = value;
                this.NotifyPropertyChanged(nameof(this.SelectedConnpack));
            }
        }

        private string selectedConnpack;

        /// <summary>
        /// Gets or sets compatibility matrix hyperlink
        /// </summary>
        public string Compatibility
        {
            get => this.compatibility;
            set
            {
                this.compatibility = value;
                this.NotifyPropertyChanged(nameof(this.Compatibility));
            }
        }

        private string compatibility;

        /// <summary>
        /// Gets or sets digital security matrix hyperlink
        /// </summary>
        public string DigitalSigning
        {
            get => this.digitalSigning;
            set
            {
                this.digitalSigning = value;
                this.NotifyPropertyChanged(nameof(this.DigitalSigning));
            }
        }

        private string digitalSigning;

        /// <summary>
        /// Gets combo box region's visibility
        /// </summary>
        public Visibility ComboBoxVisibility
        {
            get
            {
                // Reads the current collection at each call; a change notice for ComboBoxVisibility
                // is raised when connpacks are added or removed or the collection is replaced.
                if (this.ActiveConnpacks.Count > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the combo box region keeps its layout space
                    // while empty.
                    return Visibility.Hidden;
                }
            }
        }

        public ManageConnPackViewModel()
        {
            // Check boxes stay hidden on this screen, whichever constructor is used.
            this.CheckBoxVisibility = Visibility.Hidden;
            this.activeConnpacks.CollectionChanged += this.OnActiveConnpacksChanged;
        }

        public ManageConnPackViewModel(DownloadAndInstallViewModel parent)
            : base(parent)
        {
            this.CheckBoxVisibility = Visibility.Hidden;
            this.activeConnpacks.CollectionChanged += this.OnActiveConnpacksChanged;
        }
    }
}
