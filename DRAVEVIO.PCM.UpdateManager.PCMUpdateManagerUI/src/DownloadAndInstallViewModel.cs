using System.Collections.Generic;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class LinkItem
    {
        private string _text;

        public LinkItem()
        {
        }

        public LinkItem(string textValue, string urlValue)
        {
            this.Text = textValue;
            this.URL = urlValue;
        }


        //Url text to be displayed in hyperlink in download and install control
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        private string _url;

        //Url string where we want to navigate 
        public string URL
        {
            get { return this._url; }
            set { this._url = value; }
        }
    }
    /// <summary>
    /// Viewmodel to display the list of PCM components to download and install.
    /// The PCM componets are displayed as multilevel tree.
    /// </summary>
    /// <seealso cref="DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.DataGridTreeViewModel" />
    public class DownloadAndInstallViewModel : DataGridTreeViewModel
    {
        /// <summary>
        /// Gets or sets the status of the multilevel tree.
        /// </summary>
        /// <value>Status of the multilevel tree.</value>
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }

        public string StatusToolTip
        {
            get { return _statusToolTip; }
            set
            {
                _statusToolTip = value;
                NotifyPropertyChanged("StatusToolTip");
            }
        }

        private string _status = "";

        private List<LinkItem> _links = new List<LinkItem>();

        public List<LinkItem> Links
        {
            get { return _links; }
            set
            {
                _links = value;
                NotifyPropertyChanged("Links");
            }
        }

        private string _size = "";
        private string _statusToolTip = "";

        public string Size
        {
            get { return _size; }
            // Only set by UpdateChecksAndSize so the text always matches the current selection.
            private set
            {
                _size = value;
                NotifyPropertyChanged("Size");
            }
        }


        /// <summary>
        /// Gets or sets the size of the current node in MB.(Only leaf nodes will have a valid value)
        /// </summary>
        /// <value>Size of the node in MB</value>
        public double SizeInMB
        {
            get { return _sizeInMB; }
            set
            {
                if (_sizeInMB != value)
                {
                    _sizeInMB = value;
                    NotifyPropertyChanged("SizeInMB");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether size of the node is ignored for update in parent's Size property.
        /// </summary>
        /// <value><c>false</c> if size of the node should be included in parent's Size property, otherwise <c>true</c>.</value>
        public bool IgnoreSizeForParent
        {
            get { return _ignoreSizeForParent; }
            set
            {
                // No size refresh happens here; the new value is used on the next check or size
                // change.
                _ignoreSizeForParent = value;
                NotifyPropertyChanged("IgnoreSizeForParent");
            }
        }

        private double _sizeInMB;

        private bool _ignoreSizeForParent;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadAndInstallViewModel"/> class.
        /// </summary>
        public DownloadAndInstallViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadAndInstallViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent node of the current view model node.</param>
        public DownloadAndInstallViewModel(DownloadAndInstallViewModel parent) : base(parent)
        {
        }
        /// <summary>
        /// The DownloadAndInstallViewModel (multi-level tree of components) must have UI update in response to IsChecked property change.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(propertyName);
            // Only check-state, size or child changes trigger the refresh of this node and its
            // ancestors, because only these affect the sizes they show.
            if (propertyName != "IsChecked" && propertyName != "Children" && propertyName != "SizeInMB")
            {
                return;
            }
            DownloadAndInstallViewModel parent = this;
            while (parent != null)
            {
                parent.UpdateChecksAndSize();
                // Stops at the first ancestor that is not a DownloadAndInstallViewModel.
                parent = parent.Parent as DownloadAndInstallViewModel;
            }
        }

        private void UpdateChecksAndSize()
        {
            // A leaf shows its own size whatever its check state.
            if (Children.Count == 0)
            {
                Size = ConvertSizeToString(SizeInMB);
            }
            else
            {

                // A parent shows the size of its selected subtree; a fully unchecked parent shows
                // nothing.
                if (IsChecked == null || IsChecked == true)
                {
                    Size = ConvertSizeToString(CalculateSizeInMB());
                }
                else
                {
                    Size = "";
                }
            }
        }

        internal string ConvertSizeToString(double size)
        {
            // Zero gives an empty text rather than "0.00 MB".
            if (size == 0)
            {
                return string.Empty;
            }

            // Values of 1024 MB and above are shown in GB, for example 1536 becomes "1.50 GB" and
            // 512.5 stays "512.50 MB".
            if (size < 1024)
            {
                return size.ToString("#,##0.00 MB");
            }

            return (size / 1024).ToString("#,##0.00 GB");
        }
        internal double CalculateSizeInMB()
        {
            // If ischecked is false then return the size as 0
            if (IsChecked == false)
            {
                return 0;
            }

            double resultedsize = 0;

            // Add the size of the current node (only if the current node doesn't comes under the purview of "IgnoreSizeForParent")
            resultedsize += (IgnoreSizeForParent || CheckBoxVisibility != System.Windows.Visibility.Visible) ? 0 : SizeInMB;
            // Iterate through all children and add their total size
            foreach (DownloadAndInstallViewModel child in Children)
            {
                resultedsize += child.CalculateSizeInMB();
            }

            return resultedsize;
        }

        /// <summary>
        /// Adds the list of HelpLink objects to Links collection.
        /// </summary>
        /// <param name="helpLinkList">HelpLink collection containing Title (Link in PCMUpdateManagerUI) and Url (Url in PCMUpdateManagerUI) </param>
        public void AddLinks(List<HelpLink> helpLinkList)
        {
            //Add HelpUrl contents from HelpLink to Url collection
            if (helpLinkList != null && helpLinkList.Count > 0)
            {
                // Link holds the shown title and Source the target URL; items missing either are
                // skipped, and repeated calls append without removing duplicates.
                foreach (HelpLink helpLink in helpLinkList)
                {
                    //Don't Add if url is blank
                    //Don't Add if title is blank
                    if (!string.IsNullOrEmpty(helpLink.Link) && !string.IsNullOrEmpty(helpLink.Source))
                        Links.Add(new LinkItem(helpLink.Link, helpLink.Source));
                }
            }
        }

    }
}
