using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Get the IED Documentation Download Commands
        /// </summary>
        /// <param name="iedDocuments">IED Documents</param>
        /// <param name="basePath">basepath</param>
        /// <param name="isRecommendedMode">true for the recommended updates selection, false for the connectivity package selection</param>
        /// <param name="isDownloadOnly">true to download without installing</param>
        /// <param name="commands">Queue of Join BITS Commands</param>
        private void GetIEDDocumentationDownloadCommands(IEDDocumentation[]
            iedDocuments, string basePath, bool isRecommendedMode, bool
            isDownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand>
            commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            // A null iedDocuments array throws NullReferenceException at the foreach. An empty
            // array leaves commands unchanged.
            foreach (IEDDocumentation document in iedDocuments)
            {
                // When no documentation languages are selected, this method queues nothing at all,
                // even for items flagged for download.
                if (currentConfiguration.SelectedDocumentationLanguages != null)
                    if (Helper.CheckIfDocumentationLanguageIsSelected
                        (currentConfiguration.SelectedDocumentationLanguages,
                        document))

                        if ((!document.IsInstalled))
                            if ((isRecommendedMode == true && document.IsSelectedInRecommendedUpdates) || (isRecommendedMode == false && document.IsSelectedInConnPack))
                            {
                                // This download path has no hardware-version folder, unlike the
                                // uninstall path built below. For example, if basePath is
                                // "C:\Data" and the helper returns "en", the result is
                                // "C:\Data\en".
                                path = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(document.Language));

                                // isDownloadOnly is passed through unchanged; when true the
                                // command only downloads and does not install.
                                cmd = GetInstallCommand(document.Documentation, path, isDownloadOnly);

                                // Keys are the command's CommandID, so an item whose command ID is
                                // already queued is skipped and the first command added for that
                                // ID is kept. Calling Dictionary.Add without this check would
                                // throw ArgumentException on a repeated key.
                                if (!commands.ContainsKey(cmd.CommandID))
                                    commands.Add(cmd.CommandID, cmd);
                            }
            }
        }

        /// <summary>
        /// Get the IED Documentation UnInstall Commands
        /// </summary>
        /// <param name="iedDocuments">IED Documents</param>
        /// <param name="basePath">basepath</param>
        /// <param name="commands">Queue of Join BITS Commands</param>
        private void GetIEDDocumentationUnInstallCommands(IEDDocumentation[] iedDocuments, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDDocumentation document in iedDocuments)
            {
                // Only installed items explicitly chosen for removal produce an uninstall command.
                // No language filter applies to uninstalls.
                if ((document.IsInstalled))
                    if (document.IsSelectedInUnInstall)
                    {
                        // The path includes HardwareVersion. For example, "C:\Data" with hardware
                        // version "2.0" and a helper folder of "en" gives "C:\Data\2.0\en".
                        // Path.Combine throws ArgumentNullException if HardwareVersion is null.
                        path = Path.Combine(basePath, document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                        cmd = GetInstallCommand(document.Documentation, path);

                        if (!commands.ContainsKey(cmd.CommandID))
                            commands.Add(cmd.CommandID, cmd);
                    }
            }
        }

        /// <summary>
        /// Get the All Third Party Addon Documentation Downloads and Copy Commands
        /// </summary>
        /// <param name="iedDocuments">IED Documents</param>
        /// <param name="basePath">basepath</param>
        /// <param name="isRecommendedMode">true for the recommended updates selection, false for the connectivity package selection</param>
        /// <param name="isDownloadOnly">true to download without installing</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetThirdPartyAddOnDocumentationDownloadCommands(IEDDocumentation[]
            iedDocuments, string basePath, bool isRecommendedMode, bool
            isDownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand>
            commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDDocumentation document in iedDocuments)
            {
                if (currentConfiguration.SelectedDocumentationLanguages != null)
                    if (Helper.CheckIfDocumentationLanguageIsSelected
                        (currentConfiguration.SelectedDocumentationLanguages,
                        document))
                        if ((!document.IsInstalled))
                            if ((isRecommendedMode == true && document.IsSelectedInRecommendedUpdates) ||
                                (isRecommendedMode == false && document.IsSelectedInConnPack))
                            {
                                // Same filters as the IED documentation download, but the target
                                // folder also includes the hardware version, giving
                                // basePath\HardwareVersion\languageFolder.
                                path = Path.Combine(basePath, document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                                cmd = GetInstallCommand(document.Documentation, path, isDownloadOnly);

                                if (!commands.ContainsKey(cmd.CommandID))
                                    commands.Add(cmd.CommandID, cmd);
                            }
            }
        }

        /// <summary>
        /// Get the IED Pre-Configurations Download and Copy Commands
        /// with folder language direcotries
        /// </summary>
        /// <param name="iedPreconfigurations">IED Preconfigurations</param>
        /// <param name="basePath">basepath</param>
        /// <param name="isRecommendedMode">true for the recommended updates selection, false for the connectivity package selection</param>
        /// <param name="isDownloadOnly">true to download without installing</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetIEDPreConfigurationDownloadAllCommands(IEDPreConfiguration[] iedPreconfigurations, string basePath, bool isRecommendedMode, bool isDownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDPreConfiguration config in iedPreconfigurations)
            {
                // A null preconfiguration selection means nothing is queued by this method.
                if (currentConfiguration.SelectedPreConfigurations != null)
                    if (Helper.CheckIfPreConfigLanguageIsSelected(currentConfiguration.SelectedPreConfigurations, config))
                        if ((!config.IsInstalled))
                            if ((isRecommendedMode == true && config.IsSelectedInRecommendedUpdates) ||
                                (isRecommendedMode == false && config.IsSelectedInConnPack))
                            {
                                path = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(config.Language));

                                cmd = GetInstallCommand(config.PreConfiguration, path, isDownloadOnly);

                                if (!commands.ContainsKey(cmd.CommandID))
                                    commands.Add(cmd.CommandID, cmd);
                            }
            }
        }

        /// <summary>
        /// Same rules as GetIEDPreConfigurationDownloadAllCommands, except the target folder adds
        /// the hardware version between basePath and the language folder.
        /// </summary>
        private void GetIEDPreConfigurationDownloadCommands
            (IEDPreConfiguration[]
            iedPreconfigurations, string
            basePath, bool isRecommendedMode, bool
            isDownloadOnly, Dictionary<Guid,
            MultiFileInstallManagerCommand>
            commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDPreConfiguration config in iedPreconfigurations)
            {
                if (currentConfiguration.
                    SelectedPreConfigurations != null)
                    if (Helper.
                        CheckIfPreConfigLanguageIsSelected
                        (currentConfiguration.
                        SelectedPreConfigurations,
                        config))
                        if ((!config.IsInstalled))
                            if ((isRecommendedMode == true && config.IsSelectedInRecommendedUpdates) || (isRecommendedMode == false && config.IsSelectedInConnPack))
                            {
                                path = Path.Combine(basePath, config.HardwareVersion, Helper.GetDirectoryNameForAddOn(config.Language));

                                cmd = GetInstallCommand(config.PreConfiguration, path, isDownloadOnly);

                                if (!commands.ContainsKey(cmd.CommandID))
                                    commands.Add(cmd.CommandID, cmd);
                            }
            }
        }

        /// <summary>
        /// Get the All Third Party Addon Pre-Configurations UnInstall Commands
        /// </summary>
        /// <param name="iedPreconfigurations">IED Preconfigurations</param>
        /// <param name="basePath">basepath</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetIEDPreConfigurationUnInstallAllCommands(IEDPreConfiguration[] iedPreconfigurations, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDPreConfiguration config in iedPreconfigurations)
            {
                if ((config.IsInstalled))
                    if (config.IsSelectedInUnInstall)
                    {
                        // The path has no hardware-version folder, matching
                        // GetIEDPreConfigurationDownloadAllCommands.
                        path = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(config.Language));

                        cmd = GetInstallCommand(config.PreConfiguration, path);

                        if (!commands.ContainsKey(cmd.CommandID))
                            commands.Add(cmd.CommandID, cmd);
                    }
            }
        }

        private void GetIEDPreConfigurationUnInstallCommands(IEDPreConfiguration[] iedPreconfigurations, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDPreConfiguration config in iedPreconfigurations)
            {
                if ((config.IsInstalled))
                    if (config.IsSelectedInUnInstall)
                    {
                        // The path includes the hardware-version folder, matching
                        // GetIEDPreConfigurationDownloadCommands.
                        path = Path.Combine(basePath, config.HardwareVersion, Helper.GetDirectoryNameForAddOn(config.Language));

                        cmd = GetInstallCommand(config.PreConfiguration, path);

                        if (!commands.ContainsKey(cmd.CommandID))
                            commands.Add(cmd.CommandID, cmd);
                    }
            }
        }

        /// <summary>
        /// Get the IED ACT Template Download Commands
        /// </summary>
        /// <param name="iedACTTemplates">IED ACT Templates</param>
        /// <param name="basePath">basepath</param>
        /// <param name="isRecommendedMode">true for the recommended updates selection, false for the connectivity package selection</param>
        /// <param name="isDownloadOnly">true to download without installing</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetIEDACTTemplateDownloadCommands(IEDACTTemplate[] iedACTTemplates, string basePath, bool isRecommendedMode, bool isDownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            // When ACTTemplateDownload is not true, the loop is skipped and no template download
            // is queued, whatever the selection flags say. No language-selection filter applies to
            // templates here.
            if (currentConfiguration.ACTTemplateDownload == true)

                foreach (IEDACTTemplate iedACTTemplate in iedACTTemplates)
                {
                    if (!(iedACTTemplate.IsInstalled))
                        if ((isRecommendedMode && iedACTTemplate.IsSelectedInRecommendedUpdates) || (!(isRecommendedMode) && iedACTTemplate.IsSelectedInConnPack))
                        {
                            // Language is combined as-is rather than mapped through
                            // GetDirectoryNameForAddOn, so the folder is named after the raw
                            // language value. The uninstall overloads for templates build their
                            // paths the same way.
                            path = Path.Combine(basePath, iedACTTemplate.Language);

                            cmd = GetInstallCommand(iedACTTemplate.ACTTemplate, path, isDownloadOnly);

                            if (!commands.ContainsKey(cmd.CommandID))
                                commands.Add(cmd.CommandID, cmd);
                        }
                }
        }

        /// <summary>
        /// Get the IED ACT Template UnInstall Commands
        /// </summary>
        /// <param name="iedACTTemplates">IED ACT Templates</param>
        /// <param name="basePath">basepath</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetIEDACTTemplateUnInstallAllCommands(IEDACTTemplate[] iedACTTemplates, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDACTTemplate template in iedACTTemplates)
            {
                if ((template.IsInstalled))
                    if (template.IsSelectedInUnInstall)
                    {
                        path = Path.Combine(basePath, template.Language);

                        cmd = GetInstallCommand(template.ACTTemplate, path);

                        if (!commands.ContainsKey(cmd.CommandID))
                            commands.Add(cmd.CommandID, cmd);
                    }
            }
        }

        /// <summary>
        /// Get the IED ACT Template UnInstall Commands with hardware version directories
        /// </summary>
        /// <param name="iedPreconfigurations">IED ACT Templates</param>
        /// <param name="basePath">basepath</param>
        /// <param name="commands">Queue of commands to join</param>
        private void GetIEDPreConfigurationUnInstallCommands(IEDACTTemplate[] iedPreconfigurations, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string path = null;
            MultiFileInstallManagerCommand cmd;

            foreach (IEDACTTemplate config in iedPreconfigurations)
            {
                if ((config.IsInstalled))
                    if (config.IsSelectedInUnInstall)
                    {
                        path = Path.Combine(basePath, config.HardwareVersion,
                            config.Language);

                        cmd = GetInstallCommand(config.ACTTemplate, path);

                        if (!commands.ContainsKey(cmd.CommandID))
                            commands.Add(cmd.CommandID, cmd);
                    }
            }
        }
    }
}
