/*
 * Holds the predicates that UCDownloadAndInstallIEDProducts uses to decide which IED items count
 * for install, outdated or download lists. Many compare an installed or downloaded flag against
 * UseToolEmergency, so switching that mode flips which state matches. Language-bound items defer
 * to Helper checks against the selected language sets, while templates use the single
 * IsACTTemplateSelected switch. The "ForIED" variants also pair an item with one IEDHardware by
 * equal HardwareVersion.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ToolTip = System.Windows.Controls.ToolTip;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for DownloadAndInstallIEDProductsUI.xaml
    /// </summary>
    public partial class UCDownloadAndInstallIEDProducts : BaseUserControl, IDisposable
    {
        /// <summary>
        /// With UseToolEmergency true only installed variants pass; with it false only variants not
        /// installed pass.
        /// </summary>
        private bool EmegencyFilter(IEDVariantsVersion w) => UseToolEmergency == (w.IsInstalled == true);
        private bool IsIacrInstalled(IEDHardware hardware) => hardware.IsInstalled;
        private bool IsIacrPartlyInstalled(IEDHardware hardware) => hardware.IsPartlyInstalled;
        /// <summary>
        /// Same mode rule as EmegencyFilter, applied to hardware.
        /// </summary>
        private bool HardwareFilter(IEDHardware hardware) => (hardware.IsInstalled == true) == UseToolEmergency;

        /// <summary>
        /// An item is offered for install only if it is not installed, not already taken through a
        /// conn pack, and its language is among the selected documentation languages.
        /// </summary>
        private bool DocumentationFilter(IEDDocumentation documentation) => !documentation.IsInstalled && !documentation.IsSelectedInConnPack &&
            Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, documentation);

        private bool PreConfigurationFilter(IEDPreConfiguration preConfig) => !preConfig.IsInstalled && !preConfig.IsSelectedInConnPack &&
            Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, preConfig);

        /// <summary>
        /// Templates carry no language, so the global template switch takes the place of the
        /// language check.
        /// </summary>
        private bool TemplateFilter(IEDACTTemplate template) => !template.IsInstalled && !template.IsSelectedInConnPack && IsACTTemplateSelected;
        private bool VersionLanguageForIEDOutDatedVersionFilter(IEDVersionLanguages vLanguage) => (Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage) &&
            !vLanguage.IsInstalled && !vLanguage.IsSelectedInConnPack);

        /// <summary>
        /// A null conn pack yields false instead of throwing; otherwise the result is just
        /// IsInstalled.
        /// </summary>
        private bool IsConnPackInstallationNeeded(IEDConnPack connpack) => connpack is null ? false : connpack.IsInstalled;
        /// <summary>
        /// Unlike the method above, this and the next three read connpack directly, so a null
        /// argument throws NullReferenceException.
        /// </summary>
        private bool IsConnPackInstalledOutdated(IEDConnPack connpack) => connpack.IsSupported && connpack.IsInstalled;
        /// <summary>
        /// For a selected conn pack exactly one of this and the next predicate is true, depending
        /// on whether IsInstalled matches the current mode.
        /// </summary>
        private bool IsConnPackSelected(IEDConnPack connpack) => connpack.IsSelectedInConnPack &&  connpack.IsInstalled == UseToolEmergency;
        private bool IsConnPackSelectedInOtherEmergencyMode(IEDConnPack connpack) => connpack.IsSelectedInConnPack && connpack.IsInstalled != UseToolEmergency;
        /// <summary>
        /// Example: with UseToolEmergency false, a variant with no CP variant selected and not
        /// installed passes; once installed it no longer does.
        /// </summary>
        private bool CPVariantForIEDFilter(IEDVariantsVersion i) => !i.IsCPVariantSelected && (i.IsInstalled == UseToolEmergency);

        /// <summary>
        /// Documentation, preconfigurations, templates and language versions have the same two
        /// flags as IEDConnPack, so one download rule serves every item type.
        /// </summary>
        private bool IsConnPkgDownloadNeeded(IEDConnPack connpack) => (!connpack.IsSelectedInConnPack) && (connpack.IsDownloaded == UseToolEmergency);
        /// <summary>
        /// Example: with UseToolEmergency false, an item not in a conn pack and not downloaded
        /// gives true, so it still needs downloading.
        /// </summary>
        private bool IsConnPkgDownloadNeeded(IEDVersionLanguages item) => (!item.IsSelectedInConnPack) && (item.IsDownloaded == UseToolEmergency);
        private bool IsConnPkgDownloadNeeded(IEDDocumentation item) => (!item.IsSelectedInConnPack) && (item.IsDownloaded == UseToolEmergency);
        private bool IsConnPkgDownloadNeeded(IEDPreConfiguration item) => (!item.IsSelectedInConnPack) && (item.IsDownloaded == UseToolEmergency);
        private bool IsConnPkgDownloadNeeded(IEDACTTemplate item) => (!item.IsSelectedInConnPack) && (item.IsDownloaded == UseToolEmergency);
        private bool CPVariantForIEDFilterDownload(IEDVariantsVersion i) => !i.IsCPVariantSelected && (i.IsDownloaded == UseToolEmergency);

        private bool IsProductInstalled(PCMProducts product) => product.IsInstalled;
        private string ProductVersion(PCMProducts product) => product.Version;

        /// <summary>
        /// These "ForIED" filters ignore install state and keep only items whose HardwareVersion
        /// equals the given hardware's, with the language still selected.
        /// </summary>
        private bool DocumentationForIEDFilter(IEDDocumentation documentation, IEDHardware iedHardware) =>
           Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, documentation) &&
           documentation.HardwareVersion == iedHardware.HardwareVersion;

        private bool PreConfigurationForIEDFilter(IEDPreConfiguration preConfig, IEDHardware iedHardware) =>
            Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, preConfig) &&
            preConfig.HardwareVersion == iedHardware.HardwareVersion;

        /// <summary>
        /// The template is checked for null here, but iedHardware is read without a check.
        /// </summary>
        private bool TemplateForIEDFilter(IEDACTTemplate template, IEDHardware iedHardware) => template != null &&
           iedHardware.HardwareVersion == template.HardwareVersion;

        private bool VersionLanguageForIEDFilter(IEDVersionLanguages vLanguage, IEDHardware iedHardware) => (Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage) &&
            vLanguage.HardwareVersion == iedHardware.HardwareVersion);

        /// <summary>
        /// This download test depends on UseToolEmergency through IsConnPkgDownloadNeeded, whereas
        /// the next two test !IsDownloaded directly and ignore the mode.
        /// </summary>
        private bool VersionLanguageForIEDFilterDownload(IEDVersionLanguages vLanguage) => IsConnPkgDownloadNeeded(vLanguage) &&
            Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage);

        private bool VersionLanguageFilterDownload(IEDVersionLanguages vLanguage) => Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage) &&
            !vLanguage.IsDownloaded && !vLanguage.IsSelectedInConnPack;

        /// <summary>
        /// Same three conditions as the method above; with &amp;&amp; the flag tests run first, so
        /// the Helper language lookup runs only for items that still lack a download.
        /// </summary>
        private bool VersionLanguageNotInConnPackFilterDownload(IEDVersionLanguages vLanguage) => !vLanguage.IsSelectedInConnPack && !vLanguage.IsDownloaded &&
            Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage);

        /// <summary>
        /// The outdated filters add IsInstalled to the hardware and language match, so only items
        /// already on the system are compared against the hardware.
        /// </summary>
        private bool HardVersionLanguageForIEDFilter(IEDVersionLanguages vLanguage, IEDHardware iedHardware) => (Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, vLanguage) &&
            vLanguage.IsInstalled && vLanguage.HardwareVersion == iedHardware.HardwareVersion);

        private bool DocumentationForIEDOutdatedFilter(IEDDocumentation documentation, IEDHardware iedHardware) =>
          Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, documentation) &&
          documentation.IsInstalled && documentation.HardwareVersion == iedHardware.HardwareVersion;

        private bool PreConfigurationForIEDOutdatedFilter(IEDPreConfiguration preConfig, IEDHardware iedHardware) =>
            Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, preConfig) &&
            preConfig.IsInstalled && preConfig.HardwareVersion == iedHardware.HardwareVersion;

        private bool TemplateForIEDOutdatedFilter(IEDACTTemplate template, IEDHardware iedHardware) => template != null &&
            template.IsInstalled && iedHardware.HardwareVersion == template.HardwareVersion;

        private bool DocumentationFilterDownload(IEDDocumentation documentation) => IsConnPkgDownloadNeeded(documentation) &&
           Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, documentation);

        private bool PreConfigurationFilterDownload(IEDPreConfiguration preConfig) => IsConnPkgDownloadNeeded(preConfig) &&
            Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, preConfig);

        /// <summary>
        /// The download form of TemplateFilter: the mode-aware download rule plus the global
        /// template switch.
        /// </summary>
        private bool TemplateFilterDownload(IEDACTTemplate template) => IsConnPkgDownloadNeeded(template) && IsACTTemplateSelected;
    }
}
