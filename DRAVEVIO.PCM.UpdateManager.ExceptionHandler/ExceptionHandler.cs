using System;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.ExceptionHandler
{
    /// <summary>
    /// Handles exception messages and display it in UI, log file.
    /// </summary>
    public class ExceptionHandler
    {
        /// <summary>
        /// Every handler makes its own logger, and the logger constructor creates the log folder.
        /// </summary>
        private readonly FileLogger _fileLogger = null;
        private readonly ResourceManager _resourceManager = new ResourceManager("DRAVEVIO.PCM.UpdateManager.SolleLix.ErrorMessagesResource",
                                                                                System.Reflection.Assembly.GetExecutingAssembly());

        public ExceptionHandler()
        {
            _fileLogger = new FileLogger();
        }

        /// <summary>
        /// Shows the message comprising error, cause, conseqences and action
        /// </summary>
        public void ShowMessage(string error, string cause, string consequences, string action, ErrorSeverity severity)
        {
            MessageBoxIcon image = GetImageIcon(severity);

            // Only the action text is shown, under the error as title; the cause and consequences
            // are not displayed.
            MessageBox.Show(Environment.NewLine + action, error, MessageBoxButtons.OK, image);
        }

        /// <summary>
        /// Shows the error message and logs it to the file.
        /// </summary>
        public void ShowMessage(string message, ErrorSeverity severity)
        {
            // Shows the message without writing it to a file.
            this.NewMessage(null, null, message, severity, true, false);
        }

        /// <summary>
        /// Logs the message and exception stack trace to file.
        /// </summary>
        public void LogMessage(Exception exception, string exceptionSource, string message, ErrorSeverity severity)
        {
            // Writes the message to the file without showing a dialog.
            this.NewMessage(exception, exceptionSource, message, severity, false, true);
        }

        /// <summary>
        /// Shows the message and logs it based on the user settings. If the message is to be logged
        /// the exception stack trace is logged along with the message.
        /// </summary>
        /// <param name="exception">The exception occurred</param>
        /// <param name="message">Message to be logged/shown</param>
        /// <param name="severity">Severity level</param>
        /// <param name="showToUser">True, if the message is to be shown to the user. False, otherwise</param>
        /// <param name="logToFile">True, if the message is to be logged to a file. False, otherwise</param>
        public void NewMessage(Exception exception, string exceptionSource, string message, ErrorSeverity severity, bool showToUser, bool logToFile)
        {
            // Stays true unless a write fails; false adds a note to the dialog saying file logging
            // is off.
            bool? isFileLoggingEnabled = true;

            // Log messages
            if (logToFile)
            {
                if (exceptionSource == null)
                {
                    exceptionSource = string.Empty;
                }

                // Uses a sortable UTC timestamp, e.g. 2024-01-05T09:30:00, with fields split by
                // two spaces.
                var logMsg = DateTime.UtcNow.ToString("s") + "  " + severity + "  " + exceptionSource + "  " + message;

                if (exception != null)
                {
                    logMsg = logMsg + "  " + exception.ToString();
                }

                try
                {
                    this._fileLogger.LogMessage(logMsg);
                }
                catch (UnauthorizedAccessException)
                {
                    // When the folder cannot be written to, the dialog drops the log-location note
                    // and adds the logging-off note instead.
                    logToFile = false;
                    isFileLoggingEnabled = false;
                }
                catch (Exception)
                {
                    // Other write failures force a dialog for every severity except Debug, so a
                    // lost log entry is not hidden from the user.
                    if (severity != ErrorSeverity.Debug)     
                    {
                        showToUser = true;
                        isFileLoggingEnabled = false;
                    }
                }
            }

            // Show messages, if user requests
            if (showToUser)
            {
                MessageBoxIcon image = GetImageIcon(severity);

                // The log-location note is added only when logging was asked for and the write was
                // not denied.
                if (logToFile)
                {
                    message = message + Environment.NewLine + _resourceManager.GetString("LogFileLocationInfo");
                }

                if (isFileLoggingEnabled == false)
                {
                    message = message + Environment.NewLine + _resourceManager.GetString("FileLogginNotEnabledInfo");
                }

                // The dialog title is looked up in resources by the severity name.
                MessageBox.Show(message, _resourceManager.GetString(severity.ToString()), MessageBoxButtons.OK, image);
            }
        }

        /// <summary>
        /// Log the debug message. 
        /// Log to file & console will be written, if the user has opted for that.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void NewDebugMessage(string message)
        {
            // Debug messages go to the file only; if the write fails they are never shown.
            this.NewMessage(null, null, message, ErrorSeverity.Debug, false, true);
        }

        /// <summary>
        /// Log the debug message. 
        /// Log to file & console will be written, if the user has opted for that.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <param name="ex">The exception that would be logged along with the message</param>
        public void NewDebugMessage(string message, Exception ex)
        {
            this.NewMessage(ex, null, message, ErrorSeverity.Debug, false, true);
        }

        /// <summary>
        /// Returns the Message box image icons to be displayed based on error severity
        /// </summary>
        private MessageBoxIcon GetImageIcon(ErrorSeverity errorSeverity)
        {
            MessageBoxIcon image;

            switch (errorSeverity)
            {
                case ErrorSeverity.Information:
                    image = MessageBoxIcon.Information;
                    break;
                case ErrorSeverity.Warning:
                    image = MessageBoxIcon.Warning;
                    break;
                // Fatal and Error show the same icon; Debug and any other value show none.
                case ErrorSeverity.Fatal:
                case ErrorSeverity.Error:
                    image = MessageBoxIcon.Error;
                    break;
                default:
                    image = MessageBoxIcon.None;
                    break;
            }

            return image;
        }

        /// <summary>
        /// Changing this redirects later writes from every logger method.
        /// </summary>
        public string LogFolder
        {
            get { return _fileLogger.LogFolder; }
            set { _fileLogger.LogFolder = value; }
        }
    }
}
