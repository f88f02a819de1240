/*
 * Keeps, per tool, the connectivity package version each tool uses: a ProductList held in memory
 * and stored in a file under the common application data folder, with versions taken from version
 * subkeys under the local machine registry roots in Definitions.connPacksRegistryKeyPaths. The
 * constructor loads the file, or builds a first list from installed tools and saves it when
 * loading yields null. SetLatestConnPacks loads the mapping configuration and a registry item
 * tree, filters each package's version keys, picks a version per package and saves the tool's
 * list. ActivateLatestConnPacks and SetConnectivityPackage edit the in-memory list and write it
 * back, and RefreshActivatedConnPacks reloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Every public method works on the single ProductList held in mProductList, and each save
    /// writes that object, or the same one obtained through GetActivatedConnPacks, to
    /// mProductListPath.
    /// </summary>
    public class ConfigurationManager
    {
        #region Local variables
        private const string NAMESCHEMASETLATESTCONNECTIVITYPACKAGES = "SetLatestConnectivityPackages";
        /// <summary>
        /// Loaded in the constructor and replaced by RefreshActivatedConnPacks; SetLatestConnPacks,
        /// ActivateLatestConnPacks and SetConnectivityPackage change it in place before saving.
        /// </summary>
        private ProductList mProductList;
        /// <summary>
        /// Fixed at construction to the common application data folder combined with
        /// Definitions.CONFIGFILENAME; every save and every reload uses this path.
        /// </summary>
        private string mProductListPath;
        private const string mProductVersion = "ProductVersion";
        private const string mObjectTypes = "ObjectTypes";
        /// <summary>
        /// Registry value name that GetRegKeyValues treats like DisplayName and from which
        /// GetIEC61850Versions takes the last word as a version.
        /// </summary>
        private const string ProductName = "ProductName";
        /// <summary>
        /// Created in the constructor; failures while saving, while reading the spared mapping
        /// file, in SetOtherParameters and in version lookups are logged through it rather than
        /// thrown.
        /// </summary>
        private ExceptionHandler.ExceptionHandler exceptionHandler;
        /// <summary>
        /// Stays null until ReadConfigurationData loads it; SetOtherParameters reads this field
        /// directly and does nothing while it is null, and SetSecurityLevel turns to it only when
        /// the registry gives no 64-bit flag.
        /// </summary>
        private ConnpackIEDTypeMappingConfiguration connpackVerIEDTypeMapping;

        /// <summary>
        /// Gets or sets the ConnpackVerIEDTypeMapping object to setting
        /// </summary>
        public ConnpackIEDTypeMappingConfiguration ConnpackVerIEDTypeMapping
        {
            get { return connpackVerIEDTypeMapping; }
            set { connpackVerIEDTypeMapping = value; }
        }
        private ResourceManager mResourceManager = new ResourceManager(ResourceKeyConstants.COMPONENT_NAME, System.Reflection.Assembly.GetExecutingAssembly());
        #endregion

        #region Constructor
        /// <summary>
        /// The handler must exist before the fallback below, because SaveData logs through it. The
        /// folder is created before the first Deserialize so that the SaveData call following a
        /// null result has a directory to write into.
        /// </summary>
        public ConfigurationManager()
        {
            mProductListPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Definitions.CONFIGFILENAME);
            exceptionHandler = new DRAVEVIO.PCM.UpdateManager.ExceptionHandler.ExceptionHandler();
            // The folder is only checked when the file is missing; an existing file implies its
            // folder exists.
            if (!File.Exists(mProductListPath))
            {
                string path = Path.GetDirectoryName(mProductListPath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            mProductList = ProductList.Deserialize(mProductListPath);
            // A null result is replaced by a list built from the registry and written straight
            // back, so the next construction finds a file; a non-null result is used as is,
            // without consulting the registry.
            if (mProductList == null)
            {
                mProductList = GetLatestConnectivityPackage();
                SaveData(mProductListPath, mProductList);
            }
        }
        #endregion

        #region SaveData

        /// <summary>
        /// Any serialization exception is logged at INFORMATION severity and swallowed, so callers
        /// cannot tell whether the file was written, and the in-memory list keeps its changes
        /// either way.
        /// </summary>
        private void SaveData(string configPath, ProductList productList)
        {
            try
            {
                ProductList.Serialize(configPath, productList);
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, ResourceKeyConstants.COMPONENT_NAME, ex.Message, ErrorSeverity.INFORMATION);
            }

        }
        #endregion Save Data

        #region ReadConfigurationData
        /// <summary>
        /// Loads the connpack-to-IED-type mapping at most once per instance, since a non-null
        /// ConnpackVerIEDTypeMapping skips everything. The spared location named in the per-user
        /// settings file is tried first, and the offline directory from Helper is the fallback.
        /// Each mapping file is read together with a CryptCatalogInfo built from the catalog file
        /// under the same root.
        /// </summary>
        private void ReadConfigurationData()
        {
            UpdateManagerSettingConfiguration updateManagerSettingConfig;
            string connpackVerIEDTypeMappingFilePath;
            if (ConnpackVerIEDTypeMapping == null)
            {
                UpdateManagerXMLSerializer updateManagerXMLSerializer = new UpdateManagerXMLSerializer();

                // Read from the per-user local application data folder, unlike the product list,
                // which lives in the common application data folder.
                string UpdateManagerConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Definitions.UPDATEMANAGERCONFIGFILENAME);
                if (File.Exists(UpdateManagerConfigFile))
                {
                    updateManagerSettingConfig = updateManagerXMLSerializer.DeserializeUpdateManagerSettingsConfig(UpdateManagerConfigFile);
                }
                else
                {
                    updateManagerSettingConfig = null;
                }
                bool isMappingLoaded = false;
                // The spared copy is only tried when the settings file deserialized to a non-null
                // object and the mapping file exists under the "SPARED" subfolder of
                // SparedFilesLocation; the same folder supplies the catalog path below.
                if (updateManagerSettingConfig != null && File.Exists(Path.Combine(updateManagerSettingConfig.SparedFilesLocation, "SPARED", Definitions.CONNPACK_IED_TYPE_MAPPING_FILE_PATH_RELATIVE)))
                {
                    try
                    {
                        connpackVerIEDTypeMappingFilePath = Path.Combine(updateManagerSettingConfig.SparedFilesLocation, "SPARED", Definitions.CONNPACK_IED_TYPE_MAPPING_FILE_PATH_RELATIVE);


                        ConnpackVerIEDTypeMapping = updateManagerXMLSerializer.DeserializeConnpackVerIEDTypeMappingConfig(connpackVerIEDTypeMappingFilePath, new CryptCatalogInfo(Path.Combine(updateManagerSettingConfig.SparedFilesLocation, "SPARED", Definitions.CATALOG_FILE_PATH_RELATIVE)));
                        isMappingLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged, leaves isMappingLoaded false and falls through
                        // to the offline copy instead of stopping.
                        exceptionHandler.LogMessage(ex, Definitions.CONNPACK_IED_TYPE_MAPPING_FILE_PATH_RELATIVE, ex.Message, ErrorSeverity.INFORMATION);
                    }
                }
                // Reached when the settings file is absent, the spared mapping file does not
                // exist, or loading it threw.
                if (!isMappingLoaded)
                {
                    string lmcAppDataPath = Helper.GetOfflineDirectoryPath();
                    connpackVerIEDTypeMappingFilePath = Path.Combine(lmcAppDataPath, Definitions.CONNPACK_IED_TYPE_MAPPING_FILE_PATH_RELATIVE);
                    // This load has no try block, so an exception here leaves the property null
                    // and propagates; in SetLatestConnPacks it lands in that method's catch and
                    // ends the whole run.
                    ConnpackVerIEDTypeMapping = updateManagerXMLSerializer.DeserializeConnpackVerIEDTypeMappingConfig(connpackVerIEDTypeMappingFilePath, new CryptCatalogInfo(Path.Combine(lmcAppDataPath, Definitions.CATALOG_FILE_PATH_RELATIVE)));
                }
            }
        }
        #endregion
        #region GetInstalledToolNames

        /// <summary>
        /// Gets the name of the Installed tool
        /// </summary>
        /// <returns>tool names</returns>
        public Dictionary<string, string> GetInstalledToolNames()
        {
            // Keys are subkey paths relative to Definitions.toolsRegistryKeyPath, and values are
            // "DisplayName ToolID" when both values exist, otherwise the key path itself. For
            // example, a subkey "ToolA" with Installed "1", DisplayName "Editor" and ToolID "7"
            // yields "ToolA" mapped to "Editor 7". A tools key that does not exist, or has no
            // subkeys, gives an empty dictionary.
            List<string> lstFolderName = null;
            Dictionary<string, string> toolNamesAndDisplayName = new Dictionary<string, string>();
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Definitions.toolsRegistryKeyPath))
            {
                if (regKey != null)
                {
                    if (regKey.SubKeyCount > 0)
                    {
                        lstFolderName = regKey.GetSubKeyNames().ToList();
                        if (lstFolderName.Contains(Definitions.webConfigurationToolReg))
                        {
                            // Children of the web configuration tool key are appended as
                            // "parent\child" paths so the loop below opens them as nested keys;
                            // the parent key itself stays in the list and is checked like any
                            // other tool.
                            string[] webToolNames = regKey.OpenSubKey(Definitions.webConfigurationToolReg).GetSubKeyNames();
                            foreach (string subKey in webToolNames)
                            {
                                lstFolderName.Add(Definitions.webConfigurationToolReg + @"\" + subKey);
                            }
                        }

                        // The nested paths appended above are enumerated too, because the list is
                        // extended before this loop starts.
                        for (int i = 0; i < lstFolderName.Count; i++)
                        {
                            using (RegistryKey tempRegKey = regKey.OpenSubKey(lstFolderName[i]))
                            {
                                string[] keyValueNames = tempRegKey.GetValueNames();
                                if (keyValueNames != null && keyValueNames.Length > 0)
                                {
                                    if (keyValueNames.Contains("Installed"))
                                    {
                                        // The value is compared as text, so a numeric 1 and the
                                        // string "1" both count as installed; a tool without an
                                        // Installed value is skipped.
                                        if (tempRegKey.GetValue("Installed").ToString().Equals("1", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            if (keyValueNames.Contains("DisplayName") && keyValueNames.Contains("ToolID"))
                                            {
                                                toolNamesAndDisplayName.Add(lstFolderName[i], tempRegKey.GetValue("DisplayName").ToString() + " " + tempRegKey.GetValue("ToolID").ToString());
                                            }
                                            else
                                            {
                                                toolNamesAndDisplayName.Add(lstFolderName[i], lstFolderName[i]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return toolNamesAndDisplayName;
        }
        #endregion

        #region GetRegistryData

        /// <summary>
        /// Builds the item tree for connectivity packages from each registry root in turn: package
        /// keys, their version subkeys, and optionally configuration entities under a toBeActivated
        /// or alreadyActivated subkey. A package found under more than one root is merged into the
        /// item already in the list through ModifyConfigurationItemHierarchy. Every opened key is
        /// disposed in a finally block.
        /// </summary>
        private List<ConfigurationItem> GetRegistryData(IRegistryManager registryManager)
        {
            List<ConfigurationItem> lstConfigItem = new List<ConfigurationItem>();
            foreach (string keyPath in Definitions.connPacksRegistryKeyPaths)
            {
                // Opened read-only; a null root, or one without subkeys, is skipped but still
                // reaches the finally block below.
                IRegKey rootRegKey = registryManager.OpenLocalMachineKey(keyPath, false);
                try
                {
                    if (rootRegKey != null && rootRegKey.SubKeyCount > 0)
                    {
                        string[] rootSubKeyArray = rootRegKey.GetSubKeyNames();

                        for (int rootIndex = 0; rootIndex < rootSubKeyArray.Length; rootIndex++)
                        {
                            int invisibleItemCount = 0;
                            // The Definitions.details subkey is skipped and never becomes an item.
                            if (rootSubKeyArray[rootIndex].Equals(Definitions.details))
                            {
                                continue;
                            }
                            IRegKey categoryRegKey = rootRegKey.OpenSubKey(rootSubKeyArray[rootIndex], false);
                            try
                            {
                                string[] categorySubKeyArray = categoryRegKey.GetSubKeyNames();
                                // Collects one item per visible version when the package has more
                                // than one; its name, display name and version are overwritten by
                                // each processed version, so they end up holding the last version
                                // in subkey order.
                                ConfigurationItem categoryItem = new ConfigurationItem();
                                categoryItem.Type = UpdateItemType.CATEGORY;
                                // Example: four version subkeys with one flagged invisible give 4
                                // - 1 = 3 visible versions, so the package is grouped under
                                // categoryItem; two subkeys with one invisible give 1, and the
                                // single-version path below is taken.
                                invisibleItemCount = GetInvisibleItemCount(categoryRegKey);
                                for (int productIndex = 0; productIndex < categorySubKeyArray.Length; productIndex++)
                                {
                                    ConfigurationItem detailedItem = null;
                                    ConfigurationItem rootItem = null;
                                    ConfigurationItem configItem = null;
                                    IRegKey productRegKey = categoryRegKey.OpenSubKey(categorySubKeyArray[productIndex], false);
                                    try
                                    {
                                        productRegKey.GetValueNames();
                                        // A null result means the version key is flagged
                                        // invisible; it is skipped entirely, in line with the
                                        // count from GetInvisibleItemCount.
                                        configItem = GetRegKeyValues(productRegKey);
                                        if (configItem == null)
                                        {
                                            continue;
                                        }
                                        if (productRegKey.SubKeyCount > 0)
                                        {
                                            //This flag will decide whether the info we require for this folder will be under details or will be in this folder itself
                                            if (productRegKey.OpenSubKey(Definitions.toBeActivated, false) != null ||
                                                productRegKey.OpenSubKey(Definitions.alreadyActivated, false) != null)
                                            {
                                                // The detailed item mirrors the version with the
                                                // same name and display name and collects its
                                                // configuration entities as children; when both
                                                // subkeys exist, toBeActivated is the one read.
                                                detailedItem = new ConfigurationItem();
                                                detailedItem.Name = rootSubKeyArray[rootIndex];
                                                detailedItem.Type = UpdateItemType.CATEGORY;
                                                // new Version parses the subkey name; a name such as
                                                // "latest" throws, and nothing in this method
                                                // catches it, so the whole GetRegistryData call
                                                // fails.
                                                detailedItem.Version = new Version(categorySubKeyArray[productIndex]);
                                                detailedItem.DisplayName = configItem.DisplayName;

                                                IRegKey detailsRegKey = productRegKey.OpenSubKey(Definitions.toBeActivated, false);
                                                if (detailsRegKey == null)
                                                {
                                                    detailsRegKey = productRegKey.OpenSubKey(Definitions.alreadyActivated, false);
                                                }
                                                try
                                                {
                                                    string[] detailsSubKeyArray = detailsRegKey.GetSubKeyNames();
                                                    for (int detailIndex = 0; detailIndex < detailsSubKeyArray.Length; detailIndex++)
                                                    {
                                                        string detailsSubKey = detailsSubKeyArray[detailIndex];

                                                        IRegKey configurationRegKey = detailsRegKey.OpenSubKey(detailsSubKey, false);
                                                        try
                                                        {
                                                            // A configuration key with subkeys contributes each
                                                            // subkey as an entity; a key without subkeys is
                                                            // itself the entity.
                                                            if (configurationRegKey.SubKeyCount > 0)
                                                            {

                                                                string[] configurationSubKeyArray = configurationRegKey.GetSubKeyNames();
                                                                for (int configurationIndex = 0; configurationIndex < configurationSubKeyArray.Length; configurationIndex++)
                                                                {
                                                                    string configurationSubKey = configurationSubKeyArray[configurationIndex];
                                                                    IRegKey entityConfigurationRegKey = configurationRegKey.OpenSubKey(configurationSubKey, false);
                                                                    try
                                                                    {
                                                                        ConfigurationItem entityConfig = GetRegKeyValues(entityConfigurationRegKey);
                                                                        entityConfig.Type = UpdateItemType.CONFIGURATION_ENTITY;
                                                                        detailedItem.ChildItems.Add(entityConfig);
                                                                    }
                                                                    finally
                                                                    {
                                                                        entityConfigurationRegKey?.Dispose();
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ConfigurationItem entityConfig = GetRegKeyValues(configurationRegKey);
                                                                entityConfig.Type = UpdateItemType.CONFIGURATION_ENTITY;
                                                                detailedItem.ChildItems.Add(entityConfig);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            configurationRegKey?.Dispose();
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    detailsRegKey?.Dispose();
                                                }
                                            }
                                        }
                                        // The version always comes from the version key's name,
                                        // overriding any ProductVersion value read by
                                        // GetRegKeyValues, and the item is named after the package
                                        // key rather than its display name.
                                        configItem.Version = new Version(categorySubKeyArray[productIndex]);
                                        configItem.Type = UpdateItemType.CONFIGURATION;
                                        configItem.Name = rootSubKeyArray[rootIndex];

                                        categoryItem.DisplayName = configItem.DisplayName;
                                        categoryItem.Name = configItem.Name;
                                        categoryItem.Version = new Version(categorySubKeyArray[productIndex]);

                                        // The detailed item is used only when it gathered
                                        // entities; the configuration item is inserted at index 0
                                        // so it comes before them.
                                        if (detailedItem != null && detailedItem.ChildItems.Count > 0)
                                        {
                                            detailedItem.ChildItems.Insert(0, configItem);
                                            rootItem = detailedItem;
                                        }
                                        else
                                        {
                                            rootItem = configItem;
                                        }

                                        // The visible version count decides between grouping under
                                        // the category, which is added after the loop, and adding
                                        // this version item directly.
                                        if ((categorySubKeyArray.Length - invisibleItemCount) > 1)
                                        {
                                            //Multiple versions- categorise
                                            categoryItem.ChildItems.Add(rootItem);
                                        }
                                        else
                                        {
                                            //only one version
                                            ConfigurationItem finalizedItemWithMultipleHierarchy = lstConfigItem.FirstOrDefault(item => item.Name == rootItem.Name);
                                            // A same-named item already in the list came from an
                                            // earlier registry root; it is reshaped into a
                                            // category, this version is appended, and its display
                                            // name and version take this version's values.
                                            if (finalizedItemWithMultipleHierarchy != null)
                                            {
                                                ModifyConfigurationItemHierarchy(finalizedItemWithMultipleHierarchy);
                                                finalizedItemWithMultipleHierarchy.ChildItems.Add(rootItem);
                                                finalizedItemWithMultipleHierarchy.DisplayName = rootItem.DisplayName;
                                                finalizedItemWithMultipleHierarchy.Version = rootItem.Version;
                                            }
                                            else
                                            {
                                                lstConfigItem.Add(rootItem);
                                            }

                                        }
                                    }
                                    finally
                                    {
                                        productRegKey?.Dispose();
                                    }
                                }
                                // The same visible-count test as inside the loop, so a grouped
                                // category is added only once, after all of its versions are
                                // collected.
                                if (categorySubKeyArray.Length - invisibleItemCount > 1)
                                {
                                    ConfigurationItem finalizedItemWithCategoryHierarchy = lstConfigItem.FirstOrDefault(item => item.Name == categoryItem.Name);
                                    if (finalizedItemWithCategoryHierarchy != null)
                                    {
                                        ModifyConfigurationItemHierarchy(finalizedItemWithCategoryHierarchy);
                                        // Each appended child overwrites the display name and
                                        // version, leaving those of the last child.
                                        foreach (var childItem in categoryItem.ChildItems)
                                        {
                                            finalizedItemWithCategoryHierarchy.ChildItems.Add(childItem);
                                            finalizedItemWithCategoryHierarchy.DisplayName = childItem.DisplayName;
                                            finalizedItemWithCategoryHierarchy.Version = childItem.Version;
                                        }
                                    }
                                    else
                                    {
                                        lstConfigItem.Add(categoryItem);
                                    }

                                }
                            }
                            finally
                            {
                                categoryRegKey?.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    rootRegKey?.Dispose();
                }
            }
            return lstConfigItem;
        }
        #endregion

        #region GetRegKeyValues

        /// <summary>
        /// Maps known registry value names onto a new item and ignores all others. DisplayName and
        /// ProductName both fill DisplayName, and Description and Status both fill Status, so the
        /// later name in enumeration order wins. A null key or one with no values gives an empty
        /// item, not null; null is returned only for an invisible key, even after other values were
        /// read. ProductVersion goes through new Version and BuildNumber through Convert.ToInt32,
        /// so malformed values throw to the caller.
        /// </summary>
        private ConfigurationItem GetRegKeyValues(IRegKey currentRegKey)
        {
            ConfigurationItem item = new ConfigurationItem();
            if (currentRegKey != null && currentRegKey.ValueCount > 0)
            {
                string[] regKeyValueNames = currentRegKey.GetValueNames();
                foreach (string value in regKeyValueNames)
                {
                    if (value != null)
                    {
                        if (value == "DisplayName" || value == ProductName)
                        {
                            item.DisplayName = currentRegKey.GetValue(value).ToString();
                        }
                        else if (value == Definitions.ProductVersion)
                        {
                            item.Version = new Version(currentRegKey.GetValue(Definitions.ProductVersion).ToString());
                        }
                        else if (value == Definitions.Description || value == Definitions.Status)
                        {
                            item.Status = currentRegKey.GetValue(value).ToString();
                        }
                        else if (value == Definitions.BuildNumber)
                        {
                            item.BuildNumber = Convert.ToInt32(currentRegKey.GetValue(Definitions.BuildNumber));
                        }
                        else if (value == Definitions.IsInvisible)
                        {
                            if (currentRegKey.GetValue(Definitions.IsInvisible).ToString().Equals(Definitions.isInvisibleValue))
                            {
                                return null;
                            }
                        }
                    }
                }

            }
            return item;
        }
        #endregion

        #region GetInvisibleItemCount

        /// <summary>
        /// Counts direct subkeys whose IsInvisible value equals Definitions.isInvisibleValue; a
        /// null key gives 0, and each opened subkey is disposed in the finally block.
        /// </summary>
        public int GetInvisibleItemCount(IRegKey productKey)
        {
            string[] subKeyArray;
            int invisibleItemCount = 0;
            if (productKey != null)
            {
                subKeyArray = productKey.GetSubKeyNames();
                for (int counter = 0; counter < subKeyArray.Length; counter++)
                {
                    string subKeyName = subKeyArray[counter];
                    IRegKey subKeyRegistryKey = productKey.OpenSubKey(subKeyName, false);
                    try
                    {
                        if (subKeyRegistryKey != null && subKeyRegistryKey.GetValueNames().Contains(Definitions.IsInvisible))
                        {
                            if (subKeyRegistryKey.GetValue(Definitions.IsInvisible).ToString().Equals(Definitions.isInvisibleValue))
                            {
                                invisibleItemCount++;
                            }
                        }
                    }
                    finally
                    {
                        subKeyRegistryKey?.Dispose();
                    }
                }
            }
            return invisibleItemCount;
        }
        #endregion

        #region GetActivatedConnPacks

        /// <summary>
        ///  This function retrieves all activatedconnpacks from the global productlist in memory  
        ///  whenever Product List object is created.
        /// Product List file is read only at the time of initialisation/reinitialisation
        /// ReInitialization happen after the getlatestconnpacks'setting'
        /// </summary>
        /// <returns>List of ProductList object</returns>
        public ProductList GetActivatedConnPacks()
        {
            // Returns the field itself; SetLatestConnPacks and ActivateLatestConnPacks edit the
            // list obtained here and then save it.
            return mProductList;
        }
        #endregion

        #region RefreshActivatedConnPacks

        /// <summary>
        /// Reloads from the file without the constructor's registry fallback and without saving, so
        /// the field takes whatever Deserialize returns.
        /// </summary>
        public void RefreshActivatedConnPacks()
        {
            mProductList = ProductList.Deserialize(mProductListPath);
        }

        #endregion Refresh ActivatedConnPacks

        #region GetLatestConnectivityPackage

        /// <summary>
        /// Builds the first product list: one ConnPackList per installed tool whose activated value
        /// equals Definitions.setLatestConnectivityPackagesValue, where an absent value reads as
        /// "0", and whose auto-activation value also equals it, where an absent value counts as a
        /// match.
        /// </summary>
        private ProductList GetLatestConnectivityPackage()
        {
            ProductList productList = new ProductList();
            foreach (string toolName in GetInstalledToolNames().Keys.ToList())
            {
                RegistryKey toolRegKey = Registry.LocalMachine.OpenSubKey(Path.Combine(Definitions.toolsRegistryKeyPath, toolName));
                // GetInstalledToolNames has already kept only tools with Installed set to "1", so
                // just the activation values are tested here.
                if (toolRegKey.GetValue(Definitions.activatedValueName, "0").ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase))
                {
                    if (toolRegKey.GetValue(Definitions.autoActivationValueName, Definitions.setLatestConnectivityPackagesValue).ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase))
                    {
                        productList.Add(GetConnPackList(toolName));
                    }
                }
            }
            return productList;
        }

        /// <summary>
        /// Returns, for any tool name, the highest version of each package found under the registry
        /// roots; toolName only names the list. A later root overwrites the version of a package
        /// already added from an earlier root.
        /// </summary>
        private ConnPackList GetConnPackList(string toolName)
        {
            RegistryKey connpackParentKey = null;
            string[] subKeyArray = null; string[] versionKeyNames = null;
            Version currentVersion = null; RegistryKey connpackCurrentKey = null;

            ConnPackList connPacksList = new ConnPackList(toolName);
            foreach (string connPackPath in Definitions.connPacksRegistryKeyPaths)
            {
                connpackParentKey = Registry.LocalMachine.OpenSubKey(connPackPath);
                if (connpackParentKey != null)
                {
                    subKeyArray = connpackParentKey.GetSubKeyNames();
                    foreach (string subKey in subKeyArray)
                    {
                        //ConnpackDependencies regkey will not contain version folders- need to skip it
                        if (subKey.Equals("ConnpackDependencies"))
                        {
                            continue;
                        }

                        RegistryKey subKeyRegKey = connpackParentKey.OpenSubKey(subKey);
                        versionKeyNames = subKeyRegKey.GetSubKeyNames();
                        currentVersion = null;

                        if (versionKeyNames.Length != 0)
                        {
                            // Keeps the largest parsed version: for "1.2", "1.10" and "1.9",
                            // Version compares component by component, so 1.10 beats 1.9. A name
                            // that does not parse throws out of this method.
                            foreach (string versionKeyName in versionKeyNames)
                            {
                                Version keyVersion = new Version(versionKeyName);
                                if (currentVersion != null && keyVersion <= currentVersion)
                                {
                                    continue;
                                }
                                currentVersion = keyVersion;
                            }

                            connpackCurrentKey = subKeyRegKey.OpenSubKey(currentVersion.ToString());
                            // A package whose highest version has an Is64BitComp value equal to
                            // Definitions.zeroValue after lower-casing is left out; a version
                            // already added from an earlier root stays.
                            if (connpackCurrentKey.GetValueNames().Contains("Is64BitComp"))
                            {
                                if (connpackCurrentKey.GetValue("Is64BitComp").ToString().ToLower(CultureInfo.InvariantCulture).Equals(Definitions.zeroValue))
                                {
                                    continue;
                                }
                            }

                            // Matched by name, so a package present under several roots keeps one
                            // entry holding the last root's version.
                            if (connPacksList.GetItemByName(subKey) != null)
                            {
                                connPacksList.GetItemByName(subKey).Version = currentVersion.ToString();
                            }
                            else
                            {
                                ConnPack connPack = new ConnPack(subKey, currentVersion.ToString());
                                connPacksList.Add(connPack);
                            }
                        }
                    }
                }

            }

            return connPacksList;
        }

        /// <summary>
        /// Merges a caller's package versions into the stored list for connPackList.ProductName,
        /// creating the tool entry and package entries as needed. Every package whose version
        /// string differs from the stored one is marked ForceOlderVersion and takes the new
        /// version; packages absent from the argument are untouched. The file is written only when
        /// some version changed, so a newly created but unchanged entry exists only in memory.
        /// </summary>
        public void SetConnectivityPackage(ConnPackList connPackList)
        {
            bool IsSave = false;
            ConnPackList storedConnPackList = mProductList.GetItemByName(connPackList.ProductName);
            if (storedConnPackList == null)
            {
                storedConnPackList = new ConnPackList(connPackList.ProductName);
                mProductList.Add(storedConnPackList);
            }
            foreach (ConnPack connPack in connPackList.ConnPacks)
            {
                // storedConnPackList exists for this product at this point.
                ConnPack storedProductListItem = storedConnPackList.GetItemByName(connPack.Name);
                if (storedProductListItem == null)
                {
                    // A new entry starts with an empty version, so any non-empty incoming version
                    // counts as a change, while an incoming empty version does not.
                    storedProductListItem = new ConnPack(connPack.Name, String.Empty);
                    storedConnPackList.Add(storedProductListItem);
                }

                //if not same then save
                if (storedProductListItem.Version != connPack.Version)
                {
                    // SetLatestConnPacks keeps a forced version while it remains in the filtered
                    // version list, and replaces it with the highest version, clearing the flag,
                    // once it is gone.
                    storedProductListItem.ForceOlderVersion = true;
                    storedProductListItem.Version = connPack.Version;
                    IsSave = true;
                }
            }

            if (IsSave)
            {
                SaveData(mProductListPath, mProductList);
            }
        }
        #endregion

        #region SetLatestConnectivityPackages

        /// <summary>
        /// Rebuilds one tool's package list from the registry. Version lists, the mapping
        /// configuration and the registry item tree are loaded before the tool name is checked, and
        /// every exception, including the argument exceptions thrown here, ends in the catch below,
        /// which reports it instead of rethrowing. A tool whose activated value does not match
        /// loses its stored entry, and one with auto-activation switched off keeps its entry
        /// unchanged.
        /// </summary>
        public void SetLatestConnPacks(string toolName)
        {
            ProductList productList = GetActivatedConnPacks();
            Dictionary<string, Dictionary<string, string>> iecVersionList = null;
            Dictionary<string, Dictionary<string, string>> archVersionList = null;
            List<ConfigurationItem> ConfigurationItemList = null;
            RegistryKey installedToolRegKey;
            bool isHardActivationOverride = false;
            try
            {
                // Each maps a version key name under IEC_LIBRARY or ARCH to a one-entry dictionary
                // of library version to web tool version; SetOtherParameters uses them to fill
                // ObjectTypes.
                iecVersionList = GetIEC61850Versions(Definitions.IEC_LIBRARY);
                archVersionList = GetIEC61850Versions(Definitions.ARCH);
                // Must run before the per-package loop so SetSecurityLevel and SetOtherParameters
                // can consult ConnpackVerIEDTypeMapping.
                ReadConfigurationData();
                ConfigurationItemList = GetRegistryData(RegistryManager.RegistryManagerInstance);

                if (string.IsNullOrEmpty(toolName))
                {
                    throw new ArgumentNullException(Resources.mInvalidToolName);
                }
                installedToolRegKey = Registry.LocalMachine.OpenSubKey(Path.Combine(Definitions.toolsRegistryKeyPath, toolName));
                if (installedToolRegKey == null)
                {
                    throw new ArgumentException(toolName, Resources.mInvalidToolName);
                }
                // An absent activated value is read as Definitions.nullValue; any non-matching
                // value removes the stored entry, and the file is saved only when an entry
                // existed.
                if (!installedToolRegKey.GetValue(Definitions.activatedValueName, Definitions.nullValue).ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase))
                {
                    if (productList.GetItemByName(toolName) != null)
                    {
                        productList.Remove(toolName);
                        SaveData(mProductListPath, productList);
                    }
                    return;
                }
                // An absent auto-activation value defaults to the matching value, so only an
                // explicit other value stops the rebuild.
                if (installedToolRegKey.GetValue(Definitions.autoActivationValueName, Definitions.setLatestConnectivityPackagesValue).ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase) == false)
                {
                    return;
                }
                // The stored list is used only to reuse existing ConnPack objects, carrying over
                // their version and ForceOlderVersion flag.
                ConnPackList existingConnPackList = productList.GetItemByName(toolName);
                if (existingConnPackList == null)
                {
                    existingConnPackList = new ConnPackList(toolName);
                }
                ConnPackList finalizedConnPackList = new ConnPackList(toolName);
                // When the override value upper-cases to Definitions.yesValue, the 64-bit filter
                // below is skipped.
                if (installedToolRegKey.GetValue(Definitions.toolHardActivationOverride, Definitions.nullValue).ToString().ToUpper(CultureInfo.InvariantCulture).Equals(Definitions.yesValue))
                {
                    isHardActivationOverride = true;
                }

                // Each top-level registry item yields one ConnPack in the new list; stored
                // packages with no registry item are dropped when the tool's entry is replaced
                // below.
                foreach (ConfigurationItem cpContents in ConfigurationItemList)
                {
                    ConnPack connPack = existingConnPackList.GetItemByName(cpContents.Name);
                    if (connPack == null)
                    {
                        connPack = new ConnPack(cpContents.Name, null);
                    }

                    List<string> versionKeyNames = new List<string>();
                    foreach (string connPackPath in Definitions.connPacksRegistryKeyPaths)
                    {
                        // Each root that has this package contributes its version subkey names;
                        // roots without it are skipped for this package.
                        RegistryKey connPackParentKey = Registry.LocalMachine.OpenSubKey(Path.Combine(connPackPath, cpContents.Name));
                        if (connPackParentKey != null)
                        {
                            versionKeyNames.AddRange(connPackParentKey.GetSubKeyNames());

                            // Iterates over a copy because matching entries are removed from
                            // versionKeyNames inside the loop. The list accumulates across registry
                            // roots, so names from an earlier root are checked again against this
                            // root's key.
                            foreach (string keyValue in new List<string>(versionKeyNames))
                            {
                                //It is also possible that non-IEC-61850 connpack will follow this Version number naming convention
                                //Therefore to be specific we will filter the IEC61850 connpacks via the existence of the
                                //"ConnPackString" value
                                RegistryKey currentVersionKey = connPackParentKey.OpenSubKey(keyValue);
                                if (currentVersionKey != null)
                                {
                                    // A name that cannot be opened under this root, such as one
                                    // gathered from an earlier root, is not removed by this test.
                                    if (currentVersionKey.GetValue(Definitions.connPackTypeValue) == null)
                                    {
                                        versionKeyNames.Remove(keyValue);
                                    }
                                }

                                // Helper.CheckForOldVersions is true for a version the tool can use.
                                // A version that maps to an older version is removed if the check
                                // fails for the mapped value, and the direct check below is then
                                // skipped for it.
                                Dictionary<string, string> cpMappingsOnOlderVersions = Helper.GetConnpackMappings(cpContents.Name);
                                if (cpMappingsOnOlderVersions.ContainsKey(keyValue))
                                {
                                    if (!Helper.CheckForOldVersions(toolName, cpContents.Name, cpMappingsOnOlderVersions[keyValue]))
                                    {
                                        if (versionKeyNames.Contains(keyValue))
                                        {
                                            versionKeyNames.Remove(keyValue);
                                            continue;
                                        }
                                    }
                                }

                                // This runs even when the mapped version passed, so a mapped
                                // version is kept only if both checks succeed.
                                if (!Helper.CheckForOldVersions(toolName, cpContents.Name, keyValue))
                                {
                                    if (versionKeyNames.Contains(keyValue))
                                    {
                                        versionKeyNames.Remove(keyValue);
                                    }
                                }
                            }
                            // Without the override, versions whose Is64BitComp value upper-cases
                            // to Definitions.yesValue are removed. Only this root's key is opened,
                            // so names gathered from an earlier root that are absent here give a
                            // null key and stay in the list.
                            if (isHardActivationOverride == false)
                            {
                                List<string> arrayList = new List<string>(versionKeyNames);
                                foreach (string keyValue in arrayList)
                                {
                                    RegistryKey keyValueRegKey = connPackParentKey.OpenSubKey(keyValue, false);
                                    if (keyValueRegKey != null)
                                    {
                                        if (keyValueRegKey.GetValue(Definitions.Is64BitComp, Definitions.nullValue).ToString().ToUpper(CultureInfo.InvariantCulture).Equals(Definitions.yesValue))
                                        {
                                            versionKeyNames.Remove(keyValue);
                                        }
                                    }
                                }
                            }
                            // VersionComparer orders the names so that the selection below can
                            // take the last entry as the highest.
                            versionKeyNames.Sort(new VersionComparer());

                            // With no usable version left after this root the package version
                            // becomes empty, even if an earlier root had set one.
                            if (versionKeyNames.Count == 0)
                            {
                                connPack.Version = string.Empty;
                            }
                            else
                            {
                                // A new package with a null version, or an unforced one with an
                                // empty version, takes the highest version. A forced empty
                                // version, or a stored version no longer in the list, also takes
                                // the highest and clears the flag. Otherwise the stored version
                                // stays: with list ["1.0", "2.0", "3.0"], stored "2.0" is kept
                                // whether forced or not, while stored "2.5" moves to "3.0".
                                if (connPack.Version == null || connPack.ForceOlderVersion == false && connPack.Version.Equals(string.Empty))
                                {
                                    connPack.Version = versionKeyNames[versionKeyNames.Count - 1];
                                }
                                else if (connPack.Version == null || connPack.ForceOlderVersion && connPack.Version.Equals(string.Empty) || versionKeyNames.Contains(connPack.Version) == false)
                                {
                                    connPack.Version = versionKeyNames[versionKeyNames.Count - 1];
                                    connPack.ForceOlderVersion = false;
                                }
                            }

                            // The 64-bit flag is read from the chosen version key under the
                            // current root, so with several roots each one in turn may overwrite
                            // Is64BitCompatible.
                            RegistryKey activeVersionKey = connPackParentKey.OpenSubKey(connPack.Version, false);
                            SetSecurityLevel(connPack, new RegKey(activeVersionKey));
                        }
                    }

                    // Called once per package after all roots, so ObjectTypes reflects the final
                    // version.
                    SetOtherParameters(iecVersionList, archVersionList, connPack);
                    finalizedConnPackList.Add(connPack);
                }

                // Removing and re-adding replaces the whole entry, so nothing from the old list
                // survives except the reused ConnPack objects.
                productList.Remove(toolName);
                productList.Add(finalizedConnPackList);
                SaveData(mProductListPath, productList);
            }
            catch (Exception ex)
            {
                // Errors are both shown and logged with the same resource message; reused ConnPack
                // objects may already hold partial changes in memory, but the file is not written
                // on this path.
                exceptionHandler.ShowMessage(Dyn_PCMUpdateManagerBL.mErrorSettingLatestConnPacks, ErrorSeverity.INFORMATION);
                exceptionHandler.NewMessage(ex, ResourceKeyConstants.COMPONENT_NAME, Dyn_PCMUpdateManagerBL.mErrorSettingLatestConnPacks, ErrorSeverity.INFORMATION, false, true);
            }

        }

        /// <summary>
        /// Sets Is64BitCompatible. A non-empty Is64BitComp registry value decides on its own, "1"
        /// meaning true and anything else false, and the mapping is not consulted. Otherwise the
        /// first mapping entry for the package name, and within it the first entry for the
        /// package's version, supply the flag; with no match the flag keeps its previous value.
        /// </summary>
        private void SetSecurityLevel(ConnPack connPack, IRegKey RegVersionKey)
        {

            if (connPack == null || RegVersionKey == null)
                return;

            // *********************************************************************
            // Versions stored within Registry is read first.
            // Afterwards the ConnPackVersionMapping mapping is read to guarantee
            // updated versions are right away considered.
            // *********************************************************************

            object is64BitValue = RegVersionKey.GetValue("Is64BitComp");
            // An absent value becomes a null string, so both an absent and an empty value fall
            // through to the mapping lookup.
            string is64BitOption = is64BitValue == null ? null : is64BitValue.ToString();

            if (!string.IsNullOrEmpty(is64BitOption))
            {
                connPack.Is64BitCompatible = is64BitOption.Equals("1", StringComparison.OrdinalIgnoreCase);
                return;
            }

            if (ConnpackVerIEDTypeMapping != null && ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList != null)
            {
                IEnumerable<ConnpackIEDTypeMapping> connpackIEDTypeMappingList = ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList.Where(e => e.ConnpackName == connPack.Name);
                if (connpackIEDTypeMappingList.Any())
                {
                    IEnumerable<ConnpackVersionAndIEDType> connpackVersionAndIEDType = connpackIEDTypeMappingList.ElementAt(0).ConnpackVersionAndIEDTypes.Where(e => e.ConnPackVersion == connPack.Version);
                    if (connpackVersionAndIEDType.Any())
                    {
                        connPack.Is64BitCompatible = connpackVersionAndIEDType.ElementAt(0).Is64BitCompatible;
                    }
                }

            }
        }

        #endregion SetLatestConnectivityPackages

        #region ActivateLatestConnPacks

        /// <summary>
        /// Moves each requested package of a tool to its highest usable version and saves. The tool
        /// and activation checks mirror SetLatestConnPacks, but here an unknown tool key throws to
        /// the caller. cpListStatus must already hold lists under Definitions.DPLOYED and
        /// Definitions.NOTDEPLOYED, because names are only added to them. The file is written
        /// whenever the loop is reached, even if no version changed.
        /// </summary>
        public void ActivateLatestConnPacks(string toolName, IList<string> cpListToBeActivated, Dictionary<string, List<string>> cpListStatus)
        {

            ProductList productList = GetActivatedConnPacks();

            RegistryKey installedToolRegKey = Registry.LocalMachine.OpenSubKey(Path.Combine(Definitions.toolsRegistryKeyPath, toolName));
            if (installedToolRegKey == null)
            {
                throw new ArgumentException(toolName, Resources.mInvalidToolName);
            }

            if (!installedToolRegKey.GetValue(Definitions.activatedValueName, Definitions.nullValue).ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase))
            {
                if (productList.GetItemByName(toolName) != null)
                {
                    productList.Remove(toolName);
                    SaveData(mProductListPath, productList);
                }
                return;
            }

            if (!installedToolRegKey.GetValue(Definitions.autoActivationValueName, Definitions.setLatestConnectivityPackagesValue).ToString().Equals(Definitions.setLatestConnectivityPackagesValue, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            ConnPackList configuredConnPackList = productList.GetItemByName(toolName);
            // A tool without a stored list, or with null ConnPacks, returns without saving or
            // touching cpListStatus.
            if (configuredConnPackList == null || configuredConnPackList.ConnPacks == null)
            {
                return;
            }
            
            foreach (string cpName in cpListToBeActivated)
            {
                try
                {
                    // Matching ignores case and any "(external)" text: "Relay(External)" and
                    // "relay" both reduce to "relay". Lower-casing uses the current culture.
                    ConnPack connPack = configuredConnPackList.ConnPacks.FirstOrDefault(e => e.Name.ToLower().Replace("(external)", "") == cpName.ToLower().Replace("(external)", ""));
                    if (connPack == null)
                    {
                        cpListStatus[Definitions.NOTDEPLOYED].Add(cpName);
                        continue;
                    }
                    else
                    {
                        // A found name counts as deployed before its versions are checked, even
                        // when no usable version exists and its version stays unchanged.
                        cpListStatus[Definitions.DPLOYED].Add(cpName);
                    }


                    // Unlike SetLatestConnPacks, the highest usable version is taken regardless of
                    // the stored or forced version, and no 64-bit filter applies.
                    List<string> usableVersions = GetUsableConnpackVersions(toolName, connPack.Name);
                    if (usableVersions.Count != 0)
                    {
                        // The last entry after the version sort becomes the active version, and
                        // clearing ForceOlderVersion lets later automatic runs replace it.
                        connPack.Version = usableVersions[usableVersions.Count - 1];
                        connPack.ForceOlderVersion = false;
                        // Every root is tried for the chosen version's key, and each call may
                        // overwrite Is64BitCompatible.
                        foreach (string connPackPath in Definitions.connPacksRegistryKeyPaths)
                        {
                            RegistryKey currentVersionKey = Registry.LocalMachine.OpenSubKey(Path.Combine(connPackPath, connPack.Name, connPack.Version));
                            SetSecurityLevel(connPack, new RegKey(currentVersionKey));
                        }
                    }
                }
                catch
                {
                    // Any failure for one name records it as not deployed and moves on to the next
                    // name.
                    cpListStatus[Definitions.NOTDEPLOYED].Add(cpName);
                }
            }

            SaveData(mProductListPath, productList);
        }

        /// <summary>
        /// Applies the same filters as SetLatestConnPacks except the 64-bit one: a version key must
        /// carry the connPackTypeValue value and pass Helper.CheckForOldVersions both for its
        /// mapped version, if any, and for itself. Names gather across roots, so a name from an
        /// earlier root is checked again under later ones. On an exception the error is logged and
        /// the names gathered so far are returned, possibly unsorted.
        /// </summary>
        private List<string> GetUsableConnpackVersions(string toolName, string packageName)
        {
            List<string> versionKeyNames = new List<string>();
            try
            {
                foreach (string connPackPath in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey connPackParentKey = Registry.LocalMachine.OpenSubKey(Path.Combine(connPackPath, packageName));
                    if (connPackParentKey != null)
                    {
                        versionKeyNames.AddRange(connPackParentKey.GetSubKeyNames());

                        foreach (string keyValue in new List<string>(versionKeyNames))
                        {
                            RegistryKey currentVersionKey = connPackParentKey.OpenSubKey(keyValue);
                            if (currentVersionKey != null)
                            {
                                //It is also possible that non-IEC-61850 connpack will follow this Version number naming convention
                                //Therefore to be specific we will filter the IEC61850 connpacks via the existence of the
                                //"ConnPackString" value
                                if (currentVersionKey.GetValue(Definitions.connPackTypeValue) == null)
                                {
                                    versionKeyNames.Remove(keyValue);
                                }
                            }

                            Dictionary<string, string> cpMappingsOnOlderVersions = Helper.GetConnpackMappings(packageName);
                            if (cpMappingsOnOlderVersions.ContainsKey(keyValue))
                            {
                                if (!Helper.CheckForOldVersions(toolName, packageName, cpMappingsOnOlderVersions[keyValue]))
                                {
                                    if (versionKeyNames.Contains(keyValue))
                                    {
                                        versionKeyNames.Remove(keyValue);
                                        continue;
                                    }
                                }
                            }

                            if (!Helper.CheckForOldVersions(toolName, packageName, keyValue))
                            {
                                if (versionKeyNames.Contains(keyValue))
                                {
                                    versionKeyNames.Remove(keyValue);
                                }
                            }
                        }
                    }
                }
                // After sorting with VersionComparer the last entry is the highest version.
                versionKeyNames.Sort(new VersionComparer());
            }
            catch (Exception ex)
            {
                exceptionHandler.NewMessage(ex, Definitions.UpdateManagerName, Dyn_PCMUpdateManagerBL.mErrorSettingLatestConnPacks, ErrorSeverity.INFORMATION, false, true);
            }
            return versionKeyNames;
        }

        #endregion ActivateLatestConnPacks

        /// <summary>
        /// Sets connPack.ObjectTypes only when the mapping is loaded and has an entry for the
        /// package name, using the first such entry. The type list of the first mapping version
        /// found among the library versions for the package's version wins; otherwise the first
        /// value of that dictionary, a web tool version string, is used. Packages other than
        /// IEC_LIBRARY and ARCH get an empty dictionary and so an empty ObjectTypes. Exceptions are
        /// logged.
        /// </summary>
        private void SetOtherParameters(Dictionary<string, Dictionary<string, string>> iecVersionList, Dictionary<string, Dictionary<string, string>> archVersionList, ConnPack connPack)
        {
            if (connpackVerIEDTypeMapping != null)
            {
                try
                {
                    IEnumerable<ConnpackVersionAndIEDType[]> connpackVersionsList = connpackVerIEDTypeMapping.ConnpackIEDTypeMappingList.Where(e => e.ConnpackName == connPack.Name).Select(a => a.ConnpackVersionAndIEDTypes);
                    if (connpackVersionsList.Count() > 0)
                    {
                        // Reset so that the empty-string check below tells whether a mapping
                        // version matched.
                        connPack.ObjectTypes = string.Empty;

                        Dictionary<string, string> iecConnpacks = GetMappedIecArchVersionsForArch(iecVersionList, archVersionList, connPack);
                        ConnpackVersionAndIEDType[] connpackIEDTypeMapping = connpackVersionsList.ElementAt(0);
                        for (int i = 0; i < connpackIEDTypeMapping.Length; i++)
                        {
                            ConnpackVersionAndIEDType connpackIEDType = connpackIEDTypeMapping[i];
                            string connpackIEDTypeConnpackVersion = connpackIEDType.ConnPackVersion;
                            // Example: ARCH version "10.2" mapped to {"7.1": "3.0"}; a mapping
                            // entry with ConnPackVersion "7.1" supplies its SupportedIEDTypesList,
                            // and without one ObjectTypes becomes "3.0".
                            if (iecConnpacks.ContainsKey(connpackIEDTypeConnpackVersion))
                            {
                                connPack.ObjectTypes = connpackIEDType.SupportedIEDTypesList;
                                break;
                            }
                        }

                        // The fallback also applies when the matched entry's type list is itself
                        // an empty string.
                        if (connPack.ObjectTypes == string.Empty && iecConnpacks.Count > 0)
                        {
                            connPack.ObjectTypes = iecConnpacks.Values.ElementAt(0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptionHandler.LogMessage(ex, Definitions.UpdateManagerName, ResourceKeyConstants.COMPONENT_NAME, ErrorSeverity.INFORMATION);
                }
            }
        }

        /// <summary>
        /// Chooses the version dictionary by package name and looks up the package's current
        /// version; any other package name, or a version not listed, yields a new empty dictionary.
        /// For the two named packages a null version makes ContainsKey throw, which
        /// SetOtherParameters catches.
        /// </summary>
        private Dictionary<string, string> GetMappedIecArchVersionsForArch(Dictionary<string, Dictionary<string, string>> iecVersionList, Dictionary<string, Dictionary<string, string>> archVersionList, ConnPack connPack)
        {
            Dictionary<string, string> iecConnpacks = new Dictionary<string, string>();
            if (connPack.Name == Definitions.IEC_LIBRARY)
            {
                if (iecVersionList.ContainsKey(connPack.Version))
                {
                    iecConnpacks = iecVersionList[connPack.Version];
                }

            }
            if (connPack.Name == Definitions.ARCH)
            {
                if (archVersionList.ContainsKey(connPack.Version))
                {
                    iecConnpacks = archVersionList[connPack.Version];
                }
            }
            return iecConnpacks;
        }

        /// <summary>
        /// For each registry root, reads the version subkeys under the given package key and maps
        /// each name to a one-entry dictionary of library version to web tool version, empty when
        /// WebToolVersion is absent. ConnPackString gives the library version when present;
        /// otherwise the last whitespace-separated word of ProductName is used. The first root to
        /// list a subkey name wins. A Definitions.None entry is added last; any exception is
        /// swallowed and the entries gathered so far are returned.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetIEC61850Versions(string regKeyPath)
        {
            Dictionary<string, string> versionInfo;
            Dictionary<string, Dictionary<string, string>> versionList = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                foreach (string connPackPath in Definitions.connPacksRegistryKeyPaths)
                {
                    using (RegistryKey iecConnpackKey = Registry.LocalMachine.OpenSubKey(connPackPath + Definitions.backSlash + regKeyPath))
                    {
                        if (iecConnpackKey != null)
                        {
                            string[] subkeyarray = iecConnpackKey.GetSubKeyNames();
                            if (subkeyarray != null)
                            {
                                foreach (string subkey in subkeyarray)
                                {
                                    using (RegistryKey archVersionRegKey = iecConnpackKey.OpenSubKey(subkey))
                                    {
                                        if (archVersionRegKey != null)
                                        {
                                            var iecVersion = archVersionRegKey.GetValue(Definitions.ConnPackString);
                                            var webToolVersionValue = archVersionRegKey.GetValue(Definitions.WebToolVersion);
                                            if (iecVersion != null)
                                            {
                                                // Subkey names already taken from an earlier root
                                                // are skipped in both branches, keeping the first
                                                // root's data.
                                                if (versionList.ContainsKey(subkey))
                                                {
                                                    continue;
                                                }
                                                versionInfo = !(webToolVersionValue == null) ? new Dictionary<string, string>() { { iecVersion.ToString(), webToolVersionValue.ToString() } } : new Dictionary<string, string> { { iecVersion.ToString(), string.Empty } };
                                                versionList.Add(subkey, versionInfo);
                                                continue;
                                            }

                                            var productNameValue = archVersionRegKey.GetValue(ProductName);
                                            if (productNameValue != null)
                                            {
                                                // Split() with no arguments splits on whitespace, so
                                                // "Suite Runtime 5.1" gives "5.1"; a trailing space
                                                // gives an empty last word and the subkey is
                                                // skipped.
                                                string productNameVersion = productNameValue.ToString().Split().Last();
                                                if (!string.IsNullOrEmpty(productNameVersion) && !versionList.ContainsKey(subkey))
                                                {
                                                    string webToolVersion = webToolVersionValue != null ? webToolVersionValue.ToString() : string.Empty;
                                                    versionInfo = new Dictionary<string, string>();
                                                    versionInfo.Add(productNameVersion, webToolVersion);
                                                    versionList.Add(subkey, versionInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // If a registry subkey has the same name as Definitions.None, this Add throws, and
                // the catch returns the list without this extra entry.
                versionInfo = new Dictionary<string, string>();
                versionInfo.Add(Definitions.None, string.Empty);
                versionList.Add(Definitions.None, versionInfo);

            }
            catch
            {
            }
            return versionList;
        }
        private bool CheckVersionFallsUnderRange(string version, string currentVersion)
        {
            string[] versionArray = version.Split(Convert.ToChar("-"));
            if (versionArray.Length == 1)
            {
                return (new Version(currentVersion) == new Version(version));
            }

            else if (versionArray.Length == 2)
            {
                if (versionArray[1].Equals(string.Empty))
                {
                    return (new Version(currentVersion) >= new Version(versionArray[0]));
                }

            }
            if (versionArray.Length == 2)
            {
                if ((new Version(currentVersion) >= new Version(versionArray[0])) && (new Version(currentVersion) <= new Version(versionArray[1])))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// This function Modifies the configuration item hierarchy
        /// Existing UI can support only two levels
        /// E.g. if ARCH has three versions then the GUI should look like this
        /// +- ARCH
        ///      +- Arch 10.0.10182; 10.0.10333; 10.2.18182
        ///       
        /// This submenu next level will have the three versions 
        /// 
        /// Now the problem is if there is only one version of ARCH
        /// ARCH 9.0.0
        ///     10.2.12152
        ///     
        /// So there are only two levels, this function will modify the configuration item such that
        /// if there is a one root node then the immediate child item will get copied to its parent and its child items 
        /// will become the child of its parent's child items.
        /// </summary>
        /// <param name="existingConfigurationItem"></param>
        public void ModifyConfigurationItemHierarchy(ConfigurationItem existingConfigurationItem)
        {

            // Handles three cases. An item without children becomes a category holding a copy of
            // itself, so the caller can append further versions beside it. An item with a
            // configuration entity child is given a single child, a copy of itself that gathers
            // copies of its children, and becomes a category. Any other item, already a category
            // of versions, is left unchanged so the caller just appends.
            if (existingConfigurationItem.ChildItems.Count == 0)
            {

                ConfigurationItem CloneExistingConfigurationItem = existingConfigurationItem.CreateConfigurationItemCopy();
                // The copy keeps the original status, while the parent category's status is
                // cleared.
                existingConfigurationItem.Type = UpdateItemType.CATEGORY;
                existingConfigurationItem.Status = null;
                existingConfigurationItem.ChildItems.Add(CloneExistingConfigurationItem);
            }
            else if (existingConfigurationItem.ChildItems.Any(e => e.Type == UpdateItemType.CONFIGURATION_ENTITY))
            {
                ConfigurationItem CloneExistingConfigurationItem = existingConfigurationItem.CreateConfigurationItemCopy();
                foreach (ConfigurationItem childItem in existingConfigurationItem.ChildItems.OfType<ConfigurationItem>())
                {
                    // The copy becomes a category with no status only when a CONFIGURATION child
                    // exists; with entity children alone it keeps its own type.
                    if (childItem.Type == UpdateItemType.CONFIGURATION)
                    {
                        CloneExistingConfigurationItem.ChildItems.Add(childItem.CreateConfigurationItemCopy());
                        CloneExistingConfigurationItem.Status = null;
                        CloneExistingConfigurationItem.Type = UpdateItemType.CATEGORY;
                    }
                    if (childItem.Type == UpdateItemType.CONFIGURATION_ENTITY)
                    {
                        CloneExistingConfigurationItem.ChildItems.Add(childItem.CreateConfigurationItemCopy());
                    }

                }

                // The original's children are cleared only after they were copied into the clone,
                // so the copies survive and the original ends up holding just the clone.
                existingConfigurationItem.ChildItems.Clear();

                existingConfigurationItem.ChildItems.Add(CloneExistingConfigurationItem);
                existingConfigurationItem.Type = UpdateItemType.CATEGORY;

            }
        }
    }
}
