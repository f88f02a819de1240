/*
 * Turns PCM600's launch input into the lists of update items or connpack names to activate and
 * install. The XML-string constructor deserializes manifest items, then enriches them in
 * SubstractData from the dependency matrix configuration and MSI checks, and writes them back. The
 * argument-array constructor reads the PCM version and connpack names, then compares them in
 * BuildConnpackListsFromArguments with the registry and the matrix mappings. Each path fills only
 * its own lists; the other lists keep their defaults. Failures are logged through the exception
 * handler and not rethrown, so results can be partial.
 */
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Does all its work in a constructor; callers then read the results through the properties.
    /// </summary>
    class ArgumentsManager
    {
        #region - Private -

        /// <summary>
        /// Represents an Exception Handler Interface object
        /// </summary>
        private ExceptionHandler.ExceptionHandler mExceptionHandler;
        /// <summary>
        /// Represents a List of items
        /// </summary>
        private IList<string> mParameterList;
        /// <summary>
        /// Represents a List of items
        /// </summary>
        private IList<string> mConnpacksToBeActivated;
        /// <summary>
        /// Represents a List of items
        /// </summary>
        private IList<string> mConnpacksToBeInstalled;
        /// <summary>
        /// Holds the list of items to feed the version index
        /// </summary>
        private UpdateManagerItems mUpdateManagerItems;
        /// <summary>
        /// Holds the list of items to activate
        /// </summary>
        private List<UpdateManagerItem> mListOfItemsToBeActivated = new List<UpdateManagerItem>();
        /// <summary>
        /// Holds the list of items to be installed
        /// </summary>
        private List<UpdateManagerItem> mListOfItemsToBeInstalled = new List<UpdateManagerItem>();
        /// <summary>
        /// Holds the pcm version from the input if given
        /// </summary>
        private string mPcmVersion = string.Empty;
        /// <summary>
        /// Configuration object.
        /// </summary>
        private PCMConnPackDependencyMatrixConfiguration mpcmCPDMConfig;
        #endregion

        #region - Constructor -

        /// <summary>
        /// Initializes a new instance of the ArgumentsManager
        /// </summary>
        /// <param name="parameter"></param>
        public ArgumentsManager(string parameter, ExceptionHandler.ExceptionHandler exceptionHandler, PCMConnPackDependencyMatrixConfiguration pcmCPDMApplicableObject)
        {
            // Any exception from the steps below is logged as Mandatory and swallowed, so a partly
            // built object is returned instead of a throw.
            try
            {
                this.mExceptionHandler = exceptionHandler;
                this.mpcmCPDMConfig = pcmCPDMApplicableObject;

                // The raw input is logged before parsing, so it is on record even if
                // deserialization fails.
                this.mExceptionHandler.LogMessage(null, Constants.SuccessfullyProcessedArguments, parameter, ErrorSeverity.Info);

                // Deserialise the input parameter
                this.DeserializeInput(parameter);

                // Prepare the internal list with the sources and the tagets as applicable
                this.SubstractData();

                // Only when new connpacks are passed by PCM600 Download Not Required connpacks as well for Hardware Management
                this.mUpdateManagerItems.SerializeUmItemsInfo(this.mUpdateManagerItems, parameter);

                // The activate list is a full copy of the manifest items, so its count equals the
                // manifest count; the install count is lower by the items found installed. For
                // example, 10 manifest items with 3 installed are logged as 10, 10 and 7.
                string detailedMessage = String.Format("Number of items read from Manifest: {0}; Number of Connpacks to be Activated sent from PCM600: {1}; Number of Connpacks to be Installed sent from PCM600: {2}", this.mUpdateManagerItems.UMItems.Count, this.mListOfItemsToBeActivated.Count, this.mListOfItemsToBeInstalled.Count);
                this.mExceptionHandler.LogMessage(null, null, detailedMessage, ErrorSeverity.Info);
            }
            catch (Exception ex)
            {
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseException, ErrorSeverity.Mandatory);
            }
        }

        /// <summary>
        /// Array path: only ConnpacksToBeActivated, ConnpacksToBeInstalled and PCMVersion are
        /// filled; the UpdateManagerItem lists stay empty.
        /// </summary>
        public ArgumentsManager(string[] args, ExceptionHandler.ExceptionHandler exceptionHandler, PCMConnPackDependencyMatrixConfiguration pcmCPDMApplicableObject)
        {
            try
            {
                this.mExceptionHandler = exceptionHandler;
                this.mpcmCPDMConfig = pcmCPDMApplicableObject;
                // Arguments are joined with single spaces, so {"a", "b"} is logged as "a b".
                this.mExceptionHandler.LogMessage(null, Constants.SuccessfullyProcessedArguments, String.Join(" ", args), ErrorSeverity.Info);
                // Deserialise the input
                this.DeserialiseMode1PCMData(args);
                // Depends on mParameterList and mPcmVersion set by the previous call; a null
                // parameter list makes the first line of this method throw into the catch below.
                this.BuildConnpackListsFromArguments();
                // The activated count always equals the argument count, because every remaining
                // argument is activated.
                string detailedMessage = String.Format("Number of Arguments sent from PCM600: {0}; Number of Connpacks to be Activated sent from PCM600: {1}; Number of Connpacks to be Installed sent from PCM600: {2}", this.mParameterList.Count, this.mConnpacksToBeActivated.Count, this.mConnpacksToBeInstalled.Count);
                this.mExceptionHandler.LogMessage(null, null, detailedMessage, ErrorSeverity.Info);
            }
            catch (Exception ex)
            {
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseException, ErrorSeverity.Mandatory);
            }
        }

        #endregion

        #region - Class Methods -

        /// <summary>
        /// Prepares the lists of <see cref="UpdateManagerItem"/> items to be activated and to be installed
        /// </summary>
        private void SubstractData()
        {
            // All items read form ConnpackManifest, includes all PHX, PCMSE, LCD variants
            this.mListOfItemsToBeActivated = new List<UpdateManagerItem>(this.mUpdateManagerItems.UMItems);
            // Both lists start as copies of the same item references, and only the install list
            // shrinks. Flags and sub-items set below also show in mUpdateManagerItems.UMItems,
            // which the constructor then passes to SerializeUmItemsInfo.
            this.mListOfItemsToBeInstalled = new List<UpdateManagerItem>(this.mUpdateManagerItems.UMItems);

            /* Reading products and variants from the ConnpackDependencyMatrix configuration.
             For each product we get the connpacks whose name matches the product and look which one has the same version number,
             then we assign a DownloadID to know which package is to be downloaded or not during the activation.
             */
            if (this.mpcmCPDMConfig is not null)
            {
                // Without a configuration or products, nothing is enriched and both lists keep
                // every manifest item.
                if (this.mpcmCPDMConfig.Products is not null)
                {
                    foreach (var product in this.mpcmCPDMConfig.Products)
                    {
                        if (product is not null)
                        {
                            // Connpack part 
                            if (product.TypeDataIntegrationType == IEDTypeDataIntegrationType.ConnPack)
                            {
                                // A non-empty RegistryKey wins over IEDType as the name to match.
                                string productType = string.IsNullOrEmpty(product.RegistryKey) ? product.IEDType : product.RegistryKey;
                                // Names match after Constants.TextAndUnderscore matches are
                                // removed and both sides are lowercased. ToList takes a snapshot,
                                // so several manifest items can match one product and each is
                                // handled.
                                foreach (var item in this.mUpdateManagerItems.UMItems.Where(a => Regex.Replace(a.Name, Constants.TextAndUnderscore, string.Empty).ToLower() == Regex.Replace(productType, Constants.TextAndUnderscore, string.Empty).ToLower()).ToList())
                                {
                                    // Each connpack entry of the product is checked, so if several
                                    // have the item's version, the last one's DownloadID stays.
                                    IEDConnPack[] connpacks = product.IEDConnPack;
                                    for (int i = 0; i < connpacks.Length; i++)
                                    {
                                        IEDConnPack connpacksInformation = connpacks[i];
                                        // This is exact text equality, so version formats must
                                        // agree: "2.1" does not match "2.1.0".
                                        if (item.Version.ToString() == connpacksInformation.Version)
                                        {
                                            item.DownloadID = connpacksInformation.ConnPack.DownloadID;
                                            item.ItemType = UpdateManagerItemType.ConnectivityPackageDependency;
                                            item.IsRequiredToCreateObjectInPCM600 = true;

                                            // An installed MSI means nothing to install.
                                            // List.Remove does nothing when the item is already
                                            // gone, so repeated matches are harmless.
                                            if (Helpers.CheckMsiInstalled(connpacksInformation.ConnPack.MsiPackageID))
                                            {
                                                this.mListOfItemsToBeInstalled.Remove(item);
                                                item.IsInstalled = item.IsDownloaded = true;
                                            }
                                        }
                                    }
                                }
                            }

                            /************************************************
                             * Start of Hardware related modifications
                             ************************************************/

                            // Add Variants supported with thier selected connpacks for showing hardware information in Management tab
                            IEDVariants[] variants = product.Variants;
                            // Runs for each non-null product, whatever its
                            // TypeDataIntegrationType.
                            for (int i = 0; i < variants.Length; i++)
                            {
                                IEDVariants variant = variants[i];
                                // Same fallback as for products: a non-empty
                                // VariantTypeRegistryKey wins over VariantType.
                                string variantName = string.IsNullOrEmpty(variant.VariantTypeRegistryKey) ? variant.VariantType : variant.VariantTypeRegistryKey;
                                // Variant matching strips
                                // Constants.TextLargerThanOneNumbersUnderscore instead of the
                                // product pattern, again without regard to case.
                                foreach (var item in this.mUpdateManagerItems.UMItems.Where(a => Regex.Replace(a.Name, Constants.TextLargerThanOneNumbersUnderscore, string.Empty).ToLower() == Regex.Replace(variantName, Constants.TextLargerThanOneNumbersUnderscore, string.Empty).ToLower()).ToList())
                                {
                                    // Pick lcd hardware based on version
                                    foreach (var lcdHardwareVersion in variant.HardwareVersion)
                                    {
                                        // Only the hardware version whose text equals the item's
                                        // version drives the changes below.
                                        if (item.Version.ToString() == lcdHardwareVersion.HardwareVersion)
                                        {
                                            // Set the item type (Hardware), the object is not required to be created in PCM600
                                            item.ItemType = UpdateManagerItemType.Hardware;
                                            // The hardware item itself is not created in PCM600;
                                            // its module sub-items below are.
                                            item.IsRequiredToCreateObjectInPCM600 = false;

                                            // Starts true, so a hardware version with no module
                                            // versions counts as fully installed.
                                            bool areAllModuleMsisInstalled = true;
                                            IEDVariantsVersion[] variantVersions = lcdHardwareVersion.VariantVersions;
                                            for (int j = 0; j < variantVersions.Length; j++)
                                            {
                                                // One sub-item per module version; each carries the
                                                // parent's name and its own version and DownloadID.
                                                IEDVariantsVersion variantVersionInfomration = variantVersions[j];
                                                UpdateManagerItem variantVersion = new UpdateManagerItem
                                                {
                                                    Name = item.Name,
                                                    Version = variantVersionInfomration.VariantVersion,
                                                    DownloadID = variantVersionInfomration.IEDModule.DownloadID,
                                                    ItemType = UpdateManagerItemType.HardwareDependency,
                                                    IsRequiredToCreateObjectInPCM600 = true,
                                                };

                                                // One missing module MSI clears the flag. For
                                                // example, with 3 modules of which 1 is missing, the
                                                // item stays in the install list; 2 sub-items are
                                                // marked installed and 1 is not.
                                                if (!Helpers.CheckMsiInstalled(variantVersionInfomration.IEDModule.MsiPackageID))
                                                {
                                                    areAllModuleMsisInstalled = false;
                                                    variantVersion.IsInstalled = false;
                                                }
                                                else
                                                {
                                                    variantVersion.IsInstalled = variantVersion.IsDownloaded = true;
                                                }
                                                // Sub-items are appended, so each matching hardware
                                                // version or variant adds its own set to the same
                                                // item.
                                                item.AddSubItem(variantVersion);
                                            }
                                            // Only when every module MSI is present is the
                                            // hardware item marked installed and taken off the
                                            // install list.
                                            if (areAllModuleMsisInstalled)
                                            {
                                                item.IsInstalled = item.IsDownloaded = true;
                                                this.mListOfItemsToBeInstalled.Remove(item);
                                            }
                                        }
                                    }

                                }
                            }
                            /************************************************
                            * End of Hardware related modifications
                            ************************************************/
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the data provided via parameter in the form of an XML file <see cref="UpdateManagerItem"/> items
        /// </summary>
        private void DeserializeInput(string parameter)
        {
            try
            {
                // The fresh instance is only used to call DeserializeUmItemsInfo; its result
                // replaces it. If the result is not an UpdateManagerItems, the as cast gives null
                // and the next line throws.
                this.mUpdateManagerItems = new UpdateManagerItems();
                this.mUpdateManagerItems = this.mUpdateManagerItems.DeserializeUmItemsInfo(parameter) as UpdateManagerItems;
                // In this path the PCM version comes from the XML, not from the arguments.
                this.mPcmVersion = this.mUpdateManagerItems.PCMVersion;
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, so the constructor goes on and SubstractData may then fail
                // into the constructor's catch.
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseExceptionXml, ErrorSeverity.Mandatory);
            }
        }

        /// <summary>
        /// Determines which of the given connpacks have to be installed before the activation
        /// </summary>
        private void BuildConnpackListsFromArguments()
        {
            Version latestInstalledVersion;
            Version versionToBeActivated;
            // Every argument is activated, whatever its install state; the activation list is not
            // changed afterwards. This line is outside the try, so a null parameter list throws to
            // the constructor.
            this.mConnpacksToBeActivated = new List<string>(this.mParameterList);
            this.mConnpacksToBeInstalled = new List<string>();
            try
            {
                // The registry state is read once and reused for every argument.
                IList<InstalledConnpackInformation> installedConnpacks = this.ReadInstalledConnpacks();
                IList<PCM600ConnpackMappingInformation> mappingInformation = this.GetPCM600ConnpackMappings();

                foreach (var connpackName in this.mParameterList)
                {
                    // Any connpack not found in the registry, with names compared after removing
                    // Constants.TextAndNumbersAndUnderscore matches, is queued for install.
                    if (installedConnpacks.Any(a => Regex.Replace(a.ConnpackName.ToLower(), Constants.TextAndNumbersAndUnderscore, string.Empty) == Regex.Replace(connpackName.ToLower().ToLower(), Constants.TextAndNumbersAndUnderscore, string.Empty)))
                    {
                        // This lookup uses Constants.TextAndUnderscore instead. If it finds no
                        // entry, or the entry has no versions, the connpack is queued for install
                        // by the else branch.
                        InstalledConnpackInformation installedConnpackInfo = installedConnpacks.Where(a => Regex.Replace(a.ConnpackName.ToLower(), Constants.TextAndUnderscore, string.Empty) == Regex.Replace(connpackName.ToLower().ToLower(), Constants.TextAndUnderscore, string.Empty)).FirstOrDefault();
                        if (installedConnpackInfo is not null && installedConnpackInfo.InstalledCPVersions.Count > 0)
                        {
                            // Exact, case-sensitive equality between the registry key name and the
                            // matrix name. If nothing matches, the connpack is only activated, not
                            // installed.
                            IEnumerable<PCM600ConnpackMappingInformation> filterConnpackInformation = mappingInformation.Where(a => a.ConnpackName == installedConnpackInfo.ConnpackName);
                            if (filterConnpackInformation.Count() > 0)
                            {
                                // Only the first mapping entry with that name is used. Its rows
                                // are kept where PCM600Version equals mPcmVersion, so with no
                                // version in the arguments only rows with an empty version match.
                                IEnumerable<string> cPVersions = filterConnpackInformation.FirstOrDefault().PCM600CPMappingList.Where(this.IsMappingForPcmVersion).Select(a => a.ConnpackVersion);
                                if (cPVersions.Count() > 0)
                                {
                                    // The first matching connpack version is used. Text that new
                                    // Version cannot parse throws into the catch, which stops the
                                    // loop for all remaining arguments.
                                    string item = cPVersions.FirstOrDefault().ToString();
                                    versionToBeActivated = new Version(item);
                                    // Installed versions that do not parse become null, and Max
                                    // skips them.
                                    latestInstalledVersion = installedConnpackInfo.InstalledCPVersions.Select(v => Version.TryParse(v, out Version installed) ? installed : null).Max();
                                    // The exact required version text is already installed, so the
                                    // connpack is only activated.
                                    if (installedConnpackInfo.InstalledCPVersions.Contains(item))
                                    {
                                        continue; // do no install just activate
                                    }

                                    // Installs when the newest installed version is not above the
                                    // required one. For example, installed {"2.0.1", "2.1.0"} with
                                    // "2.2.0" required is added; installed {"2.3.0"} is not.
                                    if (latestInstalledVersion.CompareTo(versionToBeActivated) <= 0)
                                    {
                                        this.mConnpacksToBeInstalled.Add(connpackName);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No installed version found, set it for install
                            this.mConnpacksToBeInstalled.Add(connpackName);
                        }
                    }
                    else
                    {
                        this.mConnpacksToBeInstalled.Add(connpackName);
                    }
                }
            }
            catch (Exception ex)
            {
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseException, ErrorSeverity.Mandatory);
            }
        }

        /// <summary>
        /// Reads the connpack names and the PCM version from the given arguments
        /// </summary>
        private void DeserialiseMode1PCMData(string[] parameters)
        {
            try
            {
                // The version is looked up in the full array before any entries are removed.
                this.mPcmVersion = FindPcmVersion(parameters);
                this.mParameterList = parameters.ToList();
                // List.Remove drops only the first occurrence of each marker. Constants.FromPcm600
                // is the first of them.
                this.mParameterList.Remove(Constants.ConnpackManifestParameter);
                // List.Remove drops the first match only and does nothing when the marker is
                // absent. Whatever stays in the list is treated as connpack names.
                this.mParameterList.Remove(Constants.ConnpackManifestArgument);
                // The version argument is removed so it is not taken as a connpack name.
                if (string.IsNullOrEmpty(mPcmVersion) == false)
                    this.mParameterList.Remove(this.mPcmVersion);
            }
            catch (Exception ex)
            {
                // Logged and swallowed; mParameterList may then be null, which makes the next step
                // throw.
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseExceptionXml, ErrorSeverity.Mandatory);
            }
        }

        /// <summary>
        /// Deserializes the data provided via parameter as an array <see cref="PCMMatrixConfigResult"/> items
        /// </summary>
        private IList<PCM600ConnpackMappingInformation> GetPCM600ConnpackMappings()
        {
            // Never returns null; with no configuration the list is empty.
            List<PCM600ConnpackMappingInformation> cPVersionInfo = new List<PCM600ConnpackMappingInformation>();
            if (this.mpcmCPDMConfig is not null)
            {
                if (this.mpcmCPDMConfig.Products is not null)
                {
                    foreach (var product in this.mpcmCPDMConfig.Products)
                    {
                        if (product is not null)
                        {
                            // Connpack products give one mapping entry each, named after the
                            // product.
                            if (product.TypeDataIntegrationType == IEDTypeDataIntegrationType.ConnPack)
                            {
                                if (product.PCM600ConnPackVersionSupported is not null)
                                {
                                    // Each row pairs a PCM600 registry version with the connpack
                                    // version dedicated to it.
                                    IList<PCM600Mapping> cpVersion = product.PCM600ConnPackVersionSupported.Select(a => new PCM600Mapping { PCM600Version = a.PCM600RegistryVersion, ConnpackVersion = a.DedicatedConnPack }).ToList();
                                    // Unlike SubstractData, only a null RegistryKey falls back to
                                    // IEDType; an empty one is used as the name.
                                    cPVersionInfo.Add(new PCM600ConnpackMappingInformation { ConnpackName = product.RegistryKey is not null ? product.RegistryKey : product.IEDType, PCM600CPMappingList = cpVersion });
                                }
                            }
                            else if (product.TypeDataIntegrationType == IEDTypeDataIntegrationType.Hardware)
                            {
                                // Hardware products give one mapping entry per variant that has
                                // supported-version data.
                                foreach (IEDVariants variants in product.Variants)
                                {
                                    if (variants is not null)
                                    {
                                        if (variants.PCM600ConnPackVersionSupported is not null)
                                        {
                                            IList<PCM600Mapping> cpVersion = variants.PCM600ConnPackVersionSupported.Select(a => new PCM600Mapping { PCM600Version = a.PCM600RegistryVersion, ConnpackVersion = a.DedicatedConnPack }).ToList();
                                            // Same null-only fallback, here from
                                            // VariantTypeRegistryKey to VariantType.
                                            cPVersionInfo.Add(new PCM600ConnpackMappingInformation { ConnpackName = variants.VariantTypeRegistryKey is not null ? variants.VariantTypeRegistryKey : variants.VariantType, PCM600CPMappingList = cpVersion });
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            // Names can repeat across entries; BuildConnpackListsFromArguments uses the first
            // entry with a matching name.
            return cPVersionInfo;
        }

        /// <summary>
        /// Deserializes the data provided via parameter as an array <see cref="InstalledConnpackInformation"/> items
        /// </summary>
        private IList<InstalledConnpackInformation> ReadInstalledConnpacks()
        {
            List<InstalledConnpackInformation> results = new List<InstalledConnpackInformation>();
            try
            {
                // Each configured path under HKEY_LOCAL_MACHINE is opened read-only; a path that
                // is missing is skipped.
                foreach (var connPackKey in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey connpackRegKey = null, rootRegKey, subKey;
                    string[] dedicatedSubKeys = null;

                    rootRegKey = Registry.LocalMachine.OpenSubKey(connPackKey, false);
                    if (rootRegKey is not null)
                    {
                        dedicatedSubKeys = rootRegKey.GetSubKeyNames();
                        foreach (var connPackName in dedicatedSubKeys)
                        {
                            // A sub-key named exactly Constants.HotfixValue is not a connpack and
                            // is skipped; the comparison is case-sensitive.
                            if (connPackName.Equals(Constants.HotfixValue))
                            {
                                continue;
                            }
                            connpackRegKey = rootRegKey.OpenSubKey(connPackName);

                            List<string> installedConnpackVersions = new List<string>();
                            // A connpack found under several root paths merges into one entry. The
                            // existing version list is reused by reference, so the additions below
                            // land in that entry.
                            InstalledConnpackInformation connpackInfo = results.FirstOrDefault(a => a.ConnpackName == connPackName);
                            if (connpackInfo is not null)
                            {
                                installedConnpackVersions = connpackInfo.InstalledCPVersions;
                            }
                            else
                            {
                                results.Add(new InstalledConnpackInformation { ConnpackName = connPackName, InstalledCPVersions = installedConnpackVersions });
                            }

                            // A connpack key with no subkeys still gets an entry, with an empty
                            // version list. BuildConnpackListsFromArguments treats that as not installed.
                            if (connpackRegKey.GetSubKeyNames().Length != 0)
                            {
                                string[] subKeyNames = connpackRegKey.GetSubKeyNames();
                                foreach (var subKeyName in subKeyNames)
                                {
                                    subKey = connpackRegKey.OpenSubKey(subKeyName);
                                    // Version sub-keys carrying
                                    // Constants.InstalledInCustomerLocationValue are skipped and
                                    // do not count as installed.
                                    if (subKey.GetValue(Constants.InstalledInCustomerLocationValue) is not null)
                                    {
                                        continue;
                                    }

                                    // The version text comes from the
                                    // Constants.InstalledCPVersionValue value when present,
                                    // otherwise from the sub-key name. For example, a sub-key
                                    // "1.0" without that value records "1.0".
                                    installedConnpackVersions.Add(subKey.GetValue(Constants.InstalledCPVersionValue) is not null ? subKey.GetValue(Constants.InstalledCPVersionValue).ToString() : subKeyName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a registry error, the entries gathered so far are still returned.
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseException, ErrorSeverity.Mandatory);
            }
            return results;
        }

        /// <summary>
        /// Find out if the PCM version is the second param
        /// </summary>
        private string FindPcmVersion(string[] parameters)
        {
            try
            {
                List<string> params_ = parameters.ToList();

                // IndexOf returns -1 when the marker is absent, and the fromPcm600Index >= 0 check
                // then makes this return empty.
                int fromPcm600Index = params_.IndexOf(Constants.FromPcm600);
                // A version needs one argument after the marker. For example, for [m, v] with m
                // equal to Constants.FromPcm600, the index is 0 and the count 2 is greater than 1,
                // so v is checked.
                if (params_.Count > fromPcm600Index + 1 && fromPcm600Index >= 0)
                {
                    if (params_[fromPcm600Index + 1] is not null)
                    {
                        // The whole argument is returned when it contains the Constants.PCMVersion
                        // text as an exact substring, not just the matched part.
                        if (params_[fromPcm600Index + 1].Contains(Constants.PCMVersion))
                        {
                            return params_[fromPcm600Index + 1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mExceptionHandler.LogMessage(ex, ex.Message, Constants.ArgumentsManagerDeserialiseException, ErrorSeverity.Mandatory);
            }
            // Empty when there is no marker, no following argument, no match, or an error.
            return string.Empty;
        }

        /// <summary>
        /// Whether the mapping is for the PCM600 version given in the arguments
        /// </summary>
        /// <param name="mapping"></param>
        /// <returns></returns>
        private bool IsMappingForPcmVersion(PCM600Mapping mapping)
        {
            // Exact, case-sensitive comparison with the version found in the arguments.
            return mapping.PCM600Version == this.mPcmVersion;
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Gets the <see cref="IList{string}"/> ConnpacksToBeActivated
        /// </summary>
        public IList<string> ConnpacksToBeActivated
        {
            // Null in the XML path, where this list is never assigned.
            get { return this.mConnpacksToBeActivated; }
        }

        /// <summary>
        /// Gets the <see cref="IList{string}"/> ConnpacksToBeInstalled
        /// </summary>
        public IList<string> ConnpacksToBeInstalled
        {
            // Null in the XML path; in the array path it holds only names judged not installed at
            // the required version.
            get { return this.mConnpacksToBeInstalled; }
        }

        /// <summary>
        /// Gets the <see cref="List{string}"/> ListOfItemsToBeActivated
        /// </summary>
        public List<UpdateManagerItem> ListOfItemsToBeActivated
        {
            // Returns the live list, so a caller's changes affect this object; it is empty in the
            // array path.
            get { return this.mListOfItemsToBeActivated; }
        }

        /// <summary>
        /// Gets the <see cref="List{string}"/> ListOfItemsToBeInstalled
        /// </summary>
        public List<UpdateManagerItem> ListOfItemsToBeInstalled
        {
            // Live list; holds the manifest items left after installed connpacks and fully
            // installed hardware were removed.
            get { return this.mListOfItemsToBeInstalled; }
        }

        /// <summary>
        /// Gets the <see cref="string"/> PCMVersion
        /// </summary>
        public string PCMVersion
        {
            // Empty string when the arguments hold no version; in the XML path it is whatever the
            // deserialized items carried.
            get { return this.mPcmVersion; }
        }

        #endregion
    }
}
