/*
 * Shows each product version (PCM, SAB and other products) as a tree of IED series and variant
 * rows, each with a combo box listing the installed connectivity package versions plus a "none"
 * entry. Reinitialize stores the configuration, rebuilds the tree and reads 64-bit compatibility
 * and digital signing for each row from HKLM registry keys, falling back to the ConnPackManager
 * mapping list. Combo box changes are turned into registry subkey names and stored in
 * _cpManagerEdits, keyed by product then IED name. UpdateConnPackList passes those edits to
 * ConnPackManager.SetActiveConnPackList, while RestoreDefaultClick discards them by rebuilding the
 * tree from the stored configuration. Event handlers are attached after each rebuild and detached
 * before the next rebuild and on Dispose.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public partial class UCConnPackManagerMain : BaseUserControl, IDisposable
    {
        #region variables  

        /// <summary>
        /// Root rows of the tree, one per product version, with series and variant rows as
        /// children. The tree binds to ListOfIEDTypes because SetTreeViewColumnWidth makes this
        /// control its DataContext.
        /// </summary>
        private ObservableCollection<ManageConnPackViewModel> _listOfIedTypes;
        /// <summary>
        /// Configuration last passed to Reinitialize. LoadTreeView reads the PCM, SAB and other
        /// product lists from it, and RestoreDefaultClick rebuilds from it again.
        /// </summary>
        private PCMConnPackManagerConfiguration _connPackBuilderConfiguration;

        private const string MinSupportedPCMVersion = "1.2.1";
        private const string MaxSupportedPCMVersion = "2.1.5";
        private const string MinSupportedSABVersion = "1.0";
        private const string MaxSupportedSABVersion = "2.1";
        private const string MinSupportedProductVersion = "1.3.0.1";
        private const string MaxSupportedProductVersion = "1.3";
        /// <summary>
        /// Fractions of the available width given to the four tree columns; 0.3 + 0.2 + 0.3 + 0.2
        /// adds up to the whole width.
        /// </summary>
        private const double PCMTreeViewColWidth = 0.3;
        private const double IEDProductGrpTreeViewColWidth = 0.2;
        private const double IEDProductTreeViewColWidth = 0.3;
        private const double IEDVarientTreeViewColWidth = 0.2;

        /// <summary>
        /// Set only by the configuration constructor, so an instance built with the parameterless
        /// constructor leaves it null.
        /// </summary>
        private readonly string _cimToolAdditionalConnPackFolder;

        /// <summary>
        /// Two-level lookup from product type to displayed version to registry entry name. It is
        /// reloaded on every Reinitialize and read only by GetConnPackVersionInRegEntryFormat.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _connVersionToRegEntryMapping;

        /// <summary>
        /// Makes Dispose(bool) run its cleanup only once, however many times Dispose or the
        /// finalizer calls it.
        /// </summary>
        private bool _disposed;
        public ObservableCollection<ManageConnPackViewModel> ListOfIEDTypes
        {
            get { return _listOfIedTypes; } 
            set { _listOfIedTypes = value; }
        }

        /// <summary>
        /// Pending combo box edits. The outer key is the product version's registry name, the inner
        /// key is the IED series or variant name, and the value holds the old and new versions. A
        /// second change to the same pair overwrites the first, and LoadTreeView clears the whole
        /// map.
        /// </summary>
        private Dictionary<string, Dictionary<string, ConnectivityPackageDetails>> _cpManagerEdits = new Dictionary<string, Dictionary<string, ConnectivityPackageDetails>>();

        /// <summary>
        /// Becomes true with the first recorded edit and stays true until LoadTreeView clears the
        /// edits; UpdateConnPackList does not clear them.
        /// </summary>
        public bool IsCPManagerPageModified
        {
            get
            {
                return _cpManagerEdits.Count > 0;
            }
        }

        #endregion variables  

        #region Constructor

        /// <summary>
        /// Builds only the XAML parts: ListOfIEDTypes stays null and no configuration is loaded.
        /// The null checks in ResetPageData and ResetExpandState tolerate this state.
        /// </summary>
        public UCConnPackManagerMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The collection must exist before SetTreeViewColumnWidth binds the tree to this control
        /// and Reinitialize fills it. The restore button is bound to the inner control rather than
        /// to this class.
        /// </summary>
        public UCConnPackManagerMain(PCMConnPackManagerConfiguration connPackBuilderConfiguration, UpdateManager inputUpdateManager) : base(inputUpdateManager)
        {
            InitializeComponent();
            ListOfIEDTypes = new ObservableCollection<ManageConnPackViewModel>();
            // Folder under the machine-wide application data directory, joined with
            // Definitions.CimToolUpdateDirectory.
            this._cimToolAdditionalConnPackFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Definitions.CimToolUpdateDirectory);
            SetTreeViewColumnWidth();
            Reinitialize(connPackBuilderConfiguration);
            ucConnpackManager.btnRestore.DataContext = ucConnpackManager;
        }
        #endregion

        #region Destructor

        /// <summary>
        /// The finalizer passes false, so the tree view and the event subscriptions are not touched
        /// during finalization.
        /// </summary>
        ~UCConnPackManagerMain()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run through Dispose(true), so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region functions

        /// <summary>
        /// Reinitialize to load Update manager configuration
        /// </summary>
        /// <param name="connPackBuilderConfiguration"></param>
        public void Reinitialize(PCMConnPackManagerConfiguration connPackBuilderConfiguration)
        {
            _connPackBuilderConfiguration = connPackBuilderConfiguration;
            ListOfIEDTypes.Clear();
            // Refreshed before the tree is built, because LoadCompatibilityAndSigning reaches this
            // mapping through GetConnPackVersionInRegEntryFormat while rows are created.
            _connVersionToRegEntryMapping = Helper.Get650670RegEntryMappings();

            // The error log folder is switched only when the configured path is set and exists;
            // otherwise ErrorHandler keeps its current folder.
            if (UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation != null)
            {
                if (Directory.Exists(UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation))
                {
                    ErrorHandler.LogFolder = UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation;
                }
            }

            // Detaches the handlers of the old rows and of the tree before LoadTreeView attaches
            // new ones, so handlers do not pile up over repeated reinitializations.
            ResetPageData();
            LoadTreeView();

            // The apply and restore buttons stay disabled until the first combo box change sets
            // ButtonEnabled again.
            ButtonEnabled = false;
        }

        /// <summary>
        /// Standard dispose pattern. Only the disposing path detaches handlers, clears the rows and
        /// disposes the tree view; both paths mark the instance as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                ResetPageData();
                ucConnpackManager.TvUpdateManager.Dispose();
            }
            _disposed = true;
        }

        private void SetTreeViewColumnWidth()
        {
            // Width left after the vertical scrollbar and SCROLLBARBUFFERWIDTH are removed. For
            // example, with 980 left the four columns get 294, 196, 294 and 196.
            Double mainWindowWidth = UpdateMangerMainForm.MainContent.ActualWidth - (System.Windows.SystemParameters.VerticalScrollBarWidth + SCROLLBARBUFFERWIDTH);

            // Column 1 takes the variant fraction and column 3 the product group fraction; both
            // are 0.2, so those two columns come out the same width.
            ucConnpackManager.TvUpdateManager.Columns[0].Width = mainWindowWidth * PCMTreeViewColWidth;
            ucConnpackManager.TvUpdateManager.Columns[1].Width = mainWindowWidth * IEDVarientTreeViewColWidth;
            ucConnpackManager.TvUpdateManager.Columns[2].Width = mainWindowWidth * IEDProductTreeViewColWidth;
            ucConnpackManager.TvUpdateManager.Columns[3].Width = mainWindowWidth * IEDProductGrpTreeViewColWidth;

            // Lets the tree's bindings resolve ListOfIEDTypes on this control.
            ucConnpackManager.TvUpdateManager.DataContext = this;

        }

        /// <summary>
        /// Rebuilds every row from the stored configuration: PCM versions first, then SAB, then
        /// other products. Edits are dropped because they refer to the rows being replaced.
        /// Handlers are attached last, so the new rows and their children are included.
        /// </summary>
        private void LoadTreeView()
        {
            ListOfIEDTypes.Clear();

            // clear data on edit
            _cpManagerEdits.Clear();

            UpdatePCMVersionData();
            UpdateSABVersionData();
            UpdateOtherVersionData();

            SubscribeTvComboboxChange();
        }

        /// <summary>
        /// Method to uupdate data attached with PCM Versions 
        /// </summary>
        private void UpdatePCMVersionData()
        {
            // Skips PCM entries that lack PCMData or a Version. Each row's Tag keeps the
            // PCMVersion, so SaveConnPackDetails can later read its registry name. Child rows are
            // built with registry lookup turned on.
            if (_connPackBuilderConfiguration.PCMVersions != null)
            {
                foreach (PCMVersion pcmVersion in _connPackBuilderConfiguration.PCMVersions)
                {
                    if ((pcmVersion != null) && (pcmVersion.PCMData != null) && (pcmVersion.PCMData.Version != null))
                    {
                        ManageConnPackViewModel pcmVersionNode = new ManageConnPackViewModel();
                        pcmVersionNode.Text = string.Format(Dyn_UpdateManagerUI.LblPCMVersion, pcmVersion.PCMData.Version.ToString());
                        pcmVersionNode.Tag = pcmVersion;

                        ListOfIEDTypes.Add(pcmVersionNode);

                        //Add child IED Series names to this PCM version Node.
                        if (pcmVersion.IEDProduct != null)
                        {
                            foreach (var iedSeriesVersion in pcmVersion.IEDProduct)
                            {
                                PopulateRowWithManageConnPackViewModel(pcmVersionNode, iedSeriesVersion, true);
                            }

                            // Restores the expand state that CollapseExpand wrote back to the data
                            // object. This only happens when the version has an IEDProduct list.
                            pcmVersionNode.IsExpanded = pcmVersion.isExpanded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to uupdate data attached with SAB Versions 
        /// </summary>
        private void UpdateSABVersionData()
        {
            if (_connPackBuilderConfiguration.SABVersions != null)
            {
                foreach (var sabVersionReleased in _connPackBuilderConfiguration.SABVersions)
                {
                    if (sabVersionReleased != null)
                    {
                        ManageConnPackViewModel sabVersionNode = new ManageConnPackViewModel();
                        sabVersionNode.Text = string.Format(Dyn_UpdateManagerUI.LblSABVersionMgr, sabVersionReleased.SABData.Version.ToString());
                        // The Tag keeps the SABVersion; SaveConnPackDetails and
                        // SaveConnpackEditsToDataMemoryMembersIfModified check for this type to
                        // pick the SAB registry name.
                        sabVersionNode.Tag = sabVersionReleased;

                        ListOfIEDTypes.Add(sabVersionNode);

                        //Add child IED Series names to this SAB version Node.
                        if (sabVersionReleased.IEDProduct != null)
                        {
                            foreach (var iedSeriesVersion in sabVersionReleased.IEDProduct)
                            {
                                PopulateRowWithManageConnPackViewModel(sabVersionNode, iedSeriesVersion, true);
                            }

                            sabVersionNode.IsExpanded = sabVersionReleased.isExpanded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to uupdate data attached with other product Versions 
        /// </summary>
        private void UpdateOtherVersionData()
        {
            if (_connPackBuilderConfiguration.OtherSupportedProductVersions != null)
            {
                foreach (var otherSupportedVersion in _connPackBuilderConfiguration.OtherSupportedProductVersions)
                {
                    if (otherSupportedVersion != null)
                    {
                        ManageConnPackViewModel otherVersionNode = new ManageConnPackViewModel();
                        // The label combines the product's display name and its version through
                        // the LblOtherVersion format.
                        otherVersionNode.Text = string.Format(Dyn_UpdateManagerUI.LblOtherVersion, otherSupportedVersion.ProductData.DisplayName, otherSupportedVersion.ProductData.Version.ToString());
                        otherVersionNode.Tag = otherSupportedVersion;

                        ListOfIEDTypes.Add(otherVersionNode);

                        //Add child IED Series names to this Other version Node.
                        if (otherSupportedVersion.IEDProduct != null)
                        {
                            foreach (var iedSeriesVersion in otherSupportedVersion.IEDProduct)
                            {
                                // Passes false for registry lookup, so series rows under other
                                // products get no Compatibility or DigitalSigning values when the
                                // tree loads.
                                PopulateRowWithManageConnPackViewModel(otherVersionNode, iedSeriesVersion, false);
                            }

                            otherVersionNode.IsExpanded = otherSupportedVersion.isExpanded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one IED series row under a product row. A grouped series gets variant children and
        /// is added only if at least one variant has installed versions. An ungrouped series is
        /// added only when VersionInstalled has entries; its combo box is then filled, set to the
        /// active version and, when asked, given compatibility and signing details.
        /// </summary>
        private void PopulateRowWithManageConnPackViewModel(ManageConnPackViewModel parentNode, CompatibleIEDProductInstalled iedVersion, bool lookUpRegistryDetails)
        {
            if (iedVersion != null)
            {
                ManageConnPackViewModel iedSeriesVersionNode = new ManageConnPackViewModel();
                iedSeriesVersionNode.Text = iedVersion.IEDSeriesName;
                iedSeriesVersionNode.Tag = iedVersion;

                if (iedVersion.IsGrouped)
                {
                    PopulateTreeViewWhenSameIEDTypeFound(iedVersion, iedSeriesVersionNode, lookUpRegistryDetails);
                    // The series row was filled before being attached, so a group with no usable
                    // variants leaves no empty row in the tree.
                    if (iedSeriesVersionNode.Children.Count > 0)
                    {
                        parentNode.AddChild(iedSeriesVersionNode);
                        iedSeriesVersionNode.IsExpanded = iedVersion.isExpanded;
                    }
                }
                else
                {
                    if (Enumerable.Count<string>(iedVersion.VersionInstalled) > 0)
                    {
                        parentNode.AddChild(iedSeriesVersionNode);
                        PopulateActiveConnPacks(iedVersion, iedSeriesVersionNode);
                        UpdateSelectedConnpack(iedVersion.ActiveVersion, iedSeriesVersionNode);
                        if (lookUpRegistryDetails)
                        {
                            // Passes the active version as it is, whereas the variant path first
                            // converts it through GetRegistrySubKeyNameForVersion.
                            LoadCompatibilityAndSigning(iedVersion.IEDSeriesNameInRegistry, iedVersion.ActiveVersion, iedSeriesVersionNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one child row for each variant in the group that has installed versions. If a
        /// variant's name ends with Definitions.treeViewGroupingExtension, its label is built from
        /// the name without its last character. Each variant row's combo box lists its own
        /// installed versions and is preselected to its active version.
        /// </summary>
        private void PopulateTreeViewWhenSameIEDTypeFound(CompatibleIEDProductInstalled CompatibleIEDProductInstalled, ManageConnPackViewModel iedSeriesVersionNode, bool lookUpRegistryDetails)
        {
             ManageConnPackViewModel iedVariantNode;
            if (CompatibleIEDProductInstalled != null && CompatibleIEDProductInstalled.IEDProductGroup != null)
            {
                foreach (var iedVersion in CompatibleIEDProductInstalled.IEDProductGroup)
                {

                    if (iedVersion != null && Enumerable.Count<string>(iedVersion.VersionInstalled) > 0)
                    {
                        //Adding IED Varient name to UI
                        iedVariantNode = new ManageConnPackViewModel();
                        iedVariantNode.Tag = iedVersion;

                        if (!string.IsNullOrEmpty(iedVersion.IEDVarientName) && iedVersion.IEDVarientName.EndsWith(Definitions.treeViewGroupingExtension))
                        {
                            // Remove(Length - 1) drops only the final character; for an
                            // 8-character name it keeps the first 7.
                            iedVariantNode.Text = string.Format(Dyn_UpdateManagerUI.VariantTitle, iedVersion.IEDVarientName.Remove(iedVersion.IEDVarientName.Length - 1));
                        }
                        else
                        {
                            iedVariantNode.Text = iedVersion.IEDVarientName;
                        }

                        iedSeriesVersionNode.AddChild(iedVariantNode);

                        // An active version that is not installed is changed to LblNone on the
                        // data object itself. The combo box then selects the "none" entry, which
                        // PopulateActiveConnPacks always appends.
                        if (!iedVersion.VersionInstalled.Contains(iedVersion.ActiveVersion))
                        {
                            iedVersion.ActiveVersion = Dyn_UpdateManagerUI.LblNone;
                        }

                        PopulateActiveConnPacks(iedVersion, iedVariantNode);

                        UpdateSelectedConnpack(iedVersion.ActiveVersion, iedVariantNode);

                        if (lookUpRegistryDetails)
                        {
                            // The variant name serves as the registry key name. The active version
                            // is converted to a subkey name first so that the right key is opened.
                            string registryKeyForTVComboBox = GetRegistrySubKeyNameForVersion(iedVersion.IEDVarientName, iedVersion.ActiveVersion);
                            LoadCompatibilityAndSigning(iedVersion.IEDVarientName, registryKeyForTVComboBox, iedVariantNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to get the list of all the subkeys which is below the provided registry key.
        /// </summary>
        /// <param name="rootKey">Registry key</param>
        private Dictionary<string, string> GetSubKeys(RegistryKey rootKey)
        {
            // Maps each subkey's ComponentName value to the subkey's own name. When that value is
            // missing, the subkey name is used as the key. If two subkeys show the same value, the
            // first one found wins. For example, subkey "A1" whose ComponentName is "2.0" gives
            // the entry "2.0" → "A1".
            Dictionary<string, string> keys = new Dictionary<string, string>();

            if (rootKey.GetSubKeyNames() != null)
            {
                string[] registryKeyArray = rootKey.GetSubKeyNames();
                for (int k = 0; k < registryKeyArray.Length; k++)
                {
                    string registryKey = registryKeyArray[k];
                    // The second argument to GetValue is the default, so a subkey without a
                    // ComponentName value maps to its own name.
                    string displayValueInRegistry = rootKey.OpenSubKey(registryKey).GetValue(Definitions.ComponentName, registryKey).ToString();
                    if (!keys.ContainsKey(displayValueInRegistry))
                    {
                        keys.Add(displayValueInRegistry, registryKey);
                    }
                }
            }

            return keys;
        }

        /// <summary>
        /// Method to check if the sub folders are existed in the RegistryKey special names
        /// and if so, get subkey by selecting the sub folder
        /// </summary>
        /// <param name="selectedComboType">Selected combobox type: PCM/SAB</param>
        /// <param name="selectedIEDVersion">selected IED version</param>
        /// <param name="regKeySn">Selected key from the list- IEDSeriesNameInRegistry</param>
        /// <returns>Returns the Registry key</returns>
        private RegistryKey GetRegistryKeyWithCheckForSubFolders(string selectedComboType, string selectedIEDVersion, RegistryKey regKeySn)
        {
            // Opens the key for one version in two steps. First it opens the subkey named after
            // the version, translated through the mapping for the SAB and OtherVersion types. If
            // that fails, it searches the subkeys for one whose ComponentName equals the version.
            // It returns null when neither step finds a key.
            RegistryKey ret = null;

            // Only these two type names go through GetConnPackVersionInRegEntryFormat; every other
            // name is opened directly by version.
            if (selectedComboType.Equals(Dyn_UpdateManagerUI.SAB) || selectedComboType.Equals(Dyn_UpdateManagerUI.OtherVersion))
            {
                ret = regKeySn.OpenSubKey(GetConnPackVersionInRegEntryFormat(selectedComboType, selectedIEDVersion));
            }
            else
            {
                ret = regKeySn.OpenSubKey(selectedIEDVersion);
            }

            if (ret == null)
            {
                Dictionary<string, string> subKeys = GetSubKeys(regKeySn);
                if (subKeys.ContainsKey(selectedIEDVersion))
                {
                    ret = regKeySn.OpenSubKey(subKeys[selectedIEDVersion]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills the Compatibility and DigitalSigning columns of a row from the registry. A null or
        /// empty name, or a null row, leaves the row unchanged. LblNone blanks both columns. Every
        /// registry path is checked, so a key found under a later path overwrites results from an
        /// earlier one. When no key is found, the row keeps its previous values. Exceptions are
        /// logged at low severity.
        /// </summary>
        private void LoadCompatibilityAndSigning(string name, string version, ManageConnPackViewModel node)
        {
            try
            {
                if (string.IsNullOrEmpty(name) || node == null)
                    return;

                if (version == Dyn_UpdateManagerUI.LblNone)
                {
                    node.Compatibility = string.Empty;
                    node.DigitalSigning = string.Empty;
                    return;
                }

                //fetch details
                foreach (var regKey in Definitions.connPacksRegistryKeyPaths)
                {
                    // Opened read-only under HKEY_LOCAL_MACHINE; a path that does not exist on
                    // this machine is skipped.
                    RegistryKey connPackClasses = Registry.LocalMachine.OpenSubKey(regKey, false);
                    if (connPackClasses != null)
                    {
                        RegistryKey key = connPackClasses.OpenSubKey(name, false);

                        if (key != null)
                        {
                            RegistryKey connPackKey = GetRegistryKeyWithCheckForSubFolders(name, version, key);

                            if (connPackKey != null)
                            {
                                // A false result also covers the case where neither the registry
                                // nor the mapping list has any information, so the 32-bit label is
                                // shown then too.
                                node.Compatibility = IsConnpack64Bit(name, version, connPackKey) ? Dyn_UpdateManagerUI.SUPPORTS64BIT : Dyn_UpdateManagerUI.SUPPORTS32BIT;
                                node.DigitalSigning = IsConnpackDigitallySigned(name, version, connPackKey) ? Dyn_UpdateManagerUI.DigitallySigned : string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.LoadConnpackPackage, Dyn_UpdateManagerUI.CommonLogMessageStart + " Getting config definition items from registry.", ErrorSeverity.Low);
            }
        }

        /// <summary>
        /// Returns the registry entry name for a displayed version when the mapping has both the
        /// type and the version. Otherwise the version comes back unchanged. The loop finds the
        /// same value the indexer would return for that key.
        /// </summary>
        private string GetConnPackVersionInRegEntryFormat(string selectedComboType, string selectedIEDVersion)
        {
            string connPackRegEntryFormat = selectedIEDVersion;
            string dispVersion = string.Empty;

            if (_connVersionToRegEntryMapping.ContainsKey(selectedComboType))
            {
                if (_connVersionToRegEntryMapping[selectedComboType].ContainsKey(selectedIEDVersion))
                {
                    foreach (var pair in _connVersionToRegEntryMapping[selectedComboType])
                    {
                        if (pair.Key == selectedIEDVersion)
                        {
                            connPackRegEntryFormat = pair.Value.ToString();
                            break;
                        }
                    }
                }
            }
            return connPackRegEntryFormat;
        }


        /// <summary>
        /// A registry value, when present, takes priority and counts as true only if it matches
        /// CC_YesLabel, ignoring case. Without that value, the first mapping whose ConnpackName
        /// equals the type is used, and within it the first entry with the same version. If nothing
        /// matches, the result is false.
        /// </summary>
        private bool IsConnpack64Bit(string selectedComboType, string selectedIEDVersion, RegistryKey connPackKey)
        {
            bool _64BitFlag = false;

            if (connPackKey.GetValue(Definitions.Is64BitCompatibleValueName) != null)
            {
                // The default false passed to GetValue is never used here, because the value was
                // already checked to be non-null.
                _64BitFlag = connPackKey.GetValue(Definitions.Is64BitCompatibleValueName, false).ToString()
                    .Equals(Dyn_UpdateManagerUI.CC_YesLabel, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                if (UpdateMangerMainForm != null && UpdateMangerMainForm.ConnPackManager != null && UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping != null
                                && UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList != null)
                {
                    var connTypes = UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList
                    .Where(x => x.ConnpackName == selectedComboType);
                    if (Enumerable.Count<ConnpackIEDTypeMapping>(connTypes) > 0)
                    {
                        var connpackVersions = connTypes.ElementAt(0).ConnpackVersionAndIEDTypes
                            .Where(x => x.ConnPackVersion == selectedIEDVersion);
                        if (Enumerable.Count<ConnpackVersionAndIEDType>(connpackVersions) > 0)
                        {
                            _64BitFlag = connpackVersions.ElementAt(0).Is64BitCompatible;
                        }
                    }
                }
            }
            return _64BitFlag;
        }

        /// <summary>
        /// Same lookup as IsConnpack64Bit, but for the digital signature value: registry first,
        /// then the ConnPackManager mapping, and false when neither matches.
        /// </summary>
        private bool IsConnpackDigitallySigned(string selectedComboType, string selectedIEDVersion, RegistryKey connPackKey)
        {
            bool isDigitallySigned = false;

            if (connPackKey.GetValue(Definitions.IsDigitalSigned) != null)
            {
                isDigitallySigned = connPackKey.GetValue(Definitions.IsDigitalSigned, false).ToString()
                    .Equals(Dyn_UpdateManagerUI.CC_YesLabel, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                if (UpdateMangerMainForm != null && UpdateMangerMainForm.ConnPackManager != null && UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping != null
                                && UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList != null)
                {
                    var connTypes = UpdateMangerMainForm.ConnPackManager.ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList
                        .Where(x => x.ConnpackName == selectedComboType);
                    if (Enumerable.Count<ConnpackIEDTypeMapping>(connTypes) > 0)
                    {
                        var connpackVersions = connTypes.ElementAt(0).ConnpackVersionAndIEDTypes
                            .Where(x => x.ConnPackVersion == selectedIEDVersion);
                        if (Enumerable.Count<ConnpackVersionAndIEDType>(connpackVersions) > 0)
                        {
                            isDigitallySigned = connpackVersions.ElementAt(0).IsDigitallySigned;
                        }
                    }
                }
            }
            return isDigitallySigned;
        }

        /// <summary>
        /// Converts a displayed version into the registry subkey name. A different value is
        /// returned only when no subkey is named after the version and some subkey's ComponentName
        /// equals it. For example, with no subkey "3.0" but a subkey "X" whose ComponentName is
        /// "3.0", the result is "X". In every other case, including LblNone, SAB and OtherVersion
        /// names, and errors logged at high severity, the input comes back unchanged.
        /// </summary>
        private string GetRegistrySubKeyNameForVersion(string iedName, string ActiveVersion)
        {
            try
            {
                if (ActiveVersion == Dyn_UpdateManagerUI.LblNone)
                {
                    return ActiveVersion;
                }

                //fetch details
                foreach (var regKey in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey connPackClasses = Registry.LocalMachine.OpenSubKey(regKey, false);
                    if (connPackClasses != null)
                    {
                        RegistryKey key = connPackClasses.OpenSubKey(iedName, false);

                        if (key != null)
                        {
                            RegistryKey connPackKey = null;
                            if (iedName.Equals(Dyn_UpdateManagerUI.SAB) || iedName.Equals(Dyn_UpdateManagerUI.OtherVersion))
                            {
                                return ActiveVersion;
                            }
                            else
                            {
                                // When this subkey exists, the loop goes on to the next registry
                                // path and, if nothing maps, returns the version unchanged.
                                connPackKey = key.OpenSubKey(ActiveVersion);

                                if (connPackKey == null)
                                {
                                    Dictionary<string, string> subKeys = GetSubKeys(key);
                                    if (subKeys.ContainsKey(ActiveVersion))
                                    {
                                        return subKeys[ActiveVersion];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.ConnpackToSAB, Dyn_UpdateManagerUI.CommonLogMessageStart + " Getting Connpack version from registry.", ErrorSeverity.High);
                return ActiveVersion;
            }
            return ActiveVersion;
        }

        /// <summary>
        /// Method is to save the edits to data members
        /// </summary>
        /// <param name="productVersionName"></param>
        /// <param name="iedName"></param>
        /// <param name="versionChange"></param>
        private void SaveConnpackEditsToDataMemroyMembers(string productVersionName, string iedName, ConnectivityPackageDetails versionChange)
        {
            // Adds or replaces the edit, so only the latest selection for a product and IED pair
            // is kept.
            if (_cpManagerEdits.ContainsKey(productVersionName))
            {
                if (_cpManagerEdits[productVersionName].ContainsKey(iedName) == true)
                {
                    _cpManagerEdits[productVersionName][iedName] = versionChange;
                }
                else
                {
                    _cpManagerEdits[productVersionName].Add(iedName, versionChange);
                }
            }
            else
            {
                Dictionary<string, ConnectivityPackageDetails> activeAndAvailableVersions = new Dictionary<string, ConnectivityPackageDetails>();
                activeAndAvailableVersions.Add(iedName, versionChange);
                _cpManagerEdits.Add(productVersionName, activeAndAvailableVersions);
            }
        }

        /// <summary>
        /// Records an edit for a series row placed directly under a product row. The new value is
        /// the selection converted to a registry subkey name, and the old value is the series'
        /// ActiveVersion. The parent's Tag decides which product name is used. For PCM and SAB the
        /// row's compatibility and signing are also refreshed. If the parent has none of the three
        /// Tag types, nothing is recorded.
        /// </summary>
        private void SaveConnPackDetails(ManageConnPackViewModel node)
        {
            string PCMName = string.Empty, SABName = string.Empty, otherProductName = string.Empty;

            //Get the combobox selected connpack
            string selectedIEDVersion = node.SelectedConnpack;
            // The caller has already checked that Tag is CompatibleIEDProductInstalled, so this
            // cast gives a non-null value.
            CompatibleIEDProductInstalled compatibleIED = node.Tag as CompatibleIEDProductInstalled;
            selectedIEDVersion = GetRegistrySubKeyNameForVersion(compatibleIED.IEDSeriesNameInRegistry, selectedIEDVersion);

            PCMVersion pcmVersion = ((ManageConnPackViewModel)node.Parent).Tag as PCMVersion;
            SABVersion sabVersion = ((ManageConnPackViewModel)node.Parent).Tag as SABVersion;
            OtherProductVersion otherProductVersion = ((ManageConnPackViewModel)node.Parent).Tag as OtherProductVersion;

            if (pcmVersion != null)
            {
                PCMName = pcmVersion.PCMVersionNameInRegistry;
            }
            else if (sabVersion != null)
            {
                SABName = sabVersion.SABVersionNameInRegistry;
            }
            else if (otherProductVersion != null)
            {
                otherProductName = otherProductVersion.ProductVersionNameInRegistry;
            }

            var activeAndAvailableVersions = new ConnectivityPackageDetails();

            activeAndAvailableVersions.ConnectivityPackageChangedVersion = selectedIEDVersion;
            // ActiveVersion is not changed by a selection, so after several changes the old value
            // is still the version that was loaded.
            activeAndAvailableVersions.ConnectivityPackageOldVersion = compatibleIED.ActiveVersion;

            if (!string.IsNullOrEmpty(PCMName))
            {
                LoadCompatibilityAndSigning(compatibleIED.IEDSeriesNameInRegistry, selectedIEDVersion, node);
                SaveConnpackEditsToDataMemroyMembers(PCMName, compatibleIED.IEDSeriesNameInRegistry, activeAndAvailableVersions);
            }
            if (!string.IsNullOrEmpty(SABName))
            {
                LoadCompatibilityAndSigning(compatibleIED.IEDSeriesNameInRegistry, selectedIEDVersion, node);
                SaveConnpackEditsToDataMemroyMembers(SABName, compatibleIED.IEDSeriesNameInRegistry, activeAndAvailableVersions);
            }
            if (!string.IsNullOrEmpty(otherProductName))
            {
                SaveConnpackEditsToDataMemroyMembers(otherProductName, compatibleIED.IEDSeriesNameInRegistry, activeAndAvailableVersions);
            }
        }

        /// <summary>
        /// Walks up two levels, from the variant row to its series row and then to the product row.
        /// The series row must carry CompatibleIEDProductInstalled. It sets exactly one of the
        /// three product names and refreshes compatibility and signing for PCM and SAB only. If the
        /// chain does not match, all three names stay empty and the caller records nothing.
        /// </summary>
        private void SaveConnpackEditsToDataMemoryMembersIfModified(ManageConnPackViewModel node, string iedVariantName, string selectedVersion, ref string PCMName, ref string SABName, ref string otherProductName)
        {
            if (((ManageConnPackViewModel)node.Parent).Tag != null && ((ManageConnPackViewModel)node.Parent).Tag is CompatibleIEDProductInstalled)
            {
                var parent = (ManageConnPackViewModel)node.Parent;
                if (((ManageConnPackViewModel)parent.Parent).Tag != null)
                {
                    PCMVersion pcmVersion = ((ManageConnPackViewModel)parent.Parent).Tag as PCMVersion;
                    SABVersion sabVersion = ((ManageConnPackViewModel)parent.Parent).Tag as SABVersion;
                    OtherProductVersion otherProductVersion = ((ManageConnPackViewModel)parent.Parent).Tag as OtherProductVersion;

                    if (pcmVersion != null)
                    {
                        PCMName = pcmVersion.PCMVersionNameInRegistry;
                        LoadCompatibilityAndSigning(iedVariantName, selectedVersion, node);
                    }
                    else if (sabVersion != null)
                    {
                        SABName = sabVersion.SABVersionNameInRegistry;
                        LoadCompatibilityAndSigning(iedVariantName, selectedVersion, node);
                    }
                    else if (otherProductVersion != null)
                    {
                        otherProductName = otherProductVersion.ProductVersionNameInRegistry;
                    }
                }
            }
        }

        /// <summary>
        /// Variant-level version of SaveConnPackDetails. Edits are keyed by the variant name
        /// instead of the series name, and the old value is the variant's ActiveVersion, which
        /// loading may have set to LblNone.
        /// </summary>
        private void SaveActiveAndAvailableConnPackData(ManageConnPackViewModel node)
        {
            string selectedVersion = node.SelectedConnpack;
            IEDProductGroupInstalled iedProductGroup = node.Tag as IEDProductGroupInstalled;

            //Get the combobox selected connpack
            selectedVersion = GetRegistrySubKeyNameForVersion(iedProductGroup.IEDVarientName, selectedVersion);

            string PCMName = string.Empty;
            string SABName = string.Empty;
            string otherProductName = string.Empty;

            SaveConnpackEditsToDataMemoryMembersIfModified(node, iedProductGroup.IEDVarientName, selectedVersion, ref PCMName, ref SABName, ref otherProductName);

            var activeAndAvailableVersions = new ConnectivityPackageDetails();
            activeAndAvailableVersions.ConnectivityPackageChangedVersion = selectedVersion;
            activeAndAvailableVersions.ConnectivityPackageOldVersion = iedProductGroup.ActiveVersion;

            if (!string.IsNullOrEmpty(PCMName))
                SaveConnpackEditsToDataMemroyMembers(PCMName, iedProductGroup.IEDVarientName, activeAndAvailableVersions);
            if (!string.IsNullOrEmpty(SABName))
                SaveConnpackEditsToDataMemroyMembers(SABName, iedProductGroup.IEDVarientName, activeAndAvailableVersions);
            if (!string.IsNullOrEmpty(otherProductName))
                SaveConnpackEditsToDataMemroyMembers(otherProductName, iedProductGroup.IEDVarientName, activeAndAvailableVersions);
        }

        /// <summary>
        /// A null or empty active version selects LblNone, which is always in the row's combo box
        /// list, so the selection always has a matching item.
        /// </summary>
        private void UpdateSelectedConnpack(string activeVersion, ManageConnPackViewModel node)
        {
            if (!string.IsNullOrEmpty(activeVersion))
            {
                node.SelectedConnpack = activeVersion;
            }
            else
            {
                node.SelectedConnpack = Dyn_UpdateManagerUI.LblNone;
            }
        }

        /// <summary>
        /// Appends the installed versions in order and then LblNone; for example {"1.0","2.0"}
        /// becomes ["1.0","2.0",LblNone]. A null array gives just LblNone. The list is appended to
        /// rather than replaced, and errors are logged at low severity.
        /// </summary>
        private void PopulateActiveConnPacks(CompatibleIEDProductInstalled iedProductGroup, ManageConnPackViewModel node)
        {
            string[] versionInstalledArr;
            try
            {
                if (node.ActiveConnpacks == null)
                {
                    node.ActiveConnpacks = new ObservableCollection<string>();
                }

                if (iedProductGroup.VersionInstalled != null)
                {
                    versionInstalledArr = iedProductGroup.VersionInstalled;
                    for (int i = 0; i < versionInstalledArr.Length; i++)
                    {
                        string value = versionInstalledArr[i];
                        node.ActiveConnpacks.Add(value);
                    }

                    node.ActiveConnpacks.Add(Dyn_UpdateManagerUI.LblNone);
                }
                else
                {
                    node.ActiveConnpacks.Add(Dyn_UpdateManagerUI.LblNone);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.populateActiveConnPacks, Dyn_UpdateManagerUI.CommonLogMessageStart + " Populating PCMVersion installed for " + node.Text, ErrorSeverity.Low);
            }
        }

        /// <summary>
        /// Variant overload with the same output. It reads VersionInstalled without a null test, so
        /// a null array raises an exception that the catch block logs.
        /// </summary>
        private void PopulateActiveConnPacks(IEDProductGroupInstalled iedProductGroup, ManageConnPackViewModel node)
        {
            try
            {

                if (node.ActiveConnpacks == null)
                {
                    node.ActiveConnpacks = new ObservableCollection<string>();
                }

                string[] activeConnPacks = iedProductGroup.VersionInstalled;
                for (int i = 0; i < activeConnPacks.Length; i++)
                {
                    string value = activeConnPacks[i];
                    node.ActiveConnpacks.Add(value);
                }

                node.ActiveConnpacks.Add(Dyn_UpdateManagerUI.LblNone);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.populateActiveConnPacks, Dyn_UpdateManagerUI.CommonLogMessageStart + " Populating PCMVersion installed for " + node.Text, ErrorSeverity.Low);
            }
        }

        /// <summary>
        /// Writes a row's expand state back to its data object so that LoadTreeView can restore it.
        /// Only rows tagged PCMVersion or CompatibleIEDProductInstalled are saved this way.
        /// </summary>
        private void CollapseExpand(ManageConnPackViewModel node, bool isExpanded)
        {
            PCMVersion pcmVersion;
            CompatibleIEDProductInstalled iedVersion;

            pcmVersion = node.Tag as PCMVersion;
            if (pcmVersion != null)
            {
                pcmVersion.isExpanded = isExpanded;
            }
            else
            {
                iedVersion = node.Tag as CompatibleIEDProductInstalled;
                if (iedVersion != null)
                {
                    iedVersion.isExpanded = isExpanded;
                }
            }
        }

        /// <summary>
        /// Collapses every row in the tree, working down from each root row.
        /// </summary>
        public void ResetExpandState()
        {
            if (ListOfIEDTypes != null)
            {
                foreach (ManageConnPackViewModel node in ListOfIEDTypes)
                {
                    ResetExpandState(node);
                }
            }

        }

        private void ResetExpandState(ManageConnPackViewModel node)
        {
            if (node != null)
            {
                node.IsExpanded = false;
                foreach (ManageConnPackViewModel childNode in node.Children)
                {
                    ResetExpandState(childNode);
                }
            }
        }

        /// <summary>
        /// Destroys data.
        /// </summary>
        private void ResetPageData()
        {
            if (ucConnpackManager.TvUpdateManager != null)
                ucConnpackManager.TvUpdateManager.ComboboxSelectionChanged -= new EventHandler<RowInteractedEventArgs>(tvComboBox_UpdateChangeDataValue);

            // Handlers are detached from the whole tree before the roots are cleared; once the
            // roots are gone, their children could no longer be reached.
            if (ListOfIEDTypes != null)
            {
                foreach (ManageConnPackViewModel node in ListOfIEDTypes)
                {
                    UnsubscribeNodeDataChange(node);
                }
                ListOfIEDTypes.Clear();
            }
        }

        private void UnsubscribeNodeDataChange(ManageConnPackViewModel node)
        {
            if (node != null)
            {
                node.PropertyChanged -= DataNode_PropertyChanged;

                foreach (ManageConnPackViewModel childNode in node.Children)
                {
                    UnsubscribeNodeDataChange(childNode);
                }
            }
        }
        /// <summary>
        /// Called only by LoadTreeView, after all rows exist, so every new row and child row gets
        /// the PropertyChanged handler.
        /// </summary>
        private void SubscribeTvComboboxChange()
        {
            if (ucConnpackManager.TvUpdateManager != null)
                ucConnpackManager.TvUpdateManager.ComboboxSelectionChanged += new EventHandler<RowInteractedEventArgs>(tvComboBox_UpdateChangeDataValue);

            if (ListOfIEDTypes != null)
            {
                foreach (ManageConnPackViewModel node in ListOfIEDTypes)
                {
                    SubscribeDataNodeChange(node);
                }
            }
        }

        private void SubscribeDataNodeChange(ManageConnPackViewModel node)
        {
            if (node != null)
            {
                node.PropertyChanged += DataNode_PropertyChanged;

                foreach (ManageConnPackViewModel childNode in node.Children)
                {
                    SubscribeDataNodeChange(childNode);
                }
            }
        }

        /// <summary>
        /// Fires when any combobox selection is changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Data change event"</param>
        private void tvComboBox_UpdateChangeDataValue(object sender, RowInteractedEventArgs e)
        {
            // Dispatches on the row's Tag: a series row goes to SaveConnPackDetails and a variant
            // row goes to SaveActiveAndAvailableConnPackData. Product rows have neither type, so
            // nothing is recorded for them. The first change enables the buttons. Exceptions are
            // logged at low severity.
            ManageConnPackViewModel node = e.DataItem as ManageConnPackViewModel;
            try
            {
                if (node != null)
                {
                    if (!ButtonEnabled)
                        ButtonEnabled = true;

                    if (node.Tag is CompatibleIEDProductInstalled)
                        SaveConnPackDetails(node);
                    else if (node.Tag is IEDProductGroupInstalled)
                        SaveActiveAndAvailableConnPackData(node);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.tvComboBox_UpdateChangeDataValue, Dyn_UpdateManagerUI.CommonLogMessageStart + " Saving according to the changed combobox selection.", ErrorSeverity.Low);
            }
        }

        /// <summary>
        /// Sends every pending edit, with LblNone as the marker for "no package". It returns false
        /// and shows an error message if the call throws. The edits are kept afterwards.
        /// </summary>
        public bool UpdateConnPackList()
        {
            bool isSaved = true;
            try
            {
                if (_cpManagerEdits.Count > 0)
                {
                    UpdateMangerMainForm.ConnPackManager.SetActiveConnPackList(_cpManagerEdits, Dyn_UpdateManagerUI.LblNone);
                }
            }
            catch (Exception ex)
            {
                isSaved = false;
                MessageBox.Show(Dyn_UpdateManagerUI.ErrAppConnPackMgr, Dyn_UpdateManagerUI.CC_ErrorTitle);
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.AppConnpackPackageForIED, Dyn_UpdateManagerUI.CommonLogMessageStart + " Applying connpack package for all the nodes in the selected pcm version.", ErrorSeverity.Low);
            }
            return isSaved;
        }

        /// <summary>
        /// Reacts only to the IsExpanded property, copying the new state to the data object through
        /// CollapseExpand.
        /// </summary>
        private void DataNode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                ManageConnPackViewModel node = sender as ManageConnPackViewModel;

                if (e.PropertyName == Dyn_UpdateManagerUI.IsExpandedProperty)
                {
                    CollapseExpand(node, node.IsExpanded);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.XmlElementsPropagate, Dyn_UpdateManagerUI.CommonLogMessageStart + " Updating data value on changed attribute value.", ErrorSeverity.Low);
            }
        }
        /// <summary>
        /// Disables the buttons and rebuilds the tree only when edits exist. Selections never
        /// changed ActiveVersion on the data objects, so the rebuilt tree shows the versions that
        /// were loaded. If the rebuild fails, the buttons are enabled again and an error message is
        /// shown.
        /// </summary>
        private void RestoreDefaultClick(object sender, EventArgs e)
        {
            try
            {
                ButtonEnabled = false;
                if (_cpManagerEdits.Count > 0)
                {
                    ResetPageData();
                    LoadTreeView();
                }
            }
            catch (Exception ex)
            {
                ButtonEnabled = true;
                MessageBox.Show(Dyn_UpdateManagerUI.ErrResConnPackMgr, Dyn_UpdateManagerUI.CC_ErrorTitle);
                ErrorHandler.LogMessage(ex, Dyn_UpdateManagerUI.restoreConnPackConfiguration, Dyn_UpdateManagerUI.CommonLogMessageStart + " Restoring connpack manager configuration", ErrorSeverity.Low);
            }
        }

        #endregion
    }
}
