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
    /// lists its product code, a connpack version is supported when a tool installed here maps to
    /// it, a product package is downloaded when its installer lies where its download puts it.
    /// </summary>
    public class ReadCurrentMachineConfiguration
    {
        #region - Public Methods -

        /// <summary>
        /// Sets the installed and supported flags of every configuration given, and the downloaded
        /// flag and path of the product packages (the screens mark the IED packages); a null
        /// configuration is skipped.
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
                foreach (ProductHotFix hotFix in product.PCMProductHotFixes ?? new ProductHotFix[0])
                {
                    hotFix.IsDownloaded = File.Exists(hotFix.DownloadPath = DownloadPath(hotFix.PCMHotFix, folder, hotFix.PCMProductHotFix));
                    foreach (LanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new LanguageAddOnHotFix[0])
                    {
                        languageHotFix.IsDownloaded = File.Exists(languageHotFix.DownloadPath = DownloadPath(languageHotFix.LanguageAddOnHotFixItem, folder, hotFix.PCMProductHotFix, languageHotFix.PCMProductHotFixLanguageAddOn));
                    }
                }

                foreach (ProductLanguageAddOn languageAddOn in product.PCMProductLanguageAddOns ?? new ProductLanguageAddOn[0])
                {
                    languageAddOn.IsDownloaded = File.Exists(languageAddOn.DownloadPath = DownloadPath(languageAddOn.LanguageAddOn, folder, languageAddOn.PCMProductLanguageAddOn));
                }

                foreach (ProductAddOn addOn in product.PCMProductAddOns ?? new ProductAddOn[0])
                {
                    addOn.IsDownloaded = File.Exists(addOn.DownloadPath = DownloadPath(addOn.AddOn, folder, addOn.ProductName));
                }
            }

            foreach (SABProducts product in sabProductConfiguration?.Products ?? new SABProducts[0])
            {
                string folder = Path.Combine(folders[1], product.Version);
                foreach (SABProductHotFix hotFix in product.SABProductHotFixes ?? new SABProductHotFix[0])
                {
                    hotFix.IsDownloaded = File.Exists(hotFix.DownloadPath = DownloadPath(hotFix.SABHotFix, folder, hotFix.ProductHotFix));
                    foreach (SABLanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0])
                    {
                        languageHotFix.IsDownloaded = File.Exists(languageHotFix.DownloadPath = DownloadPath(languageHotFix.LanguageAddOnHotFixItem, folder, hotFix.ProductHotFix, languageHotFix.SABProductHotFixLanguageAddOn));
                    }
                }

                foreach (SABProductLanguageAddOn languageAddOn in product.SABProductLanguageAddOns ?? new SABProductLanguageAddOn[0])
                {
                    languageAddOn.IsDownloaded = File.Exists(languageAddOn.DownloadPath = DownloadPath(languageAddOn.LanguageAddOn, folder, languageAddOn.ProductLanguageAddOn));
                }
            }

            foreach (OtherProducts product in generalProductUpdatesConfiguration?.Products ?? new OtherProducts[0])
            {
                product.IsDownloaded = File.Exists(product.DownloadPath = DownloadPath(product.Product, folders[2], product.ProductTypeName));
            }

            foreach (UMUpdate_V2 update in updateManagerUpdatesConfiguration?.Products_V2 ?? new UMUpdate_V2[0])
            {
                update.IsDownloaded = File.Exists(update.DownloadPath = DownloadPath(update.Product, folders[3], update.ProductTypeName));
            }

            if (pcmConnPackDependencyMatrix?.Products == null)
            {
                return;
            }

            // Tool key names under Products; Mono's registry gives them in lower case.
            HashSet<string> installedTools = new HashSet<string>(new ConfigurationManager().GetInstalledToolNames().Keys, StringComparer.OrdinalIgnoreCase);
            foreach (IEDProducts product in pcmConnPackDependencyMatrix.Products.Where(p => p != null))
            {
                ReadConnPacks(product.IEDConnPack, product.PCM600ConnPackVersionSupported, installedTools);
                ReadInstalled(product.Languages, l => Code(l.LanguageAddOn), (l, installed) => l.IsInstalled = installed);
                ReadInstalled(product.DocumentationItems, d => Code(d.Documentation), (d, installed) => d.IsInstalled = installed);
                ReadInstalled(product.PreConfigurationItems, c => Code(c.PreConfiguration), (c, installed) => c.IsInstalled = installed);
                ReadInstalled(product.ACTTemplateItems, t => Code(t.ACTTemplate), (t, installed) => t.IsInstalled = installed);

                foreach (IEDVariants variant in product.Variants ?? new IEDVariants[0])
                {
                    IEnumerable<string> supportedConnPacks = ReadConnPacks(variant.ConnPack, variant.PCM600ConnPackVersionSupported ?? product.PCM600ConnPackVersionSupported, installedTools)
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
                    }
                }
            }
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// Marks the connpacks installed and supported: supported when a mapping of a tool
        /// installed here names the version as its dedicated or a supported connpack.
        /// </summary>
        /// <returns>the supported versions</returns>
        private static List<string> ReadConnPacks(IEDConnPack[] connPacks, PCM600ConnPackVersionMapping[] mappings, HashSet<string> installedTools)
        {
            IEnumerable<PCM600ConnPackVersionMapping> toolMappings = (mappings ?? new PCM600ConnPackVersionMapping[0]).Where(m => m.PCM600RegistryVersion != null && installedTools.Contains(m.PCM600RegistryVersion));
            ReadInstalled(connPacks, c => Code(c.ConnPack), (c, installed) => c.IsInstalled = installed);
            foreach (IEDConnPack connPack in connPacks ?? new IEDConnPack[0])
            {
                connPack.IsSupported = toolMappings.Any(m => m.DedicatedConnPack == connPack.Version || (m.ConnPackVersionSupported != null && m.ConnPackVersionSupported.Contains(connPack.Version)));
                ReadInstalled(connPack.Languages, l => Code(l.LanguageAddOn), (l, installed) => l.IsInstalled = installed);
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
        /// Where a download command puts the package's installer: in a folder named after it
        /// below the given folder; null without a package.
        /// </summary>
        private static string DownloadPath(UpdateManagerDownloadItem package, params string[] folders)
        {
            return package == null ? null : Path.Combine(Path.Combine(folders), Path.GetFileNameWithoutExtension(package.InstallableFileName), package.InstallableFileName);
        }

        private static Guid Code(UpdateManagerDownloadItem package)
        {
            return package?.MsiPackageID ?? Guid.Empty;
        }

        #endregion
    }
}
