/*
 * Builds the argument string for a Windows Installer command line from the options held in this
 * object. The constructor takes the action and whether to log, sets default display, restart and
 * advertise values, and creates the collections that action needs. Callers then set paths, codes
 * and extra properties through the properties and call GetMsiCommandLine. That method writes the
 * action switch, then the /q display switch, the optional /l logging switch, the restart switch
 * and finally each KEY=value property, each part ending in a space.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Holds no state beyond its properties, so the same instance can be changed and asked for a
    /// new command line more than once.
    /// </summary>
    public class MsiCommandLineBuilder
    {



        #region Paramters

        /// <summary>
        /// Chooses which action switch GetMsiCommandLine writes first, and in the constructor
        /// decides which collections are created.
        /// </summary>
        private MsiInstallOptions _installOptions;

        public MsiInstallOptions InstallOptions
        {
            get { return _installOptions; }
            set { _installOptions = value; }
        }

        /// <summary>
        /// Read only by the two advertisement methods: Advertised adds a /t transform list and
        /// Language adds a /language ID. Any other value adds neither.
        /// </summary>
        private MsiProductAdvertise _productAdvertise;

        public MsiProductAdvertise ProductAdvertise
        {
            get { return _productAdvertise; }
            set { _productAdvertise = value; }
        }

        private MsiDisplayOptions _displayOptions;

        public MsiDisplayOptions DisplayOptions
        {
            get { return _displayOptions; }
            set { _displayOptions = value; }
        }

        private MsiRestartOptions _restartOptions;

        public MsiRestartOptions RestartOptions
        {
            get { return _restartOptions; }
            set { _restartOptions = value; }
        }

        /// <summary>
        /// Created by the constructor only when logging is requested. PopulateLoggingConditions
        /// enumerates it, so it must be non-null whenever LogInstallation is true, including when
        /// that flag is switched on after construction.
        /// </summary>
        private HashSet<MsiLoggingOptions> _loggingOptions;

        public HashSet<MsiLoggingOptions> LoggingOptions
        {
            get { return _loggingOptions; }
            set { _loggingOptions = value; }
        }

        /// <summary>
        /// Each member maps to one letter after "/fva" in PopulateParametersForRepair; being a set,
        /// adding the same option twice still yields one letter.
        /// </summary>
        private HashSet<MsiRepairOptions> _repairOptions;

        public HashSet<MsiRepairOptions> RepairOptions
        {
            get { return _repairOptions; }
            set { _repairOptions = value; }
        }





        /// <summary>
        /// Written wrapped in double quotes wherever it is used, so paths containing spaces stay
        /// one argument.
        /// </summary>
        private string _installFilePath;

        public string InstallFilePath
        {
            get { return _installFilePath; }
            set { _installFilePath = value; }
        }



        private string _packageName;

        public string PackageName
        {
            get { return _packageName; }
            set { _packageName = value; }
        }


        private string _transformList;

        public string TransformList
        {
            get { return _transformList; }
            set { _transformList = value; }
        }

        private string _languageID;

        public string LanguageID
        {
            get { return _languageID; }
            set { _languageID = value; }
        }

        /// <summary>
        /// When non-null it is preferred over InstallFilePath for uninstall, repair and patch
        /// removal, and it is written without quotes.
        /// </summary>
        private string _productCode;

        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }



        /// <summary>
        /// Gates the whole /l logging section; when false, LoggingOptions and LogFile are never
        /// read.
        /// </summary>
        private bool _logInstallation = false;

        public bool LogInstallation
        {
            get { return _logInstallation; }
            set { _logInstallation = value; }
        }

        private string _logFile;

        public string LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        /// <summary>
        /// Created by the constructor only for the two update actions. InstallUpdate joins every
        /// entry, while UninstallUpdate uses an entry only when exactly one is present.
        /// </summary>
        private List<string> _updateFiles;

        public List<string> UpdateFiles
        {
            get { return _updateFiles; }
            set { _updateFiles = value; }
        }

        /// <summary>
        /// Written straight after "/uninstall" with no quoting.
        /// </summary>
        private string _patchCodeGuid;

        public string PatchCodeGuid
        {
            get { return _patchCodeGuid; }
            set { _patchCodeGuid = value; }
        }
        
        /// <summary>
        /// Every entry is emitted at the end of the command line as KEY=value followed by a space,
        /// with the value appended as given and not quoted.
        /// </summary>
        private Dictionary<string, string> _optionalPrameters;

        public Dictionary<string, string> OptionalPrameters
        {
            get { return _optionalPrameters; }
            set { _optionalPrameters = value; }
        }

        /// <summary>
        /// Reads and writes the OptionalPrameters entry under Constants.ResponseFile, so it appears
        /// among the KEY=value properties. Reading it before a value has been set throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public string ResponseFile
        {
            get { return OptionalPrameters[Constants.ResponseFile]; }
            set { OptionalPrameters[Constants.ResponseFile] = value; }
        }

        #endregion Parameters

        #region CTOR

        /// <summary>
        /// Only installOption and logInstallation are required; every other value is either
        /// defaulted here or left null for the caller to fill in before building the command line.
        /// </summary>
        public MsiCommandLineBuilder(MsiInstallOptions installOption, bool logInstallation)
        {
            InstallOptions = installOption;

            //INITIALISING DEFAULT OPTIONS
            ProductAdvertise = default(MsiProductAdvertise);
            // Basic is BasicUI, so with this default the UI switch is "/qb".
            DisplayOptions = MsiDisplayOptions.Basic;
            RestartOptions = MsiRestartOptions.None;

            LogInstallation = logInstallation;

            if (LogInstallation)
            {
                LoggingOptions = new HashSet<MsiLoggingOptions>();
            }


            RepairOptions = new HashSet<MsiRepairOptions>();

            // Prepares action-specific state. The update actions need a file list to fill. Repair
            // starts with four flags preset, which PopulateParametersForRepair turns into the
            // letters o, u, m and s.
            switch (installOption)
            {
                case MsiInstallOptions.InstallUpdate:
                case MsiInstallOptions.UninstallUpdate:
                    UpdateFiles = new List<string>();
                    break;
                case MsiInstallOptions.Repair:
                    RepairOptions.Add(MsiRepairOptions.OlderVersionInstalled);
                    RepairOptions.Add(MsiRepairOptions.ForceUserRegistery);
                    RepairOptions.Add(MsiRepairOptions.ForceComputerRegistery);
                    RepairOptions.Add(MsiRepairOptions.ShortCut);
                    break;
                default:
                    break;
            }


            // Created last and always empty, so ResponseFile can be set straight after
            // construction.
            OptionalPrameters = new Dictionary<string, string>();

        }
        #endregion CTOR

        #region Methods

        /// <summary>
        ///  Get MSI command Line
        /// </summary>
        /// <returns>Commandline</returns>
        public string GetMsiCommandLine()
        {

            // Parts are appended in a fixed order. Each part ends with its own space, so the
            // result carries a trailing space. For example, Install with InstallFilePath
            // setup.msi, DisplayOptions NoUI and RestartOptions Suppress gives /package
            // "setup.msi" /qn /norestart .
            StringBuilder commandLine = new StringBuilder();

            switch (InstallOptions)
            {
                case MsiInstallOptions.Install:
                    commandLine.Append("/package ");
                    commandLine.Append('"');
                    commandLine.Append(InstallFilePath);
                    // The verbatim string @"""" is a single double-quote character, the same as
                    // '"' used elsewhere.
                    commandLine.Append(@"""");
                    commandLine.Append(' ');
                    break;
                case MsiInstallOptions.Administrative:
                    commandLine.Append("/a ");
                    commandLine.Append('"');
                    commandLine.Append(InstallFilePath);
                    commandLine.Append('"');
                    commandLine.Append(' ');
                    break;
                case MsiInstallOptions.Uninstall:
                    commandLine.Append("/x ");
                    // A product code, when set, identifies the installed product; otherwise the
                    // package path is given in quotes.
                    if (ProductCode != null)
                    {
                        commandLine.Append(this.ProductCode);
                    }
                    else
                    {
                        commandLine.Append('"');
                        commandLine.Append(InstallFilePath);
                        commandLine.Append('"');
                    }
                    commandLine.Append(' ');
                    break;
                case MsiInstallOptions.AdvertiseAll:
                    PopulateAdvertisementConditionsAllUsers(commandLine);
                    break;
                case MsiInstallOptions.AdvertiseUser:
                    PopulateAdvertisementConditionsCurrentUser(commandLine);
                    break;
                case MsiInstallOptions.InstallUpdate:
                    commandLine.Append("/package ");
                    // Each file is quoted and followed by a comma. For the files a.msp and b.msp
                    // this writes /package "a.msp","b.msp", and the Remove below then drops the
                    // final comma.
                    foreach (string file in this.UpdateFiles)
                    {
                        commandLine.Append('"');
                        commandLine.Append(file);
                        commandLine.Append('"');
                        commandLine.Append(',');
                    }
                    commandLine.Remove(commandLine.Length - 1, 1);//to remove last ,
                    commandLine.Append(' ');
                    break;
                case MsiInstallOptions.UninstallUpdate:
                    PopulateConditionsForUninstallingAMsp(commandLine);
                    break;
                case MsiInstallOptions.Repair:
                    PopulateParametersForRepair(commandLine);
                    break;
                default:
                    break;
            }
            // The display switch is always written, whatever the action, and it comes before
            // logging, restart and properties.
            PopulateUIOption(commandLine);

            if (LogInstallation)
            {
                PopulateLoggingConditions(commandLine);
            }

            PopulateRestartOption(commandLine);

            //Extra Parameters
            if (OptionalPrameters != null)
            {
                // Keys and values are written as they are stored, so any quoting a value needs
                // must already be part of it.
                foreach (string key in this.OptionalPrameters.Keys)
                {
                    commandLine.Append(key);
                    commandLine.Append('=');
                    commandLine.Append(OptionalPrameters[key]);
                    commandLine.Append(' ');

                }
            }

            return commandLine.ToString();
        }

        #region Uninstall Update

        /// <summary>
        /// Produces /uninstall PatchCodeGuid, optionally followed by a comma and a quoted patch
        /// file, then /update with the product code or the quoted package path. UpdateFiles must be
        /// non-null, which the constructor ensures for UninstallUpdate.
        /// </summary>
        private void PopulateConditionsForUninstallingAMsp(StringBuilder commandLine)
        {
            commandLine.Append("/uninstall ");

            commandLine.Append(PatchCodeGuid);


            // A file is added only when exactly one is listed. With zero or two or more entries
            // the patch is identified by PatchCodeGuid alone.
            if (UpdateFiles.Count == 1)
            {
                commandLine.Append(',');
                commandLine.Append('"');
                commandLine.Append(UpdateFiles[0]);
                commandLine.Append('"');
            }

            // The leading space separates this switch from the patch code or from the closing
            // quote of the file.
            commandLine.Append(" /update ");

            if (ProductCode != null)
            {
                commandLine.Append(ProductCode);
            }
            else
            {
                commandLine.Append('"');
                commandLine.Append(InstallFilePath);
                commandLine.Append('"');
            }

            commandLine.Append(' '); 
        }

        #endregion Uninstall Update

        #region Repair

        /// <summary>
        /// With the constructor's defaults this writes "/fva" plus the letters o, u, m and s, in
        /// the set's enumeration order, followed by the product code or the quoted path.
        /// </summary>
        private void PopulateParametersForRepair(StringBuilder commandLine)
        {
            // The letters appended to this switch are the chosen repair flags. Enum values
            // without a case add no letter, and an empty set leaves "/fva" alone.
            commandLine.Append("/fva");
            // Each letter follows directly after the previous one, so all flags form a single
            // token.
            foreach (MsiRepairOptions option in RepairOptions)
            {

                switch (option)
                {
                    case MsiRepairOptions.Checksum:
                        commandLine.Append('c');
                        break;
                    case MsiRepairOptions.DifferentVersionInstalled:
                        commandLine.Append('d');
                        break;
                    case MsiRepairOptions.EqualOlderVersionInstalled:
                        commandLine.Append('e');
                        break;
                    case MsiRepairOptions.FileMissing:
                        commandLine.Append('p');
                        break;
                    case MsiRepairOptions.ForceAll:
                        commandLine.Append('a');
                        break;
                    case MsiRepairOptions.ForceComputerRegistery:
                        commandLine.Append('m');
                        break;
                    case MsiRepairOptions.ForceUserRegistery:
                        commandLine.Append('u');
                        break;
                    case MsiRepairOptions.OlderVersionInstalled:
                        commandLine.Append('o');
                        break;
                    case MsiRepairOptions.RunSource:
                        commandLine.Append('v');
                        break;
                    case MsiRepairOptions.ShortCut:
                        commandLine.Append('s');
                        break;
                    default:
                        break;
                }
            }

            commandLine.Append(' ');

            // As with uninstall, a non-null product code wins over the package path.
            if (ProductCode != null)
            {
                commandLine.Append(ProductCode);
            }
            else
            {
                commandLine.Append('"');
                commandLine.Append(InstallFilePath);
                commandLine.Append('"');
            }

            commandLine.Append(' ');
        }
        #endregion Repair

        #region AdvertiseUser

        /// <summary>
        /// Writes /jm with the quoted package path. When ProductAdvertise asks for it, the method
        /// then adds /t with TransformList or /language with LanguageID, both unquoted.
        /// </summary>
        private void PopulateAdvertisementConditionsCurrentUser(StringBuilder commandLine)
        {
            commandLine.Append("/jm ");


            commandLine.Append('"');
            commandLine.Append(InstallFilePath);
            commandLine.Append('"');
            commandLine.Append(' ');


            // Only one of the two extras is ever written, since ProductAdvertise holds a single
            // value.
            if (ProductAdvertise == MsiProductAdvertise.Advertised)
            {
                commandLine.Append("/t ");
                commandLine.Append(this.TransformList);
                commandLine.Append(' ');
            }
            else if (ProductAdvertise == MsiProductAdvertise.Language)
            {
                commandLine.Append("/language ");
                commandLine.Append(LanguageID);
                commandLine.Append(' ');
            }

        }

        #endregion AdvertiseUser

        #region AdvertiseAll

        /// <summary>
        /// Same layout as the current-user version, but it starts with /jv instead of /jm.
        /// </summary>
        private void PopulateAdvertisementConditionsAllUsers(StringBuilder commandLine)
        {
            commandLine.Append("/jv ");
            commandLine.Append('"');
            commandLine.Append(this.InstallFilePath);
            commandLine.Append('"');
            commandLine.Append(' ');


            if (ProductAdvertise == MsiProductAdvertise.Advertised)
            {
                commandLine.Append("/t ");
                commandLine.Append(TransformList);
                commandLine.Append(' ');
            }
            else if (ProductAdvertise == MsiProductAdvertise.Language)
            {
                commandLine.Append("/language ");
                commandLine.Append(LanguageID);
                commandLine.Append(' ');
            }

        }
        #endregion AdvertiseAll

        #region UI

        /// <summary>
        /// Writes "/q" followed by one letter: NoUI gives /qn, BasicUI /qb, ReducedUI /qr and
        /// FullUI /qf. A value with no matching case leaves a bare "/q".
        /// </summary>
        private void PopulateUIOption(StringBuilder commandLine)
        {

            commandLine.Append("/q");

            switch (DisplayOptions)
            {
                case MsiDisplayOptions.NoUI:
                    commandLine.Append('n');
                    break;
                case MsiDisplayOptions.BasicUI:
                    commandLine.Append('b');
                    break;
                case MsiDisplayOptions.ReducedUI:
                    commandLine.Append('r');
                    break;
                case MsiDisplayOptions.FullUI:
                    commandLine.Append('f');
                    break;
                default:
                    break;
            }

            commandLine.Append(' ');

        }

        #endregion UI

        #region Logging

        /// <summary>
        /// Builds one token of "/l" plus a letter for each chosen option, followed by the quoted
        /// LogFile. For the options VerboseOutput and AppendToLogFile with LogFile install.log, the
        /// result is /lv+ "install.log", with the letters in the set's enumeration order.
        /// </summary>
        private void PopulateLoggingConditions(StringBuilder commandLine)
        {
            commandLine.Append("/l");

            foreach (MsiLoggingOptions option in LoggingOptions)
            {

                switch (option)
                {
                    case MsiLoggingOptions.ActionSpecificRecords:
                        commandLine.Append('r');
                        break;
                    case MsiLoggingOptions.AllErrorMessages:
                        commandLine.Append('e');
                        break;
                    case MsiLoggingOptions.AppendToLogFile:
                        commandLine.Append('+');
                        break;
                    case MsiLoggingOptions.ExtraDebugInfo:
                        commandLine.Append('x');
                        break;
                    case MsiLoggingOptions.InitialUIParameters:
                        commandLine.Append('c');
                        break;
                    case MsiLoggingOptions.LogAll:
                        commandLine.Append('*');
                        break;
                    case MsiLoggingOptions.NonFatalWarnings:
                        commandLine.Append('w');
                        break;
                    case MsiLoggingOptions.OutOfDiskSpace:
                        commandLine.Append('o');
                        break;
                    case MsiLoggingOptions.OutOfMemoryOrFatalExit:
                        commandLine.Append('m');
                        break;
                    case MsiLoggingOptions.StartUpOfActions:
                        commandLine.Append('a');
                        break;
                    case MsiLoggingOptions.StatusMessages:
                        commandLine.Append('i');
                        break;
                    case MsiLoggingOptions.TerminalProperties:
                        commandLine.Append('p');
                        break;
                    case MsiLoggingOptions.UserRequests:
                        commandLine.Append('u');
                        break;
                    case MsiLoggingOptions.VerboseOutput:
                        commandLine.Append('v');
                        break;
                    default:
                        break;
                }
            }

            // This space separates the flag letters from the log file path.
            commandLine.Append(' ');


            commandLine.Append('"');
            commandLine.Append(LogFile);
            commandLine.Append('"');

            commandLine.Append(' ');
        }

        #endregion Logging

        /// <summary>
        /// Force, Prompt and Suppress each write one switch. Any other value, including the
        /// constructor's default None, writes nothing.
        /// </summary>
        private void PopulateRestartOption(StringBuilder commandLine)
        {
            switch (RestartOptions)
            {
                case MsiRestartOptions.Force:
                    commandLine.Append("/forcerestart ");
                    break;
                case MsiRestartOptions.Prompt:
                    commandLine.Append("/promptrestart ");
                    break;
                case MsiRestartOptions.Suppress:
                    commandLine.Append("/norestart ");
                    break;
                default:
                    break;
            }
        }
        #endregion Methods


    }
}
