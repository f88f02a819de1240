using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Marks on the products read from the update files what this machine holds, before download
    /// and install commands are chosen from them: a package is installed when Windows Installer
    /// lists its product code (a hotfix when its key is below its product's hotfix registry path),
    /// a connpack version is supported when a tool installed here maps to it, a package is
    /// downloaded when its installer lies where its download puts it, and an update is
    /// recommended when it is for what is installed or supported here.
    /// </summary>
    public class ReadCurrentMachineConfiguration
    {
        #region - Public Methods -

        /// <summary>
        /// Sets the installed, supported, recommended and downloaded flags (and download paths) of
        /// every configuration given; a null configuration is skipped. Recommended are the updates
        /// of a tool or SAB version installed here (of its hotfixes only the newest, the last to
        /// install, when the update file asks for the latest only), every general and
        /// update-manager update, the connpack dedicated to a tool installed here with its
        /// languages, and the modules of a hardware version supported here; the screens leave out
        /// what is installed.
        /// </summary>
        public void ReadCurrentMachineSetting(PCMProductConfiguration pcmProductConfiguration, SABProductConfiguration sabProductConfiguration,
            GeneralProductUpdatesConfiguration generalProductUpdatesConfiguration, UpdateManagerUpdatesConfiguration updateManagerUpdatesConfiguration,
            PCMConnPackDependencyMatrixConfiguration pcmConnPackDependencyMatrix, IUpdateManagerConfiguration configuration)
        {
            ReadInstalled(pcmProductConfiguration?.Products, p => p.MsiGuid, (p, installed) => p.IsInstalled = installed);
            ReadInstalled(sabProductConfiguration?.Products, p => p.MsiGuid, (p, installed) => p.IsInstalled = installed);
            ReadInstalled(generalProductUpdatesConfiguration?.Products, p => p.Product?.MsiPackageID ?? Guid.Empty, (p, installed) => p.IsInstalled = installed);
            ReadInstalled(updateManagerUpdatesConfiguration?.Products_V2, p => p.Product?.MsiPackageID ?? Guid.Empty, (p, installed) => p.IsInstalled = installed);

            // The folders the download commands use for tool, SAB, general and update-manager
            // packages: below the spared folder or, in offline installation mode, the offline
            // source, where they have other names.
            string[] folders = DownloadInstallCommandUtility.GetDownloadLocations(configuration);
            foreach (PCMProducts product in pcmProductConfiguration?.Products ?? new PCMProducts[0])
            {
                string folder = Path.Combine(folders[0], product.Version);
                int newest = (product.PCMProductHotFixes ?? new ProductHotFix[0]).Select(h => h.InstallOrder).DefaultIfEmpty().Max();
                ReadHotFixesInstalled(product.PCMProductHotFixes, h => product.HotFixRegistryPath, h => h.HotFixID, h => h.RollUpHotFixIDs, (h, installed) => h.IsInstalled = installed);
                ReadHotFixesInstalled(product.PCMProductHotFixes?.SelectMany(h => h.LangAddonHotFixes ?? new LanguageAddOnHotFix[0]), l => l.HotFixRegistryPath, l => l.HotFixID, l => l.RollUpHotFixIDs, (l, installed) => l.IsInstalled = installed);
                foreach (ProductHotFix hotFix in product.PCMProductHotFixes ?? new ProductHotFix[0])
                {
                    hotFix.IsDownloaded = File.Exists(hotFix.DownloadPath = DownloadPath(hotFix.PCMHotFix, folder, hotFix.PCMProductHotFix));
                    hotFix.IsRecommended = product.IsInstalled && (!product.RecommendLatestHotFixOrRollupOnly || hotFix.InstallOrder == newest);
                    foreach (LanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new LanguageAddOnHotFix[0])
                    {
                        languageHotFix.IsDownloaded = File.Exists(languageHotFix.DownloadPath = DownloadPath(languageHotFix.LanguageAddOnHotFixItem, folder, hotFix.PCMProductHotFix, languageHotFix.PCMProductHotFixLanguageAddOn));
                        languageHotFix.IsRecommended = hotFix.IsRecommended;
                    }
                }

                foreach (ProductLanguageAddOn languageAddOn in product.PCMProductLanguageAddOns ?? new ProductLanguageAddOn[0])
                {
                    languageAddOn.IsDownloaded = File.Exists(languageAddOn.DownloadPath = DownloadPath(languageAddOn.LanguageAddOn, folder, languageAddOn.PCMProductLanguageAddOn));
                    languageAddOn.IsRecommended = product.IsInstalled;
                }

                foreach (ProductAddOn addOn in product.PCMProductAddOns ?? new ProductAddOn[0])
                {
                    addOn.IsDownloaded = File.Exists(addOn.DownloadPath = DownloadPath(addOn.AddOn, folder, addOn.ProductName));
                    addOn.IsRecommended = product.IsInstalled;
                }
            }

            foreach (SABProducts product in sabProductConfiguration?.Products ?? new SABProducts[0])
            {
                string folder = Path.Combine(folders[1], product.Version);
                int newest = (product.SABProductHotFixes ?? new SABProductHotFix[0]).Select(h => h.InstallOrder).DefaultIfEmpty().Max();
                ReadHotFixesInstalled(product.SABProductHotFixes, h => product.HotFixRegistryPath, h => h.HotFixID, h => h.RollUpHotFixIDs, (h, installed) => h.IsInstalled = installed);
                ReadHotFixesInstalled(product.SABProductHotFixes?.SelectMany(h => h.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0]), l => l.HotFixRegistryPath, l => l.HotFixID, l => l.RollUpHotFixIDs, (l, installed) => l.IsInstalled = installed);
                foreach (SABProductHotFix hotFix in product.SABProductHotFixes ?? new SABProductHotFix[0])
                {
                    hotFix.IsDownloaded = File.Exists(hotFix.DownloadPath = DownloadPath(hotFix.SABHotFix, folder, hotFix.ProductHotFix));
                    hotFix.IsRecommended = product.IsInstalled && (!product.RecommendLatestHotFixOrRollupOnly || hotFix.InstallOrder == newest);
                    foreach (SABLanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0])
                    {
                        languageHotFix.IsDownloaded = File.Exists(languageHotFix.DownloadPath = DownloadPath(languageHotFix.LanguageAddOnHotFixItem, folder, hotFix.ProductHotFix, languageHotFix.SABProductHotFixLanguageAddOn));
                        languageHotFix.IsRecommended = hotFix.IsRecommended;
                    }
                }

                foreach (SABProductLanguageAddOn languageAddOn in product.SABProductLanguageAddOns ?? new SABProductLanguageAddOn[0])
                {
                    languageAddOn.IsDownloaded = File.Exists(languageAddOn.DownloadPath = DownloadPath(languageAddOn.LanguageAddOn, folder, languageAddOn.ProductLanguageAddOn));
                    languageAddOn.IsRecommended = product.IsInstalled;
                }

                foreach (SABProductAddOn addOn in product.SABProductAddOns ?? new SABProductAddOn[0])
                {
                    addOn.IsRecommended = product.IsInstalled;
                }
            }

            foreach (OtherProducts product in generalProductUpdatesConfiguration?.Products ?? new OtherProducts[0])
            {
                product.IsDownloaded = File.Exists(product.DownloadPath = DownloadPath(product.Product, folders[2], product.ProductTypeName));
                product.IsRecommended = true;
            }

            foreach (UMUpdate_V2 update in updateManagerUpdatesConfiguration?.Products_V2 ?? new UMUpdate_V2[0])
            {
                update.IsDownloaded = File.Exists(update.DownloadPath = DownloadPath(update.Product, folders[3], update.ProductTypeName));
                update.IsRecommended = true;
            }

            if (pcmConnPackDependencyMatrix?.Products == null)
            {
                return;
            }

            // Tool key names under Products; Mono's registry gives them in lower case.
            HashSet<string> installedTools = new HashSet<string>(new ConfigurationManager().GetInstalledToolNames().Keys, StringComparer.OrdinalIgnoreCase);
            foreach (IEDProducts product in pcmConnPackDependencyMatrix.Products.Where(p => p != null))
            {
                // The device type's folder of the connpack download commands, below the spared
                // folder or, in offline installation mode, the offline source.
                string iedFolder = Path.Combine(configuration.IsOfflineInstalltionMode ? configuration.OfflineServerPath : configuration.SparedFilesLocation, "PCM_IEDTempDwnld", product.IEDType);
                ReadConnPacks(product.IEDConnPack, product.PCM600ConnPackVersionSupported, installedTools, iedFolder);
                ReadInstalled(product.Languages, l => Code(l.LanguageAddOn), (l, installed) => l.IsInstalled = installed);
                ReadInstalled(product.DocumentationItems, d => Code(d.Documentation), (d, installed) => d.IsInstalled = installed);
                ReadInstalled(product.PreConfigurationItems, c => Code(c.PreConfiguration), (c, installed) => c.IsInstalled = installed);
                ReadInstalled(product.ACTTemplateItems, t => Code(t.ACTTemplate), (t, installed) => t.IsInstalled = installed);
                ReadDownloaded(iedFolder, product.Languages, product.DocumentationItems, product.PreConfigurationItems);

                foreach (IEDVariants variant in product.Variants ?? new IEDVariants[0])
                {
                    IEnumerable<string> supportedConnPacks = ReadConnPacks(variant.ConnPack, variant.PCM600ConnPackVersionSupported ?? product.PCM600ConnPackVersionSupported, installedTools, iedFolder)
                        .Concat(product.IEDConnPack?.Where(c => c.IsSupported).Select(c => c.Version) ?? new string[0]);
                    ConnPackHardwareVersionMapping[] hardwareMappings = variant.ConnPackHardwareVersionSupported ?? product.ConnPackHardwareVersionSupported ?? new ConnPackHardwareVersionMapping[0];
                    foreach (IEDHardware hardware in variant.HardwareVersion ?? new IEDHardware[0])
                    {
                        // A hardware version is supported when a supported connpack version lists it.
                        hardware.IsSupported = hardwareMappings.Any(m => supportedConnPacks.Contains(m.ConnPackVersion) && m.HardwareVersionSupported != null && m.HardwareVersionSupported.Contains(hardware.HardwareVersion));
                        ReadInstalled(hardware.VariantVersions, v => Code(v.IEDModule), (v, installed) => v.IsInstalled = installed);
                        ReadInstalled(hardware.DocumentationItems, d => Code(d.Documentation), (d, installed) => d.IsInstalled = installed);
                        ReadInstalled(hardware.PreConfigurationItems, c => Code(c.PreConfiguration), (c, installed) => c.IsInstalled = installed);
                        ReadInstalled(hardware.ACTTemplateItems, t => Code(t.ACTTemplate), (t, installed) => t.IsInstalled = installed);
                        int installedVersions = hardware.VariantVersions?.Count(v => v.IsInstalled) ?? 0;
                        hardware.IsInstalled = installedVersions > 0 && installedVersions == hardware.VariantVersions.Length;
                        hardware.IsPartlyInstalled = installedVersions > 0 && !hardware.IsInstalled;
                        string hardwareFolder = Path.Combine(iedFolder, variant.VariantType.Replace(Constants.ApplicationPathSeparator, Constants.OverallPathSeparator), hardware.HardwareVersion);
                        foreach (IEDVariantsVersion version in hardware.VariantVersions ?? new IEDVariantsVersion[0])
                        {
                            version.IsRecommended = hardware.IsSupported;
                            version.IsDownloaded = File.Exists(version.DownloadPath = DownloadPath(version.IEDModule, hardwareFolder));
                            ReadDownloaded(hardwareFolder, version.Languages, null, version.PreConfigurationItems);
                        }

                        ReadDownloaded(hardwareFolder, null, hardware.DocumentationItems, hardware.PreConfigurationItems);
                    }
                }

                // A language of the device type comes with its recommended connpack or with the
                // hardware version it is bound to, when supported here.
                foreach (IEDVersionLanguages language in product.Languages ?? new IEDVersionLanguages[0])
                {
                    language.IsRecommended = (product.IEDConnPack ?? new IEDConnPack[0]).Any(c => c.IsRecommended)
                        || (product.Variants ?? new IEDVariants[0]).SelectMany(v => v.HardwareVersion ?? new IEDHardware[0]).Any(h => h.IsSupported && h.HardwareVersion == language.HardwareVersion);
                }
            }
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// Marks the connpacks installed, supported, recommended, latest and downloaded: supported
        /// when a mapping of a tool installed here names the version as its dedicated or a
        /// supported connpack, recommended (with its languages) when it is the dedicated one, latest
        /// when it has the highest version of those installed (as the connpack lists compare
        /// versions), downloaded
        /// when it lies below the device type's folder in a folder named after its version.
        /// </summary>
        /// <returns>the supported versions</returns>
        private static List<string> ReadConnPacks(IEDConnPack[] connPacks, PCM600ConnPackVersionMapping[] mappings, HashSet<string> installedTools, string folder)
        {
            IEnumerable<PCM600ConnPackVersionMapping> toolMappings = (mappings ?? new PCM600ConnPackVersionMapping[0]).Where(m => m.PCM600RegistryVersion != null && installedTools.Contains(m.PCM600RegistryVersion));
            ReadInstalled(connPacks, c => Code(c.ConnPack), (c, installed) => c.IsInstalled = installed);
            IEDConnPack latest = (connPacks ?? new IEDConnPack[0]).Where(c => c.IsInstalled).OrderBy(c => Version.TryParse(c.Version, out Version version) ? version : null).LastOrDefault();
            foreach (IEDConnPack connPack in connPacks ?? new IEDConnPack[0])
            {
                connPack.IsSupported = toolMappings.Any(m => m.DedicatedConnPack == connPack.Version || (m.ConnPackVersionSupported != null && m.ConnPackVersionSupported.Contains(connPack.Version)));
                connPack.IsRecommended = toolMappings.Any(m => m.DedicatedConnPack == connPack.Version);
                connPack.IsLatestConnpack = connPack == latest;
                connPack.IsDownloaded = File.Exists(connPack.DownloadPath = DownloadPath(connPack.ConnPack, folder, connPack.Version));
                ReadInstalled(connPack.Languages, l => Code(l.LanguageAddOn), (l, installed) => l.IsInstalled = installed);
                ReadDownloaded(folder, connPack.Languages, null, null);
                foreach (IEDVersionLanguages language in connPack.Languages ?? new IEDVersionLanguages[0])
                {
                    language.IsRecommended = connPack.IsRecommended;
                }
            }
            return (connPacks ?? new IEDConnPack[0]).Where(c => c.IsSupported).Select(c => c.Version).ToList();
        }

        private static void ReadInstalled<T>(IEnumerable<T> items, Func<T, Guid> productCode, Action<T, bool> setInstalled)
        {
            foreach (T item in items ?? Enumerable.Empty<T>())
            {
                Guid code = productCode(item);
                setInstalled(item, code != Guid.Empty && Helpers.CheckMsiInstalled(code));
            }
        }

        /// <summary>
        /// Marks hotfixes installed when the registry path their install commands carry holds a
        /// key named by their HotFixID, or when an installed roll-up among them lists that ID.
        /// </summary>
        private static void ReadHotFixesInstalled<T>(IEnumerable<T> hotFixes, Func<T, string> registryPath, Func<T, string> hotFixID, Func<T, string[]> rollUpHotFixIDs, Action<T, bool> setInstalled)
        {
            List<T> items = (hotFixes ?? Enumerable.Empty<T>()).ToList();
            HashSet<string> installedIDs = new HashSet<string>(items.Where(h => Helpers.CheckHotFixInstalled(registryPath(h), hotFixID(h)))
                .SelectMany(h => (rollUpHotFixIDs(h) ?? new string[0]).Concat(new[] { hotFixID(h) })));
            foreach (T item in items)
            {
                setInstalled(item, hotFixID(item) != null && installedIDs.Contains(hotFixID(item)));
            }
        }

        /// <summary>
        /// Where a download command puts the package's installer: in a folder named after it
        /// below the given folder; null without a package.
        /// </summary>
        private static string DownloadPath(UpdateManagerDownloadItem package, params string[] folders)
        {
            return package == null ? null : Path.Combine(Path.Combine(folders), Path.GetFileNameWithoutExtension(package.InstallableFileName), package.InstallableFileName);
        }

        /// <summary>
        /// Marks languages, documentation and preconfigurations downloaded where the download
        /// commands put them: in a folder per language below the given folder.
        /// </summary>
        private static void ReadDownloaded(string folder, IEDVersionLanguages[] languages, IEDDocumentation[] documentationItems, IEDPreConfiguration[] preConfigurationItems)
        {
            foreach (IEDVersionLanguages language in languages ?? new IEDVersionLanguages[0])
            {
                language.IsDownloaded = File.Exists(language.DownloadPath = DownloadPath(language.LanguageAddOn, folder, Helper.GetDirectoryNameForAddOn(language.Language)));
            }

            foreach (IEDDocumentation documentation in documentationItems ?? new IEDDocumentation[0])
            {
                documentation.IsDownloaded = File.Exists(documentation.DownloadPath = DownloadPath(documentation.Documentation, folder, Helper.GetDirectoryNameForAddOn(documentation.Language)));
            }

            foreach (IEDPreConfiguration preConfiguration in preConfigurationItems ?? new IEDPreConfiguration[0])
            {
                preConfiguration.IsDownloaded = File.Exists(preConfiguration.DownloadPath = DownloadPath(preConfiguration.PreConfiguration, folder, Helper.GetDirectoryNameForAddOn(preConfiguration.Language)));
            }
        }

        private static Guid Code(UpdateManagerDownloadItem package)
        {
            return package?.MsiPackageID ?? Guid.Empty;
        }

        #endregion
    }
}
