/*
 * Decides whether each IED item (ACT template, documentation, preconfiguration or IED version
 * language) takes part in a recommended-updates or connection-pack download or install. Every
 * check follows one pattern: the item's own selection flag for that flow is tested first, and only
 * when it is set does the answer come from the shared `air` settings. For ACT templates that
 * answer is `air.ACTTemplateDownload`. For the other item types it is a Helper check of the item
 * against the matching selected list held in `air`.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using System.Net.Cache;
using System.Security.Principal;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility.Downloads;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility.Installs;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Both conditions must hold: an item not flagged for recommended updates returns false
        /// even when `air.ACTTemplateDownload` is true, and a flagged item still returns false when
        /// that setting is false.
        /// </summary>
        private bool IsACTTemplateApplicableForRecommendedDownload(IEDACTTemplate iEDACTTemplate)
        {
            if (iEDACTTemplate.IsSelectedInRecommendedUpdates) { return air.ACTTemplateDownload; }
            return false;
        }

        /// <summary>
        /// For a flagged item, the result depends on whether its language is among
        /// `air.SelectedDocumentationLanguages`.
        /// </summary>
        private bool IsDocumentationApplicableForRecommendedDownload(IEDDocumentation iEDDocumentation)
        {
            if (iEDDocumentation.IsSelectedInRecommendedUpdates) { return Helper.CheckIfDocumentationLanguageIsSelected(air.SelectedDocumentationLanguages, iEDDocumentation); }
            return false;
        }

        /// <summary>
        /// Preconfigurations are matched against `air.SelectedPreConfigurations` rather than a
        /// language list.
        /// </summary>
        private bool IsPreConfigurationApplicableForRecommendedDownload(IEDPreConfiguration iEDPreConfiguration)
        {
            if (iEDPreConfiguration.IsSelectedInRecommendedUpdates) { return Helper.CheckIfPreConfigLanguageIsSelected(air.SelectedPreConfigurations, iEDPreConfiguration); }
            return false;
        }

        /// <summary>
        /// The connection-pack checks repeat the recommended ones but are gated on
        /// `IsSelectedInConnPack`, so one item can qualify for one flow and not the other.
        /// </summary>
        private bool IsACTTemplateApplicableForConnPackDownload(IEDACTTemplate iEDACTTemplate)
        {
            if (iEDACTTemplate.IsSelectedInConnPack) { return air.ACTTemplateDownload; }
            return false;
        }

        private bool IsDocumentationApplicableForConnPackDownload(IEDDocumentation iEDDocumentation)
        {
            if (iEDDocumentation.IsSelectedInConnPack) { return Helper.CheckIfDocumentationLanguageIsSelected(air.SelectedDocumentationLanguages, iEDDocumentation); }
            return false;
        }

        private bool IsPreConfigurationApplicableForConnPackDownload(IEDPreConfiguration iEDPreConfiguration)
        {
            if (iEDPreConfiguration.IsSelectedInConnPack) { return Helper.CheckIfPreConfigLanguageIsSelected(air.SelectedPreConfigurations, iEDPreConfiguration); }
            return false;
        }

        private bool IsACTTemplateApplicableForRecommendedInstall(IEDACTTemplate iEDACTTemplate)
        {
            if (iEDACTTemplate.IsSelectedInRecommendedUpdates) { return air.ACTTemplateDownload; }
            return false;
        }

        /// <summary>
        /// Version languages are matched against `air.SelectedLanguages`.
        /// </summary>
        private bool IsIEDVersionLanguageApplicableForRecommendedInstall(IEDVersionLanguages item)
        {
            if (item.IsSelectedInRecommendedUpdates) { return Helper.CheckIfIEDVersionLanguageIsSelected(air.SelectedLanguages, item); }
            return false;
        }

        private bool IsPreConfigLanguageApplicableForRecommendedInstall(IEDPreConfiguration iEDPreConfiguration)
        {
            if (iEDPreConfiguration.IsSelectedInRecommendedUpdates) { return Helper.CheckIfPreConfigLanguageIsSelected(air.SelectedPreConfigurations, iEDPreConfiguration); }
            return false;
        }

        /// <summary>
        /// Gives the same result as the recommended-install template check, since it reads the same
        /// flag and setting.
        /// </summary>
        private bool IsACTTemplateApplicableForRecommendedUpdate(IEDACTTemplate iEDACTTemplate)
        {
            if (iEDACTTemplate.IsSelectedInRecommendedUpdates) { return air.ACTTemplateDownload; }
            return false;
        }

        private bool IsIEDVersionLanguageApplicableForConnPackInstall(IEDVersionLanguages item)
        {
            if (item.IsSelectedInConnPack) { return Helper.CheckIfIEDVersionLanguageIsSelected(air.SelectedLanguages, item); }
            return false;
        }

        private bool IsPreConfigLanguageApplicableForConnPackInstall(IEDPreConfiguration iEDPreConfiguration)
        {
            if (iEDPreConfiguration.IsSelectedInConnPack) { return Helper.CheckIfPreConfigLanguageIsSelected(air.SelectedPreConfigurations, iEDPreConfiguration); }
            return false;
        }

        /// <summary>
        /// The install check for templates reads the download setting `air.ACTTemplateDownload`.
        /// </summary>
        private bool IsACTTemplateApplicableForConnPackInstall(IEDACTTemplate iEDACTTemplate)
        {
            if (iEDACTTemplate.IsSelectedInConnPack) { return air.ACTTemplateDownload; }
            return false;
        }
    }
}
