using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Builds the switch part of an installer command line from the display choice and optional
    /// logging flags.
    /// </summary>
    internal class ExeCommandLineBuilder
    {
        /// <summary>
        /// Install option is stored but never read when building the command line.
        /// </summary>
        private ExeInstallOption mInstallOption;
        private ExeDisplayOptions mDisplayOption;

        public string LogFile { get; set; }

        public bool LogInstallation { get; set; }

        public HashSet<ExeLoggingOptions> LoggingOptions { get; set; }

        /// <summary>
        /// Constructor if logging is enabled by user then we
        /// need to initilise the logging options.
        /// </summary>
        /// <param name="installOption">user selection on showhow to install</param>
        /// <param name="displayOption">user selection on how to display the</param>
        /// <param name="enableLogging">Flag to check weather the user selected to log the installation</param>
        public ExeCommandLineBuilder(ExeInstallOption installOption, ExeDisplayOptions displayOption, bool enableLogging)
        {
            mInstallOption = installOption;
            mDisplayOption = displayOption;
            // LoggingOptions is only created when logging is on. If LogInstallation is turned on
            // later, ProcessLogging fails on a null set.
            LogInstallation = enableLogging;
            if (enableLogging)
                LoggingOptions = new HashSet<ExeLoggingOptions>();
        }

        /// <summary>
        /// Returns the Command for the Package using the user selected options.
        /// </summary>
        public string GetExeCommandLine()
        {
            StringBuilder lCommandLine = new StringBuilder();
            // No UI (Silent) adds " /qn ". Basic (Full) and any other value add no display switch.
            switch (mDisplayOption)
            {
                case ExeDisplayOptions.Basic:
                    break;
                case ExeDisplayOptions.NoUI:
                    lCommandLine.Append(" /qn ");
                    break;
                default:
                    break;
            }
            // Logging switches go after the display switch. Without logging the result may be an
            // empty string.
            if (LogInstallation)
                ProcessLogging(lCommandLine);

            return lCommandLine.ToString();
        }

        /// <summary>
        /// Process the Logging at this point we expect every thing to be set including the Log File Path
        /// </summary>
        /// <param name="command">Command String to be appended</param>
        private void ProcessLogging(StringBuilder command)
        {
            // Every chosen option adds one letter to a single L switch. For example,
            // AllErrorMessages plus VerboseOutput gives " /Lev".
            command.Append(" /L");
            // HashSet enumeration order is not guaranteed, so the letter order can differ between
            // runs with the same options.
            foreach (var option in LoggingOptions)
            {
                switch (option)
                {
                    case ExeLoggingOptions.ActionSpecificRecords:
                        command.Append('a');
                        break;
                    case ExeLoggingOptions.AllErrorMessages:
                        command.Append('e');
                        break;
                    case ExeLoggingOptions.AppendToLogFile:
                        command.Append('+');
                        break;
                    case ExeLoggingOptions.ExtraDebugInfo:
                        command.Append('d');
                        break;
                    case ExeLoggingOptions.InitialUIParameters:
                        command.Append('u');
                        break;
                    case ExeLoggingOptions.LogAll:
                        command.Append('*');
                        break;
                    case ExeLoggingOptions.NonFatalWarnings:
                        command.Append('n');
                        break;
                    case ExeLoggingOptions.OutOfDiskSpace:
                        command.Append('h');
                        break;
                    case ExeLoggingOptions.OutOfMemoryOrFatalExit:
                        command.Append('p');
                        break;
                    case ExeLoggingOptions.StartUpOfActions:
                        command.Append('i');
                        break;
                    case ExeLoggingOptions.StatusMessages:
                        command.Append('m');
                        break;
                    case ExeLoggingOptions.TerminalProperties:
                        command.Append('o');
                        break;
                    case ExeLoggingOptions.UserRequests:
                        command.Append('r');
                        break;
                    case ExeLoggingOptions.VerboseOutput:
                        command.Append('v');
                        break;
                    // Unknown options add nothing. An empty set leaves a bare " /L".
                    default:
                        break;
                }
            }
            command.Append(" ");
            // The log path is wrapped in quotes so paths with spaces stay one argument. A null
            // LogFile gives an empty pair of quotes.
            command.Append('"');
            command.Append(this.LogFile);
            command.Append('"');
            command.Append(" ");
        }
    }
}
