/*
 * Reads installed tools and connectivity packages from the local-machine registry, merges them
 * with the active-package list file, and writes the user's edited package choices back to that
 * file. ReadCurrentInstallation loads the file, scans three tool sources, and collects package
 * names under each root in Definitions.connPacksRegistryKeyPaths. It buckets those names into
 * configured or suffix-based groups and has the Fill methods build per-tool installed and active
 * versions into connPackManagerConfiguration. SetActiveConnPackList reads that configuration
 * through IsForceOlderVersionApplicable, so the read must come first, and it uses
 * ConnpackVerIEDTypeMapping, which should be set beforehand. Chosen display versions are
 * translated to registry key names through regEntryMappings before saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using Microsoft.Win32;
using System.Configuration;
using System.Security.AccessControl;
using System.Security;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// This class contains methods for updating the Connectivity Package Manager list with the latest connectivity package versions
    /// </summary>
    public class ConnectivityPackageManager
    {  
        /// <summary>
        /// Registry subkey names already claimed as tools during the current ReadInstallationInfo
        /// call. GetPCMVersions and GetSABVersions add to it, and GetOtherSupportedProductVersions
        /// both reads and adds to it, so a key claimed by the first two scans is not listed again
        /// as another product.
        /// </summary>
        private List<string> knownProductKeys = new List<string>();
        private const string ProductNameKey = "ProductName";
        private const string ProductVersionKey = "ProductVersion";
        private const string ProductionStatus = "PRODUCTION";
        private const string UpdateManagerSupportedKey = "UpdateManagerSupported";
        private const string IED650Series = "650";
        private const string IED670Series = "670";
        private const string Version121 = "1.2.1";
        private const string Version215 = "2.1.5";
        private const string Version10 = "1.0";
        private const string Version21 = "2.1";
        private const string Version1301 = "1.3.0.1";
        private const string Version13 = "1.3";
        /// <summary>
        /// Product list read from the list file by the last ReadCurrentInstallation call. The three
        /// Fill methods look up each tool's active packages in it by the tool's registry key name.
        /// </summary>
        private ProductList connPackProductList;
        /// <summary>
        /// Used in this class only to log failures of the list-file save.
        /// </summary>
        private ExceptionHandler.ExceptionHandler exceptionHandler;
        /// <summary>
        /// Per package registry name, a map from a chosen version to the name stored in the list
        /// file. GetRegistryConnpackVersion is its only reader here, and the constructor is the
        /// only place in this class that assigns it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> regEntryMappings;
        /// <summary>
        /// Result of the last ReadCurrentInstallation call, null before the first one.
        /// IsForceOlderVersionApplicable searches it for installed versions, so it must be current
        /// when selections are saved.
        /// </summary>
        private PCMConnPackManagerConfiguration connPackManagerConfiguration;
        private PCMConnPackDependencyMatrixConfiguration dependencyMatrixConfiguration;
        private ConnPackGroupVersionMapConfiguration connPackGroupVersionMap;
        /// <summary>
        /// Full path of the shared active-package list. ReadCurrentInstallation reads it, and
        /// SetActiveConnPackList reads and rewrites it.
        /// </summary>
        public readonly string ConnPackListFilePath;
        /// <summary>
        /// Backing field for ConnpackVerIEDTypeMapping. It stays null until a caller sets the
        /// property; GetObjectTypes then returns null and CheckUMSupport relies only on registry
        /// values.
        /// </summary>
        private ConnpackIEDTypeMappingConfiguration connpackIEDTypeMapping;

        /// <summary>
        /// Constructs the ConnectivityPackageManager Dependency Helper class with necessary parameters
        /// </summary>
        public ConnectivityPackageManager()
        {
            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            // Fetched once per instance; every later translation of a chosen version in
            // GetRegistryConnpackVersion uses this same dictionary.
            regEntryMappings = Helper.Get650670RegEntryMappings();
            // The list file lives under the all-users application data folder, so every user on
            // the machine reads and rewrites the same active-package list, the one the
            // ConfigurationManager keeps.
            ConnPackListFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Definitions.CONFIGFILENAME);
        }

        /// <summary>
        /// Configuration settings used for Connectivity Package updates
        /// </summary>
        public PCMConnPackManagerConfiguration PCMConnPackConfiguration
        {
            // Returns null until ReadCurrentInstallation has run. After that it returns the
            // configuration that call built, whose version arrays may still be null if no tool or
            // no package was found.
            get
            {
                return connPackManagerConfiguration;
            }
        }

        /// <summary>
        /// ConnpackIEDTypemapping Configuration
        /// </summary>
        public ConnpackIEDTypeMappingConfiguration ConnpackVerIEDTypeMapping
        {
            // Must be assigned before SetActiveConnPackList for saved packages to get object types
            // and the configured 64-bit fallback. SetLatestConnPackForAllSupportedProducts passes
            // the same value on to ConfigurationManager.
            get
            { return connpackIEDTypeMapping; }
            set { connpackIEDTypeMapping = value; }
        }
        /// <summary>
        /// Reads the current PCM installation from registry and xml sections.
        /// </summary>
        /// <param name="connPackGrpVersionMap">Connectivity package groupings and related versioning mapping configuration</param>
        /// <param name="pcmdependencyMatrix">PCM Dependency Matrix configuration</param>
        public void ReadCurrentInstallation(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, PCMConnPackDependencyMatrixConfiguration pcmdependencyMatrix, string localizedNone)
        {
            // A fresh configuration is built on every call, so the results of an earlier read are
            // replaced, not merged.
            PCMConnPackManagerConfiguration connPackConfiguration = new PCMConnPackManagerConfiguration();
            // The group map and dependency matrix are kept in fields; the scan below works from
            // the parameter itself.
            connPackGroupVersionMap = connPackGrpVersionMap;
            dependencyMatrixConfiguration = pcmdependencyMatrix;
            // The list file is read before scanning, so active versions can be matched to
            // installed ones. Without a group map, an empty configuration replaces the previous
            // one.
            connPackProductList = ProductList.Deserialize(ConnPackListFilePath);
            if (connPackGrpVersionMap != null)
            {
                // Fills connPackConfiguration in place. It may return early and leave the version
                // arrays null.
                ReadInstallationInfo(connPackGrpVersionMap, connPackConfiguration, localizedNone);
            }
            // Assigned only after the scan finishes, so if the scan throws, the configuration from
            // the previous call stays in effect.
            connPackManagerConfiguration = connPackConfiguration;
        }

        /// <summary>
        /// Sets the active connectivity package lists based on the installed version which can be obtained from registry.
        /// </summary>
        /// <param name="activeProductList">The combined list of current development products and tools activated for a specific working environment.</param>
         public void SetActiveConnPackList(Dictionary<string, Dictionary<string, ConnectivityPackageDetails>> activeProductList, string localizedNone)
        {            
            // When the list file is missing, nothing is written and the user's choices are
            // dropped.
            if (File.Exists(ConnPackListFilePath))
            {
                // The file is read again instead of using connPackProductList, so the rewrite
                // starts from its current content and keeps products that no caller edited.
                ProductList molActiveProducts = ProductList.Deserialize(ConnPackListFilePath);
                if (molActiveProducts != null)
                {
                    // Only products present in activeProductList are rebuilt. Every other product
                    // list in the file is written back as it was read.
                    foreach (string productName in activeProductList.Keys)
                    {
                        // Rebuilt list for this product; it replaces the file's list for the same
                        // product name below.
                        ConnPackList cpList = new ConnPackList(productName);
                        // Names of packages that were both in the file and edited. It steers the
                        // second loop to append only edited packages that the file did not list.
                        List<string> AddedCPNames = new List<string>();
                        // A product missing from the file yields an empty array, so all of its
                        // edited packages go through the append loop below.
                        ConnPack[] connPacks = GetConnPackList(molActiveProducts, productName) ?? new ConnPack[0];
                        // Maps package name to the user's choice.
                        // ConnectivityPackageChangedVersion holds either a display version or the
                        // localizedNone text.
                        Dictionary<string, ConnectivityPackageDetails> editedConnPackVersions = activeProductList[productName];
                        // Walks the file's packages in their stored order, so the rebuilt list
                        // keeps that order and newly edited packages follow after them.
                        for (int listIndex = 0; listIndex < connPacks.Length; listIndex++)
                        {
                            // The entry read from the file is updated below and then added to
                            // cpList.
                            ConnPack cp = connPacks[listIndex];
                            if (editedConnPackVersions.ContainsKey(cp.Name))
                            {
                                // Choosing the localized "none" entry clears the package: empty
                                // version, not 64-bit compatible, and object types emptied only if
                                // some were set.
                                if (string.Equals(editedConnPackVersions[cp.Name].ConnectivityPackageChangedVersion, localizedNone))
                                {
                                    cp.Version = string.Empty;
                                    cp.Is64BitCompatible = false;
                                    if (cp.ObjectTypes != null)
                                    {
                                        cp.ObjectTypes = string.Empty;
                                    }
                                }
                                else
                                {
                                    // 64-bit support is looked up with the chosen version before
                                    // cp.Version changes. CheckUMSupport maps the 7230 names
                                    // itself.
                                    cp.Is64BitCompatible = CheckUMSupport(cp.Name, editedConnPackVersions[cp.Name].ConnectivityPackageChangedVersion);
                                    cp.Version = editedConnPackVersions[cp.Name].ConnectivityPackageChangedVersion;
                                    // Looked up with the chosen display version. If no mapping
                                    // entry matches, the result is null, which replaces any object
                                    // types the file held.
                                    cp.ObjectTypes = GetObjectTypes(cp.Name, cp.Version);
                                    // Reads cp.Version as the user-facing version. It must run
                                    // before the registry-name translation below, because the
                                    // installed version lists hold display versions, not key
                                    // names.
                                    cp.ForceOlderVersion = IsForceOlderVersionApplicable(productName, cp);
                                    // This runs after IsForceOlderVersionApplicable, which
                                    // compares the version the user picked. The stored version is
                                    // then set again from the chosen value and translated to its
                                    // registry key name. Any blanking of cp.Version by that check
                                    // therefore does not carry into the saved list.
                                    cp.Version = GetRegistryConnpackVersion(cp.Name, editedConnPackVersions[cp.Name].ConnectivityPackageChangedVersion);
                                }
                                // Remembers packages already in the file. The loop below then only
                                // appends the chosen packages the file did not list yet.
                                AddedCPNames.Add(cp.Name);
                            }
                            // Packages the user did not touch are copied into the new list
                            // unchanged, so the rewrite keeps them.
                            cpList.Add(cp);
                        }
                        // Second pass: edited packages that the file had no entry for are created
                        // from scratch.
                        foreach (string key in editedConnPackVersions.Keys)
                        {
                            if (!AddedCPNames.Contains(key))
                            {
                                // The new entry takes its name from the edited dictionary key.
                                ConnPack validCp = new ConnPack();
                                ConnectivityPackageDetails editedCPVersion = editedConnPackVersions[key];
                                validCp.Name = key;
                                // On the none choice the new entry gets an empty version and no
                                // 64-bit flag; its ObjectTypes and ForceOlderVersion are not
                                // assigned here.
                                if (string.Equals(editedCPVersion.ConnectivityPackageChangedVersion, localizedNone))
                                {
                                    validCp.Version = string.Empty;
                                    validCp.Is64BitCompatible = false;
                                }
                                else
                                {
                                    // Holds the chosen display version for the force-older check
                                    // only. The next lines then replace it with the registry key
                                    // name.
                                    validCp.Version = editedCPVersion.ConnectivityPackageChangedVersion;
                                    // As in the loop above, GetObjectTypes receives the chosen
                                    // display version, not the translated registry name.
                                    validCp.ForceOlderVersion = IsForceOlderVersionApplicable(productName, validCp);
                                    validCp.Version = GetRegistryConnpackVersion(validCp.Name, editedCPVersion.ConnectivityPackageChangedVersion);
                                    validCp.ObjectTypes = GetObjectTypes(validCp.Name, editedCPVersion.ConnectivityPackageChangedVersion);
                                    // Both lookups use the chosen display version, not the
                                    // translated one now held in validCp.Version.
                                    validCp.Is64BitCompatible = CheckUMSupport(validCp.Name, editedCPVersion.ConnectivityPackageChangedVersion);
                                }
                                //Append edited and not installed CPs also in the connpack list
                                cpList.Add(validCp);
                            }
                        }

                        // Remove then Add swaps the product's whole list for the rebuilt one. A
                        // product not yet in the file is simply added.
                        molActiveProducts.Remove(productName);
                        molActiveProducts.Add(cpList);
                    }
                }
                //save CPList
                this.SaveMOLconnpackList(ConnPackListFilePath, molActiveProducts);
            }
        }

        /// <summary>
        /// Called only from SetActiveConnPackList, once per call, after every edited product has
        /// been rebuilt, so the whole file is written in one go.
        /// </summary>
        private void SaveMOLconnpackList(string connPackListFilePath, ProductList molActiveProducts)
        {
            try
            {
                // Serialization failures are logged as unrecoverable and not rethrown. The caller
                // cannot tell that the save failed.
                ProductList.Serialize(connPackListFilePath, molActiveProducts);
            }

            catch (Exception ex)
            {
                // Logs a resource message text plus the exception's own message at the
                // unrecoverable severity level.
                exceptionHandler.LogMessage(ex, Resources.strMissingConnectivityPackageMOLListFileMsg, ex.Message, ErrorSeverity.UnRecoverable);
            }
        }

        /// <summary>
        /// Returns the supported IED types text for a package name and version from
        /// ConnpackVerIEDTypeMapping. For example, if the mapping has package "P" with a version
        /// entry "1.0" whose SupportedIEDTypesList is "T", the call ("P", "1.0") returns "T"; any
        /// other name or version returns null.
        /// </summary>
        private string GetObjectTypes(string connPackName, string connPackVersion)
        {
            // Stays null when no mapping is set or nothing matches, and callers store that null
            // into ConnPack.ObjectTypes.
            string objectTypes = null;
            try
            {
                // Without an IED type mapping configured, object types stay null.
                if (ConnpackVerIEDTypeMapping != null)
                {
                    ConnpackIEDTypeMapping[] connpackIEDtypeMappingList = ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList;
                    foreach (var item in connpackIEDtypeMappingList)
                    {
                        if (item.ConnpackName == connPackName)
                        {
                            // Versions match by exact, case-sensitive text, so "2.1" does not find
                            // an entry written as "2.1.0".
                            var connpackVersionAndIEDType = item.ConnpackVersionAndIEDTypes
                                                             .Where(x => x.ConnPackVersion == connPackVersion);
                            var iedTypes = connpackVersionAndIEDType.Select(x => x.SupportedIEDTypesList);
                            // Only the first version entry of the first matching package is used.
                            // A package whose first match has no types keeps searching later
                            // entries.
                            if (iedTypes.Count() > 0 && iedTypes.ElementAt(0) != null)
                            {
                                objectTypes = iedTypes.ElementAt(0);
                                // The break leaves the outer loop, so later mapping entries for
                                // the same package are not consulted once types are found.
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return objectTypes;
        }

        /// <summary>
		/// Set latest connpack  for all supported products
        /// </summary>
        public void SetLatestConnPackForAllSupportedProducts()
        {
            // A new ConfigurationManager is made for each call and gets the IED type mapping
            // before any product is processed.
            ConfigurationManager cm = new ConfigurationManager();
            cm.ConnpackVerIEDTypeMapping = ConnpackVerIEDTypeMapping;
            // Sets the latest packages for every tool that ConfigurationManager reports as
            // installed. The shared IED type mapping is passed along first.
            Dictionary<string, string> mappedToolNameDictionary = cm.GetInstalledToolNames();
            // No try block surrounds this loop, so an exception from one product stops the
            // remaining products.
            foreach (var productName in mappedToolNameDictionary.Keys)
            {
                cm.SetLatestConnPacks(productName);
            }

        }

        /// <summary>
        /// Checks connectivity package support for UM.
        /// </summary>
        private bool CheckUMSupport(string iedSeriesNameInRegistry, string activeVersion)
        {
            // Roots are tried in Definitions order. The first root that has the package and
            // version keys and either an Is64BitCompatible value or a matching mapping entry gives
            // the answer.
            try
            {
                foreach (string registryPath in Definitions.connPacksRegistryKeyPaths)
                {
                    // Opened read-only; a missing root returns null and is skipped.
                    RegistryKey iedKeys = Registry.LocalMachine.OpenSubKey(registryPath, false);

                    if (iedKeys != null)
                    {
                        // The package key is named by iedSeriesNameInRegistry. A missing package
                        // key under this root also moves the search on to the next root.
                        RegistryKey specificIEDRegistryKey = iedKeys.OpenSubKey(iedSeriesNameInRegistry, false);

                        if (specificIEDRegistryKey != null)
                        {
                            RegistryKey activeVersionKey = null;

                            // The 7230 packages store their versions under translated key names,
                            // so the version is mapped before the key is opened.
                            if (iedSeriesNameInRegistry.Equals("7230_DP") || iedSeriesNameInRegistry.Equals("7230_Type"))
                            {
                                activeVersionKey = specificIEDRegistryKey.OpenSubKey(GetRegistryConnpackVersion(iedSeriesNameInRegistry, activeVersion));
                            }
                            else
                            {
                                // Other packages use the given version text as the subkey name
                                // directly. A null version makes OpenSubKey throw, and the catch
                                // turns that into false.
                                activeVersionKey = specificIEDRegistryKey.OpenSubKey(activeVersion);
                            }

                            // Without the version key under this root, the loop goes on to the
                            // next root.
                            if (activeVersionKey != null)
                            {
                                // Only presence is tested here, and the stored content decides. A
                                // text value "true" passes, while a DWORD 1 reads back as "1" and
                                // counts as not compatible.
                                if (activeVersionKey.GetValue("Is64BitCompatible") != null)
                                {
                                    // A value in the registry takes precedence over the configured
                                    // mapping. Any text equal to "True", ignoring case, counts as
                                    // compatible.
                                    return activeVersionKey.GetValue("Is64BitCompatible", false).ToString().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
                                }

                                if (ConnpackVerIEDTypeMapping == null || ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList == null)
                                {
                                    // With no mapping for this root, the next registry root is
                                    // tried.
                                    continue;
                                }

                                // Package mappings are matched by exact name.
                                var packageMappings = ConnpackVerIEDTypeMapping.ConnpackIEDTypeMappingList
                                  .Where(x => x.ConnpackName == iedSeriesNameInRegistry);

                                if (packageMappings.Count() <= 0)
                                {
                                    continue;
                                }
                                // Only the first mapping entry for the package is consulted here,
                                // while GetObjectTypes keeps searching later entries.
                                var connpackVersionAndIEDType = packageMappings.ElementAt(0).ConnpackVersionAndIEDTypes
                                                                 .Where(x => x.ConnPackVersion == activeVersion);
                                if (connpackVersionAndIEDType.Count() <= 0)
                                {
                                    continue;
                                }

                                // The configured flag is the fallback used when the registry has
                                // no Is64BitCompatible value for this version.
                                return connpackVersionAndIEDType.ElementAt(0).Is64BitCompatible;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any registry or lookup error is reported as not 64-bit compatible.
                return false;
            }
            // Reached when no root has both the package and the version key, or when no root
            // yields a registry value or a mapping match.
            return false;
        }

        /// <summary>
        /// Decides whether the chosen version is older than the newest installed version of this
        /// package for the given product, using connPackManagerConfiguration. For example, with
        /// "1.0" and "2.1" installed, choosing "1.0" returns true and choosing "2.1" returns false.
        /// As a side effect it empties the passed package's Version when the choice cannot be
        /// matched, which is why callers set Version again afterwards.
        /// </summary>
        private bool IsForceOlderVersionApplicable(string productName, ConnPack selectedConnectivtyPackage)
        {
            bool forceOlderVersion = false;
            string[] versionsInstalled = null;
            CompatibleIEDProductInstalled[] installedProducts = null;
            // Tool and package names are compared using their registry key names, which is how the
            // Fill methods stored them.
            string prodRegKey = productName;
            string connPackRegKey = selectedConnectivtyPackage.Name;

            // With no configuration stored, all three searches are skipped and installedProducts
            // stays null. The method then ends in the blanking branch and returns false.
            if (connPackManagerConfiguration != null && connPackManagerConfiguration.PCMVersions != null)
            {
                // The PCM, SAB and other-product lists are searched in that order. A later match
                // overwrites installedProducts, so if one registry name appears in several lists,
                // the last list wins.
                var providedProgramInstallations = connPackManagerConfiguration.PCMVersions.Where(x => { if (x != null) return x.PCMVersionNameInRegistry == prodRegKey; return false; });
                // The first tool whose registry name matches is used.
                if (providedProgramInstallations.Count() > 0)
                {
                    installedProducts = providedProgramInstallations.ElementAt(0).IEDProduct;
                }
            }

            if (connPackManagerConfiguration != null && connPackManagerConfiguration.SABVersions != null)
            {
                var providedProgramInstallations = connPackManagerConfiguration.SABVersions.Where(x => { if (x != null) return x.SABVersionNameInRegistry == prodRegKey; return false; });
                if (providedProgramInstallations.Count() > 0)
                {
                    installedProducts = providedProgramInstallations.ElementAt(0).IEDProduct;
                }
            }

            if (connPackManagerConfiguration != null && connPackManagerConfiguration.OtherSupportedProductVersions != null)
            {
                var providedProgramInstallations = connPackManagerConfiguration.OtherSupportedProductVersions.Where(x => { if (x != null) return x.ProductVersionNameInRegistry == prodRegKey; return false; });
                if (providedProgramInstallations.Count() > 0)
                {
                    installedProducts = providedProgramInstallations.ElementAt(0).IEDProduct;
                }
            }

            if (installedProducts != null)
            {
                // Looks first for a direct series match, then inside grouped variants. If neither
                // is found, it falls back to every version present in the registry.
                var iedProduct = installedProducts.Where(x => { if (x != null) return connPackRegKey.Equals(x.IEDSeriesNameInRegistry); return false; });
                // A direct match compares IEDSeriesNameInRegistry exactly, and the Fill methods
                // set that property only for series that are not grouped.
                if (iedProduct.Count() > 0)
                {
                    // If this match has a null VersionInstalled, no registry fallback is tried and
                    // the choice is blanked below.
                    versionsInstalled = iedProduct.ElementAt(0).VersionInstalled;
                }
                else
                {
                    foreach (CompatibleIEDProductInstalled installedProduct in installedProducts)
                    {
                        // Grouped series carry their variants in IEDProductGroup. The first group
                        // holding a variant of this exact name supplies the versions.
                        if (installedProduct != null && installedProduct.IEDProductGroup != null)
                        {
                            var iedProductGroup = installedProduct.IEDProductGroup.Where(x => connPackRegKey.Equals(x.IEDVarientName));
                            if (iedProductGroup.Count() > 0)
                            {
                                versionsInstalled = iedProductGroup.ElementAt(0).VersionInstalled;
                                break;
                            }
                        }
                    }

                    if (versionsInstalled == null)
                    {
                        // The registry fallback lists display versions across all package roots,
                        // and GetHighestVersion parses its entries as versions.
                        versionsInstalled = GetAvailableVersions(connPackRegKey).ToArray();
                    }
                }
            }

            if (versionsInstalled != null && versionsInstalled.Length > 0)
            {
                // Version parsing requires dotted numbers, so any non-numeric installed entry
                // throws FormatException here.
                Version versionInstalled = GetHighestVersion(versionsInstalled.ToList());
                // Holds Helper's mapping for the package. It is keyed below with
                // Version.ToString() of the highest installed version, so an installed "2.01" is
                // looked up as "2.1".
                Dictionary<string, string> mappedConnPackVersions = Helper.GetConnpackMappings(selectedConnectivtyPackage.Name);
                // The installed list must hold the chosen text exactly. For example, "2.1.0"
                // chosen against an installed "2.1" goes to the mapping branch.
                if (versionsInstalled.Contains(selectedConnectivtyPackage.Version))
                {
                    // Version treats missing parts as lower than zero, so "2.1" is less than
                    // "2.1.0". Installed and selected strings must use the same number of parts to
                    // compare as equal.
                    if (versionInstalled.CompareTo(new Version(selectedConnectivtyPackage.Version)) == 0)
                    {
                        forceOlderVersion = false;
                    }
                    else if (versionInstalled.CompareTo(new Version(selectedConnectivtyPackage.Version)) > 0)
                    {
                        // An older version is forced only when the newest installed version is
                        // higher than the one selected. Equal gives false, and lower leaves the
                        // flag false.
                        forceOlderVersion = true;
                    }
                }
                else
                {
                    // When the selected version is not among the installed ones, the newest
                    // installed version is translated through the package's mapping table. For
                    // example, if the mapping is "2.1" -> "2.1.5" and "2.1.5" is selected, the
                    // flag stays false.
                    if (mappedConnPackVersions.ContainsKey(versionInstalled.ToString()))
                    {
                        // The mapped value is parsed too, so it must be dotted numeric text or
                        // Version throws.
                        Version mappedVersion = new Version(mappedConnPackVersions[versionInstalled.ToString()]);
                        if (mappedVersion.CompareTo(new Version(selectedConnectivtyPackage.Version)) == 0)
                        {
                            forceOlderVersion = false;
                        }
                        else if (mappedVersion.CompareTo(new Version(selectedConnectivtyPackage.Version)) > 0)
                        {
                            // For example, with the highest installed "2.1" mapped to "2.1.5" and
                            // "1.3" chosen, 2.1.5 is greater, so an older version is forced.
                            forceOlderVersion = true;
                        }
                    }
                    else
                    {
                        // No installed or mapped match means the selection is not available, so
                        // the version is blanked on the passed object.
                        selectedConnectivtyPackage.Version = string.Empty;
                        forceOlderVersion = false;
                    }
                }
            }
            else
            {
                // With no installed versions found at all, the selection is blanked the same way.
                selectedConnectivtyPackage.Version = string.Empty;
                forceOlderVersion = false;
            }

            return forceOlderVersion;
        }

        /// <summary>
        /// Builds the tool and package tree into pcmConnPackManagerConfig. Tools come from three
        /// registry scans and package names from the package roots. Packages are matched to
        /// configured groups first, and whatever no group claims is bucketed by name suffix. The
        /// shared dictionaries built here are then handed to the three Fill methods.
        /// </summary>
        private void ReadInstallationInfo(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, PCMConnPackManagerConfiguration pcmConnPackManagerConfig, string localizedNone)
        {
            // knownProductKeys must be emptied before the three registry scans. The PCM and SAB
            // scans fill it, and the other-product scan skips whatever they recorded. That order
            // keeps one product from being listed twice.
            knownProductKeys.Clear();
            Dictionary<string, ConfigurationItem> pcmVersions = this.GetPCMVersions();
            Dictionary<string, ConfigurationItem> sabVersions = this.GetSABVersions();
            Dictionary<string, ConfigurationItem> otherSupportedProductVersions = this.GetOtherSupportedProductVersions();
            // When no supported tool is installed, the configuration is left with null version
            // arrays.
            if (pcmVersions.Count == 0 && sabVersions.Count == 0 && otherSupportedProductVersions.Count == 0)
            {
                return;
            }

            // Package names from every root, each name once.
            List<string> installedChildApps = this.GetInstalledConnPackNames();
            // FilterInstalledApps always gets the full list below, so one package may match
            // several groups, while this copy tracks what no group claimed.
            List<string> tempInstalledChildApps = new List<string>(installedChildApps);
            // tempInstalledChildApps is a copy, so both counts are equal. This returns when no
            // package keys were found under any root.
            if (installedChildApps.Count == 0 && tempInstalledChildApps.Count == 0)
            {
                return;
            }

            // Maps group name to (package name to version list). Both grouped and non-grouped
            // configured groups are recorded here.
            Dictionary<string, Dictionary<string, List<string>>> groupedVersions = new Dictionary<string, Dictionary<string, List<string>>>();
            // For non-grouped groups only, maps group name to (display version to registry key
            // name). GetMappedAvailableVersions fills it, and the Set...GroupVersions methods read
            // it back.
            Dictionary<string, Dictionary<string, string>> groupedVersionToInstalledApps = new Dictionary<string, Dictionary<string, string>>();
            // Groups are matched in DisplayOrder. A package name matched by two groups is recorded
            // under both, but is removed from the leftover list only once.
            foreach (ConnPackGroup connpackGroup in connPackGrpVersionMap.ConnPackGroups.OrderBy(c => c.DisplayOrder))
            {
                List<string> filteredApps = this.FilterInstalledApps(installedChildApps, connpackGroup);
                // Only groups with at least one installed package get an entry, so the Fill
                // methods never see empty groups. Two configured groups with the same IEDGroupName
                // that both match make Add throw ArgumentException.
                if (filteredApps.Count > 0)
                {
                    groupedVersions.Add(connpackGroup.IEDGroupName, new Dictionary<string, List<string>>());
                }

                foreach (string packageName in filteredApps)
                {
                    List<string> mappedVersions = null;
                    if (!connpackGroup.IsGrouped)
                    {
                        // The version map entry must exist before GetMappedAvailableVersions runs,
                        // because that method records into it only when the group key is present.
                        if (!groupedVersionToInstalledApps.ContainsKey(connpackGroup.IEDGroupName))
                        {
                            groupedVersionToInstalledApps.Add(connpackGroup.IEDGroupName, new Dictionary<string, string>());
                        }

                        // Groups that are not grouped record their display-version-to-key map in
                        // groupedVersionToInstalledApps. SetXGroupVersions reads it back later by
                        // group name.
                        mappedVersions = this.GetMappedAvailableVersions(packageName, connpackGroup, groupedVersionToInstalledApps);
                    }
                    else
                    {
                        // Grouped groups list each package's versions separately and keep no
                        // display-to-key map.
                        mappedVersions = this.GetAvailableVersions(packageName);
                    }

                    groupedVersions[connpackGroup.IEDGroupName].Add(packageName, mappedVersions);
                    // Whatever remains after all groups is treated as an ungrouped package and
                    // bucketed by GetNonGroupedVersions.
                    tempInstalledChildApps.Remove(packageName);
                }
            }

            // Leftover names are bucketed by suffix into the same shape as groupedVersions.
            Dictionary<string, Dictionary<string, List<string>>> misc = this.GetNonGroupedVersions(tempInstalledChildApps);
            // The arrays are sized to the number of tools found, and each Fill method writes one
            // slot per tool.
            pcmConnPackManagerConfig.PCMVersions = new PCMVersion[pcmVersions.Count];
            pcmConnPackManagerConfig.SABVersions = new SABVersion[sabVersions.Count];
            pcmConnPackManagerConfig.OtherSupportedProductVersions = new OtherProductVersion[otherSupportedProductVersions.Count];
            // All three fills share groupedVersions, misc and the version map. Every tool that has
            // a list entry therefore gets the same series slots in the same order, and only the
            // installed and active versions differ per tool.
            this.FillPCMVersions(connPackGrpVersionMap, pcmConnPackManagerConfig, pcmVersions, groupedVersions, misc, groupedVersionToInstalledApps, localizedNone);
            this.FillSABVersions(connPackGrpVersionMap, pcmConnPackManagerConfig, sabVersions, groupedVersions, misc, groupedVersionToInstalledApps, localizedNone);
            this.FillOtherProductVersions(connPackGrpVersionMap, pcmConnPackManagerConfig, otherSupportedProductVersions, groupedVersions, misc, groupedVersionToInstalledApps, localizedNone);
        }

        /// <summary>
        /// For each PCM tool, stores its version object. When the list file has an entry for the
        /// tool, it also fills one IEDProduct slot per configured group and per suffix bucket with
        /// installed and active versions.
        /// </summary>
        private void FillPCMVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, PCMConnPackManagerConfiguration pcmConnPackManagerConfig, Dictionary<string, ConfigurationItem> pcmVersions, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, List<string>>> nonGroupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, string localizedNone)
        {
            if (pcmVersions.Count > 0)
            {
                int index = 0;
                // The dictionary keys are tool registry key names.
                foreach (string pcmRegIypathName in pcmVersions.Keys)
                {
                    PCMVersion pcmVersion = new PCMVersion();
                    pcmVersion.PCMData = pcmVersions[pcmRegIypathName];
                    pcmVersion.PCMVersionNameInRegistry = pcmRegIypathName;
                    // The tool is stored before the list lookup, so a tool without a list entry
                    // appears with a null IEDProduct, and IsForceOlderVersionApplicable then finds
                    // no installed versions for it.
                    pcmConnPackManagerConfig.PCMVersions[index++] = pcmVersion;
                    // Matched by the tool's registry key name against ConnPackList.ProductName.
                    ConnPack[] connPacks = this.GetConnPackList(connPackProductList, pcmRegIypathName);
                    if (connPacks != null)
                    {
                        // There is one slot per IED group plus one per ungrouped bucket. The two
                        // loops below fill them in that order with a shared subIndex.
                        pcmVersion.IEDProduct = new CompatibleIEDProductInstalled[groupedVersions.Count + nonGroupedVersions.Count];
                        int subIndex = 0;
                        foreach (var iedGroup in groupedVersions.Keys)
                        {
                            pcmVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            pcmVersion.IEDProduct[subIndex].IEDSeriesName = iedGroup;
                            // Picks the configured group by name. It exists because
                            // groupedVersions keys come from configured groups, and with duplicate
                            // names the first group's IsGrouped flag is used.
                            bool groupedIED = connPackGrpVersionMap.ConnPackGroups.Where(
                                    x => x.IEDGroupName == iedGroup).ElementAt(0).IsGrouped;
                            if (!groupedIED)
                            {
                                // For a group that is not grouped, the first package name in the
                                // group stands as the series registry name.
                                pcmVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = groupedVersions[iedGroup].Keys.ElementAt(0);
                            }

                            if (groupedIED)
                            {
                                // IsGrouped is set only on this branch; non-grouped slots leave it
                                // at its default.
                                pcmVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                // One variant slot per installed package of the group.
                                pcmVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[groupedVersions[iedGroup].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in groupedVersions[iedGroup].Keys)
                                {
                                    List<string> onlyVersions = groupedVersions[iedGroup][iedVariantName];
                                    // Keeps only the versions that Helper.CheckForOldVersions
                                    // confirms for this tool and variant.
                                    List<string> versionInstalled = this.GetInstalledVersions(pcmVersion.PCMVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    // Unlike the single-package branch further down, a variant's
                                    // active version is stored without checking that it is among
                                    // the installed versions.
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    pcmVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                // A non-grouped group is shown as one series. SetPCMGroupVersions
                                // merges the versions of all its packages and checks them against
                                // the first package.
                                this.SetPCMGroupVersions(connPackGrpVersionMap, groupedVersions, iedGroupVersions, pcmVersion, connPacks, subIndex, iedGroup, localizedNone);
                            }

                            subIndex++;
                        }

                        foreach (var iedProductSeriesName in nonGroupedVersions.Keys)
                        {
                            // Suffix buckets follow the configured groups in the same array.
                            pcmVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            pcmVersion.IEDProduct[subIndex].IEDSeriesName = iedProductSeriesName;
                            // An ungrouped bucket with more than one package is shown as a group
                            // of variants. A single package is shown as a plain series.
                            bool groupedIED = nonGroupedVersions[iedProductSeriesName].Count > 1;
                            if (groupedIED)
                            {
                                pcmVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                pcmVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[nonGroupedVersions[iedProductSeriesName].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in nonGroupedVersions[iedProductSeriesName].Keys)
                                {
                                    List<string> onlyVersions = nonGroupedVersions[iedProductSeriesName][iedVariantName];
                                    List<string> versionInstalled = this.GetInstalledVersions(pcmVersion.PCMVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    pcmVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                List<string> onlyVersions = new List<string>();
                                List<string> versionInstalled = new List<string>();
                                // A single-entry bucket holds exactly one package, whose versions
                                // are taken here.
                                var nonGroupedVariantsKeyValuePair = nonGroupedVersions[iedProductSeriesName].ElementAt(0);
                                onlyVersions = nonGroupedVariantsKeyValuePair.Value;
                                // Because GetGroupKey renames single-entry buckets to their
                                // member's full name, iedProductSeriesName is the package's
                                // registry name here.
                                versionInstalled = this.GetInstalledVersions(pcmVersion.PCMVersionNameInRegistry, onlyVersions, iedProductSeriesName);
                                pcmVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = iedProductSeriesName;
                                pcmVersion.IEDProduct[subIndex].VersionInstalled = versionInstalled.ToArray();
                                // With nothing installed, ActiveVersion is not assigned here,
                                // unlike the configured groups, which default to the localized
                                // none text.
                                if (pcmVersion.IEDProduct[subIndex].VersionInstalled.Count() > 0)
                                {
                                    string activeVersion = this.GetActiveVersion(iedProductSeriesName, connPacks);
                                    // The active version is shown only if it is among the versions
                                    // found installed. Otherwise ActiveVersion stays null.
                                    if (pcmVersion.IEDProduct[subIndex].VersionInstalled.Contains(activeVersion))
                                    {
                                        pcmVersion.IEDProduct[subIndex].ActiveVersion = activeVersion;
                                    }
                                }
                            }

                            subIndex += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same layout as FillPCMVersions for SAB tools, except that a tool is stored only
        /// when the list file has an entry for it.
        /// </summary>
        private void FillSABVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, PCMConnPackManagerConfiguration pcmConnPackManagerConfig, Dictionary<string, ConfigurationItem> sabVersions, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, List<string>>> nonGroupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, string localizedNone)
        {
            if (sabVersions.Count > 0)
            {
                int index = 0;
                foreach (string sabRegPathName in sabVersions.Keys)
                {
                    // The lookup happens before the tool is stored. For example, with tools found
                    // in the order A, B and only B listed in the file, SABVersions becomes [B,
                    // null].
                    ConnPack[] connPacks = this.GetConnPackList(connPackProductList, sabRegPathName);
                    if (connPacks != null)
                    {
                        SABVersion sabVersion = new SABVersion();
                        sabVersion.SABData = sabVersions[sabRegPathName];
                        sabVersion.SABVersionNameInRegistry = sabRegPathName;
                        // The SAB slot and its index are used only when the tool has a list entry.
                        // Tools without one leave trailing null slots, unlike the PCM and
                        // other-product fills, which always store the version object.
                        pcmConnPackManagerConfig.SABVersions[index++] = sabVersion;
                        // One slot per configured group and per suffix bucket, as for PCM tools.
                        sabVersion.IEDProduct = new CompatibleIEDProductInstalled[groupedVersions.Count + nonGroupedVersions.Count];
                        int subIndex = 0;
                        foreach (var iedGroup in groupedVersions.Keys)
                        {
                            sabVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            sabVersion.IEDProduct[subIndex].IEDSeriesName = iedGroup;
                            // Same group lookup by name as in FillPCMVersions.
                            bool groupedIED = connPackGrpVersionMap.ConnPackGroups.Where(
                                    x => x.IEDGroupName == iedGroup).ElementAt(0).IsGrouped;
                            if (!groupedIED)
                            {
                                sabVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = groupedVersions[iedGroup].Keys.ElementAt(0);
                            }
                            if (groupedIED)
                            {
                                sabVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                sabVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[groupedVersions[iedGroup].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in groupedVersions[iedGroup].Keys)
                                {
                                    List<string> onlyVersions = groupedVersions[iedGroup][iedVariantName];
                                    // Installed versions are confirmed against this SAB tool's
                                    // registry name.
                                    List<string> versionInstalled = this.GetInstalledVersions(sabVersion.SABVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    sabVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                // Non-grouped groups are delegated to SetSABGroupVersions.
                                this.SetSABGroupVersions(connPackGrpVersionMap, groupedVersions, iedGroupVersions, sabVersion, connPacks, subIndex, iedGroup, localizedNone);
                            }

                            subIndex += 1;
                        }

                        foreach (var iedProductSeriesName in nonGroupedVersions.Keys)
                        {
                            sabVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            sabVersion.IEDProduct[subIndex].IEDSeriesName = iedProductSeriesName;
                            // Buckets with more than one package become variant groups.
                            bool groupedIED = nonGroupedVersions[iedProductSeriesName].Count > 1;
                            if (groupedIED)
                            {
                                sabVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                sabVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[nonGroupedVersions[iedProductSeriesName].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in nonGroupedVersions[iedProductSeriesName].Keys)
                                {
                                    List<string> onlyVersions = nonGroupedVersions[iedProductSeriesName][iedVariantName];
                                    List<string> versionInstalled = this.GetInstalledVersions(sabVersion.SABVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    sabVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                List<string> onlyVersions = new List<string>();
                                List<string> versionInstalled = new List<string>();
                                var nonGroupedVariantsKeyValuePair = nonGroupedVersions[iedProductSeriesName].ElementAt(0);
                                onlyVersions = nonGroupedVariantsKeyValuePair.Value;
                                // Queried with the bucket name, which is the package's own name
                                // for single-entry buckets.
                                versionInstalled = this.GetInstalledVersions(sabVersion.SABVersionNameInRegistry, onlyVersions, iedProductSeriesName);
                                sabVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = iedProductSeriesName;
                                sabVersion.IEDProduct[subIndex].VersionInstalled = versionInstalled.ToArray();
                                if (sabVersion.IEDProduct[subIndex].VersionInstalled.Count() > 0)
                                {
                                    string activeVersion = this.GetActiveVersion(iedProductSeriesName, connPacks);
                                    if (sabVersion.IEDProduct[subIndex].VersionInstalled.Contains(activeVersion))
                                    {
                                        sabVersion.IEDProduct[subIndex].ActiveVersion = activeVersion;
                                    }
                                }
                            }

                            subIndex += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same layout as FillPCMVersions for the other supported products. The version
        /// object is stored even when the list file has no entry for the tool.
        /// </summary>
        private void FillOtherProductVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, PCMConnPackManagerConfiguration pcmConnPackManagerConfig, Dictionary<string, ConfigurationItem> otherProductVersions, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, List<string>>> nonGroupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, string localizedNone)
        {
            if (otherProductVersions.Count > 0)
            {
                int index = 0;
                foreach (string otherProdRegIypathName in otherProductVersions.Keys)
                {
                    OtherProductVersion otherProductVersion = new OtherProductVersion();
                    otherProductVersion.ProductData = otherProductVersions[otherProdRegIypathName];
                    otherProductVersion.ProductVersionNameInRegistry = otherProdRegIypathName;
                    // Stored before the lookup, so the array slots follow the dictionary order
                    // with no gaps.
                    pcmConnPackManagerConfig.OtherSupportedProductVersions[index++] = otherProductVersion;
                    ConnPack[] connPacks = this.GetConnPackList(connPackProductList, otherProdRegIypathName);
                    // Without a list entry, IEDProduct stays null for this product.
                    if (connPacks != null)
                    {
                        otherProductVersion.IEDProduct = new CompatibleIEDProductInstalled[groupedVersions.Count + nonGroupedVersions.Count];
                        int subIndex = 0;
                        foreach (var iedGroup in groupedVersions.Keys)
                        {
                            otherProductVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            otherProductVersion.IEDProduct[subIndex].IEDSeriesName = iedGroup;
                            // The group is looked up by its configured name, and the first match
                            // is used.
                            bool groupedIED = connPackGrpVersionMap.ConnPackGroups.Where(
                                    x => x.IEDGroupName == iedGroup).ElementAt(0).IsGrouped;
                            if (!groupedIED)
                            {
                                otherProductVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = groupedVersions[iedGroup].Keys.ElementAt(0);
                            }

                            if (groupedIED)
                            {
                                otherProductVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                otherProductVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[groupedVersions[iedGroup].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in groupedVersions[iedGroup].Keys)
                                {
                                    List<string> onlyVersions = groupedVersions[iedGroup][iedVariantName];
                                    // Checked against this product's registry name.
                                    List<string> versionInstalled = this.GetInstalledVersions(otherProductVersion.ProductVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    otherProductVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                // Non-grouped groups are delegated to
                                // SetOtherProductGroupVersions.
                                this.SetOtherProductGroupVersions(connPackGrpVersionMap, groupedVersions, iedGroupVersions, otherProductVersion, connPacks, subIndex, iedGroup, localizedNone);
                            }

                            subIndex += 1;
                        }

                        foreach (var iedProductSeriesName in nonGroupedVersions.Keys)
                        {
                            otherProductVersion.IEDProduct[subIndex] = new CompatibleIEDProductInstalled();
                            otherProductVersion.IEDProduct[subIndex].IEDSeriesName = iedProductSeriesName;
                            // Buckets with more than one package become variant groups.
                            bool groupedIED = nonGroupedVersions[iedProductSeriesName].Count > 1;
                            if (groupedIED)
                            {
                                otherProductVersion.IEDProduct[subIndex].IsGrouped = groupedIED;
                                otherProductVersion.IEDProduct[subIndex].IEDProductGroup = new IEDProductGroupInstalled[nonGroupedVersions[iedProductSeriesName].Count];
                                int lastIndex = 0;
                                foreach (string iedVariantName in nonGroupedVersions[iedProductSeriesName].Keys)
                                {
                                    List<string> onlyVersions = nonGroupedVersions[iedProductSeriesName][iedVariantName];
                                    List<string> versionInstalled = this.GetInstalledVersions(otherProductVersion.ProductVersionNameInRegistry, onlyVersions, iedVariantName);
                                    IEDProductGroupInstalled rootModule = new IEDProductGroupInstalled();
                                    rootModule.IEDVarientName = iedVariantName;
                                    rootModule.VersionInstalled = versionInstalled.ToArray();
                                    rootModule.ActiveVersion = this.GetActiveVersion(iedVariantName, connPacks);
                                    otherProductVersion.IEDProduct[subIndex].IEDProductGroup[lastIndex++] = rootModule;
                                }
                            }
                            else
                            {
                                List<string> onlyVersions = new List<string>();
                                List<string> versionInstalled = new List<string>();
                                var nonGroupedVariantsKeyValuePair = nonGroupedVersions[iedProductSeriesName].ElementAt(0);
                                onlyVersions = nonGroupedVariantsKeyValuePair.Value;
                                // The bucket name equals the package name here.
                                versionInstalled = this.GetInstalledVersions(otherProductVersion.ProductVersionNameInRegistry, onlyVersions, iedProductSeriesName);
                                otherProductVersion.IEDProduct[subIndex].IEDSeriesNameInRegistry = iedProductSeriesName;
                                otherProductVersion.IEDProduct[subIndex].VersionInstalled = versionInstalled.ToArray();
                                if (otherProductVersion.IEDProduct[subIndex].VersionInstalled.Count() > 0)
                                {
                                    string activeVersion = this.GetActiveVersion(iedProductSeriesName, connPacks);
                                    // ActiveVersion is kept only when that version is installed.
                                    if (otherProductVersion.IEDProduct[subIndex].VersionInstalled.Contains(activeVersion))
                                    {
                                        otherProductVersion.IEDProduct[subIndex].ActiveVersion = activeVersion;
                                    }
                                }
                            }

                            subIndex += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the installed package names that match any comma-separated keyword of the group,
        /// in keyword order.
        /// </summary>
        private List<string> FilterInstalledApps(List<string> packageNames, ConnPackGroup connPackGroup)
        {
            List<string> filteredAppsVersion = new List<string>();
            // Keywords are not trimmed, so "A, B" yields " B" with a leading space, and that space
            // must then appear in the package name.
            string[] searchKeyWordList = connPackGroup.SearchKeyWord.Split(',');
            if (searchKeyWordList != null)
            {
                foreach (string keyWord in searchKeyWordList)
                {
                    // The group named "UMP" needs an exact name match. Every other group matches
                    // any package name containing a keyword, so the keyword "650" would match any
                    // name with "650" in it. Keywords are comma separated.
                    if (connPackGroup.IEDGroupName.Equals("UMP"))
                    {
                        // Exact matches are added without the repeat check used on the other
                        // branch.
                        var filteredItems = packageNames.Where(iedgroup => iedgroup.Equals(keyWord));
                        filteredAppsVersion.AddRange(filteredItems);
                    }
                    else
                    {
                        // Contains is ordinal and case-sensitive.
                        var filteredItems = packageNames.Where(iedgroup => iedgroup.Contains(keyWord));
                        if (filteredItems.Count() > 0)
                        {
                            foreach (string data in filteredItems)
                            {
                                // Prevents duplicates when several keywords match the same package
                                // name.
                                if (!filteredAppsVersion.Contains(data))
                                {
                                    filteredAppsVersion.Add(data);
                                }
                            }
                        }
                    }
                }
            }

            return filteredAppsVersion;
        }

        /// <summary>
        /// Fills the slot at iedProductIndex for a non-grouped configured group. The versions of
        /// all its packages are merged and checked as installed against the first package. The
        /// active version of that first package is shown when it is installed, otherwise
        /// localizedNone is shown.
        /// </summary>
        private void SetPCMGroupVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, PCMVersion providedProgram, ConnPack[] installedConnPacks, int iedProductIndex, string iedGroup, string localizedNone)
        {
            Dictionary<string, List<string>> iedVariants = groupedVersions[iedGroup];
            // Union of all packages' versions, in first-seen order.
            List<string> onlyVersions = this.GetDistinctVersions(iedVariants);
            string iedVariantName = string.Empty;
            if (iedVariants.Count > 0)
            {
                // Only the first package's name is used; the Fill method also stores it as the
                // slot's IEDSeriesNameInRegistry.
                foreach (var variantName in iedVariants.Keys)
                {
                    iedVariantName = variantName;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(iedVariantName))
            {
                // The group's entry in iedGroupVersions exists, because ReadInstallationInfo
                // creates it before adding any package of a non-grouped group.
                List<string> versionInstalled = this.GetMappedInstalledVersions(providedProgram.PCMVersionNameInRegistry, onlyVersions, iedGroupVersions[iedGroup], iedVariantName);
                providedProgram.IEDProduct[iedProductIndex].VersionInstalled = versionInstalled.ToArray();
                // The default is the localized "none" text. It is replaced only when the active
                // version is among the installed ones.
                providedProgram.IEDProduct[iedProductIndex].ActiveVersion = localizedNone;
                if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Count() > 0)
                {
                    // The active version is looked up for the first package only.
                    string activeVersion = this.GetActiveVersion(iedVariantName, installedConnPacks);
                    if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Contains(activeVersion))
                    {
                        providedProgram.IEDProduct[iedProductIndex].ActiveVersion = activeVersion;
                    }
                }
            }
        }

        /// <summary>
        /// Same as SetPCMGroupVersions, for a SAB tool.
        /// </summary>
        private void SetSABGroupVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, SABVersion providedProgram, ConnPack[] installedConnPacks, int iedProductIndex, string iedGroup, string localizedNone)
        {
            Dictionary<string, List<string>> iedVariants = groupedVersions[iedGroup];
            List<string> onlyVersions = this.GetDistinctVersions(iedVariants);
            string iedVariantName = string.Empty;
            if (iedVariants.Count > 0)
            {
                foreach (var variantName in iedVariants.Keys)
                {
                    iedVariantName = variantName;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(iedVariantName))
            {
                // Versions are checked against the SAB tool's registry name.
                List<string> versionInstalled = this.GetMappedInstalledVersions(providedProgram.SABVersionNameInRegistry, onlyVersions, iedGroupVersions[iedGroup], iedVariantName);
                providedProgram.IEDProduct[iedProductIndex].VersionInstalled = versionInstalled.ToArray();
                providedProgram.IEDProduct[iedProductIndex].ActiveVersion = localizedNone;
                if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Count() > 0)
                {
                    string activeVersion = this.GetActiveVersion(iedVariantName, installedConnPacks);
                    if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Contains(activeVersion))
                    {
                        providedProgram.IEDProduct[iedProductIndex].ActiveVersion = activeVersion;
                    }
                }
            }
        }

        /// <summary>
        /// Same as SetPCMGroupVersions, for another supported product. Here the merged version list
        /// is built after the first package name is picked, which does not change the result.
        /// </summary>
        private void SetOtherProductGroupVersions(ConnPackGroupVersionMapConfiguration connPackGrpVersionMap, Dictionary<string, Dictionary<string, List<string>>> groupedVersions, Dictionary<string, Dictionary<string, string>> iedGroupVersions, OtherProductVersion providedProgram, ConnPack[] installedConnPacks, int iedProductIndex, string iedGroup, string localizedNone)
        {
            Dictionary<string, List<string>> iedVariants = groupedVersions[iedGroup];
            string iedVariantName = string.Empty;
            if (iedVariants.Count > 0)
            {
                foreach (var variantName in iedVariants.Keys)
                {
                    iedVariantName = variantName;
                    break;
                }
            }

            List<string> onlyVersions = this.GetDistinctVersions(iedVariants);
            if (!string.IsNullOrEmpty(iedVariantName))
            {
                // Versions are checked against the product's registry name.
                List<string> versionInstalled = this.GetMappedInstalledVersions(providedProgram.ProductVersionNameInRegistry, onlyVersions, iedGroupVersions[iedGroup], iedVariantName);
                providedProgram.IEDProduct[iedProductIndex].VersionInstalled = versionInstalled.ToArray();
                providedProgram.IEDProduct[iedProductIndex].ActiveVersion = localizedNone;
                if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Count() > 0)
                {
                    string activeVersion = this.GetActiveVersion(iedVariantName, installedConnPacks);
                    if (providedProgram.IEDProduct[iedProductIndex].VersionInstalled.Contains(activeVersion))
                    {
                        providedProgram.IEDProduct[iedProductIndex].ActiveVersion = activeVersion;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the versions of one package that Helper.CheckForOldVersions confirms for the given
        /// tool, and returns them as display versions. For example, if Helper maps "2.1" to key
        /// "K", the check runs with "K" but "2.1" is returned.
        /// </summary>
        private List<string> GetInstalledVersions(string prodRegistryName, List<string> onlyVersions, string iedRegistryName)
        {
            List<string> versionList = new List<string>();
            // The mapping is fetched from Helper on each call.
            Dictionary<string, string> connpackMappings = Helper.GetConnpackMappings(iedRegistryName);
            foreach (string version in onlyVersions)
            {
                // Same mapping rule as GetMappedInstalledVersions, but here the mapping comes from
                // Helper for the package, and every package name is accepted.
                if (connpackMappings.ContainsKey(version))
                {
                    if (Helper.CheckForOldVersions(prodRegistryName, iedRegistryName, connpackMappings[version]))
                    {
                        versionList.Add(version);
                    }
                }
                else
                {
                    if (Helper.CheckForOldVersions(prodRegistryName, iedRegistryName, version))
                    {
                        versionList.Add(version);
                    }
                }
            }

            return versionList;
        }

        /// <summary>
        /// Works like GetInstalledVersions, but uses the group's own display-to-key map from
        /// GetMappedAvailableVersions instead of Helper's.
        /// </summary>
        private List<string> GetMappedInstalledVersions(string prodRegistryName, List<string> onlyVersions, Dictionary<string, string> connPackMappings, string iedRegistryName)
        {
            List<string> versionList = new List<string>();
            foreach (string version in onlyVersions)
            {
                // The checksum calculator and easy-engineering registry names are skipped; every
                // other package of the group is checked.
                if (iedRegistryName == Resources.strChecksumCalculatorRegName || iedRegistryName == Resources.strEasyEngineeringRegName)
                {
                    // The name is the same on every pass, so for those two packages the result is
                    // always empty and the slot keeps localizedNone as its active version.
                    continue;
                }

                // If a display version has a registry-key mapping, the key name is what gets
                // checked as installed. The display version is still what is returned.
                if (connPackMappings.ContainsKey(version))
                {
                    if (Helper.CheckForOldVersions(prodRegistryName, iedRegistryName, connPackMappings[version]))
                    {
                        versionList.Add(version);
                    }
                }
                else
                {
                    if (Helper.CheckForOldVersions(prodRegistryName, iedRegistryName, version))
                    {
                        versionList.Add(version);
                    }
                }
            }

            return versionList;
        }

        /// <summary>
        /// Merges the version lists of all variants and skips null lists. For example, {A: [1.0,
        /// 2.0], B: [2.0, 3.0]} gives [1.0, 2.0, 3.0].
        /// </summary>
        private List<string> GetDistinctVersions(Dictionary<string, List<string>> iedVariants)
        {
            List<string> onlyVersions = new List<string>();
            if (iedVariants.Keys != null)
            {
                foreach (string iedVariantName in iedVariants.Keys)
                {
                    List<string> versions = iedVariants[iedVariantName];
                    if (versions != null)
                    {
                        foreach (string version in versions)
                        {
                            // Keeps first-seen order across variants and drops repeats.
                            if (!onlyVersions.Contains(version))
                            {
                                onlyVersions.Add(version);
                            }
                        }
                    }
                }
            }

            return onlyVersions;
        }

        /// <summary>
        /// Returns the PCM tools found under the fixed products key, keyed by subkey name, and
        /// records each one in knownProductKeys.
        /// </summary>
        private Dictionary<string, ConfigurationItem> GetPCMVersions()
        {
            List<string> iedKeys = null;
            RegistryKey iedProductKeys = null;
            ConfigurationItem application = null;
            Dictionary<string, ConfigurationItem> applications = new Dictionary<string, ConfigurationItem>();

            // Three known PCM key names, accepted without value checks.
            iedKeys = new List<string>() { Resources.strPCM600RegName, Resources.strPCM600RegName1, Resources.strPCM600RegName2 };
            // Each product subkey that carries a ProductName must match on name, version and
            // hidden-flag values to count. Subkeys without it are accepted only if they are one of
            // the three known PCM key names.
            iedProductKeys = Registry.LocalMachine.OpenSubKey("SOFTWARE\\DRAVEVIO MV AG\\IED Configurator\\Products", false);
            // A missing key, or one with no subkeys, gives an empty result.
            if (iedProductKeys != null && iedProductKeys.SubKeyCount > 0)
            {
                var subKeys = iedProductKeys.GetSubKeyNames().ToList();
                for (int index = 0; index < subKeys.Count; index++)
                {
                    RegistryKey application1Node = iedProductKeys.OpenSubKey(subKeys[index]);
                    string[] valueNames = application1Node.GetValueNames();
                    // Keys with no values are skipped, even when they carry a known PCM name.
                    if (valueNames == null || valueNames.Length == 0)
                    {
                        continue;
                    }

                    // Every branch under ProductName ends in continue, so a known PCM key with a
                    // non-matching ProductName is not accepted by the name check below.
                    if (valueNames.Contains("ProductName"))
                    {
                        // The product name must equal a fixed text, ignoring case under the
                        // current culture.
                        if (!application1Node.GetValue("ProductName").ToString().Equals("DNP3 OPC Server", StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }

                        if (!valueNames.Contains("ProductVersion"))
                        {
                            continue;
                        }

                        if (!valueNames.Contains("IsHidden"))
                        {
                            continue;
                        }

                        string productVersionValue = application1Node.GetValue("ProductVersion").ToString();
                        string productKeyName = subKeys[index];
                        if (productVersionValue == null)
                        {
                            continue;
                        }

                        // The ProductVersion value must equal the PCM registry name itself, not a
                        // numeric version.
                        if (productVersionValue != Resources.strPCM600RegName)
                        {
                            continue;
                        }

                        // Recorded so that the other-product scan skips this key.
                        knownProductKeys.Add(subKeys[index]);
                        application = GetProductConfigurationItem(iedProductKeys, productKeyName);
                        applications.Add(subKeys[index], application);
                        continue;
                    }

                    // Keys without a ProductName are accepted only by exact name.
                    if (iedKeys.Contains(subKeys[index]))
                    {
                        knownProductKeys.Add(subKeys[index]);
                        application = GetProductConfigurationItem(iedProductKeys, subKeys[index]);
                        applications.Add(subKeys[index], application);
                    }
                }
            }

            return applications;
        }

        /// <summary>
        /// Returns the SAB tools found under the fixed tools key, keyed by subkey name, and records
        /// each one in knownProductKeys.
        /// </summary>
        private Dictionary<string, ConfigurationItem> GetSABVersions()
        {
            List<string> iedKeys = null;
            RegistryKey iedProductKeys = null;
            ConfigurationItem application = null;
            Dictionary<string, ConfigurationItem> applications = new Dictionary<string, ConfigurationItem>();

            // Three known SAB key names, accepted without value checks.
            iedKeys = new List<string>() { Resources.strSAB600RegName, Resources.strSAB600RegName1, Resources.strSAB600RegName2 };
            iedProductKeys = Registry.LocalMachine.OpenSubKey("SOFTWARE\\DRAVEVIO MV AG\\Station Automation\\Tools", false);
            if (iedProductKeys != null && iedProductKeys.SubKeyCount > 0)
            {
                var subKeys = iedProductKeys.GetSubKeyNames().ToList();
                for (int index = 0; index < subKeys.Count; index++)
                {
                    RegistryKey application1Node = iedProductKeys.OpenSubKey(subKeys[index]);
                    string[] valueNames = application1Node.GetValueNames();
                    if (valueNames == null || valueNames.Length == 0)
                    {
                        continue;
                    }

                    // Same two-way rule as GetPCMVersions. Keys with the product-name value must
                    // pass the value checks. Keys without it count only if they are among the
                    // three known SAB names.
                    if (valueNames.Contains(Resources.strSABProductNameRegName))
                    {
                        // The product-name value must equal Resources.strIEC61850RegPath, ignoring
                        // case under the current culture.
                        if (!application1Node.GetValue(Resources.strSABProductNameRegName).ToString().Equals(Resources.strIEC61850RegPath, StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }

                        if (!valueNames.Contains(Resources.strSABProductVersionRegName))
                        {
                            continue;
                        }

                        if (!valueNames.Contains(Resources.strSABhideUMSupportRegName))
                        {
                            continue;
                        }

                        string productVersion = application1Node.GetValue(Resources.strSABProductVersionRegName).ToString();
                        string productKeyName = subKeys[index];
                        if (productVersion == null)
                        {
                            continue;
                        }

                        // The version value only has to contain the SCD600 item name, not equal
                        // it.
                        if (!productVersion.Contains(Resources.strSCD600SWItemName))
                        {
                            continue;
                        }

                        // Recorded so that the other-product scan skips this key.
                        knownProductKeys.Add(subKeys[index]);
                        application = GetProductConfigurationItem(iedProductKeys, productKeyName);
                        applications.Add(subKeys[index], application);
                        continue;
                    }

                    // Exact-name fallback for keys without the product-name value.
                    if (iedKeys.Contains(subKeys[index]))
                    {
                        knownProductKeys.Add(subKeys[index]);
                        application = GetProductConfigurationItem(iedProductKeys, subKeys[index]);
                        applications.Add(subKeys[index], application);
                    }
                }
            }

            return applications;
        }

        /// <summary>
        /// Returns other products found under Resources.strInstalledApplicationsRegPath and skips
        /// keys the earlier scans claimed. A product must carry the same product-name value as SAB
        /// tools, plus a custom product name and the hide value.
        /// </summary>
        private Dictionary<string, ConfigurationItem> GetOtherSupportedProductVersions()
        {
            RegistryKey installedApplications = null;
            List<string> iedKeys = null;
            Dictionary<string, ConfigurationItem> applications = new Dictionary<string, ConfigurationItem>();

            // Opened read-only; the result is null when the key is missing.
            installedApplications = Registry.LocalMachine.OpenSubKey(Resources.strInstalledApplicationsRegPath, false);
            iedKeys = new List<string>();
            if (installedApplications != null && installedApplications.SubKeyCount > 0)
            {
                // Top-level subkey names are the first candidates.
                iedKeys.AddRange(installedApplications.GetSubKeyNames());
                // This framework key is never treated as a product.
                iedKeys.Remove(Resources.strIEDMngSwitchTemplateManagerFWRegName);
            }

            // iedKeys is empty when the root is missing, so this check is false and
            // installedApplications is never used while null.
            if (iedKeys.Contains(Resources.strIED600RegName))
            {
                // Each subkey of that key becomes one more candidate.
                string[] iedSubKeys = installedApplications.OpenSubKey(Resources.strIED600RegName).GetSubKeyNames();
                foreach (string iedSubKey in iedSubKeys)
                {
                    // Subkeys of the IED600 key are added as prefixed names, so the loop below
                    // opens them relative to installedApplications as well.
                    iedKeys.Add(Resources.strIED600SubKeyPrefix + iedSubKey);
                }
            }

            if (installedApplications != null && installedApplications.SubKeyCount > 0)
            {
                // The candidates include both the top-level names and the prefixed ones.
                for (int index = 0; index < iedKeys.Count; index++)
                {
                    RegistryKey application1Node = installedApplications.OpenSubKey(iedKeys[index]);
                    string[] valueNames = application1Node.GetValueNames();
                    if (valueNames == null || valueNames.Length == 0)
                    {
                        continue;
                    }

                    // Skips keys already claimed by the PCM or SAB scans. This relies on those
                    // scans running first.
                    if (knownProductKeys.Contains(iedKeys[index]))
                    {
                        continue;
                    }

                    if (!valueNames.Contains(Resources.strSABProductNameRegName))
                    {
                        continue;
                    }

                    // Same product-name test as in GetSABVersions.
                    if (!application1Node.GetValue(Resources.strSABProductNameRegName).ToString().Equals(
                        Resources.strIEC61850RegPath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    // A custom product name value is also required here, unlike in the SAB scan.
                    if (!valueNames.Contains(Resources.strCustomProductNameRegName))
                    {
                        continue;
                    }

                    if (!valueNames.Contains(Resources.strSABhideUMSupportRegName))
                    {
                        continue;
                    }

                    // The value is only checked for null, so any text is accepted as the custom
                    // name.
                    string productName = application1Node.GetValue(Resources.strCustomProductNameRegName).ToString();
                    string productKeyName = iedKeys[index];
                    if (productName != null && !knownProductKeys.Contains(iedKeys[index]))
                    {
                        // Recording the key here stops a repeated candidate name from reaching Add
                        // twice.
                        knownProductKeys.Add(iedKeys[index]);
                        ConfigurationItem application = this.GetProductConfigurationItem(installedApplications, productKeyName);
                        applications.Add(iedKeys[index], application);
                    }
                }
            }

            return applications;
        }

        /// <summary>
        /// Builds a Tool item from a product key and adds one child per grandchild key. For
        /// example, a product with a subkey "619_Service_Tool" holding keys v1 and v2 gets two
        /// children typed ServiceTool.
        /// </summary>
        private ConfigurationItem GetProductConfigurationItem(RegistryKey iedProductKeys, string openKeyName)
        {
            ConfigurationItem parentApplication = null;
            RegistryKey productNode = iedProductKeys.OpenSubKey(openKeyName);
            // The product key's own values fill the parent item.
            parentApplication = this.GetConfigurationItem(productNode);
            // Each registry product becomes a Tool item. Its grandchild keys become child items,
            // typed by the name of their parent key.
            parentApplication.Type = UpdateItemType.Tool;
            if (productNode.SubKeyCount > 0)
            {
                string[] subKeyNames = productNode.GetSubKeyNames();
                for (int index = 0; index < subKeyNames.Length; index++)
                {
                    // Child keys act as containers; only their subkeys become items.
                    string applicationKey = subKeyNames[index];
                    RegistryKey application = productNode.OpenSubKey(applicationKey);
                    string[] applicationKeyNames = application.GetSubKeyNames();
                    for (int subIndex = 0; subIndex < applicationKeyNames.Length; subIndex++)
                    {
                        string applicationKeyName = applicationKeyNames[subIndex];
                        RegistryKey subApplicationNode = application.OpenSubKey(applicationKeyName);
                        // Each grandchild's values fill one child item.
                        ConfigurationItem childApplication = this.GetConfigurationItem(subApplicationNode);
                        // Only the switch-template framework key and the 619 service-tool key get
                        // special types. Other children keep the type ConfigurationItem starts
                        // with.
                        if (applicationKey == "IED600_SWITCHTEMPLATE_MANAGER_FW")
                        {
                            childApplication.Type = UpdateItemType.Framework;
                        }
                        else if (applicationKey == "619_Service_Tool")
                        {
                            childApplication.Type = UpdateItemType.ServiceTool;
                        }

                        parentApplication.ChildItems.Add(childApplication);
                    }
                }
            }

            return parentApplication;
        }

        /// <summary>
        /// Fills a ConfigurationItem from the value names of a registry key. A null key yields an
        /// empty item.
        /// </summary>
        private ConfigurationItem GetConfigurationItem(RegistryKey applicationNode)
        {
            ConfigurationItem childApplication = new ConfigurationItem();
            if (applicationNode != null)
            {
                if (applicationNode.ValueCount > 0)
                {
                    string[] valuesCollectionAppNodes = applicationNode.GetValueNames();
                    // Values are read in GetValueNames order. When both display-name value names
                    // exist, the later one sets DisplayName, and the same holds for the two status
                    // names.
                    foreach (string valueNode in valuesCollectionAppNodes)
                    {
                        if (valueNode == null)
                        {
                            continue;
                        }

                        if (valueNode == Resources.strDisplayName || valueNode == Resources.strCustomProductNameRegName)
                        {
                            // Stored as the text form of the value.
                            childApplication.DisplayName = applicationNode.GetValue(valueNode).ToString();
                            continue;
                        }

                        if (valueNode == Resources.strVersionRegName)
                        {
                            // Version parsing throws FormatException on a non-numeric Version
                            // value.
                            childApplication.Version =
                                new Version(applicationNode.GetValue(Resources.strVersionRegName).ToString());
                            continue;
                        }

                        if (valueNode == Resources.strVersionStatusRegName || valueNode == Resources.strSABProductStatusRegName)
                        {
                            // Status keeps the raw text.
                            childApplication.Status = applicationNode.GetValue(valueNode).ToString();
                            continue;
                        }

                        if (valueNode == Resources.strCOExeFileExtRegName || valueNode == Resources.strCOBuildNumberRegName)
                        {
                            // Either trigger value name causes the build number to be read from
                            // strBuildNumberRegName. Convert.ToInt32 gives 0 when that value is
                            // absent.
                            childApplication.BuildNumber =
                                Convert.ToInt32(applicationNode.GetValue(Resources.strBuildNumberRegName));
                            continue;
                        }

                        if (valueNode == Resources.strProductNameRegName)
                        {
                            // Compared exactly and case-sensitively.
                            if (applicationNode.GetValue(
                                Resources.strProductNameRegName).ToString().Equals(Resources.strICTRegName))
                            {
                                // An item whose product name equals the ICT name yields null
                                // instead of an item.
                                return null;
                            }
                        }
                    }
                }
            }

            return childApplication;
        }

        /// <summary>
        /// Returns the package names found under every root in
        /// Definitions.connPacksRegistryKeyPaths, each name once. For example, roots holding [A, B]
        /// and [B, C] give [A, B, C].
        /// </summary>
        private List<string> GetInstalledConnPackNames()
        {
            string[] iedOBJSubFolders = null;
            List<string> knownApps = new List<string>();
            foreach (string registryPath in Definitions.connPacksRegistryKeyPaths)
            {
                // Missing or empty roots are skipped.
                RegistryKey iedKeys = Registry.LocalMachine.OpenSubKey(registryPath, false);

                if (iedKeys != null)
                {
                    if (iedKeys.SubKeyCount > 0)
                    {                       
                            if (iedKeys != null)
                            {
                                iedOBJSubFolders = iedKeys.GetSubKeyNames();
                                foreach (var subFolder in iedOBJSubFolders)
                                {
                                    // Names found under several registry roots are kept once, in
                                    // first-found order.
                                    if (!knownApps.Contains(subFolder))
                                    {
                                        knownApps.Add(subFolder);
                                    }
                                }

                                // This PCM key name is never offered as a connectivity package,
                                // even if it sits under a package root.
                                knownApps.Remove(Resources.strPCM600RegName1);
                            }                        
                    }
                }
            }

            return knownApps;
        }

        /// <summary>
        /// Buckets the package names that no configured group claimed, keys each bucket by name
        /// suffix, and lists each package's versions.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> GetNonGroupedVersions(List<string> packageNames)
        {
            string regSubGrpName = null;
            List<string> versionDirs = null;
            Dictionary<string, Dictionary<string, List<string>>> groupedVersions = new Dictionary<string, Dictionary<string, List<string>>>();
            Dictionary<string, Dictionary<string, List<string>>> prefixToVersions = new Dictionary<string, Dictionary<string, List<string>>>();
            // Grouping happens only if at least one of the package registry roots exists and has
            // subkeys. Otherwise the result is empty.
            if (DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces.Definitions.connPacksRegistryKeyPaths.Any(e =>
            {
                RegistryKey application = Registry.LocalMachine.OpenSubKey(e, false);
                if (application == null)
                {
                    return false;
                }

                return application.SubKeyCount > 0;
            }))
            {
                foreach (string packageName in packageNames)
                {
                    // Names longer than five characters are grouped by the text after the fifth
                    // character, with leading spaces removed. For example, "ABCDE Foo" and "VWXYZ
                    // Foo" both give the key "Foo" and land in one group. Names of five characters
                    // or fewer key as themselves.
                    if (packageName.Length > 5)
                    {
                        regSubGrpName = packageName.Substring(5).TrimStart();
                    }
                    else
                    {
                        regSubGrpName = packageName;
                    }

                    // A later package with the same suffix joins the existing bucket.
                    if (prefixToVersions.ContainsKey(regSubGrpName))
                    {
                        versionDirs = this.GetAvailableVersions(packageName);
                        prefixToVersions[regSubGrpName].Add(packageName, versionDirs);
                    }
                    else
                    {
                        var variantVersions = new Dictionary<string, List<string>>();
                        // The first package with a given suffix opens a new bucket.
                        variantVersions.Add(packageName, this.GetAvailableVersions(packageName));
                        prefixToVersions.Add(regSubGrpName, variantVersions);
                    }
                }
            }

            foreach (var unknownProductPrefix in prefixToVersions.Keys)
            {
                // A prefix group with a single member is keyed by that member's full name instead
                // of the shortened prefix.
                string groupKey = this.GetGroupKey(unknownProductPrefix, prefixToVersions[unknownProductPrefix]);
                groupedVersions.Add(groupKey, prefixToVersions[unknownProductPrefix]);
            }

            return groupedVersions;
        }

        /// <summary>
        /// For example, a bucket "Foo" holding only "ABCDE Foo" is keyed "ABCDE Foo", while a
        /// bucket holding "ABCDE Foo" and "VWXYZ Foo" stays "Foo".
        /// </summary>
        private string GetGroupKey(string groupPrefix, Dictionary<string, List<string>> dictionary)
        {
            string prefix = groupPrefix;
            // Only groups of exactly one entry are renamed. Groups of two or more keep the shared
            // suffix as their name.
            if (dictionary.Count == 1)
            {
                prefix = dictionary.Keys.ElementAt(0);
            }

            return prefix;
        }

        /// <summary>
        /// Lists the display versions of one package across all package roots. Only version keys
        /// that hold the release-version value are counted, and a version present under two roots
        /// is listed twice.
        /// </summary>
        private List<string> GetAvailableVersions(string packageName)
        {
            List<string> availableVersions = new List<string>();
            foreach (string registryPath in Definitions.connPacksRegistryKeyPaths)
            {
                // A root without this package is skipped.
                RegistryKey iedKeys = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + packageName, false);

                if (iedKeys != null)
                {
                    string[] variants = iedKeys.GetSubKeyNames();
                    if (variants != null)
                    {
                        foreach (string variant in variants)
                        {
                            RegistryKey variantRegKeys = iedKeys.OpenSubKey(variant);
                            if (variantRegKeys != null)
                            {
                                // A variant counts as available only if it holds the
                                // release-version value. Its display-name value is used when
                                // present, otherwise the subkey name.
                                object value = variantRegKeys.GetValue(Definitions.IED_REL_VERSION_REGKEY);
                                string tempVersion = variantRegKeys.GetValue(Definitions.IED_DISPLAY_NAME_REGKEY, variant).ToString();
                                // For the 650 package, the variant with this one key name is
                                // reported by its key name instead of its display name.
                                if (packageName == Resources.strIED650RegName)
                                {
                                    if (variant == Resources.strIED650RegName1)
                                    {
                                        tempVersion = variant;
                                    }
                                }

                                // The display text is read first but kept only for keys that have
                                // the release value.
                                if (value != null)
                                {
                                    availableVersions.Add(tempVersion);
                                }
                            }
                        }
                    }
                }
            }

            // Versions are sorted with VersionComparer, so callers get them in version order.
            availableVersions.Sort(new VersionComparer());
            return availableVersions;
        }

        /// <summary>
        /// Lists the display versions of a package for a non-grouped configured group and records
        /// display version to key name in iedgroupVersions. Unlike GetAvailableVersions, the result
        /// is not sorted, and keys are tested for Is64BitCompatible instead of the release-version
        /// value.
        /// </summary>
        private List<string> GetMappedAvailableVersions(string packageName, ConnPackGroup connPackGroup, Dictionary<string, Dictionary<string, string>> iedgroupVersions)
        {
            List<string> availableVersions = new List<string>();
            foreach (string registryPath in DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces.Definitions.connPacksRegistryKeyPaths)
            {
                RegistryKey iedKeys = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + packageName, false);

                if (iedKeys != null)
                {
                    string[] variants = iedKeys.GetSubKeyNames();
                    if (variants != null)
                    {
                        foreach (string key in variants)
                        {
                            RegistryKey connpackRegKey = iedKeys.OpenSubKey(key, false);
                            // Defaults to the key name. Only the two names handled below read a
                            // version from the key's values.
                            string tempVersion = key;
                            // Only version keys carrying an Is64BitCompatible value are counted.
                            if (connpackRegKey.GetValue("Is64BitCompatible") != null)
                            {
                                // For the 650 names, the shown version is read from the key's
                                // values. Keys that yield no version are skipped.
                                if (packageName == Resources.strIED650RegName || packageName == Resources.strIED650RegName1)
                                {
                                    // GetConnpackVersionFromRegistry returns empty when neither
                                    // version value exists, and the next check skips such keys.
                                    tempVersion = GetConnpackVersionFromRegistry(packageName, key);
                                }

                                if (string.IsNullOrEmpty(tempVersion))
                                {
                                    continue;
                                }

                                if (iedgroupVersions.ContainsKey(connPackGroup.IEDGroupName))
                                {
                                    // Records display version -> key name. The same display
                                    // version seen twice for one group makes Dictionary.Add throw
                                    // ArgumentException.
                                    iedgroupVersions[connPackGroup.IEDGroupName].Add(tempVersion, key);
                                }

                                // Accepted versions are listed in root order and then key order.
                                availableVersions.Add(tempVersion);
                            }
                        }
                    }
                }
            }

            return availableVersions;
        }

        /// <summary>
        /// Returns the installed versions of the variant named connPackRegKey within a grouped
        /// series, or null.
        /// </summary>
        private string[] GetVersionsInstalledFromGroupedIED(CompatibleIEDProductInstalled installedProduct, string connPackRegKey)
        {
            string[] onlyAvailableVersions = null;
            if (installedProduct.IEDProductGroup != null)
            {
                // Matches the variant by exact name. Returns null when the group has no variants
                // or no match.
                var iedProductGroupInstall = installedProduct.IEDProductGroup.Where(x => x.IEDVarientName == connPackRegKey);
                if (iedProductGroupInstall.Count() > 0)
                {
                    onlyAvailableVersions = iedProductGroupInstall.ElementAt(0).VersionInstalled;
                }
            }

            return onlyAvailableVersions;
        }

        /// <summary>
        /// keyName is a full path under HKEY_LOCAL_MACHINE; a missing key counts as not installed.
        /// </summary>
        private bool GetInstalledState(string keyName)
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName, false);
            if (regKey != null)
            {
                // A key counts as installed only if it exists and holds this value.
                if (regKey.GetValue(Resources.strspFullKeyInRegistry) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses every entry and returns the largest. For example, ["1.10", "1.9", "2.0"] gives
        /// 2.0, and 1.10 ranks above 1.9 because the parts compare as numbers.
        /// </summary>
        private Version GetHighestVersion(List<string> versionsInstalled)
        {
            List<Version> installedVersions = null;
            Version highestVersion = null;
            if (versionsInstalled.Count > 0)
            {
                installedVersions = new List<Version>();
                foreach (string version in versionsInstalled)
                {
                    // Throws FormatException on non-numeric text, and the exception passes to the
                    // caller.
                    Version installedVersion = new Version(version);
                    installedVersions.Add(installedVersion);
                }

                installedVersions.Sort();
                // After sorting, the last entry is the highest. An empty input returns null.
                highestVersion = installedVersions[installedVersions.Count - 1];
            }

            return highestVersion;
        }

        /// <summary>
        /// Checks one registry path for a version. For example, version "2.1" matches a subkey
        /// whose Version value is "2.1.5", because the test is a substring match.
        /// </summary>
        private bool IsConnectivityPackagesDataAvailable(string registryPath, string version)
        {
            string[] subKeyNames = null;
            RegistryKey iedNode = Registry.LocalMachine.OpenSubKey(registryPath, false);
            if (iedNode != null)
            {
                subKeyNames = iedNode.GetSubKeyNames();
                if (subKeyNames != null)
                {
                    foreach (string product in subKeyNames)
                    {
                        // Matches either a subkey named exactly as the version, or a subkey whose
                        // Version value contains it as text.
                        if (product == version)
                        {
                            return true;
                        }

                        // Each subkey is reopened by its full path from the local-machine root.
                        RegistryKey applicationNode =
                            Registry.LocalMachine.OpenSubKey(registryPath + "\\" + product, false);
                        object value = applicationNode.GetValue(Resources.strVersionRegName);
                        if (value != null)
                        {
                            if (value.ToString().Contains(version))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the display form of the active version stored in the list file for a package, or
        /// an empty string when the list has no entry. For example, if the list stores key "K1" and
        /// a root holds pkg\K1 with an IED version value "2.1", the result is "2.1".
        /// </summary>
        private string GetActiveVersion(string connPackRegName, ConnPack[] installedIEDProducts)
        {
            string activeVersion = string.Empty;
            if (installedIEDProducts != null)
            {

                // The first list entry with this exact package name wins.
                var activeVersions = installedIEDProducts.Where(x => x.Name == connPackRegName).Select(x => x.Version);

                if (activeVersions.Count() > 0)
                {
                    activeVersion = activeVersions.ElementAt(0).ToString();
                    if (string.IsNullOrEmpty(activeVersion))
                    {
                        return activeVersion;
                    }
                    if (connPackRegName == Resources.strPCM600PCMSWItemName || connPackRegName == Resources.strIXVATRORegName)  // for PCM only
                    {
                        // PCM package entries store the key name. The version shown comes from the
                        // key's values.
                        return GetConnpackVersionFromRegistry(connPackRegName, activeVersion);
                    }

                    // Roots are tried in order, and a root whose package key lacks the active
                    // version key is passed over.
                    foreach (string registryPath in Definitions.connPacksRegistryKeyPaths)
                    {
                        RegistryKey IEDKeys = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + connPackRegName, false);
                        if (IEDKeys != null)
                        {
                            // The stored value is used as a subkey name.
                            RegistryKey activeVersionNode = IEDKeys.OpenSubKey(activeVersion);
                            // For the 670 package, this one active value is returned as stored,
                            // without reading the registry version.
                            if (connPackRegName == Resources.strIED670RegName)
                            {
                                if (activeVersion == Resources.strPCM670RegName)
                                {
                                    return activeVersion;
                                }
                            }
                            if (activeVersionNode != null)
                            {
                                // Falls back to the stored key name when the key has no IED
                                // version value.
                                activeVersion = activeVersionNode.GetValue(Resources.strIEDVersionRegName, activeVersion).ToString();
                                return activeVersion;
                            }
                        }
                    }
                }
            }

            // When no root has the key, the stored value comes back unchanged.
            return activeVersion;
        }

        /// <summary>
        /// Reads the display version of one version key of a package. A root without the key, or
        /// with neither value set on it, lets the search move on to the next root.
        /// </summary>
        private string GetConnpackVersionFromRegistry(string iedRegName, string appVersion)
        {
            string connpackVersion = string.Empty;
            foreach (string registryPath in Definitions.connPacksRegistryKeyPaths)
            {
                RegistryKey iedOBJKeys = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + iedRegName, false);

                if (iedOBJKeys != null)
                {
                    string[] iedOBJSubFolders = iedOBJKeys.GetSubKeyNames();
                    if (iedOBJSubFolders != null)
                    {
                        // The first root holding the key decides. The IED version value wins;
                        // otherwise the connectivity package version value is used.
                        if (iedOBJSubFolders.Contains(appVersion))
                        {
                            // Opened read-only.
                            RegistryKey pkgVerNode = iedOBJKeys.OpenSubKey(appVersion, false);
                            if (pkgVerNode != null)
                            {
                                object iedVersion = pkgVerNode.GetValue(Resources.strIEDVersionRegName);
                                if (iedVersion != null)
                                {
                                    return iedVersion.ToString();
                                }

                                object connpackVersionValue = pkgVerNode.GetValue(Resources.strConnpackVersionRegName);
                                if (connpackVersionValue != null)
                                {
                                    // Split() with no arguments splits on whitespace, so "Package
                                    // 2.1.5" gives "2.1.5". The result is empty if neither value
                                    // exists under any root.
                                    connpackVersion = connpackVersionValue.ToString().Split().Last();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return connpackVersion;
        }

        /// <summary>
        /// For example, if regEntryMappings["P"] maps "2.1" to "K", then ("P", "2.1") returns "K",
        /// while ("P", "3.0") returns "3.0".
        /// </summary>
        private string GetRegistryConnpackVersion(string iedRegName, string appVersion)
        {
            // Returns appVersion unchanged when no mapping exists for the package or version.
            string connpackVersion = appVersion;
            // Unknown package names pass through unchanged.
            if (regEntryMappings.ContainsKey(iedRegName))
            {
                if (regEntryMappings[iedRegName].ContainsKey(appVersion))
                {
                    foreach (KeyValuePair<string, string> appvalue in regEntryMappings[iedRegName])
                    {
                        if (appvalue.Key == appVersion)
                        {
                            connpackVersion = appvalue.Value;
                            break;
                        }
                    }
                }
            }

            return connpackVersion;
        }

        /// <summary>
        /// Builds a map from package name to version mappings for up to two packages, using
        /// GetConnpackMappingInformation for each.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Get670ToolSetRegEntryMappings()
        {
            Dictionary<string, Dictionary<string, string>> iedToolSetConnpackFWMappings = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                // The 650 and PCM mappings are each added unless the 650 map itself has a key with
                // that name.
                Dictionary<string, string> ied650VersionMappings = GetConnpackMappingInformation(Resources.strIED650RegName);
                Dictionary<string, string> pcm600VersionMappings = GetConnpackMappingInformation(Resources.strPCM600PCMSWItemName);
                if (!ied650VersionMappings.ContainsKey(Resources.strIED650RegName))
                {
                    iedToolSetConnpackFWMappings.Add(Resources.strIED650RegName, ied650VersionMappings);
                }

                if (!ied650VersionMappings.ContainsKey(Resources.strPCM600PCMSWItemName))
                {
                    iedToolSetConnpackFWMappings.Add(Resources.strPCM600PCMSWItemName, pcm600VersionMappings);
                }
            }
            catch
            {
            }

            // An exception in the try block is discarded, and whatever entries were added before
            // it are returned.
            return iedToolSetConnpackFWMappings;
        }

        /// <summary>
        /// Maps each reported version to its version key name for one package across all roots. For
        /// example, key "K1" with an IED version value "2.1" adds "2.1" -&gt; "K1".
        /// </summary>
        private Dictionary<string, string> GetConnpackMappingInformation(string registryPath)
        {
            Dictionary<string, string> appFrameWorkVersionKeys = new Dictionary<string, string>();
            try
            {
                foreach (string parentPath in DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces.Definitions.connPacksRegistryKeyPaths)
                {
                    // registryPath is a package name appended to each root.
                    string keyPath = parentPath + "\\" + registryPath;
                    RegistryKey appVersionKeys = Registry.LocalMachine.OpenSubKey(keyPath, false);
                    if (appVersionKeys != null)
                    {
                        string[] appVersions = appVersionKeys.GetSubKeyNames();
                        if (appVersions != null)
                        {
                            foreach (string appVersion in appVersions)
                            {
                                RegistryKey appFirmwareVersionNode = appVersionKeys.OpenSubKey(appVersion, false);
                                if (appFirmwareVersionNode != null)
                                {
                                    // The IED version value is preferred; the consolidated value
                                    // is read only when it is absent.
                                    object value = appFirmwareVersionNode.GetValue(Resources.strIEDVersionRegName);
                                    if (value != null)
                                    {
                                        // Maps the reported version to its registry key name. If
                                        // two keys report the same version, the first one found is
                                        // kept.
                                        if (!appFrameWorkVersionKeys.ContainsKey(value.ToString()))
                                        {
                                            appFrameWorkVersionKeys.Add(value.ToString(), appVersion);
                                        }
                                    }
                                    else
                                    {
                                        object consolidatedConnpackVersion = appFirmwareVersionNode.GetValue(Resources.strConnPackageVersionRegName);
                                        if (consolidatedConnpackVersion != null)
                                        {
                                            // Uses the last whitespace-separated word of the
                                            // consolidated value, for example "Pack 1.3" gives
                                            // "1.3".
                                            string consolidatedKey = consolidatedConnpackVersion.ToString().Split().Last();
                                            if (!string.IsNullOrEmpty(consolidatedKey))
                                            {
                                                if (!appFrameWorkVersionKeys.ContainsKey(consolidatedKey))
                                                {
                                                    appFrameWorkVersionKeys.Add(consolidatedKey, appVersion);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // On an exception, the entries added so far are returned.
            return appFrameWorkVersionKeys;
        }

        /// <summary>
        /// Looks up the active-package list of one tool in a deserialized product list.
        /// </summary>
        private ConnPack[] GetConnPackList(ProductList productList, string productName)
        {
            // productList must not be null here, even though the list inside may be.
            if (productList.ConnPackLists != null)
            {
                // The lists are scanned in file order.
                foreach (var connPackList in productList.ConnPackLists)
                {
                    if (connPackList.ProductName == productName)
                    {
                        // Returns the first list whose product name matches exactly, or null if
                        // none matches. Callers treat null as "tool has no active list".
                        return connPackList.ConnPacks;
                    }
                }
            }

            return null;
        }
    }
}
