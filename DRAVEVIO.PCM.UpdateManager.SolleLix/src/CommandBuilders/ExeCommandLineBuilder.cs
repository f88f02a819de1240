/*
 * Builds the argument string for running an exe installer from a display option and optional
 * logging settings. GetExeCommandLine adds /silent when the display option is Silent. Then, if
 * LogInstallation is true, it adds a /log switch made of one letter per entry in LoggingOptions,
 * followed by the quoted LogFile path. Each piece ends in a space, so the result is either empty
 * or ends with a trailing space.
 */
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using System.Windows;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    internal class ExeCommandLineBuilder
    {
        private ExeInstallOption _exeInstallOption;
        private ExeDisplayOptions _displayOptions;
        private string _logFile;
        private bool _logInstallation;
        private HashSet<ExeLoggingOptions> _loggingOptions;

        public string LogFile
        {
            get
            {
                return _logFile;
            }

            set
            {
                _logFile = value;
            }
        }

        public bool LogInstallation
        {
            get
            {
                return _logInstallation;
            }

            set
            {
                _logInstallation = value;
            }
        }

        public HashSet<ExeLoggingOptions> LoggingOptions
        {
            get
            {
                return _loggingOptions;
            }

            set
            {
                _loggingOptions = value;
            }
        }

        public ExeCommandLineBuilder(ExeInstallOption exeInstallOption, ExeDisplayOptions displayOption, bool logInstallation)
        {
            _exeInstallOption = exeInstallOption;
            _displayOptions = displayOption;
            // LoggingOptions is only created here when logging is on; turning LogInstallation on
            // later also needs a non-null LoggingOptions set, or the foreach in
            // AppendLogginInformation throws.
            LogInstallation = logInstallation;

            if (logInstallation)
            {
                LoggingOptions = new HashSet<ExeLoggingOptions>();
            }
        }

        public string GetExeCommandLine()
        {
            StringBuilder strbldr = new StringBuilder();

            // Set silent mode.
            if (_displayOptions == ExeDisplayOptions.Silent)
            {
                // The space after each switch lets the log switch follow without any extra
                // separator handling.
                strbldr.Append("/silent");
                strbldr.Append(" ");
            }            

            if (LogInstallation == true)
            {
                // Example: Silent display, logging on, LoggingOptions holding only VerboseOutput
                // and LogFile C:\l.log gives /silent /log="v "C:\l.log" followed by a space.
                AppendLogginInformation(strbldr);
            }

            return strbldr.ToString();
        }

        private void AppendLogginInformation(StringBuilder strbldr)
        {
            strbldr.Append("/log=\"");
            // Letters follow the set's enumeration order; an empty set leaves the switch with no
            // letters, and values without a case add nothing.
            foreach (var option in LoggingOptions)
            {
                switch (option)
                {
                    case ExeLoggingOptions.ActionSpecificRecords:
                        strbldr.Append("a");
                        break;
                    case ExeLoggingOptions.AllErrorMessages:
                        strbldr.Append("e");
                        break;
                    case ExeLoggingOptions.ExtraDebugInfo:
                        // ExtraDebugInfo and OutOfMemoryOrFatalExit both append "x", so a set
                        // holding both yields "xx".
                        strbldr.Append("x");
                        break;
                    case ExeLoggingOptions.InitialUIParameters:
                        strbldr.Append("i");
                        break;
                    case ExeLoggingOptions.LogAll:
                        strbldr.Append("*");
                        break;
                    case ExeLoggingOptions.NonFatalWarnings:
                        strbldr.Append("w");
                        break;
                    case ExeLoggingOptions.OutOfDiskSpace:
                        strbldr.Append("q");
                        break;
                    case ExeLoggingOptions.OutOfMemoryOrFatalExit:
                        strbldr.Append("x");
                        break;
                    case ExeLoggingOptions.StartUpOfActions:
                        strbldr.Append("m");
                        break;
                    case ExeLoggingOptions.StatusMessages:
                        strbldr.Append("s");
                        break;
                    case ExeLoggingOptions.TerminalProperties:
                        strbldr.Append("c");
                        break;
                    case ExeLoggingOptions.UserRequests:
                        strbldr.Append("u");
                        break;
                    case ExeLoggingOptions.VerboseOutput:
                        strbldr.Append("v");
                        break;
                }
            }
            strbldr.Append(" ");

            strbldr.Append("\"");
            // A null LogFile appends nothing, leaving only the two quotes around an empty path.
            strbldr.Append(LogFile);
            strbldr.Append("\"");
            strbldr.Append(" ");
        }
    }
}
